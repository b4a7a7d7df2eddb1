/*
 * Plays a list of single tween steps on this GameObject one after another. The base class sets
 * nowStep to 0 and calls PlayStep, which gives the current nTweenerStep this object, the tween
 * group and a finish callback. When that tween ends, the base's onFinished advances nowStep and
 * calls PlayStep again until every step has run. The serialized m_list holds the steps, and the
 * list property creates it on first read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TweenerStep
{
    public class NguiAnimStep : NguiAnimStepBase
    {
        [HideInInspector][SerializeField]
        public List<nTweenerStep> m_list;

        #region Property
        //------- Property ----------
        public List<nTweenerStep> list
        {
            get
            {
                if (m_list == null)
                {
                    m_list = new List<nTweenerStep>();
                }
                return m_list;
            }
        }

        public override int Count()
        {
            return list.Count;
        }

        public override float PlayTime()
        {
            float time = 0.0f;
            // Steps run back to back, so the total is the sum of each step's delay plus duration;
            // for example, steps (delay 0.2, duration 0.5) and (0, 1.0) give 1.7 seconds.
            for (int i = 0; i < list.Count; i++)
            {
                time += list[i].delay + list[i].duration;
            }
            return time;
        }

        public override void PlayForwardFirstFrame()
        {
            // The list property never returns null here, so only an empty list skips posing the
            // object on the first step's start frame.
            if (list != null && list.Count > 0)
            {
                nTweenerStep tStep = list[0];
                tStep.PlayForwardFirstFrame(objTarget, group);
            }
        }
        public override void PlayForwardLastFrame()
        {
            if (list != null && list.Count > 0)
            {
                nTweenerStep tStep = list[list.Count - 1];
                tStep.PlayForwardLastFrame(objTarget, group);
            }
        }
        #endregion


        #region Method
        //------- Method ----------
        public void Add(TweenType addType)
        {
            m_list.Add(new nTweenerStep(addType));
        }

        public void Add(TweenType addType, int index)
        {
            // List.Insert accepts an index from 0 to Count inclusive, so a value of Count appends
            // the step.
            m_list.Insert(index, new nTweenerStep(addType));
        }

        public override void RemoveAt(int idx)
        {
            // Only an index at or past the end is filtered out here.
            if (list.Count <= idx) return;
            m_list.RemoveAt(idx);
        }

        protected override void PlayStep()
        {
            if (Count() <= nowStep)
                return;

            if (nowStep < 0) return;

            nTweenerStep tStep = list[nowStep];
            // The callback runs onFinished in the base class, which advances to the next step. An
            // index outside 0..Count-1 returns above without starting a tween, which ends the
            // chain.
            tStep.SetTweener(objTarget, group, new EventDelegate(onFinished), 0.0f);

        }
        #endregion

    }
}

/*
 * Plays a list of step groups on this GameObject, one group after another. It follows the same
 * chain as the single-step player, but each entry is an nTweenerStepGroup that plays itself and
 * reports back through onFinished. The total play time is the sum of the groups' own play times.
 * Before each group starts, this object's tweeners for the group are removed so the previous
 * group's tweens do not stay behind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TweenerStep
{
    public class NguiAnimStepGroup : NguiAnimStepBase
    {
        [HideInInspector][SerializeField]
        public List<nTweenerStepGroup> m_list;


        #region Property
        //------- Property ----------
        public List<nTweenerStepGroup> list
        {
            get
            {
                if (m_list == null)
                {
                    m_list = new List<nTweenerStepGroup>();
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
            for (int i = 0; i < list.Count; i++)
            {
                time += list[i].PlayTime();
            }
            return time;
        }


        public override void PlayForwardFirstFrame()
        {
            if (list != null && list.Count > 0)
            {
                nTweenerStepGroup tStep = list[0];
                tStep.PlayForwardFirstFrame(objTarget, group);
            }
        }
        public override void PlayForwardLastFrame()
        {
            if (list != null && list.Count > 0)
            {
                nTweenerStepGroup tStep = list[list.Count - 1];
                tStep.PlayForwardLastFrame(objTarget, group);
            }
        }
        #endregion


        #region Method
        //------- Method ----------
        public void Add()
        {
            // Appends a new group at the end, after any existing groups.
            m_list.Add(new nTweenerStepGroup());
        }

        public override void RemoveAt(int idx)
        {
            if (list.Count <= idx) return;
            m_list.RemoveAt(idx);
        }

        protected override void PlayStep()
        {
            if (Count() <= nowStep)
                return;

            if (nowStep < 0) return;

            // Clears the tweeners left by the previous group before this group adds its own.
            DisableTweeners();

            nTweenerStepGroup tStep = list[nowStep];
            // The finish callback leads to onFinished, which starts the next group or ends the
            // chain.
            tStep.Play(objTarget, group, new EventDelegate(onFinished));
        }
        #endregion

    }
}

/*
 * Runs a list of tween steps together as one group and raises its finish delegates once the steps
 * have reported done. Play resets the finish counter and stores the caller's delegate. It then
 * starts each step with a callback to OnFinished and with groupDelay as extra delay. OnFinished
 * counts the calls until the count reaches the number of steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TweenerStep
{
    [System.Serializable]
    public class nTweenerStepGroup
    {

        [SerializeField]
        private List<nTweenerStep> m_tweeners;
        /// <summary>
        /// Added to every step's own delay when Play starts the steps, and added to the longest
        /// step time in PlayTime.
        /// </summary>
        public float groupDelay;

        /// <summary>
        /// Creates the list on first access, so a group without a stored list still works.
        /// </summary>
        public List<nTweenerStep> tweeners
        {
            get
            {
                if (m_tweeners == null) m_tweeners = new List<nTweenerStep>();
                return m_tweeners;
            }
        }

        /// <summary>
        /// Counts step completions since the last Play and is compared with tweeners.Count in
        /// OnFinished.
        /// </summary>
        private int finishCount = 0;
        private List<EventDelegate> onFinished = new List<EventDelegate>();
        List<EventDelegate> mTemp;





        public void PlayForwardFirstFrame(GameObject go, int group)
        {
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].PlayForwardFirstFrame(go, group);
            }
        }

        public void PlayForwardLastFrame(GameObject go, int group)
        {
            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].PlayForwardLastFrame(go, group);
            }
        }

        public void Play(GameObject go, int group, EventDelegate finishDel)
        {
            finishCount = 0;

            // EventDelegate.Set replaces the list contents, so only the newest finishDel stays
            // registered.
            EventDelegate.Set(onFinished, finishDel);

            for (int i = 0; i < tweeners.Count; i++)
            {
                tweeners[i].SetTweener(go, group, new EventDelegate(OnFinished), groupDelay);
            }
        }

        /// <summary>
        /// Returns the longest delay plus duration among the steps, plus groupDelay. Steps of (0.2,
        /// 1) and (0, 0.5) with a groupDelay of 0.3 give 1.2 + 0.3 = 1.5.
        /// </summary>
        public float PlayTime()
        {
            float maxTime = 0f;
            for (int i = 0; i < tweeners.Count; i++)
            {
                maxTime = Mathf.Max(maxTime, tweeners[i].delay + tweeners[i].duration);
            }
            return maxTime + groupDelay;
        }

        void OnFinished()
        {
            finishCount++;
            if (finishCount >= tweeners.Count)
            {
                if (onFinished != null)
                {
                    // The list is swapped out before running, so listeners registered during
                    // execution go into the fresh list. Afterwards only non-oneShot delegates are
                    // added back.
                    mTemp = onFinished;
                    onFinished = new List<EventDelegate>();
                    // Notify the listener delegates
                    EventDelegate.Execute(mTemp);

                    // Re-add the previous persistent delegates
                    for (int i = 0; i < mTemp.Count; ++i)
                    {
                        EventDelegate ed = mTemp[i];
                        if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
                    }
                    mTemp = null;
                }
            }
        }




        public void Add(TweenType addType)
        {
            this.tweeners.Add(new nTweenerStep(addType));
        }

        public void RemoveAt(int idx)
        {
            // An index at or past the end is ignored.
            if (this.tweeners.Count <= idx) return;
            this.tweeners.RemoveAt(idx);
        }
    }
}

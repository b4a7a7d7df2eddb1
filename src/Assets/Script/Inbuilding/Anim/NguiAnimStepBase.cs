/*
 * A base MonoBehaviour that runs a chain of tween steps on its own GameObject, with subclasses
 * supplying the steps. Playback records the local position, rotation and scale once, restores them
 * and removes this group's UITweeners before each run. PlayForward then poses the first frame and
 * starts step 0. Each finished tween calls onFinished, which moves on to the next step or, after
 * the last one, restarts when allLoop is set. Stop clears isPlay, so a tween that finishes later
 * does not start another step.
 */
using UnityEngine;
using System;

namespace TweenerStep
{
    public abstract class NguiAnimStepBase : MonoBehaviour
    {
        /// <summary>
        /// The index of the step now playing, advanced by onFinished.
        /// </summary>
        [NonSerialized]
        public int nowStep = 0;

        [SerializeField]
        public int group = 0;

        [SerializeField]
        public bool autoPlay = true;

        [SerializeField]
        public bool allLoop = false;

        [HideInInspector][SerializeField]
        bool isPlay = false;

        [HideInInspector][SerializeField]
        bool isInit = false;        

        [HideInInspector][SerializeField]
        Vector3 oriPosition;

        [HideInInspector][SerializeField]
        Quaternion oriRotation;

        [HideInInspector][SerializeField]
        Vector3 oriScale;                
    
        protected GameObject objTarget { get { return this.gameObject; } }

        void OnEnable()
        {
            if (autoPlay == true)
            {
                PlayForward();
            }
        }

        void OnDisable()
        {
            DisableTweeners();                                
        }

        protected void DisableTweeners()
        {
            if (this.transform.gameObject.activeInHierarchy == true)
            {
                UITweener[] tweeners = objTarget.GetComponents<UITweener>();
                for (int i=0;i< tweeners.Length;i++)
                {
                    if (tweeners[i].tweenGroup == group)
                    {
                        // DestroyImmediate removes the tweener at once rather than at the end of
                        // the frame, so the next step's tweeners can be added in the same frame
                        // without meeting the old ones.
                        DestroyImmediate(tweeners[i]);
                        tweeners[i] = null;
                    }
                }
            }
        }        
        

        public abstract int Count();       
        public abstract float PlayTime();
        public void PlayForward(bool isForce = false)
        {
            // With isForce false the original transform is captured only on the first play, so
            // later plays restore that first pose rather than wherever the last run stopped.
            Reset(isForce);

            isPlay = true;
            this.nowStep = 0;

            // A disabled component is still reset and marked as playing, but no step starts.
            if(this.enabled==true)
            {
                PlayForwardFirstFrame();
                PlayStep();
            }
        }

        void Init(bool isForce = false)
        {
            if(isForce==true||isInit == false)
            {
                oriPosition = this.transform.localPosition;
                oriRotation = this.transform.localRotation;
                oriScale = this.transform.localScale;
                isInit = true;
            }
        }

        /// <summary>
        /// Called directly, isForce defaults to true, so the current transform becomes the new
        /// original before it is restored.
        /// </summary>
        public void Reset(bool isForce = true)
        {
            Init(isForce);            

            DisableTweeners();            
            this.transform.localPosition = oriPosition;
            this.transform.localRotation = oriRotation;
            this.transform.localScale = oriScale;
        }

        public void Stop()
        {
            isPlay = false;
            DisableTweeners();
        }

        protected void AllFinished()
        {
            // Looping calls PlayForward again, which restores the original transform and restarts
            // from step 0.
            if (allLoop == true && isPlay == true)
            {
                PlayForward();
            }  
        }

        protected abstract void PlayStep();
        public abstract void PlayForwardFirstFrame();
        public abstract void PlayForwardLastFrame();
        public abstract void RemoveAt(int idx);

        protected void onFinished()
        {
            // nowStep advances before isPlay is checked, so a finish that arrives after Stop still
            // moves the index. With 3 steps, the third finish makes nowStep 3 and leads to
            // AllFinished.
            nowStep++;
            if (isPlay == false) return;
            if (Count() <= nowStep)
            {
                AllFinished();
            }
            else
            {
                PlayStep();
            }
        }


    }
}

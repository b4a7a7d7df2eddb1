/*
 * Describes one tween step as serialized data and applies it to a GameObject through UITween,
 * choosing the kind of tween by tweenType. Every value kind shares the two Vector4 fields fromVec4
 * and toVec4. The Vector3, Color and float properties are views that read and write parts of them,
 * so only the view matching tweenType holds a meaningful value. SetTweener starts the real tween,
 * while PlayForwardFirstFrame and PlayForwardLastFrame snap the target to the start or end value
 * with a zero-length tween. Some cases overwrite the stored start or end value from live
 * transforms before playing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TweenerStep
{
    [System.Serializable]
    public class nTweenerStep
    {

        /// <summary>
        /// Explicit target. When null, every play method falls back to the GameObject passed in by
        /// the caller.
        /// </summary>
        [SerializeField]
        public GameObject mTarget;

        /// <summary>
        /// Picks the branch each play method takes and the value kind GetUseValueType reports.
        /// </summary>
        [SerializeField, HideInInspector]
        public TweenType tweenType;
        /// <summary>
        /// When true, Position, Rotation and Scale steps replace the stored start value with the
        /// target's current local position, rotation or scale just before playing, so the tween
        /// begins where the object already is. The replaced value stays in fromVec4 afterwards.
        /// </summary>
        [SerializeField, HideInInspector]
        public bool fromToLocal;
        /// <summary>
        /// Shared storage for the start value of every kind. Vector3 uses x, y and z, Color uses
        /// all four components, and float uses only x.
        /// </summary>
        [SerializeField, HideInInspector]
        public Vector4 fromVec4;
        [SerializeField, HideInInspector]
        public Vector4 toVec4;

        /// <summary>
        /// Used only by Position_Target. Their localPosition values are copied into fromVec3 and
        /// toVec3 at play time.
        /// </summary>
        [SerializeField, HideInInspector]
        public Transform fromTrans;
        [SerializeField, HideInInspector]
        public Transform toTrans;

        /// <summary>
        /// Sprite name that Sprite steps assign to the target's UISprite.
        /// </summary>
        [SerializeField, HideInInspector]
        public string strValue;

        public UITweener.Style style = UITweener.Style.Once;
        /// <summary>
        /// The keys (0,0) and (1,1) have a tangent of 1 on their inner sides, which gives a
        /// straight linear ramp from the start value to the end value.
        /// </summary>
        public AnimationCurve animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f) });

        public float delay = 0f;
        public float duration = 1f;

        /// <summary>
        /// Sets defaults for each kind. Scale starts and ends at one, so a new step leaves size
        /// unchanged. Alpha fades from 0 to 1, and Color goes from white to gray. Sprite gets zero
        /// delay and duration because a sprite swap is instant. Other kinds keep zero vectors.
        /// </summary>
        public nTweenerStep(TweenType type)
        {
            this.tweenType = type;

            switch (type)
            {
                case TweenType.Scale:
                    this.fromVec3 = Vector3.one;
                    this.toVec3 = Vector3.one;
                    break;
                case TweenType.Alpha:
                    this.fromFloat = 0f;
                    this.toFloat = 1f;
                    break;
                case TweenType.Color:
                    this.fromColor = Color.white;
                    this.toColor = Color.gray;
                    break;
                case TweenType.Sprite:
                    this.delay = 0f;
                    this.duration = 0f;
                    break;
            }
        }

        /// <summary>
        /// Reads x, y and z of fromVec4. Writing replaces the whole of fromVec4 and sets w to 0.
        /// </summary>
        public Vector3 fromVec3
        {
            get
            {
                return VVector3.GetVec3(fromVec4.x, fromVec4.y, fromVec4.z);
            }
            set
            {
                fromVec4 = VVector4.GetVec4(value.x, value.y, value.z, 0f);
            }
        }
        public Vector3 toVec3
        {
            get
            {
                return VVector3.GetVec3(toVec4.x, toVec4.y, toVec4.z);
            }
            set
            {
                toVec4 = VVector4.GetVec4(value.x, value.y, value.z, 0f);
            }
        }

        /// <summary>
        /// Maps r, g, b and a onto x, y, z and w of the shared start vector and back.
        /// </summary>
        public Color fromColor
        {
            get
            {
                return CColor.GetColor(fromVec4.x, fromVec4.y, fromVec4.z, fromVec4.w);
            }
            set
            {
                fromVec4 = CColor.GetColor(value.r, value.g, value.b, value.a);
            }
        }
        public Color toColor
        {
            get
            {
                return CColor.GetColor(toVec4.x, toVec4.y, toVec4.z, toVec4.w);
            }
            set
            {
                toVec4 = CColor.GetColor(value.r, value.g, value.b, value.a);
            }
        }
        /// <summary>
        /// Uses only x. Writing leaves y, z and w of the shared vector untouched.
        /// </summary>
        public float fromFloat
        {
            get
            {
                return fromVec4.x;
            }
            set
            {
                fromVec4.x = value;
            }
        }
        public float toFloat
        {
            get
            {
                return toVec4.x;
            }
            set
            {
                toVec4.x = value;
            }
        }

        public string StringValue
        {
            get { return this.strValue; }
        }

        /// <summary>
        /// Snaps the target to the start value by issuing a tween whose from and to are both the
        /// start value, with zero duration and delay and no finish callback. Sprite steps set the
        /// sprite name directly, and only when the target has a UISprite.
        /// </summary>
        public void PlayForwardFirstFrame(GameObject pTarget, int group)
        {

            GameObject goTarget = mTarget != null ? mTarget : pTarget;
            switch (tweenType)
            {
                case TweenType.Position:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localPosition;
                        }

                        UITween.SetTweenPosition(goTarget, group, this.fromVec3, this.fromVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                // Unlike SetTweener, only fromTrans is needed here. With it null, the target is
                // left as it is.
                case TweenType.Position_Target:
                    {
                        if (fromTrans != null)
                        {
                            this.fromVec3 = fromTrans.localPosition;
                            UITween.SetTweenPosition(goTarget, group, this.fromVec3, this.fromVec3, 0f, 0f, this.style, this.animationCurve, null);
                        }
                        break;
                    }
                case TweenType.Rotation:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localRotation.eulerAngles;
                        }

                        UITween.SetTweenRotation(goTarget, group, this.fromVec3, this.fromVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Scale:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localScale;
                        }

                        UITween.SetTweenScale(goTarget, group, this.fromVec3, this.fromVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Alpha:
                    {
                        UITween.SetTweenAlpha(goTarget, group, this.fromFloat, this.fromFloat, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Color:
                    {
                        UITween.SetTweenColor(goTarget, group, this.fromColor, this.fromColor, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Sprite:
                    {
                       if(goTarget.GetComponent<UISprite>()) goTarget.GetComponent<UISprite>().spriteName = this.StringValue;
                        break;
                    }
            }
        }


        /// <summary>
        /// Does the same for the end value. fromToLocal is not consulted here because the end value
        /// is always the stored one.
        /// </summary>
        public void PlayForwardLastFrame(GameObject pTarget, int group)
        {
            GameObject goTarget = mTarget != null ? mTarget : pTarget;
            switch (tweenType)
            {
                case TweenType.Position:
                    {
                        UITween.SetTweenPosition(goTarget, group, this.toVec3, this.toVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                // Copies the local position of toTrans into toVec4 before snapping, so the stored
                // end value follows that transform.
                case TweenType.Position_Target:
                    {
                        if (toTrans != null)
                        {
                            this.toVec3 = toTrans.localPosition;
                            UITween.SetTweenPosition(goTarget, group, this.toVec3, this.toVec3, 0f, 0f, this.style, this.animationCurve, null);
                        }
                        break;
                    }
                case TweenType.Rotation:
                    {
                        UITween.SetTweenRotation(goTarget, group, this.toVec3, this.toVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Scale:
                    {
                        UITween.SetTweenScale(goTarget, group, this.toVec3, this.toVec3, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Alpha:
                    {
                        UITween.SetTweenAlpha(goTarget, group, this.toFloat, this.toFloat, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Color:
                    {
                        UITween.SetTweenColor(goTarget, group, this.toColor, this.toColor, 0f, 0f, this.style, this.animationCurve, null);
                        break;
                    }
                case TweenType.Sprite:
                    {
                       if(goTarget.GetComponent<UISprite>()) goTarget.GetComponent<UISprite>().spriteName = this.StringValue;
                        break;
                    }
            }
        }

        /// <summary>
        /// Starts the real tween from the start value to the end value over duration. addDelay is
        /// added to the step's own delay: a delay of 0.5 with an addDelay of 0.3 starts after 0.8
        /// seconds. finishDel is handed to UITween to run when the tween ends.
        /// </summary>
        public void SetTweener(GameObject pTarget, int group, EventDelegate finishDel, float addDelay = 0f)
        {
            GameObject goTarget = mTarget != null ? mTarget : pTarget;
            switch (tweenType)
            {
                case TweenType.Position:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localPosition;
                        }

                        UITween.SetTweenPosition(goTarget, group, this.fromVec3, this.toVec3, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        break;
                    }
                case TweenType.Position_Target:
                    {
                        // Both transforms are required. With either one null, nothing is started.
                        if (fromTrans != null && toTrans != null)
                        {
                            this.fromVec3 = fromTrans.localPosition;
                            this.toVec3 = toTrans.localPosition;
                            UITween.SetTweenPosition(goTarget, group, this.fromVec3, this.toVec3, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        }
                        break;
                    }
                case TweenType.Rotation:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localRotation.eulerAngles;
                        }

                        UITween.SetTweenRotation(goTarget, group, this.fromVec3, this.toVec3, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        break;
                    }
                case TweenType.Scale:
                    {
                        if (fromToLocal == true)
                        {
                            this.fromVec3 = goTarget.transform.localScale;
                        }

                        UITween.SetTweenScale(goTarget, group, this.fromVec3, this.toVec3, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        break;
                    }
                case TweenType.Alpha:
                    {
                        UITween.SetTweenAlpha(goTarget, group, this.fromFloat, this.toFloat, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        break;
                    }
                case TweenType.Color:
                    {
                        UITween.SetTweenColor(goTarget, group, this.fromColor, this.toColor, this.duration, this.delay + addDelay, this.style, this.animationCurve, finishDel);
                        break;
                    }
                // A sprite swap has no tween to report its completion, so finishDel is run at once
                // through a one-item list. This lets a caller that counts finishes still reach its
                // total.
                case TweenType.Sprite:
                    {
                        if(goTarget.GetComponent<UISprite>())goTarget.GetComponent<UISprite>().spriteName = this.StringValue;

                        if (finishDel != null)
                        {
                            List<EventDelegate> lstTemp = new List<EventDelegate>();
                            lstTemp.Add(finishDel);
                            EventDelegate.Execute(lstTemp);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Tells which value kind the step edits. Position_Target gives Transform; Position,
        /// Rotation and Scale give Vector3; Alpha gives Float; Color gives Color; Sprite gives
        /// String. Any other tweenType gives None.
        /// </summary>
        public UseValueType GetUseValueType()
        {
            switch (tweenType)
            {
                case TweenType.Position_Target:
                    {
                        return UseValueType.Transform;
                    }
                case TweenType.Position:
                case TweenType.Rotation:
                case TweenType.Scale:
                    {
                        return UseValueType.Vector3;
                    }
                case TweenType.Alpha:
                    {
                        return UseValueType.Float;
                    }
                case TweenType.Color:
                    {
                        return UseValueType.Color;
                    }
                case TweenType.Sprite:
                    {
                        return UseValueType.String;
                    }
            }
            return UseValueType.None;
        }
    }
}

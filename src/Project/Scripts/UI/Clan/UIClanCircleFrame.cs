/*
 * Abstract frame for clan pages with animated left and right button groups. On open it plays both
 * groups forward and runs the base open animation; on close it runs the base animation with
 * isActive false. SetTween sets a circle-grid tween's start and finish angles from two vectors and
 * restarts the tween.
 */
using JalroRio;
using LitJson;
using UnityEngine;

using UIClan.Module;

namespace UIClan
{
	public abstract class UIClanCircleFrame : UIObjectBase
	{
		private NguiAnimGroup m_animLeftButtons;
		private NguiAnimGroup m_animRightButtons;

		//------------------------------------------------
		// 초기화 및 리셋
		//------------------------------------------------
		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
                base.Init();

				var tran = transform;

				// 연출용 버튼들
				m_animLeftButtons = tran.FindChild ("LeftButtons").GetComponent<NguiAnimGroup>();
				m_animRightButtons = tran.FindChild ("RightButtons").GetComponent<NguiAnimGroup>();
			}
		}

		//------------------------------------------------
		// 연출 계열 함수
		//------------------------------------------------
		public override void PlayAnim (bool isActive, bool force = false)
		{
			base.PlayAnim (isActive, force);
		}

		//-------------------------------------
		protected override void PrevOpen()
		{
			base.PrevOpen ();
			m_animLeftButtons.PlayForward();
			m_animRightButtons.PlayForward ();
			PlayAnim (true);
		}

		protected override void PrevClose()
		{
			base.PrevClose ();
			PlayAnim (false);
		}

		//-------------------------------------
		private void SetTween(TweenCircleGrid tween, bool isFromTo, Vector2 start, Vector2 finish)
		{
			// With isFromTo true, x is the from angle and y the to angle; false swaps them. For
			// example, start (0,90) tweens 0→90 when true and 90→0 when false.
			tween.fromStartAngle = !isFromTo ? start.y : start.x;
			tween.toStartAngle = !isFromTo ? start.x : start.y;
			tween.fromFinishAngle = !isFromTo ? finish.y : finish.x;
			tween.toFinishAngle = !isFromTo ? finish.x : finish.y;
			tween.ResetToBeginning ();
			tween.PlayForward ();
		}
	}
}

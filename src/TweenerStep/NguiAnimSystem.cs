/*
 * An abstract base for show and hide animations, plus a helper that plays NGUI tweens on an
 * object. MoveIn and MoveOut call the subclass's PlayForward and PlayReverse by default.
 * Subclasses record the last direction with SetState, and isState reports it. UITween fetches or
 * adds a tweener of the asked type and group, sets its duration, delay, style, curve and finish
 * callback, writes from and to, and restarts it from the beginning.
 */
using UnityEngine;

/// <summary>
/// NGUI 트윈으로 만드는 등장(MoveIn) / 퇴장(MoveOut) 애니의 기본.
/// isState : 등장 상태인지 (마지막으로 재생한 방향)
/// </summary>
public abstract class NguiAnimSystem : MonoBehaviour
{
	public bool IgnoreTimeScale = false;

	private bool m_state = false;

	public bool isState
	{
		get { return m_state; }
	}

	/// <summary>
	/// Only subclasses can change isState, so it reflects whatever direction they report from their
	/// play methods.
	/// </summary>
	protected void SetState(bool state)
	{
		m_state = state;
	}

	public abstract void PlayForward();
	public abstract void PlayReverse();
	public abstract void Release();
	public abstract void PlayForwardFirstFrame();
	public abstract void PlayForwardLastFrame();
	public abstract float MoveInTime();
	public abstract float MoveOutTime();

	/// <summary>
	/// 진행 중인 애니를 멈춘다 (기본은 멈출 것이 없다)
	/// </summary>
	public virtual void Stop()
	{
	}

	public virtual void MoveIn()
	{
		PlayForward();
	}

	public virtual void MoveOut()
	{
		PlayReverse();
	}

	/// <summary>
	/// 등장 애니가 시작되고 delay 초 뒤에 부를 함수
	/// </summary>
	public void SetMovinCallBack(float delay, EventDelegate callback)
	{
		// The callback is passed on only when this object is an NguiAnim; for any other subclass
		// the call does nothing.
		NguiAnim anim = this as NguiAnim;
		if (anim != null)
		{
			anim.set_MovinCallBack(delay, callback);
		}
	}

	protected virtual void FadeIn()
	{
	}

	protected virtual void FadeOut()
	{
	}

	protected virtual void ScaleIn()
	{
	}

	protected virtual void ScaleOut()
	{
	}

	protected virtual void ScaleSetIn()
	{
	}

	protected virtual void ScaleSetOut()
	{
	}

	protected virtual void ZoomIn()
	{
	}

	protected virtual void ZoomOut()
	{
	}

	protected virtual void RotationIn()
	{
	}

	protected virtual void RotationOut()
	{
	}

	protected virtual void MovePathPlay()
	{
	}
}

/// <summary>
/// 오브젝트에 트윈을 붙여(같은 그룹이 있으면 그것을 다시 써서) from → to 로 재생한다.
/// group 은 UITweener.tweenGroup 이다.
/// </summary>
public static class UITween
{
	public static TweenPosition SetTweenPosition(GameObject go, int group, Vector3 from, Vector3 to, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished)
	{
		// from and to are written after Prepare and before Play, so the reset inside Play starts
		// the tween at the new from value.
		TweenPosition tween = Prepare<TweenPosition>(go, group, duration, delay, style, curve, onFinished);
		tween.from = from;
		tween.to = to;
		Play(tween);
		return tween;
	}

	public static TweenRotation SetTweenRotation(GameObject go, int group, Vector3 from, Vector3 to, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished)
	{
		TweenRotation tween = Prepare<TweenRotation>(go, group, duration, delay, style, curve, onFinished);
		tween.from = from;
		tween.to = to;
		Play(tween);
		return tween;
	}

	public static TweenScale SetTweenScale(GameObject go, int group, Vector3 from, Vector3 to, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished)
	{
		TweenScale tween = Prepare<TweenScale>(go, group, duration, delay, style, curve, onFinished);
		tween.from = from;
		tween.to = to;
		Play(tween);
		return tween;
	}

	public static TweenAlpha SetTweenAlpha(GameObject go, int group, float from, float to, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished)
	{
		TweenAlpha tween = Prepare<TweenAlpha>(go, group, duration, delay, style, curve, onFinished);
		tween.from = from;
		tween.to = to;
		Play(tween);
		return tween;
	}

	public static TweenColor SetTweenColor(GameObject go, int group, Color from, Color to, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished)
	{
		TweenColor tween = Prepare<TweenColor>(go, group, duration, delay, style, curve, onFinished);
		tween.from = from;
		tween.to = to;
		Play(tween);
		return tween;
	}

	/// <summary>
	/// Reuses the first T on the object whose tweenGroup matches. For example, with two
	/// TweenPosition components in groups 0 and 1, a call for group 1 gets the second one. Only
	/// when none match is a new component added, so repeated calls for one group do not pile up
	/// components.
	/// </summary>
	private static T Prepare<T>(GameObject go, int group, float duration, float delay, UITweener.Style style, AnimationCurve curve, EventDelegate onFinished) where T : UITweener
	{
		T tween = null;
		T[] tweens = go.GetComponents<T>();
		for (int i = 0; i < tweens.Length; ++i)
		{
			if (tweens[i].tweenGroup == group)
			{
				tween = tweens[i];
				break;
			}
		}

		if (tween == null)
		{
			tween = go.AddComponent<T>();
			tween.tweenGroup = group;
		}

		tween.duration = duration;
		tween.delay = delay;
		tween.style = style;
		// A null curve keeps the tween's existing animationCurve.
		if (curve != null)
		{
			tween.animationCurve = curve;
		}

		// Clearing first stops callbacks added by an earlier call on a reused tween from firing
		// again.
		tween.onFinished.Clear();
		if (onFinished != null)
		{
			tween.onFinished.Add(onFinished);
		}
		return tween;
	}

	private static void Play(UITweener tween)
	{
		// The reset puts a finished or half-played tween back to its start, so PlayForward runs
		// the whole span again.
		tween.ResetToBeginning();
		tween.PlayForward();
	}
}

namespace TweenerStep
{
	public enum TweenType
	{
		Position,
		Position_Target,
		Rotation,
		Scale,
		Alpha,
		Color,
		Sprite,
	}
}

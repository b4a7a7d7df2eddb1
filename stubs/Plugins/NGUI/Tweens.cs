// Small working version of NGUI's tweens and typewriter, written for this project: they advance with the frame loop and run onFinished when done.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public bool steeperCurves;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] bool mStarted;
	[NonSerialized] float mStartTime;
	[NonSerialized] float mFactor;
	[NonSerialized] float mDirection = 1f;

	float Step
	{
		get { return duration > 0f ? 1f / duration : 1000f; }
	}

	void Start()
	{
		if (!mStarted)
		{
			Advance();
		}
	}

	void Update()
	{
		Advance();
	}

	// One frame of the tween: waits out the delay, moves the factor, wraps it by style, samples, and finishes a one-shot.
	void Advance()
	{
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
			delta = 0f;
		}
		if (time < mStartTime)
		{
			return;
		}
		mFactor += duration > 0f ? mDirection * Step * delta : mDirection;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= (float)System.Math.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)System.Math.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)System.Math.Floor(mFactor);
				mDirection = -mDirection;
			}
		}
		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finished();
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	// Runs onFinished; one-shot delegates go, others stay (after any that a callback added).
	void Finished()
	{
		// A tween that finishes from inside another tween's onFinished skips its own callbacks
		// here; NGUI saves the current tweener, runs the callbacks and then restores it.
		if (current != null)
		{
			return;
		}
		current = this;
		try
		{
			List<EventDelegate> running = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(running);
			foreach (EventDelegate ed in running)
			{
				if (ed != null && !ed.oneShot)
				{
					EventDelegate.Add(onFinished, ed, false);
				}
			}
		}
		finally
		{
			current = null;
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				if (steeperCurves)
				{
					val *= val;
				}
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				if (steeperCurves)
				{
					val = 1f - (1f - val) * (1f - val);
				}
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = 1f - Bounce(1f - val);
				break;
			case Method.BounceOut:
				val = Bounce(val);
				break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	// Standard bounce easing: falls to 1 with three shrinking rebounds.
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Advance();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Finds (or adds) a T on go and sets it to play once from its present value over duration.
	public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UITweener
	{
		T comp = null;
		foreach (T t in go.GetComponents<T>())
		{
			if (t.tweenGroup == 0)
			{
				comp = t;
				break;
			}
		}
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.delay = delay;
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
			{
				transform.position = value;
			}
			else
			{
				transform.localPosition = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public bool updateTable;
	UITable mTable;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(transform);
			}
			if (mTable != null)
			{
				mTable.repositionNow = true;
			}
		}
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		return Finish(comp, duration);
	}
}

// Tweens the alpha of the widget or panel on the same object (or a value of its own when there is none).
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	[NonSerialized] float mAlpha = 1f;

	/// <summary>
	/// Only a UIRect on this object is used; NGUI's TweenAlpha also falls back to a SpriteRenderer,
	/// a renderer's material or a UIRect among the children.
	/// </summary>
	UIRect Target
	{
		get
		{
			UIRect[] rects = GetComponents<UIRect>();
			return rects.Length > 0 ? rects[0] : null;
		}
	}

	public float value
	{
		get
		{
			UIRect r = Target;
			return r != null ? r.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			UIRect r = Target;
			if (r != null)
			{
				r.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp, duration);
	}
}

// Tweens the colour of the widget on the same object (or a value of its own when there is none).
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	[NonSerialized] Color mColor = Color.white;

	/// <summary>
	/// Only a UIWidget on this object is used; NGUI's TweenColor also drives a SpriteRenderer, a
	/// light or a renderer's material.
	/// </summary>
	UIWidget Target
	{
		get
		{
			UIWidget[] widgets = GetComponents<UIWidget>();
			return widgets.Length > 0 ? widgets[0] : null;
		}
	}

	public Color value
	{
		get
		{
			UIWidget w = Target;
			return w != null ? w.color : mColor;
		}
		set
		{
			mColor = value;
			UIWidget w = Target;
			if (w != null)
			{
				w.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return Finish(comp, duration);
	}
}

// Reveals the text of the label on the same object a few characters per second, then runs onFinished.
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[NonSerialized] string mFullText = "";
	[NonSerialized] float mShown;
	[NonSerialized] bool mActive;
	[NonSerialized] bool mReset = true;

	public bool isActive
	{
		get { return mActive; }
	}

	UILabel Label
	{
		get
		{
			UILabel[] labels = GetComponents<UILabel>();
			return labels.Length > 0 ? labels[0] : null;
		}
	}

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	public void ResetToBeginning()
	{
		mReset = true;
		mActive = true;
		Restart();
	}

	void Restart()
	{
		UILabel label = Label;
		mFullText = label != null ? label.text : "";
		mShown = 0f;
		mReset = false;
		if (label != null)
		{
			label.text = "";
		}
	}

	void Update()
	{
		if (!mActive)
		{
			return;
		}
		if (mReset)
		{
			Restart();
		}
		// Characters arrive at a steady rate; NGUI's typewriter also pauses after periods and line
		// breaks and can fade characters in.
		mShown += Mathf.Max(1, charsPerSecond) * RealTime.deltaTime;
		int count = Mathf.Min(mFullText.Length, Mathf.FloorToInt(mShown));
		UILabel label = Label;
		if (label != null)
		{
			// Cuts the raw string, so an NGUI colour or other markup tag can show half typed;
			// NGUI's typewriter skips whole tags.
			label.text = mFullText.Substring(0, count);
		}
		if (count >= mFullText.Length)
		{
			Done();
		}
	}

	// Shows the whole text at once.
	public void Finish()
	{
		if (!mActive)
		{
			return;
		}
		if (mReset)
		{
			Restart();
		}
		UILabel label = Label;
		if (label != null)
		{
			label.text = mFullText;
		}
		Done();
	}

	void Done()
	{
		mActive = false;
		EventDelegate.Execute(onFinished);
	}
}

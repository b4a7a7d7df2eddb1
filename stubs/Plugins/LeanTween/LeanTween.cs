// Small working version of LeanTween written for this project: tweens advance each frame from a hidden driver object and apply their values.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInQuad,
	easeInCubic,
	easeOutCubic,
	easeInQuart,
	easeInQuint,
	easeOutQuint,
	easeInOutQuint,
	easeInSine,
	easeInOutExpo,
	easeInBack,
	easeOutBack,
	easeInOutBack,
	easeOutElastic,
	easeOutBounce,
	easeInOutBounce,
	easeShake,
	animationCurve
}

// One tween: what it drives, from/to values, timing, easing, loops and callbacks. The set* calls return it for chaining.
public class LTDescr
{
	internal enum Kind
	{
		Move,
		MoveLocal,
		Scale,
		Rotate,
		RotateLocal,
		RotateAround,
		RotateAroundLocal,
		Value,
		DelayedCall
	}

	internal GameObject target;
	internal bool hasTarget;
	internal Kind kind;
	internal int axis = -1;			// -1: the whole vector; 0, 1, 2: only x, y or z moves
	internal int valueSize;			// 1: float, 3: Vector3, 4: Color
	internal Vector3 from;
	internal Vector3 to;
	internal Color fromColor;
	internal Color toColor;
	internal Transform toTransform;
	internal Vector3 rotateAxis;
	internal Quaternion startRotation;
	internal float time;
	internal float delay;
	internal float passed;
	internal bool started;
	internal bool ignoreTimeScale;
	internal bool backwards;
	internal enum Loop
	{
		Once,
		Clamp,
		PingPong
	}

	internal LeanTweenType ease = LeanTweenType.linear;
	internal Loop loopType = Loop.Once;
	internal int loopCount;
	internal Action onComplete;
	internal Action<float> onUpdateFloat;
	internal Action<Vector3> onUpdateVector3;
	internal Action<Color> onUpdateColor;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
	{
		ignoreTimeScale = useUnScaledTime;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Color> onUpdate)
	{
		onUpdateColor = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null)
	{
		onUpdateVector3 = onUpdate;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		return setLoopPingPong(-1);
	}

	// loops: how many times it goes there and back; -1 or 0 repeats for ever.
	public LTDescr setLoopPingPong(int loops)
	{
		loopType = Loop.PingPong;
		loopCount = loops > 0 ? loops * 2 : -1;
		return this;
	}

	public LTDescr setLoopClamp()
	{
		loopType = Loop.Clamp;
		if (loopCount == 0)
		{
			loopCount = -1;
		}
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		loopCount = repeat;
		if (loopType == Loop.Once && repeat != 1)
		{
			loopType = Loop.Clamp;
		}
		return this;
	}

	public LTDescr setTo(Vector3 to)
	{
		this.to = to;
		return this;
	}

	// Reads the starting values when the tween begins (after its delay), as LeanTween does.
	internal void Begin()
	{
		started = true;
		Transform trans = hasTarget ? target.transform : null;
		switch (kind)
		{
			case Kind.Move: from = trans.position; break;
			case Kind.MoveLocal: from = trans.localPosition; break;
			case Kind.Scale: from = trans.localScale; break;
			case Kind.Rotate: from = trans.eulerAngles; break;
			case Kind.RotateLocal: from = trans.localEulerAngles; break;
			case Kind.RotateAround: startRotation = trans.rotation; break;
			case Kind.RotateAroundLocal: startRotation = trans.localRotation; break;
		}
		if (axis >= 0)
		{
			to = new Vector3(axis == 0 ? to.x : from.x, axis == 1 ? to.y : from.y, axis == 2 ? to.z : from.z);
		}
		if (kind == Kind.Rotate || kind == Kind.RotateLocal)
		{
			to = new Vector3(NearAngle(from.x, to.x), NearAngle(from.y, to.y), NearAngle(from.z, to.z));
		}
	}

	// The goal angle nearest to the start, so that a rotation takes the short way round.
	private static float NearAngle(float from, float to)
	{
		float delta = (to - from) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		return from + delta;
	}

	// Moves the tween on by dt seconds; returns true when it has finished.
	internal bool Advance(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return false;
			}
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			Begin();
		}
		passed += dt;
		bool legDone = time <= 0f || passed >= time;
		float ratio = legDone ? 1f : passed / time;
		Apply(Ease(backwards ? 1f - ratio : ratio));
		if (!legDone)
		{
			return false;
		}
		if (loopType == Loop.Once || loopCount == 1 || time <= 0f)
		{
			return true;
		}
		if (loopCount > 0)
		{
			loopCount--;
		}
		passed = 0f;
		if (loopType == Loop.PingPong)
		{
			backwards = !backwards;
		}
		return false;
	}

	private void Apply(float t)
	{
		if (kind == Kind.DelayedCall)
		{
			return;
		}
		if (kind == Kind.Value && valueSize == 4)
		{
			Color c = new Color(Lerp(fromColor.r, toColor.r, t), Lerp(fromColor.g, toColor.g, t), Lerp(fromColor.b, toColor.b, t), Lerp(fromColor.a, toColor.a, t));
			if (onUpdateColor != null) onUpdateColor(c);
			return;
		}
		if (toTransform != null)
		{
			to = toTransform.position;
		}
		Vector3 v = new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
		Transform trans = hasTarget ? target.transform : null;
		if (axis >= 0)
		{
			// a one-axis tween leaves the other axes to whoever else moves them
			Vector3 now = kind == Kind.Move ? trans.position : kind == Kind.MoveLocal ? trans.localPosition : kind == Kind.Rotate ? trans.eulerAngles : trans.localScale;
			v = new Vector3(axis == 0 ? v.x : now.x, axis == 1 ? v.y : now.y, axis == 2 ? v.z : now.z);
		}
		switch (kind)
		{
			case Kind.Move: trans.position = v; break;
			case Kind.MoveLocal: trans.localPosition = v; break;
			case Kind.Scale: trans.localScale = v; break;
			case Kind.Rotate: trans.eulerAngles = v; break;
			case Kind.RotateLocal: trans.localEulerAngles = v; break;
			case Kind.RotateAround: trans.rotation = Quaternion.AngleAxis(v.x, rotateAxis) * startRotation; break;
			case Kind.RotateAroundLocal: trans.localRotation = startRotation * Quaternion.AngleAxis(v.x, rotateAxis); break;
		}
		if (valueSize == 1 || kind == Kind.RotateAround || kind == Kind.RotateAroundLocal)
		{
			if (onUpdateFloat != null) onUpdateFloat(v.x);
		}
		else if (onUpdateVector3 != null)
		{
			onUpdateVector3(v);
		}
	}

	private static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	private float Ease(float t)
	{
		const float back = 1.70158f;
		const float pi = (float)Math.PI;
		switch (ease)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - Pow(1f - t, 3);
			case LeanTweenType.easeInQuart: return Pow(t, 4);
			case LeanTweenType.easeInQuint: return Pow(t, 5);
			case LeanTweenType.easeOutQuint: return 1f - Pow(1f - t, 5);
			case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(2f - 2f * t, 5) / 2f;
			case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * pi / 2f);
			case LeanTweenType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
			case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
			case LeanTweenType.easeOutBack: return 1f + (back + 1f) * Pow(t - 1f, 3) + back * Pow(t - 1f, 2);
			case LeanTweenType.easeInOutBack:
				const float back2 = back * 1.525f;
				return t < 0.5f ? Pow(2f * t, 2) * ((back2 + 1f) * 2f * t - back2) / 2f : (Pow(2f * t - 2f, 2) * ((back2 + 1f) * (2f * t - 2f) + back2) + 2f) / 2f;
			case LeanTweenType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			case LeanTweenType.easeOutBounce: return Bounce(t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
			case LeanTweenType.easeShake: return (float)Math.Sin(t * 4f * pi) * (1f - t);
			default: return t;
		}
	}

	private static float Pow(float x, int n)
	{
		return (float)Math.Pow(x, n);
	}

	private static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}

public class LeanTween
{
	private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	private static LeanTweenDriver s_driver;

	public static void init()
	{
		init(400);
	}

	/// <summary>
	/// maxSimultaneousTweens is ignored and the list grows without limit, whereas LeanTween itself
	/// allocates that many tween slots and reports an error once they are all in use.
	/// </summary>
	public static void init(int maxSimultaneousTweens)
	{
		if (s_driver == null)
		{
			if (!ReferenceEquals(s_driver, null))
			{
				// the engine was reset and took the driver with it: tweens from before belong to objects that are gone
				s_tweens.Clear();
			}
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_driver = go.AddComponent<LeanTweenDriver>();
		}
	}

	/// <summary>
	/// This only empties the list and keeps the hidden driver object, whereas LeanTween's reset
	/// also destroys its hidden object.
	/// </summary>
	public static void reset()
	{
		s_tweens.Clear();
	}

	public static void cancelAll()
	{
		s_tweens.Clear();
	}

	public static void cancel(GameObject gameObject)
	{
		s_tweens.RemoveAll(t => t.hasTarget && t.target == gameObject);
	}

	public static bool isTweening(GameObject gameObject)
	{
		return s_tweens.Exists(t => t.hasTarget && t.target == gameObject);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Move, to, time); }

	public static LTDescr move(GameObject gameObject, Transform to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Move, to.position, time);
		tween.toTransform = to;
		return tween;
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.Move, new Vector3(0f, to, 0f), time, 1); }
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocal, to, time); }
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocal, new Vector3(to, 0f, 0f), time, 0); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocal, new Vector3(0f, to, 0f), time, 1); }
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Scale, to, time); }
	public static LTDescr rotateX(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.Rotate, new Vector3(to, 0f, 0f), time, 0); }
	public static LTDescr rotateY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.Rotate, new Vector3(0f, to, 0f), time, 1); }
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.RotateLocal, to, time); }

	public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.RotateAround, new Vector3(add, 0f, 0f), time);
		tween.rotateAxis = axis;
		return tween;
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.RotateAroundLocal, new Vector3(add, 0f, 0f), time);
		tween.rotateAxis = axis;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time);
		tween.from = new Vector3(from, 0f, 0f);
		tween.valueSize = 1;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Value, to, time);
		tween.from = from;
		tween.valueSize = 3;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.Value, Vector3.zero, time);
		tween.fromColor = from;
		tween.toColor = to;
		tween.valueSize = 4;
		return tween;
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		LTDescr tween = Add(null, LTDescr.Kind.DelayedCall, Vector3.zero, delayTime);
		tween.setOnComplete(callback);
		return tween;
	}

	private static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time, int axis = -1)
	{
		init();
		LTDescr tween = new LTDescr();
		tween.target = gameObject;
		tween.hasTarget = gameObject != null;
		tween.kind = kind;
		tween.to = to;
		tween.time = time;
		tween.axis = axis;
		s_tweens.Add(tween);
		return tween;
	}

	// Runs once a frame from the driver: advances every tween, drops those whose object is gone, calls onComplete of finished ones.
	internal static void Update()
	{
		LTDescr[] tweens = s_tweens.ToArray();
		for (int i = 0; i < tweens.Length; i++)
		{
			LTDescr tween = tweens[i];
			if (!s_tweens.Contains(tween))
			{
				continue;
			}
			if (tween.hasTarget && tween.target == null)
			{
				s_tweens.Remove(tween);
				continue;
			}
			if (tween.Advance(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
			{
				s_tweens.Remove(tween);
				if (tween.onComplete != null)
				{
					tween.onComplete();
				}
			}
		}
	}
}

// The hidden object that gives LeanTween its frames.
internal class LeanTweenDriver : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Update();
	}
}

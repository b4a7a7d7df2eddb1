/*
 * Drives an NGUI widget's entry and exit animations from per-effect option blocks (move, fade,
 * scale, set-scale, zoom, rotation), each switched on by its Enable flag. Init runs once, on first
 * enable or on the first play or snap call. It records the resting local position in oriVec3 and
 * pushes the object into its pre-entry pose. MoveIn and MoveOut configure and start one NGUI
 * tweener per enabled effect and schedule an optional by-name callback after a stored delay, while
 * PlayForwardFirstFrame and PlayForwardLastFrame jump straight to the start or end pose without
 * tweening. Stop disables the created tweeners of enabled effects, and MoveInTime and MoveOutTime
 * report how long a full entry or exit lasts.
 */
using UnityEngine;

public class NguiAnim : NguiAnimSystem
{
	/// <summary>
	/// Resting local position, captured by the first Init; the move-in tween returns to it and
	/// PlayForwardLastFrame snaps back to it.
	/// </summary>
	public Vector3 oriVec3;

	public nMoveIn nGUIMoveIn;
	public nMoveOut nGUIMoveOut;
	public nFadeIn nGUIFadeIn;
	public nFadeOut nGUIFadeOut;

	public nScaleIn nGUIScaleIn;
	public nScaleOut nGUIScaleOut;
	public nScaleSetIn nGUIScaleSetIn;
	public nScaleSetOut nGUIScaleSetOut;

	public nZoomIn nGUIZoomIn;
	public nZoomOut nGUIZoomOut;

	public nColorIn nColorIn;

	public nRotationIn nGUIRotationIn;
	public nRotationOut nGUIRotationOut;

	public nPathMove nGUIPathMove;

	/// <summary>
	/// Callbacks scheduled by MoveIn and MoveOut; they are set through set_MovinCallBack and
	/// set_MoveoutCallBack, which also store the matching delays below.
	/// </summary>
	[HideInInspector] public EventDelegate MoveInDelegate;
	[HideInInspector] public EventDelegate MoveOutDelegate;
	/// <summary>
	/// Seconds passed to Invoke before the callback method runs, counted from the MoveIn or MoveOut
	/// call rather than from tween completion.
	/// </summary>
	float moveindelay;
	float moveoutdelay;


	/// <summary>
	/// Guards Init so the resting pose is captured only once; later enables and plays keep the
	/// first oriVec3.
	/// </summary>
	private bool isInit = false;

	void Awake()
	{
	}

	/// <summary>
	/// Running Init here puts the object in its entry start pose as soon as it becomes active.
	/// </summary>
	void OnEnable()
	{
		Init();
	}

	public void Init()
	{
		// Returns at once after the first call; oriVec3 has to be read before any tween moves the
		// object, or the entry would return to a displaced position.
		if (isInit) return;

		oriVec3 = transform.localPosition;
		isInit = true;
		
		// Places the object at the move-in start, where a fromPosition Transform takes priority
		// over the fixed fromPositionVec.
		if (nGUIMoveIn.Enable)
		{
			// A NullReferenceException while reading the start position is caught and ignored, so
			// the scale and fade start states below are still applied.
			try
			{
				if (nGUIMoveIn.fromPosition != null)
				{
					transform.localPosition = nGUIMoveIn.fromPosition.localPosition;
				}
				else
				{
					transform.localPosition = nGUIMoveIn.fromPositionVec;
				}
			}
			catch (System.NullReferenceException)
			{
			}

		}
		
		// Scale-in and zoom-in both grow from zero, so the object starts at zero scale.
		if (nGUIScaleIn.Enable || nGUIZoomIn.Enable)
		{
			transform.localScale = Vector3.zero;
		}
		
		if (nGUIFadeIn.Enable)
		{
			// With zero duration NGUI applies alpha 0 at once instead of animating it.
			TweenAlpha.Begin(gameObject, 0, 0, 0);
		}

		// This runs after the zero-scale step, so when zoom-out is enabled its scale replaces the
		// zero set above.
		if (nGUIZoomOut.Enable)
		{
			transform.localScale = nGUIZoomOut.scale;
		}
	}
	
	/// <summary>
	/// Halts each enabled effect's tweener by disabling the component, leaving the object at
	/// whatever pose it has reached; effects that were never played have a null tween and are
	/// skipped.
	/// </summary>
	public override void Stop()
	{
		base.Stop();

		if (nGUIMoveIn.Enable && nGUIMoveIn.tween != null)
		{
			nGUIMoveIn.tween.enabled = false;
		}
		if (nGUIMoveOut.Enable && nGUIMoveOut.tween != null)
		{
			nGUIMoveOut.tween.enabled = false;
		}
		if (nGUIFadeIn.Enable && nGUIFadeIn.tween != null)
		{
			nGUIFadeIn.tween.enabled = false;
		}
		if (nGUIFadeOut.Enable && nGUIFadeOut.tween != null)
		{
			nGUIFadeOut.tween.enabled = false;
		}
		if (nGUIScaleIn.Enable && nGUIScaleIn.tween != null)
		{
			nGUIScaleIn.tween.enabled = false;
		}
		if (nGUIScaleOut.Enable && nGUIScaleOut.tween != null)
		{
			nGUIScaleOut.tween.enabled = false;
		}
		if (nGUIScaleSetIn.Enable && nGUIScaleSetIn.tween != null)
		{
			nGUIScaleSetIn.tween.enabled = false;
		}
		if (nGUIScaleSetOut.Enable && nGUIScaleSetOut.tween != null)
		{
			nGUIScaleSetOut.tween.enabled = false;
		}
		if (nGUIZoomIn.Enable && nGUIZoomIn.tween != null)
		{
			nGUIZoomIn.tween.enabled = false;
		}
		if (nGUIZoomOut.Enable && nGUIZoomOut.tween != null)
		{
			nGUIZoomOut.tween.enabled = false;
		}
		if (nGUIRotationIn.Enable && nGUIRotationIn.tween != null)
		{
			nGUIRotationIn.tween.enabled = false;
		}
		if (nGUIRotationOut.Enable && nGUIRotationOut.tween != null)
		{
			nGUIRotationOut.tween.enabled = false;
		}
	}
	
	public override void PlayForward()
	{
		// Init comes first so oriVec3 is captured before MoveIn aims its position tween at it.
		Init();

		MoveIn();
	}
	
	public override void PlayReverse()
	{
		// Init ensures oriVec3 and the start pose exist even when the first call is an exit.
		Init();

		MoveOut();
	}
	
	public override void Release()
	{
	}

	/// <summary>
	/// Show the Component to hidden position.
	/// </summary>
	public override void PlayForwardFirstFrame()
	{
		// Jumps to the pose the entry animation starts from, with no tweens involved.
		Init();

		if (nGUIMoveIn.Enable)
		{
			Vector3 position = Vector3.zero;
			if (nGUIMoveIn.fromPosition != null)
			{
				position = nGUIMoveIn.fromPosition.localPosition;
			}
			else
			{
				position = nGUIMoveIn.fromPositionVec;
			}

			gameObject.transform.localPosition = position;
		}
		
		if (nGUIFadeIn.Enable)
		{
			UIRect rect = GetComponent<UIRect>();
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			Material material = null;
			// The alpha target is searched in order: a UIRect on this object, then a
			// SpriteRenderer, then the Renderer's material, and only when no material was found,
			// the first UIRect among the children.
			if(rect==null && sr==null)
			{
				Renderer rend = GetComponent<Renderer>();
				if(rend!=null)
				{
					material = rend.material;
				}
				if (material == null)
				{
					rect = GetComponentInChildren<UIRect>();
				}
			}

			if (rect != null)
			{
				rect.alpha = 0;
			}
			else if (sr != null)
			{
				Color color = sr.color;
				color.a = 0;
				sr.color = color;
			}
			else if(material!=null)
			{
				var color = material.color;
				color.a = 0;
				material.color = color;
			}
		}
		
		if (nGUIScaleIn.Enable)
		{
			transform.localScale = Vector3.zero;
		}
		// If both scale-in and set-scale-in are enabled, the set-scale start value replaces the
		// zero set just above.
		if (nGUIScaleSetIn.Enable)
		{
			transform.localScale = nGUIScaleSetIn.scale;
		}
		
		if (nGUIZoomIn.Enable)
		{
		}
		
		if (nGUIRotationIn.Enable)
		{
		}

		SetState(false);
	}
	
	/// <summary>
	/// Show the Component to original position.
	/// </summary>
	public override void PlayForwardLastFrame()
	{
		// Jumps to the pose the entry ends on, mirroring PlayForwardFirstFrame.
		Init();

		if (nGUIMoveIn.Enable)
		{
			gameObject.transform.localPosition = oriVec3;
		}
		
		// Uses the same alpha-target search as PlayForwardFirstFrame, but writes the entry's final
		// alpha instead of 0.
		if (nGUIFadeIn.Enable)
		{
			UIRect rect = GetComponent<UIRect>();
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			Material material = null;
			if(rect==null && sr==null)
			{
				Renderer rend = GetComponent<Renderer>();
				if(rend !=null)
				{
					material = rend.material;
				}
				if (material == null)
				{
					rect = GetComponentInChildren<UIRect>();
				}
			}
			
			if (rect != null)
			{
				rect.alpha = nGUIFadeIn.Alpha;
			}
			else if (sr != null)
			{
				Color color = sr.color;
				color.a = nGUIFadeIn.Alpha;
				sr.color = color;
			}
			else if(material!=null)
			{
				var color = material.color;
				color.a = nGUIFadeIn.Alpha;
				material.color = color;
			}
		}
		
		if (nGUIScaleIn.Enable)
		{
			transform.localScale = Vector3.one;
		}
		if (nGUIScaleSetIn.Enable)
		{
			transform.localScale = Vector3.one;
		}		
		
		// Zoom-in is checked after the scale steps, so its scale replaces Vector3.one when several
		// scale effects are enabled.
		if (nGUIZoomIn.Enable)
		{
			transform.localScale = nGUIZoomIn.scale;
		}
		
		if (nGUIRotationIn.Enable)
		{
			// The end rotation is about Z only, the same target RotationIn tweens to.
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, nGUIRotationIn.radian));
		}
		
		SetState(true);
	}
	
	public override void MoveIn()
	{
		//position
		if (nGUIMoveIn.Enable)
		{
			// Begin only adds or resets the TweenPosition; the zero end point it is given is
			// replaced by the from/to values right after, so the tween ends at oriVec3.
			nGUIMoveIn.tween = TweenPosition.Begin(gameObject, 1, Vector3.zero);
			if (nGUIMoveIn.fromPosition != null)
			{
				nGUIMoveIn.tween.from = nGUIMoveIn.fromPosition.localPosition;
			}
			else
			{
				nGUIMoveIn.tween.from = nGUIMoveIn.fromPositionVec;
			}
			nGUIMoveIn.tween.to = oriVec3;
			nGUIMoveIn.tween.animationCurve = nGUIMoveIn.curve;
			nGUIMoveIn.tween.duration = nGUIMoveIn.Time;
			nGUIMoveIn.tween.delay = nGUIMoveIn.Delay;
			nGUIMoveIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIMoveIn.tween.PlayForward();
		}
		
		// All other entry effects start in the same call and run in parallel, each with its own
		// delay. ScaleIn, ScaleSetIn and ZoomIn all obtain TweenScale through UITweener.Begin on
		// this object, so when more than one is enabled, the settings of the later call are the
		// ones that play.
		FadeIn();
		ScaleIn();
		ScaleSetIn();
		ZoomIn();
		RotationIn();
		
		MovePathPlay();
		
		SetState(true);				
		
		if (MoveInDelegate != null && MoveInDelegate.target != null)
		{			
			// Unity's Invoke runs the method by name on the target moveindelay seconds after this
			// call, independent of the tweens; for example, a 0.5 delay fires 0.5 s after MoveIn
			// even if the tweens last 2 s.
			MoveInDelegate.target.Invoke(MoveInDelegate.methodName, moveindelay);			
		}		
	}
	
	public override void MoveOut()
	{
		//position
		if (nGUIMoveOut.Enable)
		{
			// The exit position tween runs from the current position to the option's fromPosition
			// (or fromPositionVec), which serves here as the destination.
			nGUIMoveOut.tween = UITweener.Begin<TweenPosition>(gameObject, 1);
			nGUIMoveOut.tween.from = transform.localPosition;
			if (nGUIMoveOut.fromPosition != null)
			{
				nGUIMoveOut.tween.to = nGUIMoveOut.fromPosition.localPosition;
			}
			else
			{
				nGUIMoveOut.tween.to = nGUIMoveOut.fromPositionVec;
			}
			nGUIMoveOut.tween.steeperCurves = true;
			nGUIMoveOut.tween.animationCurve = nGUIMoveOut.curve;
			nGUIMoveOut.tween.duration = nGUIMoveOut.Time;
			nGUIMoveOut.tween.delay = nGUIMoveOut.Delay;
			nGUIMoveOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIMoveOut.tween.PlayForward();
		}
		
		// Exit effects also start together; as in the entry, the scale-type exits share one
		// TweenScale, so the last enabled one configured is the one that plays.
		FadeOut();
		ScaleOut();
		ScaleSetOut();
		ZoomOut();
		RotationOut();
		
		SetState(false);	
		
		if (MoveOutDelegate != null && MoveOutDelegate.target != null)
		{			
			// Uses the same by-name scheduling as MoveIn, with moveoutdelay.
			MoveOutDelegate.target.Invoke(MoveOutDelegate.methodName, moveoutdelay);			
		}		
	}
	
	protected override void FadeIn()
	{
		if (nGUIFadeIn.Enable)
		{
			nGUIFadeIn.tween = UITweener.Begin<TweenAlpha>(transform.gameObject, 1);
			// The fade always starts from 0 and rises to nGUIFadeIn.Alpha, whatever the current
			// alpha is.
			nGUIFadeIn.tween.from = 0;
			nGUIFadeIn.tween.to = nGUIFadeIn.Alpha;
			nGUIFadeIn.tween.animationCurve = nGUIFadeIn.curve;
			nGUIFadeIn.tween.duration = nGUIFadeIn.Time;
			nGUIFadeIn.tween.delay = nGUIFadeIn.Delay;
			nGUIFadeIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIFadeIn.tween.PlayForward();
			
			SetState(true);	
		}
	}
	
	protected override void FadeOut()
	{
		if (nGUIFadeOut.Enable)
		{
			nGUIFadeOut.tween = UITweener.Begin<TweenAlpha>(transform.gameObject, 1);
			// The fade starts from the fade-in target rather than the current alpha: with
			// FadeIn.Alpha 0.8 and FadeOut.Alpha 0 it runs from 0.8 to 0. FadeIn and FadeOut also
			// share one TweenAlpha component.
			nGUIFadeOut.tween.from = nGUIFadeIn.Alpha;
			nGUIFadeOut.tween.to = nGUIFadeOut.Alpha;
			nGUIFadeOut.tween.animationCurve = nGUIFadeOut.curve;
			nGUIFadeOut.tween.duration = nGUIFadeOut.Time;
			nGUIFadeOut.tween.delay = nGUIFadeOut.Delay;
			nGUIFadeOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIFadeOut.tween.PlayForward();
			
			SetState(false);	
		}
	}
	
	protected override void ScaleIn()
	{
		if (nGUIScaleIn.Enable)
		{
			// Scale is set to zero before the tween starts, so the object stays invisible during
			// the delay instead of showing its old scale.
			transform.localScale = Vector3.zero;
			nGUIScaleIn.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			nGUIScaleIn.tween.from = Vector3.zero;
			nGUIScaleIn.tween.to = Vector3.one;
			nGUIScaleIn.tween.animationCurve = nGUIScaleIn.curve;
			nGUIScaleIn.tween.duration = nGUIScaleIn.Time;
			nGUIScaleIn.tween.delay = nGUIScaleIn.Delay;
			nGUIScaleIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIScaleIn.tween.PlayForward();
			
			SetState(true);	
		}
	}
	
	protected override void ScaleOut()
	{
		if (nGUIScaleOut.Enable)
		{
			nGUIScaleOut.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			// Shrinks from the current scale, so an exit started mid-entry begins where the entry
			// stopped.
			nGUIScaleOut.tween.from = transform.localScale;
			nGUIScaleOut.tween.to = Vector3.zero;
			nGUIScaleOut.tween.animationCurve = nGUIScaleOut.curve;
			nGUIScaleOut.tween.duration = nGUIScaleOut.Time;
			nGUIScaleOut.tween.delay = nGUIScaleOut.Delay;
			nGUIScaleOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIScaleOut.tween.PlayForward();
			
			SetState(false);	
		}
	}
	
	protected override void ScaleSetIn()
	{
		if (nGUIScaleSetIn.Enable)
		{
			nGUIScaleSetIn.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			// Grows from the configured scale up to Vector3.one.
			nGUIScaleSetIn.tween.from = nGUIScaleSetIn.scale;
			nGUIScaleSetIn.tween.to = Vector3.one;
			nGUIScaleSetIn.tween.animationCurve = nGUIScaleSetIn.curve;
			nGUIScaleSetIn.tween.duration = nGUIScaleSetIn.Time;
			nGUIScaleSetIn.tween.delay = nGUIScaleSetIn.Delay;
			nGUIScaleSetIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIScaleSetIn.tween.PlayForward();
			
			SetState(true);	
		}
	}
	
	protected override void ScaleSetOut()
	{
		if (nGUIScaleSetOut.Enable)
		{
			nGUIScaleSetOut.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			nGUIScaleSetOut.tween.from = transform.localScale;
			nGUIScaleSetOut.tween.to = nGUIScaleSetOut.scale;
			nGUIScaleSetOut.tween.animationCurve = nGUIScaleSetOut.curve;
			nGUIScaleSetOut.tween.duration = nGUIScaleSetOut.Time;
			nGUIScaleSetOut.tween.delay = nGUIScaleSetOut.Delay;
			nGUIScaleSetOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIScaleSetOut.tween.PlayForward();
			
			SetState(false);	
		}
	}
	
	protected override void ZoomIn()
	{
		if (nGUIZoomIn.Enable)
		{
			nGUIZoomIn.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			// Starts from the current scale, which after Init is zero unless zoom-out's scale was
			// applied there.
			nGUIZoomIn.tween.from = transform.localScale;
			nGUIZoomIn.tween.to = nGUIZoomIn.scale;
			nGUIZoomIn.tween.animationCurve = nGUIZoomIn.curve;
			nGUIZoomIn.tween.duration = nGUIZoomIn.Time;
			nGUIZoomIn.tween.delay = nGUIZoomIn.Delay;
			nGUIZoomIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIZoomIn.tween.PlayForward();
			
			SetState(true);	
		}
	}
	
	protected override void ZoomOut()
	{
		if (nGUIZoomOut.Enable)
		{
			nGUIZoomOut.tween = UITweener.Begin<TweenScale>(transform.gameObject, 1);
			// Tweens to nGUIZoomOut.scale, the same value Init sets as the starting scale.
			nGUIZoomOut.tween.from = transform.localScale;
			nGUIZoomOut.tween.to = nGUIZoomOut.scale;
			nGUIZoomOut.tween.animationCurve = nGUIZoomOut.curve;
			nGUIZoomOut.tween.duration = nGUIZoomOut.Time;
			nGUIZoomOut.tween.delay = nGUIZoomOut.Delay;
			nGUIZoomOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIZoomOut.tween.PlayForward();
			
			SetState(false);	
		}
	}
	
	protected override void RotationIn()
	{
		if (nGUIRotationIn.Enable)
		{
			nGUIRotationIn.tween = UITweener.Begin<TweenRotation>(transform.gameObject, 1);
			// Starts from the Euler angles of transform.rotation and turns to a Z-only angle of
			// nGUIRotationIn.radian.
			nGUIRotationIn.tween.from = transform.rotation.eulerAngles;
			nGUIRotationIn.tween.to = new Vector3(0, 0, nGUIRotationIn.radian);
			nGUIRotationIn.tween.animationCurve = nGUIRotationIn.curve;
			nGUIRotationIn.tween.duration = nGUIRotationIn.Time;
			nGUIRotationIn.tween.delay = nGUIRotationIn.Delay;
			nGUIRotationIn.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIRotationIn.tween.PlayForward();
			
			SetState(true);	
		}
	}
	
	protected override void RotationOut()
	{
		if (nGUIRotationOut.Enable)
		{
			nGUIRotationOut.tween = UITweener.Begin<TweenRotation>(transform.gameObject, 1);
			nGUIRotationOut.tween.from = transform.rotation.eulerAngles;
			// The target is built by VVector3.GetVec3 from the exit's radian on Z, in the same way
			// as RotationIn.
			nGUIRotationOut.tween.to = VVector3.GetVec3(0, 0, nGUIRotationOut.radian);
			
			nGUIRotationOut.tween.animationCurve = nGUIRotationOut.curve;
			nGUIRotationOut.tween.duration = nGUIRotationOut.Time;
			nGUIRotationOut.tween.delay = nGUIRotationOut.Delay;
			nGUIRotationOut.tween.ignoreTimeScale = IgnoreTimeScale;
			nGUIRotationOut.tween.PlayForward();
			
			SetState(false);	
		}
	}
	
	protected override void MovePathPlay()
	{
		//Not use in nguiAnim
	}

	public void set_MovinCallBack(float delay, EventDelegate customcallback)
	{
		MoveInDelegate = null;

		// Stores the callback and delay that MoveIn schedules; this replaces the previous callback
		// but does not cancel an Invoke that is already pending.
		MoveInDelegate = customcallback;
		moveindelay = delay;
	}

	public void clear_MoveinCallBack()
	{
		if( MoveInDelegate != null && MoveInDelegate.target != null)
			MoveInDelegate.target.CancelInvoke();

		MoveInDelegate = null;
	}

	public void set_MoveoutCallBack(float delay, EventDelegate customcallback)
	{
		MoveOutDelegate = null;

		MoveOutDelegate = customcallback;
		moveoutdelay = delay;
	}
	
	public void clear_MoveoutCallBack()
	{
		if( MoveOutDelegate != null && MoveOutDelegate.target != null)
			MoveOutDelegate.target.CancelInvoke();

		MoveOutDelegate = null;
	}

	//입장 재생 시간
	public override float MoveInTime()
	{
		// The entry length is the latest end among the enabled entry effects, each ending at Delay
		// + Time; for example, move-in 0.2 + 0.5 = 0.7 and fade-in 0 + 1 = 1 give 1. The result is
		// 0 when none is enabled.
		float totalTime = 0f;
		
		if (nGUIMoveIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIMoveIn.Delay + nGUIMoveIn.Time);
		}
		if (nGUIFadeIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIFadeIn.Delay + nGUIFadeIn.Time);
		}
		if (nGUIScaleIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIScaleIn.Delay + nGUIScaleIn.Time);
		}
		if (nGUIScaleSetIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIScaleSetIn.Delay + nGUIScaleSetIn.Time);
		}
		if (nGUIZoomIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIZoomIn.Delay + nGUIZoomIn.Time);
		}
		if (nGUIRotationIn.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIRotationIn.Delay + nGUIRotationIn.Time);
		}

		return totalTime;
	}

	public override float MoveOutTime()
	{
		// Takes the same maximum of Delay + Time over the enabled exit effects.
		float totalTime = 0f;
		
		if (nGUIMoveOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIMoveOut.Delay + nGUIMoveOut.Time);
		}
		if (nGUIFadeOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIFadeOut.Delay + nGUIFadeOut.Time);
		}
		if (nGUIScaleOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIScaleOut.Delay + nGUIScaleOut.Time);
		}
		if (nGUIScaleSetOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIScaleSetOut.Delay + nGUIScaleSetOut.Time);
		}
		if (nGUIZoomOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIZoomOut.Delay + nGUIZoomOut.Time);
		}
		if (nGUIRotationOut.Enable)
		{
			totalTime = Mathf.Max(totalTime, nGUIRotationOut.Delay + nGUIRotationOut.Time);
		}
		
		return totalTime;
	}

	void OnDestroy()
	{
		// Drops the callback references when the component is destroyed.
		MoveInDelegate = null;
		MoveOutDelegate = null;
	}
}

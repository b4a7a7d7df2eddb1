/*
 * Plays looping NGUI tweens (scale, side-to-side and up-down position, alpha, rotation, color) on
 * this object, each enabled by its own option block. Play configures one tweener per enabled loop,
 * either from Start when IsStart is set or when called directly. Every loop except rotation uses
 * ping-pong style, so it swings back and forth between its from and to values; rotation takes its
 * style from its options. Stop and waitRotation work on the tweens Play created, so Play has to
 * run first.
 */
using UnityEngine;

public class NguiAnimObject : MonoBehaviour {
	[Header("스타트함수에서 호출 여부")]
	public bool IsStart = false;

	public nScaleLoop ScaleLoop;
	public nSideLoop SideLoop;
	public nAlphaLoop AlphaLoop;
	public nUpDownLoop UpDownLoop;
	public nRotationLoop RotationLoop;
	public nColorLoop ColorLoop;


	[HideInInspector] public EventDelegate MoveInDelegate;
	float moveindelay;

	void Start () 
	{
		if (IsStart) Play();
	}
	
	public void Play()
	{
		if (ScaleLoop.Enable)
		{
			// Begin only obtains the tweener; ResetToBeginning and the from/to values below
			// replace the placeholder end value it was given.
			ScaleLoop.tween = TweenScale.Begin(gameObject, 1,Vector3.zero);
			ScaleLoop.tween.ResetToBeginning();
			ScaleLoop.tween.from = ScaleLoop.from;
			ScaleLoop.tween.to = ScaleLoop.to;
			ScaleLoop.tween.duration = ScaleLoop.Time;
			ScaleLoop.tween.delay = ScaleLoop.Delay;
			ScaleLoop.tween.animationCurve = ScaleLoop.curve;
			ScaleLoop.tween.style = UITweener.Style.PingPong;
			ScaleLoop.tween.PlayForward();
		}
		
		if (SideLoop.Enable)
		{
			// SideLoop and UpDownLoop both obtain the one TweenPosition on this object, so if both
			// are enabled, the up-down settings applied later are the ones that run.
			SideLoop.tween = TweenPosition.Begin(gameObject, 1,Vector3.zero);
			SideLoop.tween.ResetToBeginning();
			SideLoop.tween.from = SideLoop.from;
			SideLoop.tween.to = SideLoop.to;
			SideLoop.tween.duration = SideLoop.Time;
			SideLoop.tween.delay = SideLoop.Delay;
			SideLoop.tween.animationCurve = SideLoop.curve;
			SideLoop.tween.style = UITweener.Style.PingPong;
			SideLoop.tween.PlayForward();
		}
		
		if (AlphaLoop.Enable)
		{
			AlphaLoop.tween = TweenAlpha.Begin(gameObject, 1,1,0);
			AlphaLoop.tween.ResetToBeginning();
			AlphaLoop.tween.from = AlphaLoop.from;
			AlphaLoop.tween.to = AlphaLoop.to;
			AlphaLoop.tween.duration = AlphaLoop.Time;
			AlphaLoop.tween.delay = AlphaLoop.Delay;
			AlphaLoop.tween.animationCurve = AlphaLoop.curve;
			AlphaLoop.tween.style = UITweener.Style.PingPong;
			AlphaLoop.tween.PlayForward();
		}
		
		if (UpDownLoop.Enable)
		{
			UpDownLoop.tween = TweenPosition.Begin(gameObject, 1,Vector3.zero);
			UpDownLoop.tween.ResetToBeginning();
			UpDownLoop.tween.from = UpDownLoop.from;
			UpDownLoop.tween.to = UpDownLoop.to;
			UpDownLoop.tween.duration = UpDownLoop.Time;
			UpDownLoop.tween.delay = UpDownLoop.Delay;
			UpDownLoop.tween.animationCurve = UpDownLoop.curve;
			UpDownLoop.tween.style = UITweener.Style.PingPong;
			UpDownLoop.tween.PlayForward();
		}
		
		if (RotationLoop.Enable)
		{
			RotationLoop.tween = TweenRotation.Begin(gameObject, 1,Quaternion.identity);
			RotationLoop.tween.ResetToBeginning();
			RotationLoop.tween.from = RotationLoop.from;
			RotationLoop.tween.to = RotationLoop.to;
			RotationLoop.tween.duration = RotationLoop.Time;
			RotationLoop.tween.delay = RotationLoop.Delay;
			RotationLoop.tween.animationCurve = RotationLoop.curve;
			// Rotation is the only loop whose style comes from its options rather than being fixed
			// to PingPong.
			RotationLoop.tween.style = RotationLoop.style;
			RotationLoop.tween.PlayForward();
		}
		
		if (ColorLoop.Enable)
		{
			ColorLoop.tween = TweenColor.Begin(gameObject, 1, Color.blue);
			ColorLoop.tween.ResetToBeginning();
			ColorLoop.tween.from = ColorLoop.from;
			ColorLoop.tween.to = ColorLoop.to;
			ColorLoop.tween.duration = ColorLoop.Time;
			ColorLoop.tween.delay = ColorLoop.Delay;
			ColorLoop.tween.animationCurve = ColorLoop.curve;
			ColorLoop.tween.style = UITweener.Style.PingPong;
			ColorLoop.tween.PlayForward();
		}

		if (MoveInDelegate.target != null)
		{			
			// Runs the stored callback by method name on its target moveindelay seconds after
			// Play.
			MoveInDelegate.target.Invoke(MoveInDelegate.methodName, moveindelay);
		}		
	}
	
	public void Stop()
	{
		// Returns each listed enabled loop to its start value.
		if (ScaleLoop.Enable)
		{
			ScaleLoop.tween.ResetToBeginning();
		}
		
		if (SideLoop.Enable)
		{
			SideLoop.tween.ResetToBeginning();
		}
		
		if (AlphaLoop.Enable)
		{
			AlphaLoop.tween.ResetToBeginning();
		}
		
		if (UpDownLoop.Enable)
		{
			UpDownLoop.tween.ResetToBeginning();
		}
		
		if (RotationLoop.Enable)
		{
			RotationLoop.tween.ResetToBeginning();
		}
	}

	public void waitRotation()
	{
		RotationLoop.tween.ResetToBeginning();
		// Replays the rotation after a random wait from 0.5 to 3.2 seconds, for example 1.7 s.
		RotationLoop.tween.delay = Random.Range(0.5f, 3.2f);
		RotationLoop.tween.PlayForward();
	}


	public void set_MovinCallBack(float delay, EventDelegate customcallback)
	{
		MoveInDelegate = null;
		
		// Stores the callback and delay that Play schedules.
		MoveInDelegate = customcallback;
		moveindelay = delay;
	}
}

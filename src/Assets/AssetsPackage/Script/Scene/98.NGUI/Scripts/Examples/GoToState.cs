/*
 * Serializable settings for NGUI tween effects. Three scale structs pair a curve, target scale,
 * enable flag, duration and delay with a TweenScale. Two movement structs pair from and to
 * positions with a TweenPosition.
 */
using System;
using UnityEngine;

[Serializable]
public struct nZoomIn
{
	public AnimationCurve curve;
	public Vector3 scale;
	public bool Enable;
	public float Time;
	public float Delay;
	/// <summary>
	/// HideInInspector keeps this public field serialized but hides it from editing in the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public TweenScale tween;
}

[Serializable]
public struct nZoomOut
{
	public AnimationCurve curve;
	public Vector3 scale;
	public bool Enable;
	public float Time;
	public float Delay;
	[HideInInspector]
	public TweenScale tween;
}

[Serializable]
public struct nScaleSetOut
{
	public AnimationCurve curve;
	public Vector3 scale;
	public bool Enable;
	public float Time;
	public float Delay;
	[HideInInspector]
	public TweenScale tween;
}

[Serializable]
public struct nSideLoop
{
	public AnimationCurve curve;
	public bool Enable;
	public Vector3 from;
	public Vector3 to;
	[HideInInspector]
	public Vector3 original;
	public Transform fromPosition;
	public float Time;
	public float Delay;
	[HideInInspector]
	public TweenPosition tween;
}

[Serializable]
public struct nUpDownLoop
{
	public AnimationCurve curve;
	public bool Enable;
	public Vector3 from;
	public Vector3 to;
	public float Time;
	public float Delay;
	[HideInInspector]
	public TweenPosition tween;
}

using UnityEngine;

/// <summary>
/// Simple tween-based script that allows you to tween reference scale between toggle on/off states with a checkmark.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Toggled Scale")]
public class UIToggledScale : MonoBehaviour
{
	public GameObject target;
	public AnimationCurve animationCurve;
	public bool updateTable = false;

	public TweenScale tweenScale;
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public float duration = 1f;

	void Awake ()
	{
		if (target == null)
		{
			target = gameObject;
		}
		// A tween assigned in the inspector is used as is; from, to and duration only configure
		// one created here.
		if (tweenScale == null)
		{
			tweenScale = target.AddComponent<TweenScale>();
			tweenScale.from = from;
			tweenScale.to = to;
			tweenScale.duration = duration;
			tweenScale.animationCurve = animationCurve;
			tweenScale.updateTable = updateTable;
		}

		// Requires a UIToggle on the same object; without one the next line throws.
		UIToggle toggle = GetComponent<UIToggle>();
		EventDelegate.Add(toggle.onChange, Toggle);
	}

	/// <summary>
	/// Play the scale tween for the toggle's current state.
	/// </summary>

	public void Toggle ()
	{
		// Reads UIToggle.current, so this works only when called from a toggle's onChange.
		bool state = UIToggle.current.value;

		if (enabled)
		{
			if (state) tweenScale.PlayForward();
			else tweenScale.PlayReverse();
		}
	}

	private void Set (GameObject go, bool state)
	{
		if (go != null) NGUITools.SetActive(go, state);
	}
}

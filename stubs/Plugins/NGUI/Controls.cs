// Small working version of NGUI's event camera and controls, written for this project: events reach objects through UICamera.Notify and run the controls' EventDelegate lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType
	{
		World_3D,
		UI_3D,
		World_2D,
		UI_2D,
	}

	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	// What NGUI knows about the touch (or mouse button) behind the current event.
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static readonly List<UICamera> list = new List<UICamera>();
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static Vector3 lastWorldPosition = Vector3.zero;
	static GameObject mSelected;
	static bool mNotifying;

	public EventType eventType = EventType.UI_3D;

	internal Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	// Setting it tells the old object OnSelect(false) and the new one OnSelect(true).
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			GameObject old = mSelected;
			mSelected = value;
			if (old != null)
			{
				Notify(old, "OnSelect", false);
			}
			if (value != null)
			{
				Notify(value, "OnSelect", true);
			}
		}
	}

	void OnEnable()
	{
		list.Add(this);
		if (currentCamera == null)
		{
			currentCamera = cachedCamera;
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	// No colliders are hit headless: nothing is under the screen position.
	public static bool Raycast(Vector3 inPos)
	{
		return false;
	}

	// Sends the event to the object (SendMessage, no receiver required), as a touch on it with the left mouse button.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		// Any Notify that arrives while another is still running is dropped here, whereas NGUI
		// lets notifications nest to a limited depth.
		if (mNotifying || go == null || !go.activeInHierarchy)
		{
			return;
		}
		mNotifying = true;
		MouseOrTouch prevTouch = currentTouch;
		int prevID = currentTouchID;
		if (currentTouch == null)
		{
			currentTouch = new MouseOrTouch();
			currentTouch.current = go;
			currentTouch.pressed = go;
			currentTouchID = -1;
		}
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			currentTouch = prevTouch;
			currentTouchID = prevID;
			mNotifying = false;
		}
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public float duration = 0.2f;
	[NonSerialized] protected State mState = State.Normal;
	[NonSerialized] protected bool mInitDone;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	protected virtual void Awake()
	{
		if (!mInitDone)
		{
			OnInit();
		}
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
	}

	/// <summary>
	/// Only the state is recorded: instant is ignored and no colour is tweened on tweenTarget,
	/// whereas NGUI's UIButtonColor tweens the target to the colour of the new state.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		mState = state;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled && mState != State.Disabled)
		{
			SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}
}

public class UIButton : UIButtonColor
{
	static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;
	[NonSerialized] bool mDisabled;

	// Disabled buttons ignore clicks and show their disabled state.
	public bool isEnabled
	{
		get { return enabled && !mDisabled; }
		set
		{
			mDisabled = !value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// The sprite the button shows when idle; setting it updates the target sprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>();
			if (sprite != null && mState == State.Normal)
			{
				sprite.spriteName = value;
			}
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}

/// <summary>
/// These fields are never used, so nothing scales, whereas NGUI's UIButtonScale tweens the target's
/// scale on hover and press.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public float duration = 0.2f;
}

// Sends functionName to the target (or itself) when the chosen event reaches the object.
public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// OnMouseOver and OnMouseOut never send anything in this stub, which has no OnHover handler,
	/// whereas NGUI sends them when the pointer enters or leaves.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send();
		}
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
			Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			Send();
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject go = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
			{
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[NonSerialized] bool mIsActive = true;
	[NonSerialized] bool mStarted;

	// Before Start the value is only remembered (Start applies it and tells onChange);
	// in a group, an option is turned off only by turning on another one.
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value)
			{
				Set(value, true);
			}
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in list)
		{
			if (t != null && t.group == group && t.mIsActive)
			{
				return t;
			}
		}
		return null;
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		if (mStarted)
		{
			return;
		}
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive, true);
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state)
		{
			return;
		}
		if (state && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other != null && other.group == group)
				{
					other.Set(false, notify);
				}
			}
		}
		mIsActive = state;
		if (notify)
		{
			UIToggle prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
		Filename,
	}

	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
	}

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public Validation validation = Validation.None;
	public KeyboardType keyboardType = KeyboardType.Default;
	public bool hideInput;
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	// Setting the text cuts it to characterLimit, shows it on the label and tells onChange.
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit)
			{
				v = v.Substring(0, characterLimit);
			}
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public void UpdateLabel()
	{
		if (label == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(mValue))
		{
			label.text = mDefaultText;
		}
		else
		{
			label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	// 0..1; a change fills the foreground sprite and tells onChange.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			// Only a Filled sprite foreground is updated, whereas NGUI's progress bar also resizes
			// other kinds of foreground widget to the value.
			UIBasicSprite sprite = mFG as UIBasicSprite;
			if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
			{
				sprite.fillAmount = v;
			}
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();

	void OnSelect(bool selected)
	{
		EventDelegate.Execute(selected ? onSelect : onDeselect);
	}
}

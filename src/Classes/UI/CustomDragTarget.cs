/*
 * Moves a target transform (this object's own transform) by pointer drags projected onto a plane,
 * with optional momentum that keeps it sliding after release, optional constraint to the parent
 * panel's bounds, and a zoom factor mapped onto a scale between minSize and maxSize. Input arrives
 * through OnDel_Press, which records the touch and builds the drag plane, and OnDel_Drag, which
 * turns pointer motion into world deltas for Move. Update then spends the built-up momentum
 * through Move each frame while nothing is pressed. Move and the scale setters finish in
 * CheckPosition, which clamps local X/Y to a range that widens with the zoom factor. While a tween
 * started here runs, press, drag and wheel input are ignored until TweenFinished clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomDragTarget : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring
	}

	/// <summary>
	/// Cache filled lazily by m_transTarget with this component's own transform.
	/// </summary>
	private Transform mTargetTrans;

	/// <summary>
	/// None adds no momentum; Momentum constrains to the panel during the drag itself;
	/// MomentumAndSpring waits and constrains on release and in Update.
	/// </summary>
	public CustomDragTarget.DragEffect dragEffect = CustomDragTarget.DragEffect.MomentumAndSpring;

	public float momentumAmount = 35f;

	/// <summary>
	/// Per-axis multiplier applied in the target's local space to each drag delta; a zero component
	/// locks that axis.
	/// </summary>
	[SerializeField]
	protected Vector3 dragScale = new Vector3(1f, 1f, 1f);

	public UIPanel panelRegion;

	public bool checkX;

	public bool checkY;

	/// <summary>
	/// Base clamp range for local X/Y; the range actually used is this times (mScale + 1), so at
	/// full zoom it doubles.
	/// </summary>
	public Vector2 minPos = Vector2.zero;

	public Vector2 maxPos = Vector2.zero;

	private Vector2 m_maxPos = Vector2.zero;

	private Vector2 m_minPos = Vector2.zero;

	public bool restrictWithinPanel;

	public UIRect contentRect;

	/// <summary>
	/// Built at press time; each drag ray is intersected with it to get a world point.
	/// </summary>
	private Plane mPlane;

	/// <summary>
	/// Unrounded world position that Move accumulates deltas into, so rounding the local position
	/// each step does not swallow small deltas; resynced on enable and by CancelMovement.
	/// </summary>
	private Vector3 mTargetPos;

	/// <summary>
	/// Last hit point on mPlane; its difference to the next hit is the drag delta.
	/// </summary>
	private Vector3 mLastPos;

	/// <summary>
	/// World-space velocity built up during a drag and spent by Update.
	/// </summary>
	private Vector3 mMomentum = Vector3.zero;

	/// <summary>
	/// Wheel impulse from OnScroll; Update subtracts it from momentum each frame while springing it
	/// toward zero.
	/// </summary>
	private Vector3 mScroll = Vector3.zero;

	private Bounds mBounds;

	/// <summary>
	/// Touch that began the press; drags and releases from any other touch are ignored.
	/// </summary>
	private int mTouchID;

	private bool mStarted;

	/// <summary>
	/// If non-zero on enable it becomes scrollMomentum = dragScale * factor and is zeroed, so the
	/// conversion happens only once.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float scrollWheelFactor;

	private bool mPressed;

	private bool mTweening;

	public Vector3 scrollMomentum = Vector3.zero;

	public float zoomSensitivity = 1f;

	public Vector3 minSize = Vector3.one;

	public Vector3 maxSize = Vector3.one;

	/// <summary>
	/// Zoom factor kept in [0, 1]; 0 means minSize and 1 means maxSize.
	/// </summary>
	private float mScale;

	private Vector3 mOriginalPosition = Vector3.zero;

	private Vector3 mOriginalScale = Vector3.one;

	private Transform m_transTarget
	{
		get
		{
			if (this.mTargetTrans == null)
			{
				this.mTargetTrans = base.transform;
			}
			return this.mTargetTrans;
		}
	}

	public Vector3 dragMovement
	{
		get
		{
			return this.dragScale;
		}
		set
		{
			this.dragScale = value;
		}
	}

	public Vector3 OriginalPosition
	{
		get
		{
			return this.mOriginalPosition;
		}
	}

	public Vector3 OriginalScale
	{
		get
		{
			return this.mOriginalScale;
		}
	}

	/// <summary>
	/// Captures the current local position and scale as the baseline that Reset restores, then
	/// looks up the panel; Start calls it, so moves made before Start shift the baseline.
	/// </summary>
	public void Init()
	{
		this.mOriginalPosition = this.m_transTarget.transform.localPosition;
		this.mOriginalScale = this.m_transTarget.transform.localScale;
		this.FindPanel();
	}

	private void Start()
	{
		this.Init();
	}

	private void OnEnable()
	{
		// Cleared on every enable so tween-blocked input is accepted again.
		this.mTweening = false;
		if (this.scrollWheelFactor != 0f)
		{
			this.scrollMomentum = this.dragScale * this.scrollWheelFactor;
			this.scrollWheelFactor = 0f;
		}
		// Only in play mode, since the class also runs in edit mode: a UIWidget on the target
		// becomes the content rect used for bounds.
		if (this.contentRect == null && this.m_transTarget != null && Application.isPlaying)
		{
			UIWidget component = this.m_transTarget.GetComponent<UIWidget>();
			if (component != null)
			{
				this.contentRect = component;
			}
		}
		// Resync so the first Move starts from where the target actually is.
		this.mTargetPos = ((!(this.m_transTarget != null)) ? Vector3.zero : this.m_transTarget.position);
		// Derives the zoom factor from the current scale and reapplies it, which also re-clamps
		// the position.
		this.SetScaleByTransform();
	}

	private void OnDisable()
	{
		this.mStarted = false;
	}

	/// <summary>
	/// Restores the baseline from Init, then recomputes zoom from the restored scale and re-clamps.
	/// </summary>
	public void Reset()
	{
		if (this.m_transTarget != null)
		{
			this.m_transTarget.transform.localPosition = this.mOriginalPosition;
			this.m_transTarget.transform.localScale = this.mOriginalScale;
		}
		this.SetScaleByTransform();
	}

	public void ForceReset(Vector3 forcePos)
	{
		if (this.m_transTarget != null)
		{
			this.m_transTarget.transform.localPosition = forcePos;
			this.m_transTarget.transform.localScale = this.mOriginalScale;
		}
		this.SetScaleByTransform();
	}

	/// <summary>
	/// Ignored while a tween runs; both tweens share duration and delay, and only the scale tween
	/// carries TweenFinished, so the flag clears when scaling ends.
	/// </summary>
	public void SetTweening(Vector3 tweenPosition, Vector3 tweenScale, float duration = 0.3f, float delay = 0f)
	{
		if (this.mTweening)
		{
			return;
		}
		this.mTweening = true;
		UITween.SetTweenPosition(this.mTargetTrans.gameObject, 1, this.mTargetTrans.localPosition, tweenPosition, duration, delay, UITweener.Style.Once, null, null);
		UITween.SetTweenScale(this.mTargetTrans.gameObject, 1, this.mTargetTrans.localScale, tweenScale, duration, delay, UITweener.Style.Once, null, new EventDelegate(new EventDelegate.Callback(this.TweenFinished)));
	}

	public void SetTweeningPosition(Vector3 tweenPosition, float duration = 0.3f, float delay = 0f)
	{
		if (this.mTweening)
		{
			return;
		}
		this.mTweening = true;
		UITween.SetTweenPosition(this.mTargetTrans.gameObject, 1, this.mTargetTrans.localPosition, tweenPosition, duration, delay, UITweener.Style.Once, null, new EventDelegate(new EventDelegate.Callback(this.TweenFinished)));
	}

	public void SetTweeningScale(Vector3 tweenScale, float duration = 0.3f, float delay = 0f)
	{
		if (this.mTweening)
		{
			return;
		}
		this.mTweening = true;
		UITween.SetTweenScale(this.mTargetTrans.gameObject, 1, this.mTargetTrans.localScale, tweenScale, duration, delay, UITweener.Style.Once, null, new EventDelegate(new EventDelegate.Callback(this.TweenFinished)));
	}

	private void TweenFinished()
	{
		this.mTweening = false;
	}

	/// <summary>
	/// Searches from the target's parent; if no panel is found, restriction to the panel is
	/// switched off.
	/// </summary>
	private void FindPanel()
	{
		this.panelRegion = ((!(this.m_transTarget != null)) ? null : UIPanel.Find(this.m_transTarget.transform.parent));
		if (this.panelRegion == null)
		{
			this.restrictWithinPanel = false;
		}
	}

	/// <summary>
	/// Computes the content's bounds in the panel's local space, which ConstrainTargetToBounds and
	/// the drag code work in.
	/// </summary>
	private void UpdateBounds()
	{
		if (this.contentRect)
		{
			Transform cachedTransform = this.panelRegion.cachedTransform;
			Matrix4x4 worldToLocalMatrix = cachedTransform.worldToLocalMatrix;
			Vector3[] worldCorners = this.contentRect.worldCorners;
			for (int i = 0; i < 4; i++)
			{
				worldCorners[i] = worldToLocalMatrix.MultiplyPoint3x4(worldCorners[i]);
			}
			this.mBounds = new Bounds(worldCorners[0], Vector3.zero);
			for (int j = 1; j < 4; j++)
			{
				this.mBounds.Encapsulate(worldCorners[j]);
			}
		}
		else
		{
			// Without a content rect, the widget bounds of the target relative to the panel are
			// used.
			this.mBounds = NGUIMath.CalculateRelativeWidgetBounds(this.panelRegion.cachedTransform, this.m_transTarget);
		}
	}

	public void OnDel_Press(bool pressed)
	{
		// Touch IDs -2 and -3 never start or end a drag.
		if (UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3)
		{
			return;
		}
		if (!base.enabled)
		{
			return;
		}
		if (this.mTweening)
		{
			return;
		}
		// Time scales between 0 and 0.01 (exclusive) block input; exactly 0 does not.
		float timeScale = Time.timeScale;
		if (timeScale < 0.01f && timeScale != 0f)
		{
			return;
		}
		if (base.enabled && NGUITools.GetActive(base.gameObject) && this.m_transTarget != null)
		{
			if (pressed)
			{
				// Only the first press registers; it drops leftover momentum, refreshes bounds and
				// stops any spring before dragging.
				if (!this.mPressed)
				{
					this.mTouchID = UICamera.currentTouchID;
					this.mPressed = true;
					this.mStarted = false;
					this.CancelMovement();
					if (this.restrictWithinPanel && this.panelRegion == null)
					{
						this.FindPanel();
					}
					if (this.restrictWithinPanel)
					{
						this.UpdateBounds();
					}
					this.CancelSpring();
					Transform currentCamera = UICamera.currentCamera.transform;
					// Plane faces along the panel's rotation, or the camera's if there is no
					// panel, and passes through the pressed world point.
					this.mPlane = new Plane(((!(this.panelRegion != null)) ? currentCamera.rotation : this.panelRegion.cachedTransform.rotation) * Vector3.back, UICamera.lastWorldPosition);
				}
			}
			else if (this.mPressed && this.mTouchID == UICamera.currentTouchID)
			{
				this.mPressed = false;
				if (this.restrictWithinPanel && this.dragEffect == CustomDragTarget.DragEffect.MomentumAndSpring && this.panelRegion.ConstrainTargetToBounds(this.m_transTarget, ref this.mBounds, false))
				{
					this.CancelMovement();
				}
			}
		}
	}

	public void OnDel_Drag(Vector2 delta)
	{
		if (!base.enabled)
		{
			return;
		}
		if (this.mTweening)
		{
			return;
		}
		if (this.mPressed && this.mTouchID == UICamera.currentTouchID && base.enabled && NGUITools.GetActive(base.gameObject) && this.m_transTarget != null)
		{
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			float distance = 0f;
			// A ray parallel to the plane fails the raycast and the frame is skipped.
			if (this.mPlane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				Vector3 a = point - this.mLastPos;
				this.mLastPos = point;
				// The first drag frame after a press only sets mLastPos, since the stored point is
				// stale from the previous drag.
				if (!this.mStarted)
				{
					this.mStarted = true;
					a = Vector3.zero;
				}
				// The delta goes into target-local space, is scaled per axis, and comes back to
				// world; e.g. dragScale (1,0,1) turns a diagonal drag into a horizontal one.
				if (a.x != 0f || a.y != 0f)
				{
					a = this.m_transTarget.InverseTransformDirection(a);
					a.Scale(this.dragScale);
					a = this.m_transTarget.TransformDirection(a);
				}
				if (this.dragEffect != CustomDragTarget.DragEffect.None)
				{
					// Adds 0.67 of delta * 0.01 * momentumAmount; with the default 35 a 10-unit
					// delta adds 10 * 0.35 * 0.67 ≈ 2.35.
					this.mMomentum = Vector3.Lerp(this.mMomentum, this.mMomentum + a * (0.01f * this.momentumAmount), 0.67f);
				}
				// Remembered so the bounds shift by the movement that actually happened after
				// Move's rounding and clamping.
				Vector3 localPosition = this.m_transTarget.localPosition;
				this.Move(a);
				if (this.restrictWithinPanel)
				{
					this.mBounds.center = this.mBounds.center + (this.m_transTarget.localPosition - localPosition);
					// In modes other than MomentumAndSpring the target is constrained during the
					// drag, and momentum is dropped when that moves it.
					if (this.dragEffect != CustomDragTarget.DragEffect.MomentumAndSpring && this.panelRegion.ConstrainTargetToBounds(this.m_transTarget, ref this.mBounds, true))
					{
						this.CancelMovement();
					}
				}
			}
		}
	}

	/// <summary>
	/// With a panel, the delta is added to mTargetPos, converted into parent space with X/Y rounded
	/// to whole units, and written through a Rigidbody if present, otherwise as localPosition; a
	/// UIScrollView on the panel then refreshes its scrollbars. Without a panel the delta is added
	/// to the world position directly. Either path ends in CheckPosition.
	/// </summary>
	private void Move(Vector3 worldDelta)
	{
		if (this.panelRegion != null)
		{
			this.mTargetPos += worldDelta;
			Transform parent = this.m_transTarget.parent;
			Rigidbody component = this.m_transTarget.GetComponent<Rigidbody>();
			if (parent != null)
			{
				Vector3 v = parent.worldToLocalMatrix.MultiplyPoint3x4(this.mTargetPos);
				v.x = Mathf.Round(v.x);
				v.y = Mathf.Round(v.y);
				if (component != null)
				{
					v = parent.localToWorldMatrix.MultiplyPoint3x4(v);
					component.position = v;
				}
				else
				{
					this.m_transTarget.localPosition = v;
				}
			}
			else if (component != null)
			{
				component.position = this.mTargetPos;
			}
			else
			{
				this.m_transTarget.position = this.mTargetPos;
			}
			UIScrollView component2 = this.panelRegion.GetComponent<UIScrollView>();
			if (component2 != null)
			{
				component2.UpdateScrollbars(true);
			}
		}
		else
		{
			this.m_transTarget.position += worldDelta;
		}
		this.CheckPosition();
	}

	private void Update()
	{
		if (this.m_transTarget == null)
		{
			return;
		}
		// Uses RealTime.deltaTime, so momentum keeps running when time scale is 0.
		float deltaTime = RealTime.deltaTime;
		// Scroll impulse is taken out of momentum and itself springs toward zero at strength 20.
		this.mMomentum -= this.mScroll;
		this.mScroll = NGUIMath.SpringLerp(this.mScroll, Vector3.zero, 20f, deltaTime);
		// Below 0.0001 there is nothing to move, so the rest of the frame is skipped.
		if (this.mMomentum.magnitude < 0.0001f)
		{
			return;
		}
		if (!this.mPressed)
		{
			if (this.panelRegion == null)
			{
				this.FindPanel();
			}
			// SpringDampen returns this frame's step of the momentum at strength 9, which Move
			// applies.
			this.Move(NGUIMath.SpringDampen(ref this.mMomentum, 9f, deltaTime));
			if (this.restrictWithinPanel && this.panelRegion != null)
			{
				this.UpdateBounds();
				// If the target had to be constrained, momentum is dropped; otherwise any spring
				// is stopped so it does not pull against the slide.
				if (this.panelRegion.ConstrainTargetToBounds(this.m_transTarget, ref this.mBounds, this.dragEffect == CustomDragTarget.DragEffect.None))
				{
					this.CancelMovement();
				}
				else
				{
					this.CancelSpring();
				}
			}
			NGUIMath.SpringDampen(ref this.mMomentum, 9f, deltaTime);
			// Once momentum fades under the threshold, CancelMovement rounds the position and
			// clears it.
			if (this.mMomentum.magnitude < 0.0001f)
			{
				this.CancelMovement();
			}
		}
		else
		{
			// While pressed, momentum only decays, so pausing before release leaves less to slide
			// with.
			NGUIMath.SpringDampen(ref this.mMomentum, 9f, deltaTime);
		}
	}

	/// <summary>
	/// Each frame with wheel input changes zoom by one sensitivity step in the wheel's direction,
	/// whatever the axis magnitude.
	/// </summary>
	private void MouseWheelUpdate()
	{
		if (this.mTweening)
		{
			return;
		}
		if (Input.GetAxis("Mouse ScrollWheel") > 0f)
		{
			this.OnZoom(1f);
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0f)
		{
			this.OnZoom(-1f);
		}
	}

	/// <summary>
	/// E.g. mScale 0.8, sensitivity 1, delta 1 gives 1.8, clamped to 1.
	/// </summary>
	private void OnZoom(float delta)
	{
		this.mScale += delta * this.zoomSensitivity;
		this.mScale = Mathf.Clamp(this.mScale, 0f, 1f);
		this.SetScale();
	}

	/// <summary>
	/// Inverts SetScale per axis and takes the largest; e.g. min 1, max 3, localScale 2 gives
	/// (2-1)/(3-1) = 0.5. Where min equals max, max is the divisor, so the defaults (1,1,1) give 0.
	/// </summary>
	private void SetScaleByTransform()
	{
		Vector3 vector = this.m_transTarget.transform.localScale - this.minSize;
		this.mScale = Mathf.Max(new float[]
		{
			vector.x / ((this.maxSize.x != this.minSize.x) ? (this.maxSize.x - this.minSize.x) : this.maxSize.x),
			vector.y / ((this.maxSize.y != this.minSize.y) ? (this.maxSize.y - this.minSize.y) : this.maxSize.y),
			vector.z / ((this.maxSize.z != this.minSize.z) ? (this.maxSize.z - this.minSize.z) : this.maxSize.z)
		});
		this.mScale = Mathf.Clamp(this.mScale, 0f, 1f);
		this.SetScale();
	}

	/// <summary>
	/// Each scale axis is interpolated between minSize and maxSize by mScale; CheckSize then
	/// rescales the clamp range and re-clamps.
	/// </summary>
	private void SetScale()
	{
		Vector3 vec = VVector3.GetVec3(0f, 0f, 0f);
		vec.x = Mathf.Lerp(this.minSize.x, this.maxSize.x, this.mScale);
		vec.y = Mathf.Lerp(this.minSize.y, this.maxSize.y, this.mScale);
		vec.z = Mathf.Lerp(this.minSize.z, this.maxSize.z, this.mScale);
		this.m_transTarget.localScale = vec;
		this.CheckSize();
	}

	/// <summary>
	/// Snaps local position to whole units, resyncs mTargetPos to it, and clears momentum and
	/// scroll.
	/// </summary>
	public void CancelMovement()
	{
		if (this.m_transTarget != null)
		{
			Vector3 localPosition = this.m_transTarget.localPosition;
			localPosition.x = (float)Mathf.RoundToInt(localPosition.x);
			localPosition.y = (float)Mathf.RoundToInt(localPosition.y);
			localPosition.z = (float)Mathf.RoundToInt(localPosition.z);
			this.m_transTarget.localPosition = localPosition;
		}
		this.mTargetPos = ((!(this.m_transTarget != null)) ? Vector3.zero : this.m_transTarget.position);
		this.mMomentum = Vector3.zero;
		this.mScroll = Vector3.zero;
	}

	/// <summary>
	/// Disables a SpringPosition on the target.
	/// </summary>
	public void CancelSpring()
	{
		SpringPosition component = this.m_transTarget.GetComponent<SpringPosition>();
		if (component != null)
		{
			component.enabled = false;
		}
	}

	private void OnScroll(float delta)
	{
		if (base.enabled && NGUITools.GetActive(base.gameObject))
		{
			// E.g. delta 1 with scrollMomentum (0,10,0) subtracts (0,0.5,0) from mScroll, and
			// Update subtracts mScroll from momentum, so momentum gains 0.5 in Y.
			this.mScroll -= this.scrollMomentum * (delta * 0.05f);
		}
	}

	private void CheckSize()
	{
		// E.g. minPos.x -100 at mScale 0.5 gives -150.
		this.m_minPos = this.minPos * (this.mScale + 1f);
		this.m_maxPos = this.maxPos * (this.mScale + 1f);
		this.CheckPosition();
	}

	/// <summary>
	/// Clamps only the axes flagged by checkX/checkY and keeps Z; with the default zero ranges a
	/// flagged axis is pinned at 0.
	/// </summary>
	private void CheckPosition()
	{
		float x = (!this.checkX) ? this.m_transTarget.localPosition.x : Mathf.Clamp(this.m_transTarget.localPosition.x, this.m_minPos.x, this.m_maxPos.x);
		float y = (!this.checkY) ? this.m_transTarget.localPosition.y : Mathf.Clamp(this.m_transTarget.localPosition.y, this.m_minPos.y, this.m_maxPos.y);
		this.m_transTarget.localPosition = VVector3.GetVec3(x, y, this.m_transTarget.localPosition.z);
	}
}

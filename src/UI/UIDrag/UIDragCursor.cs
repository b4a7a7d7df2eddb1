/*
 * Cursor object that follows the first touch on Android and iOS, or the mouse elsewhere, and
 * carries the dragged item's data. DragStart activates it, snaps it to the pointer at once, copies
 * the item's data and fires onDrag; DragEnd fires onDragEnd with the container the panel chose,
 * then hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDragCursor : UIDragBase
{
	public delegate void DelDragEnd(UIDragItem dragItem, UIDragContainer contactContainer);

	public List<EventDelegate> onDrag = new List<EventDelegate>();

	public UIDragCursor.DelDragEnd onDragEnd;

	private Camera m_uiCamera;

	private Camera UiCamera
	{
		get
		{
			if (this.m_uiCamera == null)
			{
				this.m_uiCamera = NGUITools.FindCameraForLayer(base.gameObject.layer);
			}
			return this.m_uiCamera;
		}
	}

	protected Transform mTrans;

	private object data;

	protected Transform Trans
	{
		get
		{
			if (this.mTrans == null)
			{
				this.mTrans = base.transform;
			}
			return this.mTrans;
		}
	}

	private void Update()
	{
		Vector3 vector = Vector3.zero;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (Input.touchCount > 0)
			{
				vector = Input.GetTouch(0).position;
			}
			else
			{
				// With no touch, the cursor goes to the bottom-left screen corner.
				vector = Vector3.zero;
			}
		}
		else
		{
			vector = Input.mousePosition;
		}
		// Pointer pixels become viewport coordinates clamped to 0–1, e.g. x 960 on a 1920-wide
		// screen gives 0.5; orthographic cameras then get whole-unit local X/Y.
		if (this.UiCamera != null)
		{
			vector.x = Mathf.Clamp01(vector.x / (float)Screen.width);
			vector.y = Mathf.Clamp01(vector.y / (float)Screen.height);
			this.Trans.position = this.UiCamera.ViewportToWorldPoint(vector);
			if (this.UiCamera.orthographic)
			{
				Vector3 localPosition = this.Trans.localPosition;
				localPosition.x = Mathf.Round(localPosition.x);
				localPosition.y = Mathf.Round(localPosition.y);
				this.Trans.localPosition = localPosition;
			}
		}
		else
		{
			// Without a camera, the position is taken relative to the screen centre, e.g.
			// (1000,600) on 1920x1080 gives (40,60).
			vector.x -= (float)Screen.width * 0.5f;
			vector.y -= (float)Screen.height * 0.5f;
			vector.x = Mathf.Round(vector.x);
			vector.y = Mathf.Round(vector.y);
			this.Trans.localPosition = vector;
		}
	}

	public void DragStart(UIDragItem dragItem)
	{
		base.gameObject.SetActive(true);
		this.Update();
		this.data = dragItem.GetData();
		EventDelegate.Execute(this.onDrag);
	}

	public void DragEnd(UIDragItem dragItem, UIDragContainer contactContainer)
	{
		// Only an active cursor reports, so a second DragEnd before a new DragStart does nothing.
		if (base.gameObject.activeSelf)
		{
			if (this.onDragEnd != null)
			{
				this.onDragEnd(dragItem, contactContainer);
			}
			base.gameObject.SetActive(false);
		}
	}

	public object GetData()
	{
		return this.data;
	}
}

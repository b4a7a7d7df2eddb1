/*
 * Draggable item kept in a static list while enabled; press starts a drag and release ends it
 * through the UIDragPanel of its group. During a drag, colliders and UIDragScrollView components
 * on each registered item of the group are disabled, and re-enabled on release. SetData attaches
 * any object, which the cursor copies at drag start.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDragItem : UIDragBase
{
	public static List<UIDragItem> list = new List<UIDragItem>();

	public List<EventDelegate> onDrag = new List<EventDelegate>();

	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	private object m_data;

	private void OnEnable()
	{
		UIDragItem.list.Add(this);
	}

	private void OnDisable()
	{
		UIDragItem.list.Remove(this);
	}

	public void SetData(object data)
	{
		this.m_data = data;
	}

	public object GetData()
	{
		return this.m_data;
	}

	protected static void SetColliderEnable(int groupIndex, bool isEnable)
	{
		for (int i = 0; i < UIDragItem.list.Count; i++)
		{
			if (UIDragItem.list[i].group == groupIndex)
			{
				Collider component = UIDragItem.list[i].GetComponent<Collider>();
				if (component != null)
				{
					component.enabled = isEnable;
				}
				UIDragScrollView component2 = UIDragItem.list[i].GetComponent<UIDragScrollView>();
				if (component2 != null)
				{
					component2.enabled = isEnable;
				}
			}
		}
	}

	protected void SetDragOn(bool isDragOn)
	{
		if (!base.enabled)
		{
			return;
		}
		if (isDragOn)
		{
			UIDragItem.SetColliderEnable(this.group, false);
			// Needs an enabled UIDragPanel with this group; GetDragPanel returns the first one
			// enabled.
			UIDragPanel.GetDragPanel(this.group).DragStart(this);
		}
		else
		{
			UIDragItem.SetColliderEnable(this.group, true);
			UIDragPanel.GetDragPanel(this.group).DragEnd(this);
		}
	}

	protected virtual void OnPress(bool isDown)
	{
		this.SetDragOn(isDown);
	}
}

/*
 * Per-group coordinator that passes drag start to its cursor and, on drag end, picks the container
 * the cursor overlaps most. Panels are kept in a static list while enabled and found by group.
 * Overlap is measured in this panel's local space: a hidden child is moved to each world position
 * so its localPosition gives that point relative to the panel, and the box's center offset is
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDragPanel : MonoBehaviour
{
	public static List<UIDragPanel> list = new List<UIDragPanel>();

	public int group;

	public UIDragCursor cursor;

	private GameObject m_emptyObject;

	/// <summary>
	/// Created lazily and kept inactive; it serves only to convert world positions into panel
	/// space.
	/// </summary>
	private GameObject EmptyObject
	{
		get
		{
			if (this.m_emptyObject == null)
			{
				this.m_emptyObject = NGUITools.AddChild(base.gameObject);
				this.m_emptyObject.SetActive(false);
			}
			return this.m_emptyObject;
		}
	}

	private void OnEnable()
	{
		UIDragPanel.list.Add(this);
	}

	private void OnDisable()
	{
		UIDragPanel.list.Remove(this);
	}

	public static UIDragPanel GetDragPanel(int groupIndex)
	{
		for (int i = 0; i < UIDragPanel.list.Count; i++)
		{
			if (UIDragPanel.list[i].group == groupIndex)
			{
				return UIDragPanel.list[i];
			}
		}
		return null;
	}

	public void DragStart(UIDragItem dragItem)
	{
		this.cursor.DragStart(dragItem);
	}

	public void DragEnd(UIDragItem dragItem)
	{
		UIDragContainer contactContainer = this.Calculate();
		this.cursor.DragEnd(dragItem, contactContainer);
	}

	/// <summary>
	/// Returns the container with the largest positive overlap area, or null if none overlaps; on
	/// equal areas the earlier container wins.
	/// </summary>
	private UIDragContainer Calculate()
	{
		List<UIDragContainer> dragContainer = UIDragContainer.GetDragContainer(this.group);
		UIDragContainer result = null;
		float num = 0f;
		this.EmptyObject.transform.position = this.cursor.transform.position;
		Vector2 center = this.cursor.center;
		center.x += this.EmptyObject.transform.localPosition.x;
		center.y += this.EmptyObject.transform.localPosition.y;
		for (int i = 0; i < dragContainer.Count; i++)
		{
			this.EmptyObject.transform.position = dragContainer[i].transform.position;
			Vector2 center2 = dragContainer[i].center;
			center2.x += this.EmptyObject.transform.localPosition.x;
			center2.y += this.EmptyObject.transform.localPosition.y;
			float num2 = this.ContactSize(center, this.cursor.size, center2, dragContainer[i].size);
			if (num2 > 0f && num < num2)
			{
				result = dragContainer[i];
				num = num2;
			}
		}
		return result;
	}

	/// <summary>
	/// Overlap area of two boxes given by centers and sizes. Per axis, the start is a min edge
	/// lying strictly inside the other box and the end is such a max edge; if only one is found,
	/// the other falls back to the smaller min or larger max. E.g. A −5..5 and B −1..9 give start
	/// −1, end 5, width 6.
	/// </summary>
	private float ContactSize(Vector2 posA, Vector2 sizeA, Vector2 posB, Vector2 sizeB)
	{
		Vector2 vector = posA - sizeA / 2f;
		Vector2 vector2 = posA + sizeA / 2f;
		Vector2 vector3 = posB - sizeB / 2f;
		Vector2 vector4 = posB + sizeB / 2f;
		float num = float.MaxValue;
		float num2 = -float.MaxValue;
		if (vector.x < vector3.x && vector3.x < vector2.x)
		{
			num = vector3.x;
		}
		else if (vector3.x < vector.x && vector.x < vector4.x)
		{
			num = vector.x;
		}
		if (vector.x < vector4.x && vector4.x < vector2.x)
		{
			num2 = vector4.x;
		}
		else if (vector3.x < vector2.x && vector2.x < vector4.x)
		{
			num2 = vector2.x;
		}
		if (num != float.MaxValue || num2 != -float.MaxValue)
		{
			if (num == float.MaxValue)
			{
				num = Mathf.Min(vector.x, vector3.x);
			}
			if (num2 == -float.MaxValue)
			{
				num2 = Mathf.Max(vector2.x, vector4.x);
			}
		}
		float num3 = float.MaxValue;
		float num4 = -float.MaxValue;
		if (vector.y < vector3.y && vector3.y < vector2.y)
		{
			num3 = vector3.y;
		}
		else if (vector3.y < vector.y && vector.y < vector4.y)
		{
			num3 = vector.y;
		}
		if (vector.y < vector4.y && vector4.y < vector2.y)
		{
			num4 = vector4.y;
		}
		else if (vector3.y < vector2.y && vector2.y < vector4.y)
		{
			num4 = vector2.y;
		}
		if (num3 != float.MaxValue || num4 != -float.MaxValue)
		{
			if (num3 == float.MaxValue)
			{
				num3 = Mathf.Min(vector.y, vector3.y);
			}
			if (num4 == -float.MaxValue)
			{
				num4 = Mathf.Max(vector2.y, vector4.y);
			}
		}
		// Area is returned only when both axes found edges; strict comparisons mean boxes with
		// exactly matching edges give 0.
		if (num != float.MaxValue && num2 != -float.MaxValue && num3 != float.MaxValue && num4 != -float.MaxValue)
		{
			return (num2 - num) * (num4 - num3);
		}
		return 0f;
	}

	private bool IsContact(Vector2 posA, Vector2 sizeA, Vector2 posB, Vector2 sizeB)
	{
		return this.ContactSize(posA, sizeA, posB, sizeB) > 0f;
	}
}

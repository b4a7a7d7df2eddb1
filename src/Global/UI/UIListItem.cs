/*
 * Doubly linked list nodes for scroll lists. Each UIListItem tracks an index and, when the index
 * changes, pushes it along with itself into its target's UIScrollListBase.
 */
using System;
using UnityEngine;

public class ListItemBase
{
	public ListItemBase Prev;
	public ListItemBase Next;

	public ListItemBase()
	{
		Next = (Prev = null);
	}
}

public class UIListItem : ListItemBase
{
	public int Index;
	public GameObject Target;

	public UIListItem()
	{
		// Starting at -1 means the first SetIndex with any real index pushes its value.
		Index = -1;
		Target = null;
	}

	public void SetIndex(int index)
	{
		if (Index != index)
		{
			Index = index;
			if (Target != null)
			{
				UIScrollListBase component = Target.GetComponent<UIScrollListBase>();
				component.index = index;
				component.ListItem = this;
			}
		}
	}
}

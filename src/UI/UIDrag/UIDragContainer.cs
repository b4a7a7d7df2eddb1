/*
 * Drop target kept in a static list while enabled; GetDragContainer returns a new list of the
 * enabled ones with a matching group, in the order they were enabled.
 */
using System.Collections.Generic;

public class UIDragContainer : UIDragBase
{
	public static List<UIDragContainer> list = new List<UIDragContainer>();

	private void OnEnable()
	{
		UIDragContainer.list.Add(this);
	}

	private void OnDisable()
	{
		UIDragContainer.list.Remove(this);
	}

	public static List<UIDragContainer> GetDragContainer(int groupIndex)
	{
		List<UIDragContainer> list = new List<UIDragContainer>();
		for (int i = 0; i < UIDragContainer.list.Count; i++)
		{
			if (UIDragContainer.list[i].group == groupIndex)
			{
				list.Add(UIDragContainer.list[i]);
			}
		}
		return list;
	}
}

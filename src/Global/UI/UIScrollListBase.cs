/*
 * Holds a list row's linked item, its index, and free int and string data, set by
 * UIListItem.SetIndex.
 */
using UnityEngine;

public class UIScrollListBase : MonoBehaviour
{
	public UIListItem ListItem;
    public int index;
    public int intData;
    public string stringData = string.Empty;
}

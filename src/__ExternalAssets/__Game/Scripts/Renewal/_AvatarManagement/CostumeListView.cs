/*
 * Drives a CUIListView with a plain count of costume rows; each item is just its own index, and
 * every shown row passes that index to its CostumeSlot, which does the data lookup itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CostumeListView : MonoBehaviour
{
    public CUIListView m_ListView;
    Component currentClass;
    public int Count;

    List<object> m_ItemList = new List<object>();
    int startidx = -1;
    void Awake()
    {
        Reset(0);
    }

    public void Reset(int cnt, int _startidx = -1)
    {
        Count = cnt;

        m_ItemList.Clear();
        // Reset(3) fills the list with 0, 1 and 2, so OnGetItemCount reports 3 rows.
        for (int i = 0; i < Count; i++)
        {
            m_ItemList.Add(i);
        }
        m_ListView.OnUpdateItem = OnUpdateItem;
        m_ListView.OnGetItemCount = OnGetItemCount;
        m_ListView.Init();
        this.startidx = _startidx;

        // During the tutorial the scroll view is switched off, so the list cannot be dragged.
        if (GlobalFunction.IsTutorial)
        {
            m_ListView.ScrollView.enabled = false;
        }
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        CostumeSlot slot = go.GetComponent<CostumeSlot>();
        if (slot != null)
        {
            slot.gameObject.SetActive(true);
            slot.UpdateSlot(index);
        }
    }

    public int OnGetItemCount()
    {
        return m_ItemList.Count;
    }
}

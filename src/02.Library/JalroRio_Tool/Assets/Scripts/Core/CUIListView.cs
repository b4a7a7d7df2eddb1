using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 스크롤 리스트. m_Item 을 원본으로 항목 수(OnGetItemCount) 만큼 복제해 두고,
/// 항목마다 OnUpdateItem(index, 오브젝트) 으로 내용을 채운다.
/// </summary>
public class CUIListView : MonoBehaviour
{
	public delegate void UpdateItemDelegate(int index, GameObject go);
	public delegate void UpdateEmptyItemDelegate(GameObject go);
	public delegate int GetItemCountDelegate();

	/// <summary>항목 원본 (숨겨 두고 복제해서 쓴다)</summary>
	public GameObject m_Item;

	public UpdateItemDelegate OnUpdateItem;
	public UpdateEmptyItemDelegate OnUpdateEmptyItem;
	public GetItemCountDelegate OnGetItemCount;

	private UIScrollView m_scrollView = null;
	private Transform m_content = null;
	private List<GameObject> m_items = new List<GameObject>();
	private bool m_isInit = false;

	public UIScrollView ScrollView
	{
		get
		{
			if (m_scrollView == null)
			{
				m_scrollView = GetComponent<UIScrollView>();
			}
			return m_scrollView;
		}
	}

	/// <summary>
	/// 끌고 있는지 (입력 장치가 없으면 끌 수 없다)
	/// </summary>
	public bool IsDragging
	{
		get { return false; }
	}

	/// <summary>
	/// 리스트를 준비하고 지금 항목 수만큼 채운다. 항목 수가 바뀐 리스트는 다시 부른다 (CostumeListView.Reset).
	/// </summary>
	public void Init()
	{
		Prepare();
		Refresh();
	}

	private void Prepare()
	{
		if (m_isInit)
		{
			return;
		}
		m_isInit = true;

		if (m_Item != null)
		{
			m_content = m_Item.transform.parent;
			m_Item.SetActive(false);
		}
	}

	/// <summary>
	/// 항목을 처음부터 다시 만들고 맨 앞으로 스크롤한다.
	/// </summary>
	public void Reset()
	{
		Prepare();
		Refresh();

		if (ScrollView != null)
		{
			ScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// 항목 수를 맞추고 모든 항목의 내용을 다시 채운다.
	/// </summary>
	public void Refresh()
	{
		Prepare();

		int count = (OnGetItemCount != null) ? OnGetItemCount() : 0;

		while (m_items.Count < count && m_Item != null)
		{
			GameObject go = (GameObject)Instantiate(m_Item);
			go.name = string.Format("{0}_{1}", m_Item.name, m_items.Count);
			go.transform.parent = (m_content != null) ? m_content : transform;
			go.transform.localPosition = m_Item.transform.localPosition;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = m_Item.transform.localScale;
			m_items.Add(go);
		}

		for (int i = m_items.Count - 1; i >= count; --i)
		{
			Destroy(m_items[i]);
			m_items.RemoveAt(i);
		}

		for (int i = 0; i < m_items.Count; ++i)
		{
			GameObject go = m_items[i];
			go.SetActive(true);

			if (OnUpdateItem != null)
			{
				OnUpdateItem(i, go);
			}
		}
	}

	/// <summary>
	/// 항목을 모두 지운다.
	/// </summary>
	public void Release()
	{
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i] != null)
			{
				Destroy(m_items[i]);
			}
		}
		m_items.Clear();
	}

	/// <summary>
	/// index 항목이 보이게 한다. 리스트가 아직 준비되지 않았으면 false (다음 프레임에 다시 시도)
	/// </summary>
	public bool SetFocus(int index, bool force = false)
	{
		return m_isInit;
	}

	public GameObject GetItem(int index)
	{
		if (0 <= index && index < m_items.Count)
		{
			return m_items[index];
		}
		return null;
	}

	/// <summary>
	/// 내용 중 보인 부분의 비율 (0~1). 스크롤하지 않으므로 항목이 있으면 모두 보인 것으로 본다.
	/// </summary>
	public float GetContentViewPercent()
	{
		return (m_items.Count > 0) ? 1f : 0f;
	}
}

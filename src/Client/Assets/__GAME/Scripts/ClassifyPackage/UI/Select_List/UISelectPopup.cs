/*
 * Popup that shows one select list per SelectData it receives and, on confirm, returns the current
 * choice of every visible list to the caller's callback. List rows are cloned on demand from a
 * hidden template child of the grid, kept in m_listSelect, and destroyed on Deactivate, so each
 * Activate rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;
using UISelect;
using JalroRio;

public class UISelectPopup : UIBase 
{
	public System.Action<List<SelectData>>	onChangeSort;

	private UIGrid							m_grid;
	private Transform						m_baseListSelect;	// 원본으로 저장해놓고 카피해서 필요할 때 사용
	private List<UISelect_List>				m_listSelect;

	private UIButton						m_btnConfirm;
	
	internal override void Activate (params object[] args)
	{
		base.Activate (args);

		Init();
		CloseAll(false);

		// args[0] is the callback and args[1] the list of SelectData; each entry gets the list at
		// the same index.
		onChangeSort = args[0] as System.Action<List<SelectData>>;
		List<SelectData> Datas = args[1] as List<SelectData>;

		// 페이지에 맞춰서 보여줌. 
		int iSortDatasCnt = Datas.Count;
		for(int i=0; i<iSortDatasCnt; ++i)
		{
			UISelect_List	pList = GetSelectList(i);
			pList.SetData(Datas[i]);
			pList.Open(true);
		}

		m_grid.enabled = true;
		// Repositioned after all lists are opened so the grid lays out the new clones.
		m_grid.Reposition();

		GetAnim().PlayForward();
	}
	
	internal override void Deactivate ()
	{
		base.Deactivate ();

		for(int i=0; i<m_listSelect.Count; ++i)
		{
			m_listSelect[i].Close(true);
			m_listSelect[i].Release();

			// Clones are destroyed, not kept across openings; the template itself is never in this
			// list.
			Destroy(m_listSelect[i].gameObject);
		}
		m_listSelect.Clear();
	}
	
	protected override void Init ()
	{
		if(IsInit.Equals(false))
		{
			base.Init ();
			Transform root = this.transform;

			m_grid				= root.FindChild("Anim/Anchor_Center").GetComponent<UIGrid>();
			m_baseListSelect	= m_grid.transform.FindChild("SelectList");
			m_baseListSelect.gameObject.SetActive(false);
			m_listSelect		= new List<UISelect_List>();

			m_btnConfirm		= UITool.FindComponent<UIButton>(root.FindChild("Anim/Anchor_Bottom/btnConfirm"));
			EventDelegate.Set(m_btnConfirm.onClick, new EventDelegate.Callback(OnClickConfirm));
		}
	}

	private void CloseAll(bool waitAnim)
	{
		if(m_listSelect != null)
		{
			for(int i=0; i<m_listSelect.Count; ++i)
			{
				m_listSelect[i].Close(waitAnim);
			}
		}
	}

	private UISelect_List GetSelectList(int index)
	{
		// Clones the template under its own parent until the index exists, e.g. asking for index 2
		// with an empty pool creates three lists.
		while(m_listSelect.Count <= index)
		{
			GameObject newSelectGo = NGUITools.AddChild(m_baseListSelect.parent.gameObject, m_baseListSelect.gameObject);
			newSelectGo.SetActive(true);
			m_listSelect.Add(newSelectGo.GetComponent<UISelect_List>());
		}

		return m_listSelect[index];
	}

	public override void OnClickBack()
	{
		if(isDisableBackButton.Equals(true))		return;
		base.OnClickBack();

		isDisableBackButton = true;
		this.Close<UISelectPopup>();
	}

	private void OnClickConfirm()
	{
		// The popup is closed before the callback runs; only lists whose IsActive is true
		// contribute, in list order.
		OnClickBack();

		if(onChangeSort != null)
		{
			List<SelectData> selectData = new List<SelectData>();
			for(int i=0; i<m_listSelect.Count; ++i)
			{
				if(m_listSelect[i].IsActive)
				{
					selectData.Add(m_listSelect[i].GetSelectData());
				}
			}

			onChangeSort(selectData);
		}
	}
}

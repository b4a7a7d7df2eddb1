/*
 * Minion list for the barrack popup, filtered by ownership and sorted by a key the user chooses.
 * DataUpdate reads the unit table, keeps rows marked for barracks, filters them by view type,
 * sorts them, and hands their indices to SetData. The sort button opens a select popup whose
 * result sets view type, sort type and direction. The direction button flips only the direction.
 * Both paths rebuild the data and refresh.
 */
using Sort;
using System.Collections.Generic;
using UIArmySort;
using JalroRio;
using eSortType = UIArmySort.eSortType;

public class UIBarrack_ListMinion : UIListBase<int>
{
	UIButton m_btnSort;
	UIButton m_btnIncrease;
	UILabel  m_lblSortType;
	UISprite m_imgSortType;

	UIArmySort.eViewType m_viewType;
	UIArmySort.eSortType m_sortType;
	bool m_sortIncrease = true;

	protected override void Init()
	{
		if (!IsInit)
		{
			base.Init();
			
			// Defaults on first Init are all units, rarity sort, and decreasing order; this
			// replaces the field initializer's true.
			m_viewType = eViewType.ALL;
			m_sortType = eSortType.RARITY;
			m_sortIncrease = false;


			UnityEngine.Transform trans = transform;
			m_btnSort = JalroRio.UITool.FindComponent<UIButton>(trans.FindChild("Top/GroupSort/btnSort"));
			m_btnIncrease = JalroRio.UITool.FindComponent<UIButton>(trans.FindChild("Top/GroupSort/SortType"));
			m_lblSortType = JalroRio.UITool.FindComponent<UILabel>(trans.FindChild("Top/GroupSort/SortType/lblSortType"));
			m_imgSortType = JalroRio.UITool.FindComponent<UISprite>(trans.FindChild("Top/GroupSort/SortType/imgSortType"));

			EventDelegate.Set(m_btnSort.onClick, OnClickSort);
			EventDelegate.Set(m_btnIncrease.onClick, OnClickIncreaseChange);
		}
	}
	
	protected override void PrevOpen()
	{
		base.PrevOpen();

		// Data is rebuilt on every open, so ownership changes since the last open are picked up.
		DataUpdate();
		SetBaseIndex();
		UpdateUI();
	}


	public override void Refresh()
	{
		if(!IsInit)
		{
			return;
		}

		UpdateUI();
		base.Refresh();
	}

	private void DataUpdate()
	{
		TableUnit table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>();
		int[] dataArray = table.GetDataIdxArray(2);

		List<TableUnit.Data> dataList = new List<TableUnit.Data>(2);
		for(int i = 0; i < dataArray.Length; i++)
		{
			TableUnit.Data data = table.GetData(dataArray[i]);

			// Null rows and rows without barrack_yn are dropped before the view filter. HAVE keeps
			// units found in users_minions, and HAVENT keeps the rest.
			if(data != null && data.barrack_yn)
			{
				switch(m_viewType)
				{
					case eViewType.ALL :
						dataList.Add(data);
						break;
					case eViewType.HAVE :
						if(GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(data.idx))
						{
							dataList.Add(data);
						}
						break;
					case eViewType.HAVENT :
						if(!GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(data.idx))
						{
							dataList.Add(data);
						}
						break; 
				}
			}
		}
		SortList(dataList, m_sortType, m_sortIncrease);

		List<int> dataIndexList = new List<int>();

		for(int i = 0; i < dataList.Count; i ++)
		{
			dataIndexList.Add(dataList[i].idx);
		}
		SetData(dataIndexList);
	}

	private void SetBaseIndex()
	{
		baseSelectIndex = -1; //병영은 기본선택없음!
	}


	private void UpdateUI()
	{
		if (!IsInit)
		{
			return;
		}

		m_lblSortType.text = UIArmySort.UIArmySort.GetSortTypeString(m_sortType);
		GlobalFunction.SetSortIncreaseSprite(m_imgSortType, m_sortIncrease);
	} 

	/// <summary>
	/// Builds the key list for SortUnitData.Sort: a fixed first key, then the key for sortType in
	/// the chosen direction, then a fixed increasing last key. An unmatched sortType adds no middle
	/// key. The sorted wrappers are copied back into dataList in place, so the caller's list takes
	/// the new order.
	/// </summary>
	private void SortList(List<TableUnit.Data> dataList, eSortType sortType, bool isIncrease)
	{
		List<SSortValue> lstSort = new List<SSortValue>(2);
		lstSort.Add(new SSortValue(0, false));							//사용 별도처리
		switch (sortType)
		{
			case eSortType.RARITY:
				lstSort.Add(new SSortValue(2, isIncrease));				//[오름차순|내림차순]정렬
				break;
			case eSortType.COST:
				lstSort.Add(new SSortValue(4, isIncrease));				//[오름차순|내림차순]정렬
				break;
			case eSortType.LEVEL:
				lstSort.Add(new SSortValue(3, isIncrease));			//[오름차순|내림차순]정렬
				break;
			case eSortType.HP:
				lstSort.Add(new SSortValue(5, isIncrease));				//[오름차순|내림차순]정렬
				break;
			case eSortType.DAMAGE:
				lstSort.Add(new SSortValue(6, isIncrease));				//[오름차순|내림차순]정렬
				break;
		}
		lstSort.Add(new SSortValue(1, true));							//[오름차순|내림차순]정렬

		List<SortUnitData.SortData> lstUnitSortData = new List<SortUnitData.SortData>(2);
		for (int i = 0; i < dataList.Count; i++)
		{
			lstUnitSortData.Add(new SortUnitData.SortData(dataList[i]));
		}
		lstUnitSortData = SortUnitData.Sort(lstUnitSortData, lstSort);

		dataList.Clear();
		for (int i = 0; i < lstUnitSortData.Count; i++)
		{
			dataList.Add(lstUnitSortData[i].dataUnit);
		}
	}

	#region Event
	void OnClickSort()
	{
		List<UISelect.SelectData> lstData = new List<UISelect.SelectData>();

		string[] viewArr = new string[3];
		// Options are made by casting loop indices 0 to 2 to view types and 0 to 4 to sort types,
		// so their order follows the enum values. The popup returns indices into these arrays.
		for (int i = 0; i < 3; i++)
		{
			viewArr[i] = UIArmySort.UIArmySort.GetViewTypeString((eViewType)i);
		}
		lstData.Add(new UISelect.SelectData(GlobalFunction.GetString(10040402), viewArr, (int)m_viewType, false, false));

		string[] sortArr = new string[5];
		for (int i = 0; i < 5; i++)
		{
			sortArr[i] = UIArmySort.UIArmySort.GetSortTypeString((eSortType)i);
		}
		lstData.Add(new UISelect.SelectData(GlobalFunction.GetString(10040406), sortArr, (int)m_sortType, true, m_sortIncrease));

		System.Action<List<UISelect.SelectData>> OnSelectSubject = OnSelectSortValue;
		JalroRio.SingletonBase<UIManager>.Instance.Activate<UISelectPopup>(OnSelectSubject, lstData);
	}

	void OnSelectSortValue(List<UISelect.SelectData> selectData)
	{
		// Item 0 of the result is the view choice and item 1 the sort choice, matching the order
		// they were added in OnClickSort.
		m_viewType = (eViewType)selectData[0].m_selectIndex;
		m_sortType = (eSortType)selectData[1].m_selectIndex;
		m_sortIncrease = selectData[1].m_isIncrease;

		DataUpdate();
		Refresh();
	}

	void OnClickIncreaseChange()
	{
		m_sortIncrease = !m_sortIncrease;

		DataUpdate();
		Refresh();
	}

	#endregion
}

/*
 * Base list of minion unit IDs with view filtering and sorting. On open it loads every minion-tab
 * unit from TableUnit, counts owned minions, filters by owned or not owned, sorts by a chosen key
 * and direction, and hands the IDs to the list. The sort popup and the direction button change the
 * filter or sort state. Each then reloads the data, clears the selection, notifies onChangeSort
 * and refreshes the sort label and arrow. Subclasses can replace SetBaseIndex, DataUpdate and
 * UpdateUI.
 */
using System;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;
using UICard;
using UIArmySort;

namespace UIArmy
{
    public class UIArmy_ListMinionBase : UIListBase<int>
    {
        /// <summary>
        /// Handed to every slot in OnUpdateItem so slots can ask which deck is selected.
        /// </summary>
        public Func<int> onGetSelectDeckIndex;

        public Action<int> onSelectMinion;
        public Action onChangeSort;

        UILabel m_minionCount;
        UIButton m_btnSort;
        UIButton m_btnIncrease;
        UILabel m_lblSortType;
        UISprite m_imgSortType;

        /// <summary>
        /// Owned-minion count shown next to the list size in the header.
        /// </summary>
        int m_getCount;
        UIArmySort.eViewType m_viewType = UIArmySort.eViewType.ALL;
        UIArmySort.eSortType m_sortType = UIArmySort.eSortType.RARITY;
        bool m_sortIncrease = true;

        #region Logic
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();
                m_viewType = UIArmySort.eViewType.ALL;
                m_sortType = UIArmySort.eSortType.RARITY;
                // Init resets the direction flag to false, overriding the field's initial true.
                m_sortIncrease = false;
                Transform t = transform;
                m_minionCount = JalroRio.UITool.FindComponent<UILabel>(t.FindChild("Top/lblCount"));
                m_btnSort = JalroRio.UITool.FindComponent<UIButton>(t.FindChild("Top/GroupSort/btnSort"));
                m_btnIncrease = JalroRio.UITool.FindComponent<UIButton>(t.FindChild("Top/GroupSort/SortType"));
                m_lblSortType = JalroRio.UITool.FindComponent<UILabel>(t.FindChild("Top/GroupSort/SortType/lblSortType"));
                m_imgSortType = JalroRio.UITool.FindComponent<UISprite>(t.FindChild("Top/GroupSort/SortType/imgSortType"));

                EventDelegate.Set(m_btnSort.onClick, OnClickSort);
                EventDelegate.Set(m_btnIncrease.onClick, OnClickIncreaseChange);
			}
        }

        /// <summary>
        /// Order matters: DataUpdate fills the list before UpdateUI reads its item count for the
        /// header.
        /// </summary>
        protected override void PrevOpen()
        {
			base.PrevOpen();

			// Sets the stamina display flag on the template item, so rows created from it share
			// the setting.
			var obj = m_ListView.m_Item.GetComponentInChildren<UICard.UIMinionInfo>();
			if (obj != null)
			{
				obj.m_viewStemina = GlobalFunction.IsViewStemina();
			}

			SetBaseIndex();
            DataUpdate();
            UpdateUI();
        }

        public override void Refresh()
        {
            base.Refresh();
            m_lblSortType.text = UIArmySort.UIArmySort.GetSortTypeString(m_sortType);
            GlobalFunction.SetSortIncreaseSprite(m_imgSortType, m_sortIncrease);
        }

        protected override void OnUpdateItem(int index, GameObject go)
        {
            UIArmy_SlotMinionBase deckInfo = go.GetComponent<UIArmy_SlotMinionBase>();
            if (deckInfo != null)
            {
                deckInfo.onGetSelectDeckIndex = onGetSelectDeckIndex;
            }
            base.OnUpdateItem(index, go);
        }

        /// <summary>
        /// After the base click, the clicked unit ID is passed to onSelectMinion if one is set.
        /// </summary>
        public override void OnClick_Slot(int data, GameObject go)
        {
            base.OnClick_Slot(data, go);
            if(null != onSelectMinion)
            {
                onSelectMinion(data);
            }
        }
        #endregion

        /// <summary>
        /// Selects the first row holding unitIdx; if no row holds it, the selection is cleared with
        /// -1.
        /// </summary>
        public void SetFocusListMinion(int unitIdx)
        {
            for (int i = 0; i < this.DataList.Count; i++)
            {
                if (this.DataList[i] == unitIdx)
                {
                    this.ChangeSelectIndex(i);
                    return;
                }
            }
            this.ChangeSelectIndex(-1);
        }

        public void SetGetMinionCount(int count)
        {
            m_getCount = count;
        }

        #region virtual

        protected virtual void SetBaseIndex()
        {
            baseSelectIndex = -1;
        }

        /// <summary>
        /// Calls Init first so the labels exist even if UpdateUI runs before the normal init. Init
        /// is guarded, so repeat calls do nothing.
        /// </summary>
        protected virtual void UpdateUI()
        {
            Init();

            m_lblSortType.text = UIArmySort.UIArmySort.GetSortTypeString(m_sortType);
            GlobalFunction.SetSortIncreaseSprite(m_imgSortType, m_sortIncrease);

            int itemCount = GetItemCount();
            // Formats the owned count against the listed count; with HAVE or HAVENT filters the
            // second number is the filtered size.
            string countString = string.Format(GlobalFunction.GetString(10080024), m_getCount, itemCount);

            m_minionCount.text = string.Format("[ {0} ]", countString);
        }

        /// <summary>
        /// Table rows that return null are skipped. The owned count is set before SetList so
        /// UpdateUI can show it.
        /// </summary>
        protected virtual void DataUpdate()
        {
            TableUnit tUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>();
            int[] datas = tUnit.GetDataIdxArray((int)Global.UNIT_VIEW_TAP.MINION);

            List<TableUnit.Data > unitList = new List<TableUnit.Data>();
            for (int i = 0; i < datas.Length; i++)
            {
                TableUnit.Data data = tUnit.GetData(datas[i]);
                if (null != data)
                {
                    unitList.Add(data);
                }
            }

            SetGetMinionCount(JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.Count);
            SetList(unitList);
        }

        protected UIArmySort.eViewType ViewType
        {
            get { return m_viewType; }
        }
        #endregion

        #region private method
        /// <summary>
        /// Filters into a new list, sorts that list in place, then keeps only unit idx values as
        /// the list's data.
        /// </summary>
        protected void SetList(List<TableUnit.Data> baseDataList)
        {
            List<TableUnit.Data> dataUnitList = SortFilterViewType(baseDataList);
            SortList(dataUnitList);
            List<int> indexUnitList = new List<int>();
            for (int i = 0; i < dataUnitList.Count; i++)
            {
                indexUnitList.Add(dataUnitList[i].idx);
            }
            SetData(indexUnitList);
        }

        /// <summary>
        /// Null entries are dropped. HAVE keeps units found in users_minions and HAVENT keeps the
        /// others; any other view type keeps nothing.
        /// </summary>
        List<TableUnit.Data> SortFilterViewType(List<TableUnit.Data> baseDataList)
        {
            List<TableUnit.Data> sortDataList = new List<TableUnit.Data>();
            for (int i = 0; i < baseDataList.Count; i++)
            {
                if (baseDataList[i] != null)
                {
                    switch (m_viewType)
                    {
                        case UIArmySort.eViewType.ALL:
                            sortDataList.Add(baseDataList[i]);
                            break;
                            
                        case UIArmySort.eViewType.HAVE:
                            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(baseDataList[i].idx))
                            {
                                sortDataList.Add(baseDataList[i]);
                            }
                            break;

                        case UIArmySort.eViewType.HAVENT:
                            if (!JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(baseDataList[i].idx))
                            {
                                sortDataList.Add(baseDataList[i]);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
            return sortDataList;
        }

        /// <summary>
        /// Builds the sort keys in order: COMPOSE with false, then the chosen key with the current
        /// direction, then INDEX with true. It then rewrites dataList with the sorted units. A sort
        /// type not in the switch adds no middle key.
        /// </summary>
        void SortList(List<TableUnit.Data> dataList)
        {
            List<Sort.SSortValue> sortValue = new List<Sort.SSortValue>();
            sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.COMPOSE, false));
            switch (m_sortType)
            {
                case UIArmySort.eSortType.RARITY:
                    sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.RARE, m_sortIncrease));
                    break;
                case UIArmySort.eSortType.COST:
                    sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.COST, m_sortIncrease));
                    break;
                case UIArmySort.eSortType.LEVEL:
                    sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.LEVEL, m_sortIncrease));
                    break;
                case UIArmySort.eSortType.HP:
                    sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.HP, m_sortIncrease));
                    break;
                case UIArmySort.eSortType.DAMAGE:
                    sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.ATK, m_sortIncrease));
                    break;
            }
            sortValue.Add(new Sort.SSortValue((int)Sort.eSortType.INDEX, true));

            List<Sort.SortUnitData.SortData> sortList = new List<Sort.SortUnitData.SortData>();
            for (int i = 0; i < dataList.Count; i++)
            {
                sortList.Add(new Sort.SortUnitData.SortData(dataList[i]));
            }
            sortList = Sort.SortUnitData.Sort(sortList, sortValue);
            dataList.Clear();
            for (int i = 0; i < sortList.Count; i++)
            {
                dataList.Add(sortList[i].dataUnit);
            }
        }
        #endregion

        /// <summary>
        /// Opens a selection popup with two groups: view filter at position 0 and sort type plus
        /// direction at position 1. OnSelectSortValue reads them by those positions.
        /// </summary>
        void OnClickSort()
        {
            List<UISelect.SelectData> sortTypeList = new List<UISelect.SelectData>();
            string[] viewData = new string[(int)UIArmySort.eViewType.MAX];
            for (int i = 0; i < (int)UIArmySort.eViewType.MAX; i++)
            {
                viewData[i] = UIArmySort.UIArmySort.GetViewTypeString((UIArmySort.eViewType)i);
            }
            sortTypeList.Add(new UISelect.SelectData(GlobalFunction.GetString(10040402), viewData, (int)m_viewType, false, false));

            string[] sortData = new string[(int)UIArmySort.eSortType.MAX];
            for (int i = 0; i < (int)UIArmySort.eSortType.MAX; i++)
            {
                sortData[i] = UIArmySort.UIArmySort.GetSortTypeString((UIArmySort.eSortType)i);
            }
            sortTypeList.Add(new UISelect.SelectData(GlobalFunction.GetString(10040406), sortData, (int)m_sortType, true, m_sortIncrease));

            Action<List<UISelect.SelectData>> func = OnSelectSortValue;
            SingletonBase<UIManager>.Instance.Activate<UISelectPopup>(func, sortTypeList);
        }

        /// <summary>
        /// Applies the popup choice, reloads and re-sorts the data, and clears the selection
        /// because row positions may have changed.
        /// </summary>
        void OnSelectSortValue(List<UISelect.SelectData> selectData)
        {
            m_viewType = (UIArmySort.eViewType)selectData[0].m_selectIndex;
            m_sortType = (UIArmySort.eSortType)selectData[1].m_selectIndex;
            m_sortIncrease = selectData[1].m_isIncrease;

            DataUpdate();
            ChangeSelectIndex(-1);
            if(null != onChangeSort)
            {
                onChangeSort();
            }

            Refresh();
        }

        /// <summary>
        /// Flips only the sort direction, then runs the same reload, deselect, notify and refresh
        /// steps as OnSelectSortValue.
        /// </summary>
        void OnClickIncreaseChange()
        {
            m_sortIncrease = !m_sortIncrease;

            DataUpdate();
            ChangeSelectIndex(-1);
            if (null != onChangeSort)
            {
                onChangeSort();
            }

            Refresh();
        }
    } 
}

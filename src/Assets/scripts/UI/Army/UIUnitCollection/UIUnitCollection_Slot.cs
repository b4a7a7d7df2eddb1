/*
 * Draws one row per collection key: whether the collection is active, its buff description, its
 * name with an owned/total count, and a grid of unit widgets. UpdateUI first returns all widgets
 * from the row's last use to the list's pools. It then takes a new avatar or minion widget for
 * each unit index in the table row. m_controller is cast to UIUnitCollection_List, which supplies
 * both the pools and the description formatter.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using System;
using UICard;

namespace UIArmy.UIUnitCollection
{
    public class UIUnitCollection_Slot : UIListSlotBase<int>
    {
		private UILabel m_lblName;
		private UILabel m_lblDesc;
		private UIGrid m_grid;
		private List<UIUnitInfo> m_lstSlots;
		private GameObject m_objActivate;
		private GameObject m_objDeactivate;

        public override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

				m_lblName = UITool.FindComponent<UILabel>(this, "lblName");
				m_lblDesc = UITool.FindComponent<UILabel>(this, "lblDesc");
				m_objActivate = UITool.FindGameObject(this, "Activate");
				m_objDeactivate = UITool.FindGameObject(this, "Deactivate");
				m_grid = UITool.FindComponent<UIGrid>(this, "Units");
            }
        }
        protected override void UpdateUI()
        {
			// Init only runs once, so calling it here makes sure the labels and grid are found
			// before the first update.
			Init();
			
			TableCollection.Data tableData = SingletonBase<TableManager>.Instance.Get<TableCollection>().GetData(Data);
			
			if(GlobalBase<UserDataManager>.Instance.IsGetCollection(Data) == true)
			{
				m_objActivate.SetActive(true);
				m_objDeactivate.SetActive(false);
			}
			else
			{
				m_objActivate.SetActive(false);
				m_objDeactivate.SetActive(true);
			}

				
			float value;
			// Percentage buffs pass value_pct and other buffs pass value; each is cut to an int
			// first. GetDesc later scales percentage values by 0.01.
			if(tableData.buff_type.ToString().Contains("Pct"))
			{
				value = (int)tableData.value_pct;
			}
			else
			{
				value = (int)tableData.value;
			}

			string desc = ((UIUnitCollection_List)m_controller).GetDesc(tableData.buff_target, tableData.buff_type, value);
			m_lblDesc.text = desc;

			int getCount = 0;
			int maxCount = 0;
			int unitCount = tableData.unit_idx.Count;

			// Returning the old widgets first lets the pools reuse them; without this, widgets
			// from the previous data would stay under this grid.
			if(m_lstSlots == null)
				m_lstSlots = new List<UIUnitInfo>();

			// 슬롯 회수
			for(int i = 0; i < m_lstSlots.Count; i++)
			{
				((UIUnitCollection_List)m_controller).RecallUnitInfo(m_lstSlots[i]);
			}
			m_lstSlots.Clear();
			
			for(byte i = 0; i < unitCount; i++)
			{
				int unit_idx = tableData.unit_idx[i];
				TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unit_idx);

				// Ownership is counted for every unit index, but maxCount only counts units found
				// in TableUnit. With 3 indices, one of them missing from the table but owned, the
				// name shows 3/2.
				bool isGot = GlobalBase<UserDataManager>.Instance.IsGetUnit(tableData.unit_idx[i]);

				if(unitData != null)
				{	
					UIUnitInfo slot = GetRewardSlot((Global.DEF_UNIT_TYPE)unitData.unit_type);
					
					slot.SetData(unit_idx, true, 1);

					slot.SetTweenWidgetValue(isGot);
					
					maxCount++;
				}
				
				getCount += isGot ? 1 : 0;
			}
			
			m_lblName.text = string.Format("{0} ({1}/{2})", GlobalFunction.GetString(tableData.name_idx), getCount, maxCount);
			// Repositioning runs after every widget has been moved under the grid, so the layout
			// includes all of them.
			m_grid.Reposition();
			
			return;
		}

        private UIUnitInfo GetRewardSlot(Global.DEF_UNIT_TYPE unit_type)
        {
            UIUnitInfo info = null;

            // Every unit type except avatar gets a minion widget.
            if (unit_type == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR)
            {
                info = ((UIUnitCollection_List)m_controller).GetAvatarInfo();
            }
            else
            {
                info = ((UIUnitCollection_List)m_controller).GetMinionInfo();
            }

            if (info != null)
            {
				if(m_lstSlots == null)
					m_lstSlots = new List<UIUnitInfo>();

                // Moving the widget under the grid, and recording it, is what lets the next
                // UpdateUI recall it.
                info.transform.parent = m_grid.transform;
                m_lstSlots.Add(info);
            }

            return info;
        }
    }
}

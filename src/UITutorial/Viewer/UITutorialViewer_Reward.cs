/*
 * Fills a grid with reward slots for a list of ItemData, reusing hidden slot objects. SetData
 * hides all slots and gives each entry a minion slot or an item slot named by its list index. It
 * then repositions the grid. Item and minion slots live in separate pools that grow on demand and
 * are not destroyed here.
 */
using JalroRio;
using System.Collections.Generic;
using UnityEngine;
namespace UITutorial.Viewer
{
    public class UITutorialViewer_Reward : UIObjectBase
    {
        /// <summary>
        /// Frame size for newly created slots; 0 means the default of 100.
        /// </summary>
        public int SlotFrameSize = 0;

        private UIGrid m_grid;
        private List<UICard.UIItemInfo> m_itemSlot;
        private List<UICard.UIMinionInfo> m_minionSlot;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_grid = UITool.FindComponent<UIGrid>(this);
                // Alphabetic sorting, together with index-prefixed slot names, keeps the grid in
                // list order.
                m_grid.sorting = UIGrid.Sorting.Alphabetic;
            }
        }

        public void SetData(List<ItemData> r_data)
        {
            // Init is called here so SetData works even before the panel has been opened.
            Init();

            Clear();

            if (r_data != null)
            {
                for (int i = 0; i < r_data.Count; ++i)
                {
                    // The list index is passed so names follow list order even when entries are
                    // skipped. For example, entries 0, 2 and 3 with entry 1 skipped produce 00, 02
                    // and 03.
                    SetReward(r_data[i], i);
                }
            }

            m_grid.enabled = true;
            m_grid.Reposition();
        }

        public void Clear()
        {
            if (m_itemSlot != null)
            {
                for (int i = 0; i < m_itemSlot.Count; ++i)
                {
                    m_itemSlot[i].SetActive(false);
                }
            }

            if (m_minionSlot != null)
            {
                for (int i = 0; i < m_minionSlot.Count; ++i)
                    m_minionSlot[i].SetActive(false);
            }
        }
        
        void SetReward(ItemData data, int idx)
        {
            // Null entries and NONE entries produce no slot.
            if (data == null)
                return;

            if (data.ItemType == Global.EDEF_ITEM_TYPE.NONE)
                return;

            if ( data.ItemType == Global.EDEF_ITEM_TYPE.MINION )
            {
                var slot = GetMinionSlot();
                
                slot.SetData( data.ItemIdx, false, 1 );
                slot.SetData_Count(data.ItemCount);
                slot.SetActive(true);
                // The two-digit prefix, such as 03_Minion, makes alphabetic order match index
                // order for indices 0 to 99.
                slot.gameObject.name = string.Format("{0}_Minion", idx.ToString("00"));
            }
            else
            {
                var slot = GetItemSlot();
                slot.SetData( data.ItemType, data.ItemIdx, data.ItemCount);
                slot.SetActive(true);
                slot.gameObject.name = string.Format("{0}_Item", idx.ToString("00"));
            }

            
        }

        private UICard.UIItemInfo GetItemSlot()
        {
            if (m_itemSlot == null)
            {
                m_itemSlot = new List<UICard.UIItemInfo>();
            }

            UICard.UIItemInfo slot = null;
            // The loop keeps the last inactive slot it finds, so any hidden slot can be reused.
            for (int i = 0; i < m_itemSlot.Count; ++i)
            {
                if (m_itemSlot[i].GetActive() == false)
                {
                    slot = m_itemSlot[i];
                }
            }

            if (slot == null)
            {
                slot = UIItemCardSlot.LoadCardInfo(transform);
                // A new slot is created under this transform, configured, hidden and added to the
                // pool; the caller activates it.
                slot.m_frameSize = SlotFrameSize != 0 ? SlotFrameSize : 100;
                slot.CountViewType = UICard.UICardInfo.INFOTYPE.NORMAL;
                slot.SetDefault();
                slot.SetActive(false);

                m_itemSlot.Add(slot);
            }

            return slot;
        }   
        
        private UICard.UIMinionInfo GetMinionSlot()
        {
            if (m_minionSlot == null)
            {
                m_minionSlot = new List<UICard.UIMinionInfo>();
            }

            UICard.UIMinionInfo slot = null;
            for (int i = 0; i < m_minionSlot.Count; ++i)
            {
                if (m_minionSlot[i].GetActive() == false)
                {
                    slot = m_minionSlot[i];
                }
            }

            if (slot == null)
            {
                slot = UIMinionSlot.LoadCardInfo(transform);
                slot.m_frameSize = SlotFrameSize != 0 ? SlotFrameSize : 100;
                // Minion slots hide level and experience and show the count in the normal style.
                slot.m_viewLevel = false;
                slot.m_viewEXP = UICard.UIUnitInfo.EVIEW_TYPE.NONE;
                slot.m_viewCount = UICard.UIMinionInfo.EVIEW_COUNT_TYPE.NORMAL;
                slot.SetDefault();
                slot.SetActive(false);

                m_minionSlot.Add(slot);
            }
            return slot;
        }
    }
}

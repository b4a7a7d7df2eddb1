/*
 * Shows the clan shop's grid of slots for UIClanShop. Init finds the grid, hides the template slot
 * and gives it the manager's buy and price callbacks. GetSlot clones the template as needed and
 * wires the same callbacks on each clone. SetData stores the list, and Refresh redraws from it,
 * activating one slot per entry. Init must run before SetData, because clones take their callbacks
 * from m_manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UIClan
{
    /// <summary>
    /// 클랜 상점 리스트
    /// </summary>
    public class UIClanShopList : JalroRio.UIObjectBase
    {
        UIGrid m_grid;
        GameObject m_objOriginalSlot;
        List<ClanShopData> m_listData;

        UIClanShop m_manager;
        List<UIClanShopSlot> m_listSlot;
        /// <summary>
        /// Created on first use with room for fMaxSlotCount slots.
        /// </summary>
        List<UIClanShopSlot> ListSlot
        {
            get
            {
                if (m_listSlot == null)
                    m_listSlot = new List<UIClanShopSlot>(ClanShopData.fMaxSlotCount);

                return m_listSlot;
            }
        }

        //===================================================================================
        // 기본 동작관련 함수
        //===================================================================================
        public void Init(UIClanShop manager)
        {
            m_manager = manager;

            // The null check keeps the grid lookup and template setup to the first call, while
            // m_manager is updated on every call.
            if (m_grid == null)
            {
                m_grid = JalroRio.UITool.FindComponent<UIGrid>(transform.FindChild("Grid"));
                m_objOriginalSlot = transform.FindChild("Grid/Slot").gameObject;
                // The template is hidden so it is not shown as a slot; SetData activates each
                // clone it uses.
                m_objOriginalSlot.SetActive(false);

                UIClanShopSlot slot = m_objOriginalSlot.GetComponent<UIClanShopSlot>();
                slot.onDelBuy = m_manager.OnClickItemBuy;
                slot.onGetPrice = m_manager.BuyRuby;
            }
        }

        public void SetData(List<ClanShopData> listData)
        {
            m_listData = listData;

            SetData();
        }

        public override void Refresh()
        {
            SetData();
        }

        //===================================================================================
        // 리스트
        //===================================================================================
        void SetData()
        {
            // Null entries are drawn as locked slots. The loop count follows the list, for example
            // six entries from ClanShopData.
            for (int i = 0; i < m_listData.Count; ++i)
            {
                var slot = GetSlot(i);
                slot.SetData(m_listData[i], i);
                slot.gameObject.SetActive(true);
            }

            m_grid.enabled = true;
            m_grid.Reposition();
        }

        void Clean()
        {
            for (int i = 0; i < ListSlot.Count; ++i)
            {
                ListSlot[i].gameObject.SetActive(false);
            }
        }

        UIClanShopSlot GetSlot(int index)
        {
            // The list grows one clone at a time until the index exists. For example, an empty
            // list asked for index 2 gains three clones.
            while (ListSlot.Count <= index)
            {
                var insertChild = NGUITools.AddChild(m_grid.gameObject, m_objOriginalSlot);
                UIClanShopSlot slot = insertChild.GetComponent<UIClanShopSlot>();
                slot.onDelBuy = m_manager.OnClickItemBuy;
                slot.onGetPrice = m_manager.BuyRuby;

                ListSlot.Add(slot);
            }

            return ListSlot[index];
        }
    }
}

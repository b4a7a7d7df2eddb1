/*
 * Holds the attack order as an ordered list of search types and lets the player reorder it by
 * dragging. Init runs once, found through the item prefab's drag group, and hooks the shared drag
 * panel's cursor callbacks. A drop onto a slot calls ChangeData, which swaps two entries,
 * refreshes the view and raises onChangeData. IsCanAIManage reports whether AI selection is
 * currently allowed by asking the owner's callback.
 */
using UnityEngine;
using System;
using JalroRio;
using UIComponent;

namespace UIArmy.AttackSequence
{
    public class UIArmy_AttackSequenceList : UIListBase<Global.SearchType>
    {
        /// <summary>
        /// Supplied by the owner. When unset, IsCanAIManage returns false.
        /// </summary>
        public Func<bool> onIsCanSelectAI = null;
        /// <summary>
        /// Raised after every successful swap, so the owner can store the new order.
        /// </summary>
        public System.Action onChangeData = null;

        private UIDragPanel dragPanel = null;
        private UIDragContainer[] m_dragContainer = null;
        protected override void Init()
        {
            // Guarded by IsInit, so the cursor handlers are attached only once.
            if (IsInit.Equals(false))
            {
                base.Init();

                // The drag panel is looked up through the group of the list's item template. The
                // template must carry a UIDragItem.
                UIDragItem dragItem = m_ListView.m_Item.GetComponent<UIDragItem>();
                dragPanel = UIDragPanel.GetDragPanel(dragItem.group);
                EventDelegate.Add(dragPanel.cursor.onDrag, OnDelegate_DragStart);
                dragPanel.cursor.onDragEnd = OnDelegate_DragEnd;
            }
        }

        public bool IsCanAIManage()
        {
            if (onIsCanSelectAI != null)
            {
                return onIsCanSelectAI();
            }

            return false;
        }

        void OnDelegate_DragStart()
        {
            object data = dragPanel.cursor.GetData();
            Global.SearchType retType = (Global.SearchType)data;
        }

        /// <summary>
        /// Swaps two positions in place. Any index outside 0 to count-1, including -1, makes the
        /// call do nothing.
        /// </summary>
        public void ChangeData(int slot01, int slot02)
        {
            if (slot01 < 0 ||
                slot01 >= GetItemCount() ||
                slot02 < 0 ||
                slot02 >= GetItemCount()) 
                return;

            Global.SearchType temp = DataList[slot01];
            DataList[slot01] = DataList[slot02];
            DataList[slot02] = temp;

            Refresh();

            if (onChangeData != null)
            {
                onChangeData();
            }
        }

        /// <summary>
        /// Drop handler. A drop on no container, on a container without a slot, or on a slot
        /// holding the same type is ignored.
        /// </summary>
        void OnDelegate_DragEnd(UIDragItem dragItem, UIDragContainer contactContainer)
        {
            // The item's data must be a boxed SearchType, or the cast throws.
            object data = dragItem.GetData();
            Global.SearchType retType = (Global.SearchType)data;
            if (contactContainer != null)
            {
                UIArmy_AttackSequenceSlot slot = contactContainer.GetComponent<UIArmy_AttackSequenceSlot>();

                if (slot != null &&
                    retType != slot.Data)
                {
                    int retValue = DataList.IndexOf(retType);
                    // Two positions at index 3 or higher cannot swap with each other. Example:
                    // index 4 dropped onto slot 5 is ignored, while index 4 dropped onto slot 1
                    // swaps.
                    if (retValue >= 3 && slot.Index >= 3)
                        return;

                    ChangeData(retValue, slot.Index);
                }
            }
        }


    }

}

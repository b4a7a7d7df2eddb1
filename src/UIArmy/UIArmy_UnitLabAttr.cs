/*
 * Lab attribute screen for one minion. It shows the minion's info and current attribute, plus a
 * Develop button that spends attribute tickets, or rubies when tickets run short, to roll a new
 * attribute on the server. A rolled attribute stays pending as NewAttr until the child select
 * popup keeps or applies it, and while one is pending, Continue replaces Develop and reopens that
 * popup. Init wires the popup's callbacks back to Refresh and OnSetEffect, so the popup's
 * responses redraw this screen and play the rarity effect on its attribute slot.
 */
using UnityEngine;
using System.Collections.Generic;

using JalroRio;
using LitJson;

namespace UIArmy
{
    public class UIArmy_UnitLabAttr : UIArmy_MainBase
    {
        public System.Action onRefresh;

        UICard.UIMinionInfo m_info;

        UIButton m_btnDevelop;
        UIButton m_btnContinue;
        UICard.UIItemInfo m_infoPrice;

        int m_selectUnitIdx;
        UIArmy_UnitLabAttrSelect m_attrSelectPopup;

        /// <summary>
        /// True only while the select popup exists and is active.
        /// </summary>
        public bool isPopup
        {
            get
            {
                if (m_attrSelectPopup == null) return false;
                return m_attrSelectPopup.IsActive;
            }
        }

        UIArmy_UnitLabAttrSlot m_attrSlot;
        /// <summary>
        /// Both costs are read from constants each time they are used.
        /// </summary>
        int NeedTicket { get { return GlobalFunction.GetConstValue("ES_TICKET_CNT"); } }
        int NeedRuby { get { return GlobalFunction.GetConstValue("ES_RUBY_CNT"); } }

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_info = UITool.FindComponent<UICard.UIMinionInfo>(m_hideGroup, "CommonMinionInfo");

                m_btnDevelop = UITool.FindComponent<UIButton>(m_hideGroup, "Buttons/btnDevelop");
                m_btnContinue = UITool.FindComponent<UIButton>(m_hideGroup, "Buttons/btnContinue");
                m_infoPrice = UITool.FindComponent<UICard.UIItemInfo>(m_btnDevelop, "Price");
                m_attrSelectPopup = UITool.FindComponent<UIArmy_UnitLabAttrSelect>(m_hideGroup, "PopupAttrSelect");
                // The popup starts closed; it opens only after a roll or through Continue.
                m_attrSelectPopup.Close(true);

                // The slot placed in the scene is only hidden; the live slot is a fresh copy of
                // the loaded prefab under AttributeSlotPosition.
                GameObject prefab = UITool.FindGameObject(m_hideGroup, "AttributeSlot");
                prefab.SetActive(false);
                
                GameObject positionObj = UITool.FindGameObject(m_hideGroup, "AttributeSlotPosition");

                GameObject newObj = ResourceLoader.GetPrefab(ResourceLoader.DATA.UI, "AttributeSlot") as GameObject;
                newObj = NGUITools.AddChild(positionObj, newObj);

                m_attrSlot = newObj.GetComponent<UIArmy_UnitLabAttrSlot>();
                m_attrSlot.LoadEffect();

                EventDelegate.Set(m_btnContinue.onClick, new EventDelegate(OnClickAttrContinue));

                m_attrSelectPopup.SetAction(Refresh, OnSetEffect);
                EventDelegate.Set(m_btnDevelop.onClick, new EventDelegate(OnClickAttrChange));
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            // The resource bar switches to attribute tickets while this screen is open, and
            // PrevClose restores it with BackUI.
            UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.ATT_TICKET, false);
            // Starts with unit 0, which RequestAttrChange refuses, until SelectUnit sets a real
            // unit.
            SelectUnit(0);
        }

        protected override void PrevClose()
        {
            base.PrevClose();
            UIUserResouce_Manager.instance.BackUI();
        }

        public void SelectUnit(int unitIdx)
        {
            m_selectUnitIdx = unitIdx;
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            m_info.SetData(m_selectUnitIdx, true);

            UserDataManager.Users_Minion.LabAttribute lab = null;
            TableUnitLabAttr.Data attr = null;
            GlobalFunction.GetMinionAttributeData(m_selectUnitIdx, ref lab, ref attr);

            m_attrSlot.SelectAttr(lab);

            UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(m_selectUnitIdx);
            // A pending NewAttr means a roll is waiting for a decision, so only Continue is
            // offered.
            if (lab != null && lab.NewAttr != null)
            {
                m_btnContinue.gameObject.SetActive(true);
                m_btnDevelop.gameObject.SetActive(false);
            }
            else
            {
                m_btnContinue.gameObject.SetActive(false);
                m_btnDevelop.gameObject.SetActive(true);

                UITool.SetButtonEnable(m_btnDevelop, (minion != null), true);

                // The price shows tickets when enough are held and rubies otherwise, e.g. needing
                // 3 tickets with 2 held shows the ruby cost.
                if (GlobalBase<UserDataManager>.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.ATT_TICKET) >= NeedTicket)
                {
                    m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.ATT_TICKET, NeedTicket, false);
                }
                else
                {
                    m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, NeedRuby, true);
                    
                }
            }

        }

        private void OnClickAttrChange()
        {
            UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(m_selectUnitIdx);
            if (minion == null)
            {
                UITool.SetButtonEnable(m_btnDevelop, false, true);
            }
            else
            {
                PriceCheck();
            }
        }

        private void PriceCheck()
        {
            PopupManager.instance.Close(false);

            // Tickets are checked first, and because of the short-circuit the ruby check only runs
            // when tickets fall short.
            if (GlobalBase<UserDataManager>.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.ATT_TICKET) >= NeedTicket
                || UIShop_Manager.instance.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, NeedRuby))
            {
                RequestAttrChange();
            }
        }
#region Request
        void RequestAttrChange()
        {
            // Unit 0 is treated as no selection and nothing is sent.
            if (m_selectUnitIdx == 0) return;

            Dictionary<string, object> post = GlobalFunction.GetBasePackget();
            post.Add("unit_idx", m_selectUnitIdx);
            SingletonBase<RequestHandler>.Instance.Request("/minion/attr/change", post, OnResponseAttrChange);
        }
#endregion
#region Response
        void OnResponseAttrChange(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();
            }

            // The owner's refresh runs even when the request failed.
            if (onRefresh != null) { onRefresh(); }

            UserDataManager.Users_Minion.LabAttribute lab = null;
            TableUnitLabAttr.Data attr = null;
            GlobalFunction.GetMinionAttributeData(m_selectUnitIdx, ref lab, ref attr);
            // A roll that left a pending NewAttr opens the select popup. Otherwise the effect for
            // the attribute row's rarity plays on the slot.
            if(lab != null && lab.NewAttr != null)
            {
                m_attrSelectPopup.SetData(m_selectUnitIdx);
                m_attrSelectPopup.Open(true);
            }
            else
            {
                if(attr != null)
                {
                    m_attrSlot.SetEffect(attr.Rarity);
                }
            }

            
            
        }
#endregion
        private void OnClickAttrContinue()
        {
            UserDataManager.Users_Minion.LabAttribute lab = null;
            TableUnitLabAttr.Data attr = null;

            // The popup loads the unit's data from user data before it opens.
            m_attrSelectPopup.SetData(m_selectUnitIdx);
            m_attrSelectPopup.Open(true);
        }

        private void OnSetEffect()
        {
            UserDataManager.Users_Minion.LabAttribute lab = null;
            TableUnitLabAttr.Data attr = null;

            GlobalFunction.GetMinionAttributeData(m_selectUnitIdx, ref lab, ref attr);
            if (attr != null)
            {
                m_attrSlot.SetEffect(attr.Rarity);
            }
        }

        public override void OnClickBack()
        {
            // Back only closes an open popup here; when no popup is active, nothing else happens.
            if (m_attrSelectPopup.IsActive == true)
            {
                m_attrSelectPopup.OnClickBack();
                return;
            }
        }

    }

    
}

/*
 * Draws and handles one clan shop slot. SetData sets up child references and the button on first
 * use, then draws one of three states. Null data is shown as locked with the required lab level.
 * Item type NONE is shown as empty. Otherwise the item appears as a minion or item card, with
 * either a price panel and an enabled button or a bought panel. A click checks CCP and opens a
 * confirm popup. Confirming checks again and passes the slot index to onDelBuy.
 */
using UnityEngine;
using JalroRio;
using System;

namespace UIClan
{
    /// <summary>
    /// 클랜 상점 슬롯
    /// </summary>
    public class UIClanShopSlot : MonoBehaviour
    {
        ClanShopData m_data;
        int m_dataIndex;
        UIMinionSlot m_minionSlot;
        UIItemCardSlot m_itemCardSlot;
        UIButton m_btnSlot;
        UILabel nameLabel;

        GameObject m_goBuyYes;
        GameObject m_goBuyNo;
        UICard.UIItemInfo m_buyNoItemInfo;

        GameObject m_goLock;
        UILabel m_lblNeedLevel;

        TweenTargetWidget m_tweenTargetWidget;

        /// <summary>
        /// Both callbacks are set by UIClanShopList: onGetPrice returns the CCP price and onDelBuy
        /// receives the slot index.
        /// </summary>
        public System.Func<int> onGetPrice;
        public Action<int> onDelBuy;

        void Init()
        {
            // A null button means setup has not run yet, so child lookups happen once per slot.
            if (m_btnSlot == null)
            {
                m_minionSlot = GetComponent<UIMinionSlot>();
                m_minionSlot.Init();

                m_itemCardSlot = GetComponent<UIItemCardSlot>();
                m_itemCardSlot.Init();

                m_btnSlot = gameObject.GetComponent<UIButton>();
                // EventDelegate.Set replaces the existing handlers, so the click handler is
                // registered once.
                EventDelegate.Set(m_btnSlot.onClick, new EventDelegate(OnClickBuy));

                var tr = transform;

                nameLabel = tr.FindChild("NameLabel").GetComponent<UILabel>();
                
                m_goBuyYes = tr.FindChild("BuyYes").gameObject;
                m_goBuyNo = tr.FindChild("BuyNo").gameObject;
                m_buyNoItemInfo = m_goBuyNo.GetComponentInChildren<UICard.UIItemInfo>();
                m_buyNoItemInfo.SetDefault();

                m_goLock = tr.FindChild("Lock").gameObject;
                m_lblNeedLevel = m_goLock.transform.FindChild("Set/lbNeedLevel").GetComponent<UILabel>();

                m_tweenTargetWidget = tr.GetComponent<TweenTargetWidget>();
            }
        }

        public void SetData(ClanShopData clanShop, int index)
        {
            // 기본 초기화
            Init();
            // The button starts disabled; only the buyable-item branch enables it again.
            UITool.SetButtonEnable(m_btnSlot, false);

            // 데이터 값 갱신
            m_data = clanShop;
            m_dataIndex = index;

            if(clanShop == null)
            {
                int clan_lab_lv = 0;
                int curLabLv = UserDataManager.Instance.UsersClan.ClanData.m_clanInfo.ShopLevel;
                var clanLabInfo = TableManager.Instance.Get<TableClanLab>().GetDataList();
                // The locked slot at index i needs the lab level of the first row whose
                // ShopSlotCnt is i + 1. For example, index 4 looks for ShopSlotCnt 5, and if no
                // row matches, the level stays 0.
                for(int i = 0; i < clanLabInfo.Count; ++i)
                {
                    if(clanLabInfo[i].ShopSlotCnt == (index+1))
                    {
                        clan_lab_lv = clanLabInfo[i].LabLv;
                        break;
                    }
                }

                nameLabel.text = string.Empty;
                m_lblNeedLevel.text = string.Format(GlobalFunction.GetString(10050117), clan_lab_lv);
                
                m_tweenTargetWidget.SetState(TweenTargetWidget.State.Disabled, false);
                m_minionSlot.SetActive(false);
                m_itemCardSlot.SetActive(false);
                m_goBuyYes.gameObject.SetActive(false);
                m_goBuyNo.gameObject.SetActive(false);
                m_goLock.gameObject.SetActive(true);
            }
            else
            {
                // An empty slot shows a default minion card with no name or buy panel, and its
                // button stays disabled.
                if (clanShop.item_type == Global.EDEF_ITEM_TYPE.NONE)
                {
                    m_minionSlot.SetActive(true);
                    m_itemCardSlot.SetActive(false);

                    m_goBuyYes.gameObject.SetActive(false);
                    m_goBuyNo.gameObject.SetActive(false);

                    nameLabel.text = string.Empty;
                    m_minionSlot.SetDefault();
                }
                else
                { 
                    if (clanShop.item_type == Global.EDEF_ITEM_TYPE.MINION)
                    {
                        m_minionSlot.SetActive(true);
                        m_itemCardSlot.SetActive(false);

                        m_minionSlot.SetDataAndCount(clanShop.item_idx, clanShop.item_cnt);
                    }
                    else
                    {
                        m_minionSlot.SetActive(false);
                        m_itemCardSlot.SetActive(true);
                        m_itemCardSlot.SetData(clanShop.item_type, clanShop.item_idx, clanShop.item_cnt);
                    }

                    nameLabel.text = GlobalFunction.GetItemString(clanShop.item_type, clanShop.item_idx);

                    if (clanShop.buy_yn == true)
                    {
                        // The price shown comes from onGetPrice at draw time.
                        m_buyNoItemInfo.SetData_Price(Global.EDEF_ITEM_TYPE.CCP, onGetPrice(), false);
                        UITool.SetButtonEnable(m_btnSlot, true);
                        m_goBuyYes.gameObject.SetActive(false);
                        m_goBuyNo.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_goBuyYes.gameObject.SetActive(true);
                        m_goBuyNo.gameObject.SetActive(false);
                    }
                }

                m_goLock.gameObject.SetActive(false);
            }
        }

        void OnClickBuy()
        {
            // Locked and empty slots ignore clicks.
            if (m_data == null || m_data.item_type == Global.EDEF_ITEM_TYPE.NONE)
                return;

            // 구매 여부 체크
            if (m_data.buy_yn == true)
            {
                // Checking here avoids opening the popup when the user cannot pay.
                if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.CCP, onGetPrice()).Equals(false))
                {
                    return;
                }
                string itemName = GlobalFunction.GetItemString(m_data.item_type, m_data.item_idx);
                string title = GlobalFunction.GetString(10130030);
                string content = string.Format(GlobalFunction.GetString(10130031), itemName);

                PopupManager.instance.AddUseResourcePopup(
                    title,
                    content,
                    m_data.item_type,
                    m_data.item_idx,
                    m_data.item_cnt,
                    Global.EDEF_CASH_TYPE.CCP,
                    onGetPrice(),
                    new EventDelegate(PopupDelegate),
                    null,
                    true,
                    UIBackgroundControl.EBackground_Type.CLAN);
            }
        }

        void PopupDelegate()
        {
            PopupManager.instance.Close(false);

            // The CCP check runs again on confirm, before the buy is requested.
            if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.CCP, onGetPrice()).Equals(false))
            {
                return;
            }

            if (onDelBuy != null)
            {
                // The index passed is the slot's list position, which UIClanShop sends as
                // slot_num.
                onDelBuy(m_dataIndex);
            }
        }
    }
}

/*
 * Runs the clan shop page. Opening requests /clan/shop, and the response sets the slot count,
 * refresh ruby cost, CCP buy price and end time. It then builds the slot data through ClanShopData
 * and hands it to UIClanShopList. Update counts down to the end time every frame and reloads the
 * list once that time passes. A refresh spends rubies to reload the items. A buy sends the slot
 * index, then applies the reward and marks that slot as bought before redrawing.
 */
using UnityEngine;
using JalroRio;
using LitJson;
using System.Collections.Generic;
using UICard;
using Spine;
using System.Linq;

namespace UIClan
{
    /// <summary>
    /// 클랜 상점 UI
    /// </summary>
    public class UIClanShop : UIClanBase
    {
        int slot_cnt;
        public int SlotCnt { get { return slot_cnt; } }
        int refresh_ruby;
        int buy_ccp;

        /// <summary>
        /// The server time at which the shop list expires. int.MaxValue means no deadline is being
        /// tracked.
        /// </summary>
        double m_goalTime;      // 목표 시간 
        /// <summary>
        /// The buy response handler reads this to know which entry of m_datas to mark as bought.
        /// </summary>
        int send_slot_num;      // 보낸 슬롯 번호
        public Transform tranBtnRefresh;
        UILabel m_lblTime;
        UIItemInfo m_refreshPrice;

        public UIClanShopList m_ClanShopList;

        public List<ClanShopData> m_datas;

        /// <summary>
        /// Returns the CCP price from the last list response; slots read it through onGetPrice.
        /// </summary>
        public int BuyRuby()
        {
            return buy_ccp;
        }

        //===================================================================================
        // 기본 동작관련 함수
        //===================================================================================
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_pageType = ECLAN_PAGE.SHOP;
                m_titleIdx = 10050071;
                m_sound = "BGM_CLAN_LOBBY";
                // tranBtnRefresh is a public field and must be assigned before Init, since the
                // timer label and price are found under it.
                m_lblTime = tranBtnRefresh.FindChild("TimeLabel").GetComponent<UILabel>();
                m_refreshPrice = tranBtnRefresh.FindChild("Price").GetComponent<UIItemInfo>();

                // The list receives this page so its slots can call OnClickItemBuy and BuyRuby.
                m_ClanShopList.Init(this);
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // The deadline is parked at the maximum so Update does not trigger a second list
            // request while the first is pending.
            m_goalTime = int.MaxValue;

            RequestList();
        }

        public override void SetData(params object[] args)
        {

        }

        protected override void PostClose()
        {
            base.PostClose();

            m_ClanShopList.Close(true);
        }

        //===================================================================================
        // Unity 기본 함수들
        //===================================================================================
        void Update()
        {
            // Update runs before Init has found m_lblTime, so it waits for the page to be
            // initialised.
            if (IsInit == false)
                return;

            SetRemainTime();
        }

        //===================================================================================
        // 버튼 이벤트 관련
        //===================================================================================
        public void OnClickRefresh()
        {
            // The ruby cost comes from the last list response. If the user lacks rubies, no
            // refresh request is sent.
            if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, refresh_ruby).Equals(false))
            {
                return;
            }

            RequestRefresh();
        }

        public void OnClickItemBuy(int index)
        {
            RequestItemBuy(index);
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        //===================================================================================
        // Call Back 함수
        //===================================================================================
        void SetRequestListData(JsonData jsonData)
        {
            ConvertJson.ToInt32(jsonData, "slot_cnt", ref slot_cnt);
            ConvertJson.ToInt32(jsonData, "refresh_ruby", ref refresh_ruby);
            ConvertJson.ToInt32(jsonData, "buy_ccp", ref buy_ccp);

            // If end_time is missing, the default maximum keeps the countdown from expiring.
            int end_time = int.MaxValue;
            ConvertJson.ToInt32(jsonData, "end_time", ref end_time);
            m_goalTime = end_time;

            // Each response builds a new list and replaces m_datas.
            m_datas = new ClanShopData(jsonData, slot_cnt).m_listData;

            SetRemainTime();

            m_refreshPrice.SetData_Price(Global.EDEF_CASH_TYPE.RUBY, refresh_ruby);
        }

        void SetRemainTime()
        {
            // Once the deadline is reached, it is parked at the maximum before requesting. This
            // prevents Update from sending a request every frame until the response arrives.
            if (m_goalTime <= TimeManager.Instance.ServerTime)
            {
                m_goalTime = int.MaxValue;
                RequestList();
            }
            else
            {
                // The time left is truncated to whole seconds. For example, a goal of 5000 with a
                // server time of 4400.7 passes 599 to ConvertTimeText.
                m_lblTime.text = string.Format("{0} {1}",
                                               UITool.ConvertTimeText((int)(m_goalTime - TimeManager.Instance.ServerTime)),
                                               GlobalFunction.GetString(170166));
            }
        }

        //===================================================================================
        // Request 함수들
        //===================================================================================
        void RequestList()
        {
            var packet = GlobalFunction.GetBasePackget();
            packet.Add("clan_idx", UserDataManager.Instance.UsersClan.ClanIdx);

            SingletonBase<RequestHandler>.Instance.Request("/clan/shop", packet, OnRequestList);
        }

        void OnRequestList(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                SetRequestListData(jsonData);

                // The list is filled before it opens, so it opens showing the new data.
                m_ClanShopList.SetData(m_datas);
                m_ClanShopList.Open(true);

                EndPageLoad();
            }
            else
            {
                // On failure, loading is ended and the page returns to the main lobby.
                EndPageLoad();
                OnClickBack();
            }
        }

        void RequestRefresh()
        {
            var packet = GlobalFunction.GetBasePackget();
            packet.Add("clan_idx", UserDataManager.Instance.UsersClan.ClanIdx);

            SingletonBase<RequestHandler>.Instance.Request("/clan/shop/refresh", packet, OnRequestRefresh);
        }

        void OnRequestRefresh(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                // User data, including rubies, is merged first, and then the list is redrawn in
                // place without reopening.
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateRuby();
                SetRequestListData(jsonData);
                m_ClanShopList.SetData(m_datas);
                m_ClanShopList.Refresh();
            }
        }

        void RequestItemBuy(int slot_num)
        {
            // The index is kept so the response handler can update that slot's data.
            send_slot_num = slot_num;
            var packet = GlobalFunction.GetBasePackget();
            packet.Add("clan_idx", UserDataManager.Instance.UsersClan.ClanIdx);
            packet.Add("slot_num", slot_num);

            SingletonBase<RequestHandler>.Instance.Request("/clan/shop/buy", packet, OnRequestItemBuy);
        }

        void OnRequestItemBuy(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                // Item 정보갱신
                if (jsonData.Keys.Contains("item"))
                {
                    var table = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
                    string itemString = ConvertJson.ToString(jsonData["item"]["item_type"]);
                    int item_idx = ConvertJson.ToInt32(jsonData["item"]["item_idx"]);
                    int item_cnt = ConvertJson.ToInt32(jsonData["item"]["item_cnt"]);
                    Global.EDEF_ITEM_TYPE item_type = (Global.EDEF_ITEM_TYPE)table.GetValue(itemString);
                    GlobalFunction.UpdateUserDataForReward(item_type, item_idx, item_cnt, true);
                }

                // 데이터 갱신
                m_datas[send_slot_num].buy_yn = false;

                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();
                m_ClanShopList.Refresh();
            }
        }
    }
}

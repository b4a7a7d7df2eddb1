/*
 * Shows the clan-war entrant popup. Opening it asks the server for the entrant list of the user's
 * clan, rebuilds a shared list of ClanWarUsersData from the response, and refreshes the list view
 * bound to that list. Init binds the single list instance to the view once, so each later load
 * clears and refills it in place. A failed request ends the page load and closes the popup through
 * OnClickBack, which also empties the list.
 */
using JalroRio;
using LitJson;
using System;
using System.Collections.Generic;
namespace UIClan
{
    /// <summary>
    /// 클랜전 - 참가자 선택 정보 팝업
    /// </summary>
    public class UIClan_ClanWar_Users : UIClanBase
    {
        UILabel m_lblUserCount;
        UIClan_ClanWar_UsersList m_usersList;
        List<ClanWarUsersData> m_datas;

        override protected void Init()
        {
            if (IsInit != true)
            {
                base.Init();
                m_pageType = ECLAN_PAGE.CLAN_WAR_USERS;

                UnityEngine.Transform tContent = this.transform.FindChild("Anim/Content");
                m_lblUserCount = tContent.FindChild("lblUserCount").GetComponent<UILabel>();
                m_usersList = tContent.GetComponentInChildren<UIClan_ClanWar_UsersList>();

                // The list view keeps this exact instance, so SetData(JsonData) must clear and
                // refill it rather than assign a new list.
                m_datas = new List<ClanWarUsersData>();
                m_usersList.SetData(m_datas);

            }
        }
        override public void SetData(params object[] args)
        {
            Init();
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            m_usersList.Open(true);

            RequestClanWarUsers();
        }
        override public void Refresh()
        {
            m_usersList.Refresh();
        }
        void SetData(JsonData jsonData)
        {
            m_datas.Clear();
            // A response without clan_war_enter leaves the list empty, and the label then reports
            // zero entrants.
            if (jsonData.Keys.Contains("clan_war_enter") == true)
            {
                JsonData jsonDatas = jsonData["clan_war_enter"];
                for (int i = 0; i < jsonDatas.Count; i++)
                {
                    ClanWarUsersData wardData = new ClanWarUsersData();
                    wardData.UpdateData(jsonDatas[i]);
                    m_datas.Add(wardData);
                }
            }

            // The format gets the entrant count and the clan's maximum member count. For example,
            // 12 entrants in a clan capped at 30 passes 12 and 30.
            m_lblUserCount.text = string.Format(GlobalFunction.GetString(10080024), m_datas.Count, GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.MemberCountMax);
            Refresh();
        }

        public override void OnClickBack()
        {
            m_datas.Clear();
            base.OnClickBack();

            ClosePopup(PageType);
        }
        void RequestClanWarUsers()
        {
            Dictionary<string, object> parameter = GlobalFunction.GetBasePackget();
            parameter.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

            SingletonBase<RequestHandler>.Instance.Request("/clan/war/enter_user", parameter, OnResponceClanWarUsers, true);
        }
        void OnResponceClanWarUsers(JsonData jsonData, int errorCode)
        {
            // On failure, EndPageLoad runs first, then OnClickBack clears the list and closes this
            // popup.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.NONE) == true)
            {
                SetData(jsonData);
                EndPageLoad();
            }
            else
            {
                EndPageLoad();
                OnClickBack();
            }
        }
    }
}

/*
 * Lobby page shown to a player who is not in a clan. On opening, it reports the state of the
 * player's latest join request and shows explanatory text. If IsOpenClan is false, it raises a
 * popup whose OK button leaves the clan UI through onChangePage(EXIT). The Create and Search
 * buttons only forward page changes through onChangePage. When the player already has a clan,
 * PrevOpen leaves both labels as they were.
 */
using JalroRio;
using System;
using UnityEngine;
using UsersClanData;

namespace UIClan
{
    class UIClan_MainLobby_Independent : UIClanCircleFrame
    {
        public System.Action<ECLAN_PAGE, object[]> onChangePage;

        private UILabel m_lblRequestState;
        private UILabel m_lblExplain;

        /// <summary>
        /// Looks up the two labels once, after base.Init, guarded by IsInit.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                Transform tf = this.transform;
                m_lblRequestState = UITool.FindComponent<UILabel>(tf.FindChild("ClanInfo/lblRequestState"));
                m_lblExplain = UITool.FindComponent<UILabel>(tf.FindChild("ClanInfo/lblExplain"));
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            UserDataManager.Users_Clan userClan = UserDataManager.Instance.UsersClan;
            bool isGetClan = userClan.IsGetClan;
            if (isGetClan.Equals(false))
            {
                ClanJoin clanJoin = UserDataManager.Instance.UsersClan.JoinData;
                // The first matching case wins. No join data or an empty clan name clears the
                // label. A cancelled status takes precedence over an expired EndTime, and any
                // other request counts as still pending. Each message is formatted with
                // userClan.ClanJoinName.
                if (clanJoin == null || string.IsNullOrEmpty(clanJoin.ClanName))
                {
                    m_lblRequestState.text = string.Empty;
                }
                else if(clanJoin.Status == ECLAN_ACCEPT_TYPE.Cancel)
                {
                    m_lblRequestState.text = string.Format(GlobalFunction.GetString(10050139), userClan.ClanJoinName);
                }
                else if (clanJoin.EndTime < TimeManager.Instance.ServerTime)
                {
                    m_lblRequestState.text = string.Format(GlobalFunction.GetString(10050140), userClan.ClanJoinName);
                }
                else
                {
                    m_lblRequestState.text = string.Format(GlobalFunction.GetString(10050033), userClan.ClanJoinName);
                }

                m_lblExplain.text = GlobalFunction.GetString(10050012);

                // This check runs after the labels are set, so the text is already filled in
                // behind the popup.
                if (userClan.IsOpenClan.Equals(false))
                {
                    PopupManager.instance.AddPopup(181001, 10050191, PopupManager.POPUPTYPE.OK, new EventDelegate(OnDelNeedLevelOK));
                }
            }
        }

        public void OnClickCreate()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.CREATE, null); }
        }

        public void OnClickSearch()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.SEARCH, null); }
        }

        /// <summary>
        /// Closes the popup before asking the owner to switch to the EXIT page.
        /// </summary>
        private void OnDelNeedLevelOK()
        {
            PopupManager.instance.Close();
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.EXIT, null); }
        }
    }
}

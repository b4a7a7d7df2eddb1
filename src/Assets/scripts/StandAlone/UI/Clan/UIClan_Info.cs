/*
 * Shows the player's clan info page. Each open requests fresh clan data from ClanManager and, on
 * success, fills the info widget from UsersClan.ClanData and shows the clan action points. Without
 * clan data, or on a failed response, the page goes back to the main lobby.
 */
using UnityEngine;
using JalroRio;
using LitJson;

namespace UIClan
{
    public class UIClan_Info : UIClanBase
    {
        private UIClan.Module.UIClanInfo	m_clanInfo;
        private UICard.UIItemInfo			m_clanActionPoint;
        #region UIClanBase
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_pageType = ECLAN_PAGE.INFO;
                m_titleIdx = 10050016;
                m_sound		= "BGM_CLAN_LOBBY";

                Transform traContent = transform.FindChild("Anim/Content");

                m_clanInfo = traContent.FindChild("ClanInfo").GetComponent<UIClan.Module.UIClanInfo>();
                // Set with null at init; the real data arrives in OnResponseClanInfo.
                m_clanInfo.SetData(null);

                m_clanActionPoint = traContent.FindChild("ClanInfo/ClanPoint").GetComponent<UICard.UIItemInfo>();
                m_clanActionPoint.SetDefault();
            }
        }
        protected override void PrevOpen()
        {
            base.PrevOpen();

            RequestClanInfo();
        }
		public override void SetData(params object[] args)
		{
		}

        public override void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        /// <summary>
        /// The null check comes before any request, so a player without clan data never sends one
        /// from this page.
        /// </summary>
        private void RequestClanInfo()
        {
			if (UserDataManager.Instance.UsersClan.ClanData == null)
			{
				OnClickBack();
				return;
			}
                            
			ClanManager.Instance.RequestClanInfo(OnResponseClanInfo);
        }
        private void OnResponseClanInfo(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                // The info is read from UsersClan.ClanData, not from jsonData.
                UsersClanData.ClanInfoBase clanInfo = UserDataManager.Instance.UsersClan.ClanData.m_clanInfo;
                m_clanInfo.SetData(clanInfo);	// guild

                m_clanActionPoint.SetData_Price(Global.EDEF_ITEM_TYPE.CAP, UserDataManager.Instance.UsersClan.CAP, false);
                EndPageLoad();
            }
            else
            {
				// EndPageLoad runs on both paths, so the loading state ends before the page
				// leaves.
				EndPageLoad ();
				OnClickBack ();
            }
        }

        #endregion // UIClanBase
    }
}

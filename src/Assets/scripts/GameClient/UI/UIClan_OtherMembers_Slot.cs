/*
 * Draws one row of another clan's member list. It shows the avatar, townhall level, name, a grade
 * label for the master and submaster only, the league icon, the time since last login and a visit
 * button. The row belonging to the current user hides both the login time and the visit button. A
 * visit click goes through the owning list's Request_VisitTown with the member's u_idx.
 */
using UnityEngine;
using JalroRio;
using System;
using UICard;

namespace UIClan.OtherMembers
{
    public class UIClan_OtherMembers_Slot : UIListSlotBase<ClanMemberData>
    {
		UIAvatarInfo m_avatarInfo;
		UILabel m_lblTownhallLevel;
		UILabel m_lblUserName;
		UILabel m_lblClanGrade;
		UISprite m_imgleagueIcon;
		GameObject m_objTime;
		UILabel m_lblLastLoginTime;
		UIButton m_btnVisit;

		private Action requestCallback;

        public override void Init()
        {
            if (IsInit == false)
            {
                base.Init();

                UnityEngine.Transform Info = transform.FindChild("Info");

				if (Info != null)
				{
					m_avatarInfo = Info.FindChild("AvatarInfo_Icon").GetComponent<UIAvatarInfo>();
					m_avatarInfo.SetDefault();

					m_lblTownhallLevel = Info.FindChild("lblClanTownhallLevel").GetComponent<UILabel>();

					m_lblUserName = Info.FindChild("lblUserName").GetComponent<UILabel>();
					m_lblClanGrade = Info.FindChild("lblClanGrade").GetComponent<UILabel>();
					m_imgleagueIcon = Info.FindChild("imgFrame/imgLeagueIcon").GetComponent<UISprite>();
					m_objTime = UITool.FindGameObject(Info ,"Time");
					m_lblLastLoginTime = Info.FindChild("Time/lblLastLoginTime").GetComponent<UILabel>();
				}
                // The visit button lookup runs whether or not the "Info" child exists, and the
                // click handler is added only once, inside the init guard.
                m_btnVisit = transform.FindChild("btnVisit").GetComponent<UIButton>();
                EventDelegate.Add(m_btnVisit.onClick, new EventDelegate(OnClick_Visit));
                UILabel lbl = m_btnVisit.transform.FindChild("lblBtn").GetComponent<UILabel>();
                lbl.text = GlobalFunction.GetString(10050057);
            }
        }

        protected override void UpdateUI()
        {
			// A null Data returns before Init and before any widget is touched.
			if (Data == null)
				return;
            Init();
			TableUnitCostume.Data costumeData = TableManager.Instance.Get<TableUnitCostume>().GetData(Data.costume_idx);
			// If the costume index has no table row, the avatar is not updated.
			if (costumeData != null)
			{
				m_avatarInfo.SetData(costumeData.unit_idx, costumeData.idx);
			}
			m_lblTownhallLevel.text = string.Format(GlobalFunction.GetString(10050197), Data.townhall_level);
			m_lblUserName.text = Data.user_name;
			
			// Only MASTER and SUBMASTER get a visible grade label; every other grade hides it.
			switch(Data.grade)
			{
				case Global.USER_CLAN_GRADE.MASTER:
					m_lblClanGrade.text = GlobalFunction.GetString(10050044);
					m_lblClanGrade.gameObject.SetActive(true);
					break;
				case Global.USER_CLAN_GRADE.SUBMASTER:
					m_lblClanGrade.text = GlobalFunction.GetString(10050138);
					m_lblClanGrade.gameObject.SetActive(true);
					break;
				default:
					m_lblClanGrade.gameObject.SetActive(false);
					break;
			}
			SetLeagueInfo();
			SetTime();
			SetActionButtons();
        }

		void SetLeagueInfo()
		{
			// 1 is the league index used when there is no data.
			int league_idx = 1;
			if (Data != null)
			{
				league_idx = Data.league_idx;
			}
			UITool.SetLeagueImage(m_imgleagueIcon, league_idx);
		}

		void SetTime()
		{
			if (Data == null)
				return;
			// Comparing u_idx with the current user's User_IDX hides the time on the player's own
			// row.
			if (UserDataManager.Instance.User_IDX == Data.u_idx)
			{
				m_objTime.SetActive(false);
				return;
			}
			m_objTime.SetActive(true);
			// The elapsed seconds are server time minus login_time, truncated to an int. For
			// example, 93784 seconds is 1 day, 2 hours, 3 minutes and 4 seconds, so the day branch
			// runs with 1. Ten or more days use a separate string. Between 1 and 59 seconds, the
			// minute string is shown with 1. Zero or negative elapsed time falls through to the
			// last string.
			double elapsedTime = TimeManager.Instance.ServerTime - Data.login_time;
			TimeSpan span = new TimeSpan(0,0, (int)elapsedTime);
			string logintimeLabel = string.Empty;
			if (span.Days >= 10)
			{
				logintimeLabel = string.Format(GlobalFunction.GetString(10100018), span.Days);
			}
			else if (span.Days > 0)
			{
				logintimeLabel = string.Format(GlobalFunction.GetString(10100017), span.Days);
			}
			else if (span.Hours > 0)
			{
				logintimeLabel = string.Format(GlobalFunction.GetString(10100016), span.Hours);
			}
			else if (span.Minutes > 0)
			{
				logintimeLabel = string.Format(GlobalFunction.GetString(10100015), span.Minutes);
			}
			else if (span.Seconds > 0)
			{
				logintimeLabel = string.Format(GlobalFunction.GetString(10100015), 1);
			}
			else
			{
				logintimeLabel = GlobalFunction.GetString(10100014);
			}
			m_lblLastLoginTime.text = logintimeLabel;
		}

		void SetActionButtons()
		{
			// The visit button is shown for every row except the current user's own.
			if (UserDataManager.Instance.User_IDX == Data.u_idx)
			{
				m_btnVisit.gameObject.SetActive(false);
			}
			else
			{
				m_btnVisit.gameObject.SetActive(true);
			}
		}

        /// <summary>
        /// The controller is cast to UIClan_OtherMembers_List, and the request carries this row's
        /// u_idx.
        /// </summary>
        public void OnClick_Visit()
		{
			(m_controller as UIClan_OtherMembers_List).Request_VisitTown(Data.u_idx);
		}
    }
}

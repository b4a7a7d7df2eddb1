/*
 * Page that shows the members of another clan. SetData stores the page to return to and the target
 * clan index, and PrevOpen requests that clan's member list. The response is parsed, sorted and
 * handed to the list, which is then opened. The list reads the clan index back through
 * OnGetClanIdx and sends visit requests up through OnRequest_VisitTown. A successful visit changes
 * scene and passes the stored return page along.
 */
using UnityEngine;
using JalroRio;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UIClan.OtherMembers;

namespace UIClan
{
	public class UIClan_OtherMembers : UIClanBase
	{
		UIClan_OtherMembers_List		m_list = null;
		int targetClan_idx;

		ECLAN_PAGE beforePage;

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();
				m_pageType = ECLAN_PAGE.OTHER_CLAN_MEMBER_LIST;
				m_titleIdx = 10050002;

				m_sound = "BGM_CLAN_LOBBY";

				var content = this.transform.FindChild("Anim/Content");
				m_list = content.FindChild("MemberList").GetComponent<UIClan_OtherMembers_List>();

				m_list.OnGetClanIdx = GetClanIdx;
				m_list.OnRequest_VisitTown = Request_VisitTown;
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();
			RequestClanUserList();
		}

		public override void SetData(params object[] args)
		{
			// args[0] must be an ECLAN_PAGE and args[1] an int clan index. This has to run before
			// the page opens, because PrevOpen requests members for targetClan_idx.
			beforePage = (ECLAN_PAGE)args[0];
			targetClan_idx = (int)args[1];
		}

		int GetClanIdx()
		{
			return targetClan_idx;
		}

		public override void OnClickBack()
		{
			base.OnClickBack();
			ChangePage(beforePage);
		}

		void RequestClanUserList()
		{
			ClanManager.Instance.RequestClanUserList(targetClan_idx, OnResponseClanUserList);
		}

		void OnResponseClanUserList(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode))
			{
				List<ClanMemberData> sortedData = GetMemberList(jsonData["clan_user"]);
				// Members are ordered by grade ascending, then by townhall level descending, then
				// by login_time ascending. For example, two members of equal grade with levels 9
				// and 7 appear as 9 first.
				sortedData = sortedData.OrderBy(o => o.grade).ThenByDescending(o => o.townhall_level).ThenBy(o => o.login_time).ToList();
				m_list.SetData(sortedData);
				m_list.Open();
				EndPageLoad();
			}
			else
			{
				// On failure the loading state still ends, and the page backs out to the previous
				// page.
				EndPageLoad();
				OnClickBack();
			}
		}

		List<ClanMemberData> GetMemberList(JsonData jsonData)
		{
			List<ClanMemberData> memberList = new List<ClanMemberData>();

			// A non-array value produces an empty member list.
			if (jsonData.IsArray)
			{
				for (int arrayIndex = 0; arrayIndex < jsonData.Count; ++arrayIndex)
				{
					ClanMemberData member = new ClanMemberData();
					member.UpdateData(jsonData[arrayIndex]);
					memberList.Add(member);
				}
			}
			return memberList;
		}

		private void Request_VisitTown(string user_idx)
		{
			ClanManager.Instance.RequestClanVisit(user_idx, OnResponse_VisitTown);
		}

		private void OnResponse_VisitTown(JsonData jsonData, int errorCode)
		{
			// A failed visit response changes nothing, and the page stays as it is.
			if (GlobalFunction.IsSuccess(jsonData, errorCode))
			{
				GameMain.Instance.ChangeScene(GameMain.SCENE.OTHER_USER, 
					UILobbyOtherUser.EBefore_Page.Clan, beforePage);
			}
		}
	}
}

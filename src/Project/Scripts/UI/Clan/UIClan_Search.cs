/*
 * Clan search page. It shows a ranking list, a second list holding either recommended clans or
 * name search results, and a detail panel for the selected clan; only one of the two lists is open
 * at a time. Opening resets the search state and requests the ranking. Each list response selects
 * index 0, which clears the panel and hides the join button. Choosing a slot requests that clan's
 * info and refreshes the join button, whose label and enabled state depend on the user's clan
 * membership and pending join request.
 */
using JalroRio;
using LitJson;
using UIClan.Module;
using UIClan.Search;
using UnityEngine;
using System.Collections.Generic;

namespace UIClan
{
	public class UIClan_Search : UIClanBase
	{
		private UIButton m_btnTopRank;
		private UIButton m_btnRecommend;
		private UIInput m_inputSearchClanName;
		private UIButton m_btnSearch;
		/// <summary>
		/// The last name searched; the same name is not searched again while the normal list is
		/// open.
		/// </summary>
		private string m_searchName;

		private UIClanInfo m_clanInfo;
		private UIClan_Search_List m_listRank;
		private UIClan_Search_List m_listNormal;

		private UIButton m_clanJoinRequest;
		private UILabel m_lblClanJoinRequest;

		/// <summary>
		/// The chosen clan index; 0 clears the detail panel and hides the join button.
		/// </summary>
		private int m_selectClanIdx;

		//------------------------------------------------
		// 초기화 및 리셋
		//------------------------------------------------
		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init ();

				m_pageType = ECLAN_PAGE.SEARCH;
				m_titleIdx = 10050005;
				m_sound = Global.SOUND_BGM.BGM_CLAN_LOBBY.ToString ();

				Transform tran = transform.FindChild ("Anim/Content");

				m_clanInfo = tran.FindChild ("Left").FindComponent<UIClanInfo> ();
				// The detail panel starts empty until a clan is picked.
				m_clanInfo.SetData (null);

				m_clanJoinRequest = tran.FindChild ("Left/Join/btnJoinRequest").FindComponent<UIButton>();
				EventDelegate.Add (m_clanJoinRequest.onClick, OnClickJoinRequest);

				m_lblClanJoinRequest = tran.FindChild ("Left/Join/btnJoinRequest/lblPush").FindComponent<UILabel> ();

				m_btnTopRank = tran.FindChild ("Right/btnTopRank").FindComponent<UIButton> ();
				EventDelegate.Add (m_btnTopRank.onClick, OnClickClanRanking);

				m_btnRecommend = tran.FindChild ("Right/btnRecommend").FindComponent<UIButton> ();
				EventDelegate.Add (m_btnRecommend.onClick, OnClickRecommend);

				m_btnSearch = tran.FindChild ("Right/btnSearch").FindComponent<UIButton> ();
				EventDelegate.Add (m_btnSearch.onClick, OnClickSearch);

				m_inputSearchClanName = tran.FindChild ("Right/Input").FindComponent<UIInput> ();
				// Search names are capped at 18 typed characters here and at 18 bytes in
				// OnClickSearch; the hint is formatted with 9 and 18.
				m_inputSearchClanName.defaultText = string.Format (GlobalFunction.GetString (10000025), 9, 18);
				m_inputSearchClanName.characterLimit = 18;
				EventDelegate.Add (m_inputSearchClanName.onSubmit, OnSumitClanName);

				m_listRank = tran.FindChild ("Right/Drag_Rank").FindComponent<UIClan_Search_List> ();
				m_listNormal = tran.FindChild ("Right/Drag_Normal").FindComponent<UIClan_Search_List> ();

				// Both lists report slot clicks and member-button clicks back to this page.
				m_listRank.OnSelectClan = SelectClan;
				m_listRank.OnClanMembers = OnClick_ClanMembers;

				m_listNormal.OnSelectClan = SelectClan;
				m_listNormal.OnClanMembers = OnClick_ClanMembers;
			}
		}

		public override void SetData (params object[] args)
		{
		}

		protected override void PrevOpen ()
		{
			base.PrevOpen ();

			m_searchName = string.Empty;
			m_inputSearchClanName.value = string.Empty;
			m_selectClanIdx = -1;

			RequestClanRanking ();
		}

		private void UpdateButtonState()
		{
			// The recommend button is hidden once the user belongs to a clan.
			if (GlobalBase<UserDataManager>.Instance.UsersClan.IsGetClan)
			{
				m_btnRecommend.gameObject.SetActive (false);
			}
			else
			{
				m_btnRecommend.gameObject.SetActive (true);
			}

			// The join button is hidden with no selection or for clan members. Otherwise it shows
			// the normal label, enabled, unless the pending request targets this same clan; that
			// case switches the label and disables the button.
			if (m_selectClanIdx.Equals(0) || GlobalBase<UserDataManager>.Instance.UsersClan.IsGetClan)
			{
				m_clanJoinRequest.gameObject.SetActive (false);
			}
			else
			{
				m_clanJoinRequest.gameObject.SetActive (true);
			
				m_lblClanJoinRequest.text = GlobalFunction.GetString(10050065);
				UITool.SetButtonEnable (m_clanJoinRequest, true);

				if (GlobalBase<UserDataManager>.Instance.UsersClan.IsHaveRequestJoin)
				{
					if (GlobalBase<UserDataManager>.Instance.UsersClan.JoinData != null
						&& GlobalBase<UserDataManager>.Instance.UsersClan.JoinData.ClanIdx == m_selectClanIdx)
					{
						m_lblClanJoinRequest.text = GlobalFunction.GetString (10050068);
						UITool.SetButtonEnable (m_clanJoinRequest, false);
					}
				}
			}
		}
			
		private void SelectClan(int clan_idx)
		{
			// Choosing the same clan again only refreshes the buttons, with no new info request.
			if (m_selectClanIdx == clan_idx)
			{
				UpdateButtonState ();
				return;
			}

			m_selectClanIdx = clan_idx;	

			if (m_selectClanIdx.Equals (0))
			{
				m_clanInfo.SetData (null);
			}
			else
			{
				// A non-zero index fetches the clan's info, and OnResponseClanInfo fills the
				// panel.
				RequestClanInfo (clan_idx);
			}
				
			UpdateButtonState ();
		}

		private void OnClick_ClanMembers(int clan_idx)
		{
			if (clan_idx == 0)
			{
				return;
			}

			// The member list opens only for clans already cached in ClanManager; SEARCH is passed
			// as the return page, followed by the clan index.
			if (GlobalBase<ClanManager>.Instance.GetClanInfo(clan_idx) == null)
			{
				return;
			}

			ChangePage (ECLAN_PAGE.OTHER_CLAN_MEMBER_LIST, ECLAN_PAGE.SEARCH, clan_idx);
		}

		private void OnClickJoinRequest()
		{
			// The user is already in a clan, so only the buttons are refreshed, which hides the
			// join button.
			if (GlobalBase<UserDataManager>.Instance.UsersClan.IsGetClan)
			{
				UpdateButtonState ();
				return;
			}

			// A pending request to a different clan asks before replacing it, and confirming sends
			// the join with overwrite true. For example, with a request pending for clan A and
			// clan B selected, the popup names A and B.
			if (GlobalBase<UserDataManager>.Instance.UsersClan.IsHaveRequestJoin)
			{
				if (GlobalBase<UserDataManager>.Instance.UsersClan.JoinData != null 
					&& GlobalBase<UserDataManager>.Instance.UsersClan.JoinData.ClanIdx == m_selectClanIdx)
				{
					return;
				}

				var title = GlobalFunction.GetString (10130032);
				var message = string.Format (GlobalFunction.GetString (10130033),
					GlobalBase<UserDataManager>.Instance.UsersClan.ClanJoinName, GlobalBase<ClanManager>.Instance.GetClanInfo(m_selectClanIdx).ClanName);

				PopupManager.instance.AddPopup (title, message, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate (PopupDel_JoinRequest), null, true, UIBackgroundControl.EBackground_Type.COMMON);
				return;
			}

			// With no pending request, a JoinData already pointing at this clan sends nothing;
			// otherwise the join is sent without overwrite.
			if (GlobalBase<UserDataManager>.Instance.UsersClan.JoinData != null
				&& GlobalBase<UserDataManager>.Instance.UsersClan.JoinData.ClanIdx == m_selectClanIdx)
			{
				return;
			}

			RequestClanJoin (false);
		}

		private void PopupDel_JoinRequest()
		{
			PopupManager.instance.Close (false);
			RequestClanJoin (true);
		}

		private void OnClickClanRanking()
		{
			// If the ranking list is already shown and the ranking request is throttled, the list
			// is only reset and the selection cleared, with no request.
			if (m_listRank.IsActive)
			{
				if (GlobalBase<ClanManager>.Instance.WaitRequester_ClanSearchRank.IsCanRequest == false)
				{
					m_listRank.Reset ();
					SelectClan (0);
					return;
				}
			}
				
			RequestClanRanking ();
		}

		private void OnClickRecommend()
		{
			// Throttling shows the remaining time only when the normal list is already open;
			// coming from the ranking list always sends a request.
			if (m_listNormal.IsActive)
			{
				if (GlobalBase<ClanManager>.Instance.WaitRequester_ClanSearchRecommend.IsCanRequest == false)
				{
					UISystemMessage.ShowText (170332, GlobalBase<ClanManager>.Instance.WaitRequester_ClanSearchRecommend.RemainTime);
					return;
				}
			}
			
			RequestClanRecommend ();
		}

		private void OnClickSearch()
		{
			// Checks run in order: empty name, byte length over 18, then a repeat of the current
			// search.
			if (string.IsNullOrEmpty (m_inputSearchClanName.value))
			{
				UISystemMessage.ShowText (GlobalFunction.GetString (10050023));
				return;
			}

			if (StringHandle.ByteLength(m_inputSearchClanName.value) > 18)
			{
				string text = string.Format (GlobalFunction.GetString(10000026), 9, 18, GlobalFunction.GetString(10050022));
				UISystemMessage.ShowText (text);
				return;
			}

			if (m_listNormal.IsActive)
			{
				if (m_searchName != null && m_searchName.Equals (m_inputSearchClanName.value))
				{
					return;
				}
			}

			m_searchName = m_inputSearchClanName.value;

			RequestClanSearch (m_searchName);
		}

		private void OnSumitClanName()
		{
			m_inputSearchClanName.value = StringHandle.CutByte (m_inputSearchClanName.value, 18);
		}

		public override void OnClickBack ()
		{
			base.OnClickBack ();

			ChangePage(ECLAN_PAGE.MAIN_LOBBY);
		}

		private void RequestClanJoin(bool overwrite)
		{
			UsersClanData.ClanInfoBase info = GlobalBase<ClanManager>.Instance.GetClanInfo(m_selectClanIdx);
			ObjectBuilding townhall = ObjectManager.Instance.Get_TownHall ();

			// The town hall level must be at least ConditionIdx. For example, ConditionIdx 5 with
			// level 4 shows a message and sends nothing.
			if (info.ConditionIdx > townhall.Level)
			{
				UISystemMessage.ShowText (GlobalFunction.GetString (10050136));
				return;
			}

			GlobalBase<ClanManager>.Instance.RequestClanJoin (m_selectClanIdx, overwrite, OnResponsClanJoin);
		}

		private void OnResponsClanJoin(JsonData jsonData, int errorCode)
		{
			// User data is updated from the response before the success check, so failures update
			// it too.
			UserDataManager.Instance.UpdateData (jsonData);

			if (GlobalFunction.IsSuccess (jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
				var text = string.Format(GlobalFunction.GetString(10050067), GlobalBase<ClanManager>.Instance.GetClanInfo(m_selectClanIdx).ClanName);
				UISystemMessage.ShowText (text);

				// After success, if the user now has a clan index above 0, the clan index and name
				// are sent as a clan join socket event.
				if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx > 0)
				{
					JsonWriter writer = new JsonWriter ();
					writer.WriteObjectStart ();
					writer.WritePropertyName ("c_idx");
					writer.Write (GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);
					writer.WritePropertyName ("c_name");
					writer.Write (GlobalBase<UserDataManager>.Instance.UsersClan.ClanName);
					writer.WriteObjectEnd ();

					SocketIOManager.Instance.Send (Global.SOCKETIO_EVENT.C2S_CLAN_JOIN, writer.ToString ());
				}

				// Success leaves this page for the main lobby.
				OnClickBack ();
			}
			else
			{
				UpdateButtonState ();
			}
		}

		//------------------------------------------------
		// 서버 요청 함수
		//------------------------------------------------
		private void RequestClanRanking()
		{
			GlobalBase<ClanManager>.Instance.RequestClanRanking (OnResponseClanRanking);
		}

		private void OnResponseClanRanking(JsonData jsonData, int errorCode)
		{
			// Ranking results open the rank list and close the normal list; on failure the page
			// ends its load and backs out.
			if (errorCode == 0)
			{
				m_listRank.SetData (GlobalBase<ClanManager>.Instance.GetClanSearchRank ());
				m_listRank.Open (true);
				m_listNormal.Close (true);

				SelectClan (0);

				EndPageLoad ();
			}
			else
			{
				EndPageLoad ();
				OnClickBack ();
			}
		}

		/// <summary>
		/// Page defaults to 1, and the only call in this class passes just the name.
		/// </summary>
		private void RequestClanSearch(string clanName = "", int page = 1)
		{
			GlobalBase<ClanManager>.Instance.RequestClanSearch (clanName, page, OnResponseClanSearch);
		}

		private void OnResponseClanSearch(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode))
			{
				// Collects clan_idx from each entry of clan_list; a response without clan_list
				// gives an empty list.
				List<int> list = new List<int> ();
				if (jsonData.Keys.Contains ("clan_list"))
				{
					for (int i = 0; i < jsonData ["clan_list"].Count; ++i)
					{
						int clan_idx = 0;

						ConvertJson.ToInt32 (jsonData ["clan_list"] [i], "clan_idx", ref clan_idx);

						list.Add (clan_idx);
					}
				}
					
				m_listNormal.SetData (list);
				m_listNormal.Open (true);

				m_listRank.Close (true);

				SelectClan (0);

				EndPageLoad ();
			}
			else
			{
				EndPageLoad ();
				OnClickBack ();
			}
		}

		private void RequestClanRecommend()
		{
			GlobalBase<ClanManager>.Instance.RequestClanRecommend (OnResponseClanRecommend);
		}

		private void OnResponseClanRecommend(JsonData jsonData, int errorCode)
		{
			// Unlike the ranking and search responses, this response does not call EndPageLoad.
			if (errorCode == 0)
			{
				m_listNormal.SetData (GlobalBase<ClanManager>.Instance.GetClanSearchRecommend ());
				m_listNormal.Open (true);

				m_listRank.Close (true);

				SelectClan (0);
			}
			else
			{
				OnClickBack ();
			}
		}

		private void RequestClanInfo(int clanIdx)
		{
			GlobalBase<ClanManager>.Instance.RequestClanSearchInfo (clanIdx, OnResponseClanInfo);
		}

		private void OnResponseClanInfo(JsonData jsonData, int errorCode)
		{
			// Reads the cached info for the current selection, not for the requested index, and
			// does not look at errorCode. If the selection changed before the response arrived,
			// the panel shows the newer selection's cached info.
			var info = GlobalBase<ClanManager>.Instance.GetClanInfo (m_selectClanIdx);
			m_clanInfo.SetData (info);
		}
	}
}

/*
 * Clan message board page. On open it shows its list and asks ClanManager for the board, then
 * fills the list from ClanManager's cached board when the response arrives. Posting trims the
 * text, checks its length in bytes, runs it through the string filter and sends it; a successful
 * write clears the input and reloads the list from the cache. Refresh is throttled by
 * ClanManager's board wait requester. A failed load still ends the page load and then returns to
 * the main lobby.
 */
using JalroRio;
using LitJson;
using UnityEngine;

namespace UIClan
{
	public class UIClanBoard : UIClanBase
	{
		private UIButton m_btnRefresh;
		private UIButton m_btnSubmit;
		private UIInput m_inputComment;
		private UIClanBoardList m_clanBoardList;

		//------------------------------------------------
		// 초기화 및 리셋
		//------------------------------------------------
		protected override void Init()
		{
			if (!IsInit)
			{
				base.Init ();

				m_pageType = ECLAN_PAGE.BOARD;
				m_titleIdx = 10050038;
				m_sound = Global.SOUND_BGM.BGM_CLAN_LOBBY.ToString ();

				Transform tran = transform;

				m_btnRefresh = tran.FindChild ("Anim/Content/BoardSubmit/btnRefresh").GetComponent<UIButton>();
				m_btnRefresh.onClick.Add (new EventDelegate (OnClick_Refresh));
				m_btnSubmit = tran.FindChild ("Anim/Content/BoardSubmit/btnSubmit").GetComponent<UIButton>();
				m_btnSubmit.onClick.Add (new EventDelegate (OnClick_Submit));

				m_inputComment = tran.FindChild ("Anim/Content/BoardSubmit/Input").GetComponent<UIInput> ();
				EventDelegate.Add (m_inputComment.onSubmit, OnSubmit_CheckComment);
				// The hint is formatted with 100 and 200, and characterLimit caps typed characters
				// at 200; the byte checks below apply the same 200 as a byte limit.
				m_inputComment.defaultText = string.Format(GlobalFunction.GetString(10000025), 100, 200);
				m_inputComment.characterLimit = 200;

				m_clanBoardList = tran.GetComponentInChildren<UIClanBoardList> ();
			}
		}

		public override void SetData (params object[] args)
		{
			Init ();
		}

		protected override void PrevOpen ()
		{
			base.PrevOpen ();

			// The list is opened before the request; EndPageLoad fires only from the response.
			m_clanBoardList.Open (true);

			Request_ClanBoardSelect ();
		}

		private void OnClick_Refresh()
		{
			if (GlobalBase<ClanManager>.Instance.WaitRequester_ClanBoard.IsCanRequest)
			{
				Request_ClanBoardSelect ();
			}
			else
			{
				// While the request is throttled, the remaining wait time is shown instead of
				// sending a request.
				UISystemMessage.ShowText (170332, GlobalBase<ClanManager>.Instance.WaitRequester_ClanBoard.RemainTime);
			}
		}

		private void OnSubmit_CheckComment()
		{
			// On submit the value is cut to at most 200 bytes by StringHandle.CutByte, which can
			// leave fewer than 200 characters.
			m_inputComment.value = StringHandle.CutByte (m_inputComment.value, 200);
		}

		private void OnClick_Submit()
		{
			var comment = StringHandle.Trim(m_inputComment.value);

			// An empty result after StringHandle.Trim is ignored without any message.
			if(string.IsNullOrEmpty(comment))
			{
				return;
			}

			if (StringHandle.ByteLength(comment) > 200)
			{
				string text = string.Format (GlobalFunction.GetString(10000026), 100, 200, GlobalFunction.GetString(10050113));
				UISystemMessage.ShowText (text);
				return;
			}

			// The filtered text is written back into the input so it shows what is sent, and it is
			// trimmed again before the request.
			comment = Filter.StringFilter.Instance.Filter (comment);
			m_inputComment.value = comment;

			Request_ClanBoardWrite (StringHandle.Trim(comment));
		}

		public override void OnClickBack ()
		{
			base.OnClickBack ();

			ChangePage(ECLAN_PAGE.MAIN_LOBBY);
		}

		//------------------------------------------------
		// 서버요청
		//------------------------------------------------	
		private void Request_ClanBoardSelect()
		{
			GlobalBase<ClanManager>.Instance.Request_ClanBoardSelect (OnResponse_ClanBoardSelect);
		}

		private void OnResponse_ClanBoardSelect(JsonData jsonData, int errorCode)
		{
			if (errorCode == 0)
			{
				m_clanBoardList.SetData (GlobalBase<ClanManager>.Instance.GetClanBoard ());
				m_clanBoardList.Reset ();

				EndPageLoad ();
			}
			else
			{
				// Load end is reported on failure too, so onEndPageLoad fires in both branches
				// before backing out to the main lobby.
				EndPageLoad ();
				OnClickBack ();
			}
		}

		private void Request_ClanBoardWrite(string comment)
		{
			GlobalBase<ClanManager>.Instance.Request_ClanBoardWrite (comment, OnResponse_ClanBoardWrite);
		}

		private void OnResponse_ClanBoardWrite(JsonData jsonData, int errorCode)
		{
			// Failures here show a system message through IsSuccess and leave the input text in
			// place.
			if (GlobalFunction.IsSuccess (jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
				GlobalBase<UserDataManager>.Instance.UpdateData (jsonData);

				m_inputComment.value = string.Empty;
				m_clanBoardList.SetData (GlobalBase<ClanManager>.Instance.GetClanBoard ());
				m_clanBoardList.Refresh ();
			}
		}
	}
}

/*
 * One row of the clan board. It shows the poster's name, the comment and a relative post age, and
 * it offers deletion to the post's author or to a clan master. Delete asks for confirmation in a
 * popup, then sends the clan and board indices to the bbs delete endpoint. On success the row
 * removes its own data from the owning list controller.
 */
using JalroRio;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace UIClan
{
	public class UIClanBoardSlot : UIListSlotBase<ClanManager.ClanBoardData>
	{
		private UILabel m_lblRegTime;
		private UILabel m_lblUserName;
		private UILabel m_lblComment;
		private UIButton m_btnDelete;

		public override void Init ()
		{
			if (!IsInit)
			{
				base.Init ();

				Transform tran = transform;

				m_lblRegTime = tran.FindChild ("Info/lblRegTime").GetComponent<UILabel> ();
				m_lblUserName = tran.FindChild ("Info/lblUserName").GetComponent<UILabel> ();
				m_lblComment = tran.FindChild ("Info/lblComment").GetComponent<UILabel> ();
				m_btnDelete = tran.FindChild ("btnDelete").GetComponent<UIButton> ();
				m_btnDelete.onClick.Add (new EventDelegate (OnClick_Delete));
			}
		}

		protected override void UpdateUI ()
		{
			// Init guards itself with IsInit, so calling it on every update only sets up the
			// references once.
			Init ();

			SetTime ();

			m_lblUserName.text = Data.user_name;
			m_lblComment.text = Data.comment;

			// The delete button shows when the user index matches the post's u_idx or when the
			// user is a clan master; for everyone else it is hidden.
			if (GlobalBase<UserDataManager>.Instance.User_IDX == Data.u_idx)
			{
				m_btnDelete.gameObject.SetActive (true);
			}
			else if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade == ECLAN_GRADE.MASTER)
			{
				m_btnDelete.gameObject.SetActive (true);
			}
			else
			{
				m_btnDelete.gameObject.SetActive (false);
			}
		}

		private void SetTime()
		{
			if (Data == null)
			{
				return;
			}

			// The age is in seconds, truncated to int when building the TimeSpan. For example,
			// 90061 s gives 1 day 1 h 1 min 1 s, so the under-ten-days branch shows 1.
			double remain = GlobalBase<TimeManager>.Instance.ServerTime - Data.reg_time;

			System.TimeSpan remainTime = new System.TimeSpan (0, 0, (int)remain);
			string timeTxt = string.Empty;

			// 10일 이상
			if (remainTime.Days >= 10)
			{
				timeTxt = string.Format (GlobalFunction.GetString (10100018), remainTime.Days);					
			}
			// 10일 이내
			else if (remainTime.Days > 0)
			{
				timeTxt = string.Format (GlobalFunction.GetString (10100017), remainTime.Days);					
			}
			// 1일 이내
			else if (remainTime.Hours > 0)
			{
				timeTxt = string.Format (GlobalFunction.GetString (10100016), remainTime.Hours);					
			}
			// 1시간 이내
			else if (remainTime.Minutes > 0)
			{
				timeTxt = string.Format (GlobalFunction.GetString (10100015), remainTime.Minutes);					
			}
			// 1분 이내
			else
			{
				// Anything under a minute uses the minute string with 1, so a post never shows
				// zero minutes.
				timeTxt = string.Format (GlobalFunction.GetString (10100015), 1);					
			}

			m_lblRegTime.text = timeTxt;
		}

		private void OnClick_Delete()
		{
			// The same author-or-master rule as the button visibility is checked again at click
			// time; anyone else gets a system message.
			if (GlobalBase<UserDataManager>.Instance.User_IDX == Data.u_idx || GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade == ECLAN_GRADE.MASTER)
			{			
				PopupManager.instance.AddPopup (GlobalFunction.GetString (10130032), GlobalFunction.GetString (10050091), PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate (OnClick_DeletePopupOK), null, true, UIBackgroundControl.EBackground_Type.COMMON);
			}
			else
			{
				UISystemMessage.ShowText (GlobalFunction.GetString (10000036));
			}
		}

		private void OnClick_DeletePopupOK()
		{
			// Closes the confirmation popup before sending the request.
			PopupManager.instance.Close (false);

			Request_ClanBoardDelete ();
		}

		private void Request_ClanBoardDelete()
		{
			Dictionary<string, object> send = GlobalFunction.GetBasePackget ();
			send.Add ("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);
			send.Add ("bbs_idx", Data.idx);

			SingletonBase<RequestHandler>.Instance.Request ("/clan/bbs/delete", send, OnResponse_ClanBoardDelete, true);
		}

		private void OnResponse_ClanBoardDelete(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess (jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
				GlobalBase<UserDataManager>.Instance.UpdateData (jsonData);
				// Removes this row's data from the controller's list; the board is not requested
				// again here.
				m_controller.RemoveData (Data);
			}
		}
	}
}

/*
 * Draws one row of a friend list: avatar, name, clan, league, time left on a request, time since
 * last login, and the action buttons that fit the owning list's category. UpdateUI fills the row
 * from Data and picks buttons from FriendList.CategoryType. Button clicks send requests through
 * SocialManager with a callback on this slot. On success, a callback removes the entry from the
 * controller, marks Data not enabled and disables the buttons, or changes scene to the other
 * user's town. Because Data.IsEnable is re-applied on every redraw, a row disabled by a callback
 * stays disabled when it is drawn again.
 */
using System;
using UnityEngine;
using LitJson;



public class UIFriendSlot : UIListSlotBase< Friend.FriendData>
{

	/// <summary>
	/// Indexes m_btns; Max is the array length, not a button.
	/// </summary>
	private enum ButtonType
	{
		PresentFriendPoint,
		DeleteFriend,
		MyRequest,
		MyRequestCancel,
		OtherRequestConfirm,
		OtherRequestCancel,
		VisitTown,
		Max
	}

#region Component
	UISprite m_imgAvatar;
	UILabel m_lblName;
	UIClanMarkSlot m_imgClanMark;
	UILabel m_lblClanName;
	UISprite m_imgLeague;
	UILabel m_lblLessTime;
	UILabel m_lblLastLoginTime;
	UIGrid m_btnGrid;
	/// <summary>
	/// Sized and filled in ButtonType order, so ButtonType values index it directly.
	/// </summary>
	UIButton[] m_btns;

	/// <summary>
	/// New-mark icon found under the VisitTown button.
	/// </summary>
	UISprite m_imgVisitNewMark;
#endregion

	// 생성자
	public UIFriendSlot()
	{

	}

	/// <summary>
	/// The owning list supplies the category that decides which buttons and marks this row shows.
	/// </summary>
	Friend.UIFriendList_Base FriendList
	{
		get { return m_controller as Friend.UIFriendList_Base; }
	}


	#region Override
	public override void Init()
	{
		// All components are found together, on the first Init, when the avatar sprite is still
		// unset.
		if (m_imgAvatar == null)
		{
			Transform tfmSlot = transform;

			m_imgAvatar = JalroRio.UITool.FindComponent< UISprite>(tfmSlot, "BaseInfo/avatar");
			m_lblName = JalroRio.UITool.FindComponent< UILabel>(tfmSlot, "BaseInfo/name");
			m_imgClanMark = JalroRio.UITool.FindComponent< UIClanMarkSlot>(tfmSlot, "Clan/mark");
			m_imgClanMark.SetDefault();
			m_lblClanName = JalroRio.UITool.FindComponent< UILabel>(tfmSlot, "Clan/name");
			m_imgLeague = JalroRio.UITool.FindComponent< UISprite>(tfmSlot, "League/mark");
			m_lblLessTime = JalroRio.UITool.FindComponent< UILabel>(tfmSlot, "Time/LessTime");
			m_lblLastLoginTime = JalroRio.UITool.FindComponent< UILabel>(tfmSlot, "Time/LastLoginTime");

			Transform tfmButtons = tfmSlot.FindChild("Buttons");

			m_btnGrid = tfmButtons.GetComponent< UIGrid>();
			m_btns = new UIButton[(int)ButtonType.Max];

			m_btns[(int)ButtonType.PresentFriendPoint] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_PresentFriendPoint");
			m_btns[(int)ButtonType.DeleteFriend] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_DeleteFriend");
			m_btns[(int)ButtonType.MyRequest] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_MyRequest");
			m_btns[(int)ButtonType.MyRequestCancel] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_MyRequestCancel");
			m_btns[(int)ButtonType.OtherRequestConfirm] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_OtherRequestConfirm");
			m_btns[(int)ButtonType.OtherRequestCancel] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_OtherRequestCancel");
			m_btns[(int)ButtonType.VisitTown] = JalroRio.UITool.FindComponent< UIButton>(tfmButtons , "btn_VisitTown");

			m_imgVisitNewMark = JalroRio.UITool.FindComponent< UISprite>(m_btns[(int)ButtonType.VisitTown] , "iconNewMark");
		}

		// Every Init re-enables all buttons except VisitTown. UpdateUI then applies Data.IsEnable
		// through SetButton, so a reused slot does not keep another entry's disabled state.
		SetButtonEnable(true);

		base.Init();
	}

	protected override void UpdateUI()
	{
		Init();

		if(m_lblName == null)
			Init();

		JalroRio.UITool.SetAvatarImage(m_imgAvatar, Data.Avatar_IDX, Data.Costume_IDX);
		JalroRio.UITool.SetLeagueImage(m_imgLeague, Data.LeagueIndex);
		m_lblName.text = Data.Name;


		// A null or empty clan name shows string 10120010 and resets the clan mark to its default.
		if(string.IsNullOrEmpty(Data.ClanName))
		{
			m_lblClanName.text = GlobalFunction.GetString(10120010);
			m_imgClanMark.SetDefault();
		}
		else
		{
			m_lblClanName.text = Data.ClanName;
			m_imgClanMark.SetData(Data.ClanMark);
		}

		SetEndTime();
		SetLastLoginTime();
		SetButton();
	}

	/// <summary>
	/// Shows the remaining time only while RequestEndTime is later than ServerTime; otherwise the
	/// label is blank. For example, an end time of 5000 and a server time of 3200 give 1800
	/// seconds, which are converted to text and followed by string 170166. Any fractional part is
	/// dropped by the int cast.
	/// </summary>
	void SetEndTime()
	{
		string strTime = string.Empty;

		if (Data.RequestEndTime > JalroRio.GlobalBase< TimeManager>.Instance.ServerTime)
		{
			double ReqRemainTime = Data.RequestEndTime - JalroRio.GlobalBase< TimeManager>.Instance.ServerTime;
			strTime = string.Format("{0} {1}", JalroRio.UITool.ConvertTimeText((int)ReqRemainTime, false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_ONE), GlobalFunction.GetString(170166));
		}

		m_lblLessTime.text = strTime;
	}

	/// <summary>
	/// Turns the seconds since login into a TimeSpan and shows only its largest unit. Ten or more
	/// days uses string 10100018, one to nine days uses 10100017, then hours, then minutes. Under a
	/// minute but above zero shows as 1 minute, and zero or negative shows 10100014. For example,
	/// 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, so it shows 10100017 with 1.
	/// </summary>
	void SetLastLoginTime()
	{
		double DiffTime = JalroRio.GlobalBase< TimeManager>.Instance.ServerTime - Data.LoginTime;
		TimeSpan timeSpan = new TimeSpan(0, 0, (int)DiffTime);

		string strTime = string.Empty;
		if (timeSpan.Days >= 10)
		{
			strTime = string.Format(GlobalFunction.GetString(10100018), timeSpan.Days);
		}
		else if (timeSpan.Days > 0)
		{
			strTime = string.Format(GlobalFunction.GetString(10100017), timeSpan.Days);
		}
		else if (timeSpan.Hours > 0)
		{
			strTime = string.Format(GlobalFunction.GetString(10100016), timeSpan.Hours);
		}
		else if (timeSpan.Minutes > 0)
		{
			strTime = string.Format(GlobalFunction.GetString(10100015), timeSpan.Minutes);
		}
		else if (timeSpan.Seconds > 0)
		{
			strTime = string.Format(GlobalFunction.GetString(10100015), 1);
		}
		else
		{
			strTime = GlobalFunction.GetString(10100014);
		}

		m_lblLastLoginTime.text = strTime;
	}

	/// <summary>
	/// A recommended user whose SendTime is still later than ServerTime is marked not enabled
	/// before SetButtonEnable reads Data.IsEnable, so that row's buttons come out disabled. Only
	/// recommended rows can show the visit new mark, and only when MiniGameCount is above zero.
	/// </summary>
	void SetButton()
	{
		SocialManager.Category_Type cType = FriendList.CategoryType;
		switch(cType)
		{
			case SocialManager.Category_Type.RECOMMEND :
			if(Data.SendTime > JalroRio.GlobalBase< TimeManager>.Instance.ServerTime)
			{
				Data.ChangeEnable(false);
			}

			m_imgVisitNewMark.gameObject.SetActive(Data.MiniGameCount > 0);
		break;
		default :
			m_imgVisitNewMark.gameObject.SetActive(false);
		break;
		}

		SetButtonEnable(Data.IsEnable);

		// 버튼 설정
		m_btns[(int)ButtonType.PresentFriendPoint].gameObject.SetActive(cType == SocialManager.Category_Type.FRIEND_LIST);
		// Each category shows one button, except RECEIVE_REQUEST_LIST, which shows both confirm
		// and cancel; VisitTown's active state is not changed here.
		m_btns[(int)ButtonType.DeleteFriend].gameObject.SetActive(cType == SocialManager.Category_Type.FRIEND_MANAGE_LIST);
		m_btns[(int)ButtonType.MyRequest].gameObject.SetActive(cType == SocialManager.Category_Type.RECOMMEND);
		m_btns[(int)ButtonType.MyRequestCancel].gameObject.SetActive(cType == SocialManager.Category_Type.SEND_REQUEST_LIST);
		m_btns[(int)ButtonType.OtherRequestConfirm].gameObject.SetActive(cType == SocialManager.Category_Type.RECEIVE_REQUEST_LIST);
		m_btns[(int)ButtonType.OtherRequestCancel].gameObject.SetActive(cType == SocialManager.Category_Type.RECEIVE_REQUEST_LIST);

		// The grid is re-enabled and repositioned after the set of active buttons changes, so the
		// buttons are laid out again.
		m_btnGrid.enabled = true;
		m_btnGrid.Reposition();
	}

	/// <summary>
	/// VisitTown is excluded, so it stays clickable even when the row is disabled.
	/// </summary>
	void SetButtonEnable(bool enable)
	{
		for(int i = 0 ; i < m_btns.Length ; i++)
		{
			if(i != (int)ButtonType.VisitTown)
			{
				JalroRio.UITool.SetButtonEnable(m_btns[i], enable);
			}
		}
	}

	public void OnClickPresentFriendPoint()
	{
		JalroRio.GlobalBase< SocialManager>.Instance.Request_FriendPointSend(Data.ID, this.OnResponse_FriendPointSend);
	}

	public void OnClickDeleteFriend()
	{
		// Does nothing once the delete count has reached SocialManager.FriendDailyDelCount;
		// otherwise it asks for confirmation, and OK leads to OnResponse_DeleteOk.
		if (JalroRio.GlobalBase< UserDataManager>.Instance.users.FP_Del_Cnt >= SocialManager.FriendDailyDelCount) return;

		string title = GlobalFunction.GetString(10100034);
		string content = string.Format(GlobalFunction.GetString(10100035), Data.Name);
		PopupManager.instance.AddPopup(title, content, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(this.OnResponse_DeleteOk));
	}

	public void OnClickMyRequestCancel()
	{
		// Cancelling the player's own request and rejecting another's request (below) both use
		// Request_RequestCancel, and on success both remove the row.
		JalroRio.GlobalBase< SocialManager>.Instance.Request_RequestCancel(Data.ID, this.OnResponse_Delete);
	}

	public void OnClickOtherRequestConfirm()
	{
		JalroRio.GlobalBase< SocialManager>.Instance.Request_FriendReceiveAllow(Data.ID, this.OnResponse_ReceiveAllow);
	}

	public void OnClickOtherRequestCancel()
	{
		JalroRio.GlobalBase< SocialManager>.Instance.Request_RequestCancel(Data.ID, this.OnResponse_Delete);
	}

	public void OnClickMyRequest()
	{
		JalroRio.GlobalBase< SocialManager>.Instance.Request_FriendRequest(Data.ID, OnResponse_FriendRequest);
	}

	public void OnClickVisitTown()
	{
		JalroRio.GlobalBase< SocialManager>.Instance.Request_VisitTown(Data.ID, this.OnResponse_VisitTown);
	}
	#endregion



	#region Response
	/// <summary>
	/// Closes the confirmation popup before sending the delete; on success, OnResponse_Delete
	/// removes the row.
	/// </summary>
	void OnResponse_DeleteOk()
	{
		PopupManager.instance.Close();
		JalroRio.GlobalBase< SocialManager>.Instance.Request_FriendDelete(Data.ID, this.OnResponse_Delete);
	}

	/// <summary>
	/// fp_send and fp_send_receive stay 0 when the "fp" object or its keys are missing. The popup
	/// shows the name and both values, and then the row is disabled.
	/// </summary>
	void OnResponse_FriendPointSend(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode))
		{
			int fp_send = 0;
			int fp_send_receive = 0;

			if (jsonData.Keys.Contains("fp"))
			{
				if (jsonData["fp"].Keys.Contains("fp_send"))
				{
					fp_send = ConvertJson.ToInt32(jsonData["fp"]["fp_send"]);
				}

				if (jsonData["fp"].Keys.Contains("fp_send_receive"))
				{
					fp_send_receive = ConvertJson.ToInt32(jsonData["fp"]["fp_send_receive"]);
				}
			}

			string title = GlobalFunction.GetString(10100031);
			string content = string.Format(GlobalFunction.GetString(10100032), Data.Name, fp_send, fp_send_receive);


			PopupManager.instance.AddPopup(title, content, PopupManager.POPUPTYPE.OK);

			Data.ChangeEnable(false);
			SetButtonEnable(false);
		}
	}

	void OnResponse_ReceiveAllow(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode))
		{
			// 성공시 메시지 띄우고 리스트에서 객체 제거하기
			UISystemMessage.ShowText(10100037, Data.Name);

			// Removing the entry through the controller takes this row's data out of the list.
			m_controller.RemoveData(Data);
		}
	}

	void OnResponse_Delete(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode))
		{
			m_controller.RemoveData(Data);
		}
	}

	/// <summary>
	/// Disables the row on any response, without checking success.
	/// </summary>
	void OnResponse_FriendRequest(JsonData jsonData, int errorCode)
	{
		Data.ChangeEnable(false);
		SetButtonEnable(false);
	}

	void OnResponse_VisitTown(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode))
		{
			// Passes EBefore_Page.Friend as the scene argument.
			JalroRio.GlobalBase< GameMain>.Instance.ChangeScene(GameMain.SCENE.OTHER_USER, new object[]{ UILobbyOtherUser.EBefore_Page.Friend});
		}
	}
	#endregion


}

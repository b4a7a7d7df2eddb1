/*
 * Shows one clan member in a list row and runs the actions that the viewer's clan grade allows on
 * that member. UpdateUI fills the avatar, town hall level, name, grade label, league icon and the
 * time since last login. It then picks up to three buttons from the viewer's grade and the
 * member's grade, and binds each one to a click handler. Handlers for grade change, banish and
 * withdraw check the viewer's grade and sometimes ask for confirmation in a popup before they send
 * a server request. Grade change and banish also send a socket event and then refresh or shrink
 * the list through m_controller. Withdraw clears the cached clan and leaves the clan page, and
 * visit loads the member's town.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;
using JalroRio;

namespace UIClan
{
	public class UIClanMemberSlot : UIListSlotBase<ClanMemberData>
	{
		#region Members

		UICard.UIAvatarInfo m_avatarInfo = null;
		UILabel m_lblTownhallLevel = null;
		UILabel m_lblUserName = null;
		UILabel m_lblClanGrade = null;
		UISprite m_imgleagueIcon = null;

		GameObject m_objTime = null;
		UILabel m_lblLastLoginTime = null;

		UIGrid gridBtns = null;
		UIButton[] btns = null;

		/// <summary>
		/// Stores the target grade between Request_GradeChange and its response, and the response
		/// copies it into Data.grade.
		/// </summary>
		Global.USER_CLAN_GRADE changedGrade = Global.USER_CLAN_GRADE.NONE; // 클랜장 위임, 승격, 강등 때
		/// <summary>
		/// Set again by every Request_GradeChange call: the delegate flow passes a callback, and
		/// grade up or down passes null, which clears it.
		/// </summary>
		System.Action requestCallback = null;

		/// <summary>
		/// NONE hides a button slot. The other values pick the label, colour type, icon and click
		/// handler in SetButton.
		/// </summary>
		enum BUTTON_TYPE
		{
			NONE,
			GRADE_UP,		// 승격
			GRADE_DOWN,		// 강등
			DELEGATE,		// 위임
			BANISH,			// 추방
			WITHDRAW,		// 탈퇴
			VISIT,			// 방문
		}

		#endregion

		#region Functions

		/// <summary>
		/// The child lookups are skipped when "Info" or "GridBtns" is missing, which leaves those
		/// fields null.
		/// </summary>
		public override void Init()
		{
			if (IsInit == false)
			{
				base.Init();

				Transform infoTrs = transform.FindChild("Info");
				if (infoTrs != null)
				{
					m_avatarInfo = infoTrs.FindChild("AvatarInfo_Icon").GetComponent<UICard.UIAvatarInfo>();
					m_avatarInfo.SetDefault();
					m_lblTownhallLevel = infoTrs.FindChild("lblClanTownhallLevel").GetComponent<UILabel>();
					m_lblUserName = infoTrs.FindChild("lblUserName").GetComponent<UILabel>();
					m_lblClanGrade = infoTrs.FindChild("lblClanGrade").GetComponent<UILabel>();
					m_imgleagueIcon = infoTrs.FindChild("imgFrame/imgLeagueIcon").GetComponent<UISprite>();

					m_objTime = UITool.FindGameObject(infoTrs, "Time");
					m_lblLastLoginTime = infoTrs.FindChild("Time/lblLastLoginTime").GetComponent<UILabel>();
				}

				Transform gridBtnTrs = transform.FindChild("GridBtns");
				if (gridBtnTrs != null)
				{
					gridBtns = gridBtnTrs.GetComponent<UIGrid>();
					// SetButtons uses the first three UIButtons found under GridBtns as its fixed
					// slots.
					btns = gridBtnTrs.GetComponentsInChildren<UIButton>();
				}
			}
		}

		protected override void UpdateUI()
		{
			if (Data == null)
			{
				return;
			}

			// Init runs here because UpdateUI may be called before the slot has been set up.
			Init();

			TableUnitCostume.Data costumeData = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData( Data.costume_idx );
			// With no costume row for costume_idx, the avatar is left as it was.
			if (costumeData != null)
			{
				m_avatarInfo.SetData( costumeData.unit_idx, costumeData.idx, false, 1 );
			}

			m_lblTownhallLevel.text = string.Format( GlobalFunction.GetString(10050197), Data.townhall_level);
			m_lblUserName.text = Data.user_name;

			// The grade label is shown only for MASTER and SUBMASTER and hidden for every other
			// grade.
			switch(Data.grade)
			{
				case Global.USER_CLAN_GRADE.MASTER:
					m_lblClanGrade.text = GlobalFunction.GetString(10050044);
					m_lblClanGrade.gameObject.SetActive( true );
					break;
				case Global.USER_CLAN_GRADE.SUBMASTER:
					m_lblClanGrade.text = GlobalFunction.GetString(10050138);
					m_lblClanGrade.gameObject.SetActive( true );
					break;
				default:
					m_lblClanGrade.gameObject.SetActive( false );
					break;
			}

			SetLeagueInfo();
			SetTime();
			SetActionButtons();
		}

		void SetLeagueInfo()
		{
			// League index 1 is the fallback when there is no Data.
			int leagueIdx = 1;
			if (Data != null)
			{
				leagueIdx = Data.league_idx;
			}

			UITool.SetLeagueImage( m_imgleagueIcon, leagueIdx );
		}

		void SetTime()
		{
			if (Data == null)
			{
				return;
			}

			// The last-login time is hidden on the viewer's own row.
			if (GlobalBase<UserDataManager>.Instance.User_IDX == Data.u_idx)
			{
				m_objTime.SetActive( false );
			}
			else
			{
				m_objTime.SetActive( true );

				// Server time minus login_time gives the seconds since login, which the TimeSpan
				// then splits into days, hours, minutes and seconds.
				double diffTime = (GlobalBase<TimeManager>.Instance.ServerTime - Data.login_time);
				System.TimeSpan ts = new System.TimeSpan(0, 0, (int)diffTime);

				string strTime = string.Empty;
				// The largest non-zero unit wins. For example, 90000 seconds gives 1 day and 1
				// hour, so the days string is used; 864000 seconds is 10 days and uses the other
				// days string.
				if (ts.Days >= 10)
				{
					strTime = string.Format( GlobalFunction.GetString(10100018), ts.Days );
				}
				else if (ts.Days > 0)
				{
					strTime = string.Format( GlobalFunction.GetString(10100017), ts.Days );
				}
				else if (ts.Hours > 0)
				{
					strTime = string.Format( GlobalFunction.GetString(10100016), ts.Hours);
				}
				else if (ts.Minutes > 0)
				{
					strTime= string.Format( GlobalFunction.GetString(10100015), ts.Minutes);
				}
				else if (ts.Seconds > 0)
				{
					// Under one minute but above zero seconds is shown with the minutes string and
					// a value of 1.
					strTime = string.Format( GlobalFunction.GetString(10100015), 1);
				}
				else
				{
					// Zero or negative differences fall through to this string.
					strTime = GlobalFunction.GetString(10100014);
				}

				m_lblLastLoginTime.text = strTime;
			}
		}

		void SetActionButtons()
		{
			// Your own row only gets the withdraw button, whatever your grade.
			if (GlobalBase<UserDataManager>.Instance.User_IDX == Data.u_idx)
			{
				// 본인
				SetButtons( BUTTON_TYPE.WITHDRAW );
			}
			else
			{
				Global.USER_CLAN_GRADE myGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;

				switch(myGrade)
				{
					// A master can delegate to or demote a submaster, and can promote or banish a
					// normal member. A master row seen by a master gets no buttons.
					case Global.USER_CLAN_GRADE.MASTER:
						switch(Data.grade)
						{
							case Global.USER_CLAN_GRADE.MASTER:
								SetButtons();
								break;
							case Global.USER_CLAN_GRADE.SUBMASTER:
								SetButtons( BUTTON_TYPE.DELEGATE, BUTTON_TYPE.GRADE_DOWN, BUTTON_TYPE.VISIT );
								break;
							case Global.USER_CLAN_GRADE.NORMAL:
								SetButtons( BUTTON_TYPE.GRADE_UP, BUTTON_TYPE.BANISH, BUTTON_TYPE.VISIT );
								break;
						}
						break;
					// A submaster can only banish normal members; every row can be visited.
					case Global.USER_CLAN_GRADE.SUBMASTER:
						switch(Data.grade)
						{
							case Global.USER_CLAN_GRADE.MASTER:
								SetButtons( BUTTON_TYPE.VISIT );
								break;
							case Global.USER_CLAN_GRADE.SUBMASTER:
								SetButtons( BUTTON_TYPE.VISIT );
								break;
							case Global.USER_CLAN_GRADE.NORMAL:
								SetButtons( BUTTON_TYPE.BANISH, BUTTON_TYPE.VISIT );
								break;
						}
						break;
					case Global.USER_CLAN_GRADE.NORMAL:
						switch(Data.grade)
						{
							case Global.USER_CLAN_GRADE.MASTER:
								SetButtons( BUTTON_TYPE.VISIT );
								break;
							case Global.USER_CLAN_GRADE.SUBMASTER:
								SetButtons( BUTTON_TYPE.VISIT );
								break;
							case Global.USER_CLAN_GRADE.NORMAL:
								SetButtons( BUTTON_TYPE.VISIT );
								break;
						}
						break;
					// A viewer grade outside MASTER, SUBMASTER and NORMAL hides all three buttons.
					default:
						SetButtons();
						break;
				}
			}
		}

		/// <summary>
		/// Needs at least three entries in btns. Any slot not given a type gets NONE and is hidden,
		/// and Reposition then closes up the gaps in the grid.
		/// </summary>
		void SetButtons( BUTTON_TYPE btn1Type = BUTTON_TYPE.NONE, BUTTON_TYPE btn2Type = BUTTON_TYPE.NONE, BUTTON_TYPE btn3Type = BUTTON_TYPE.NONE )
		{
			SetButton( btns[0], btn1Type );
			SetButton( btns[1], btn2Type );
			SetButton( btns[2], btn3Type );

			gridBtns.Reposition();
		}

		void SetButton( UIButton btn, BUTTON_TYPE btnType )
		{
			if (btn == null)
			{
				return;
			}

			// The button is activated and its old handlers are cleared first, because slots are
			// reused and each call rebinds from scratch.
			btn.gameObject.SetActive( true );
			btn.onClick.Clear();
			int stringID = 0;
			UICommonButton uiCommonBtn = btn.GetComponent<UICommonButton>();

			EventDelegate eventDelegate = null;
			string stateSpriteName = string.Empty;
			bool bNewMark = false;

			switch(btnType)
			{
				case BUTTON_TYPE.GRADE_UP:
					stringID = 10050052;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Positive;
					eventDelegate = new EventDelegate( OnClick_GradeUp );
					stateSpriteName = "Icon_member_up";
					break;

				case BUTTON_TYPE.GRADE_DOWN:
					stringID = 10050055;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Negative;
					eventDelegate = new EventDelegate( OnClick_GradeDown );
					stateSpriteName = "Icon_member_down";
					break;

				case BUTTON_TYPE.DELEGATE:
					stringID = 10050053;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Normal;
					eventDelegate = new EventDelegate( OnClick_Delegate );
					stateSpriteName = "Icon_member_entrust";
					break;

				case BUTTON_TYPE.BANISH:
					stringID = 10050054;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Negative;
					eventDelegate = new EventDelegate( OnClick_Banish );
					stateSpriteName = "Icon_member_reject";
					break;

				case BUTTON_TYPE.WITHDRAW:
					stringID = 10050056;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Negative;
					eventDelegate = new EventDelegate( OnClick_Withdraw );
					stateSpriteName = "Icon_member_exit";
					break;

				case BUTTON_TYPE.VISIT:
					stringID = 10050057;
					uiCommonBtn.m_buttonType = UICommonButton.EButtonType.Normal;
					eventDelegate = new EventDelegate( OnClick_Visit );
					stateSpriteName = "Icon_member_town";
					// The new mark on the visit button shows only when the member's mini_game_cnt
					// is above zero.
					bNewMark = Data.mini_game_cnt > 0 ? true : false;
					break;

				case BUTTON_TYPE.NONE:
					// NONE hides the button but still runs the label, sprite and colour steps
					// below, using string ID 0 and an empty sprite name.
					btn.gameObject.SetActive( false );
					break;
			}

			UILabel btnLabel = UITool.FindComponent<UILabel>( btn, "lblBtn" );
			btnLabel.text = GlobalFunction.GetString(stringID);

			UISprite stateSprite = UITool.FindComponent<UISprite>( btn, "imgState" );
			stateSprite.spriteName = stateSpriteName;

			UISprite newMark = UITool.FindComponent<UISprite>( btn, "iconNewMark" );
			if (newMark != null)
			{
				newMark.gameObject.SetActive( bNewMark );
			}

			uiCommonBtn.SetButtonColor();

			// Only a button with a type other than NONE gets a click handler.
			if (eventDelegate != null)
			{
				btn.onClick.Add( eventDelegate );
			}
		}

		public void OnClick_Delegate()
		{
			Global.USER_CLAN_GRADE myGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			if (myGrade != Global.USER_CLAN_GRADE.MASTER)
			{
				UISystemMessage.ShowText( GlobalFunction.GetString(10000036) );
				return;
			}

			// Delegation only goes ahead for a submaster target; any other target grade returns
			// without a message.
			if (Data.grade != Global.USER_CLAN_GRADE.SUBMASTER)
			{
				return;
			}

			string title = GlobalFunction.GetString(10130032);
			string message = string.Format( GlobalFunction.GetString(10050099), Data.user_name );

			PopupManager.instance.AddPopup( title, message, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate( OnClick_DelegatePopupOK ), null,
											true, UIBackgroundControl.EBackground_Type.COMMON );
		}

		public void OnClick_DelegatePopupOK()
		{
			PopupManager.instance.Close( false );	

			// changedGrade is set before the request, because OnResponce_GradeChange copies it
			// into Data.grade.
			changedGrade = Global.USER_CLAN_GRADE.MASTER;
			Request_GradeChange( Data.u_idx, changedGrade, OnDelegateComplete );
		}

		public void OnDelegateComplete()
		{
			string message = string.Format( GlobalFunction.GetString(10050098), Data.user_name );
			UISystemMessage.ShowText( message );

			// Runs from OnResponce_GradeChange before m_controller.Refresh, so the whole members
			// list is refreshed as well as this slot's controller.
			UIClanMembers.Instance.Refresh();
		}

		public void OnClick_GradeUp()
		{
			Global.USER_CLAN_GRADE myGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			if (myGrade != Global.USER_CLAN_GRADE.MASTER)
			{
				UISystemMessage.ShowText( GlobalFunction.GetString(10000036) );
				return;
			}

			// Promotion subtracts 1 from the grade value, which shows that a higher rank has a
			// lower enum value, for example from NORMAL toward SUBMASTER.
			changedGrade = Data.grade - 1;
			Request_GradeChange( Data.u_idx, changedGrade );
		}

		public void OnClick_GradeDown()
		{
			Global.USER_CLAN_GRADE myGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			if (myGrade != Global.USER_CLAN_GRADE.MASTER)
			{
				UISystemMessage.ShowText( GlobalFunction.GetString(10000036) );
				return;
			}

			// Demotion adds 1 to the grade value, moving toward a lower rank.
			changedGrade = Data.grade + 1;
			Request_GradeChange( Data.u_idx, changedGrade );
		}
		
		public void OnClick_Banish()
		{
			Global.USER_CLAN_GRADE myGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			// Banishing is allowed for MASTER and SUBMASTER; the button matrix only shows it
			// against NORMAL members.
			if (myGrade != Global.USER_CLAN_GRADE.MASTER &&
				myGrade != Global.USER_CLAN_GRADE.SUBMASTER)
			{
				UISystemMessage.ShowText( GlobalFunction.GetString(10000036) );
				return;
			}

			string title = GlobalFunction.GetString(10130032);
			string message = string.Format( GlobalFunction.GetString(10050100), Data.user_name );

			PopupManager.instance.AddPopup( title, message, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate( OnClick_BanishPopupOK ), null,
											true, UIBackgroundControl.EBackground_Type.COMMON );
		}

		public void OnClick_BanishPopupOK()
		{
			PopupManager.instance.Close( false );

			Request_Banish( Data.u_idx );
		}

		public void OnClick_Withdraw()
		{
			// Masters and other grades get a different confirmation text, but both confirm into
			// the same withdraw request.
			if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade == Global.USER_CLAN_GRADE.MASTER)
			{
				PopupManager.instance.AddPopup( 10130032, 10050088, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate( OnClick_WithdrawPopupOK ), null, true, UIBackgroundControl.EBackground_Type.COMMON );
			}
			else
			{
				PopupManager.instance.AddPopup( 10130032, 10050090, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate( OnClick_WithdrawPopupOK ), null, true, UIBackgroundControl.EBackground_Type.COMMON );
			}
		}

		public void OnClick_WithdrawPopupOK()
		{
			PopupManager.instance.Close( false );
			Request_Withdraw();
		}

		public void OnClick_Visit()
		{
			Request_Visit();
		}

		public void Request_GradeChange( string targetIdx, Global.USER_CLAN_GRADE targetGrade, System.Action callback = null )
		{
			// The callback is stored in a field because the response handler is fixed and has no
			// other way to reach it.
			requestCallback = callback;

			Dictionary<string, object> info = GlobalFunction.GetBasePackget();
			info.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
			info.Add( "target_idx", targetIdx );
			info.Add( "target_grade", (int)targetGrade );
			SingletonBase<RequestHandler>.Instance.Request( "/clan/grade/change", info, OnResponce_GradeChange, true );
		}

		void OnResponce_GradeChange( JsonData jsonData, int errorCode )
		{
			if (true == GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ))
			{
				GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

				// The returned clan_user data is applied if present, but the grade is then
				// overwritten with changedGrade either way.
				if (jsonData.Keys.Contains( "clan_user" ))
				{
					Data.UpdateData( jsonData["clan_user"] );
				}

				Global.USER_CLAN_GRADE prevGrade = Data.grade;	// 이전 등급
				Data.grade = changedGrade;						// 변경된 등급

				JsonWriter writer = new JsonWriter();
				writer.WriteObjectStart();

				writer.WritePropertyName( "t_idx" );		// 클랜 멤버 인덱스
				writer.Write( Data.u_idx );

				writer.WritePropertyName( "t_name" );		// 클랜 멤버 이름
				writer.Write( Data.user_name );

				writer.WritePropertyName( "gd" );			// 멤버 등급
				writer.Write( (int)Data.grade );

				writer.WritePropertyName( "ud" );			// 강등 여부 : 0 - 승격, 1 - 강등
				// ud is 0 when the new grade value is lower than or equal to the old one (a
				// promotion), and 1 when it is higher. For example, going from value 2 to 1 gives
				// 0.
				writer.Write( (int)prevGrade >= (int)Data.grade ? 0 : 1 );

				writer.WriteObjectEnd();

				// 소켓 I/O 송신
				SingletonBase<SocketIOManager>.Instance.Send( Global.SOCKETIO_EVENT.C2S_CLAN_G_CH, writer.ToString() );

				// The callback runs before the refresh, so in the delegate flow the message is
				// shown and the members list refreshed before this controller refreshes.
				if (requestCallback != null)
				{
					requestCallback();
				}
				m_controller.Refresh();
			}
		}

		public void Request_Banish( string targetIdx )
		{
			Dictionary<string, object> info = GlobalFunction.GetBasePackget();
			info.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
			info.Add( "target_idx", targetIdx );
			SingletonBase<RequestHandler>.Instance.Request( "/clan/banish", info, OnResponce_Banish, true );
		}

		void OnResponce_Banish( JsonData jsonData, int errorCode )
		{
			if (true == GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ))
			{
				// The message is built from Data before the row is removed at the end.
				string message = string.Format( GlobalFunction.GetString(10050101), Data.user_name );
				UISystemMessage.ShowText( message );

				GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

				// 추방 강제 퇴장 유도 메시지 송신
				JsonWriter writer = new JsonWriter();
				writer.WriteObjectStart();

				writer.WritePropertyName( "t_idx" );	// 클랜 멤버 인덱스
				writer.Write( Data.u_idx );

				writer.WritePropertyName( "t_name" );	// 클랜 멤버 이름
				writer.Write( Data.user_name );

				writer.WriteObjectEnd();

				// 소켓 I/O 송신
				SingletonBase<SocketIOManager>.Instance.Send( Global.SOCKETIO_EVENT.C2S_CLAN_BANISH, writer.ToString() );

				// Removes this member's data from the list controller instead of refreshing the
				// whole list.
				m_controller.RemoveData( Data );
			}
		}

		public void Request_Withdraw()
		{
			Dictionary<string, object> info = GlobalFunction.GetBasePackget();
			info.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
			SingletonBase<RequestHandler>.Instance.Request( "/clan/withdraw", info, OnResponce_Withdraw, true );
		}

		void OnResponce_Withdraw( JsonData jsonData, int errorCode )
		{
			if (true == GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ))
			{
				// ClanName is read for the message before UsersClan is set to null below.
				string message = string.Format( GlobalFunction.GetString(10050089), GlobalBase<UserDataManager>.Instance.UsersClan.ClanName );
				UISystemMessage.ShowText( message );

				GlobalBase<UserDataManager>.Instance.UsersClan = null;
				// With no clan cached, the clan manager moves to the exit page.
				SingletonBase<UIManager>.Instance.Get<UIClanManager>().ChangePage( ECLAN_PAGE.EXIT );
			}
		}

		void Request_Visit()
		{
			GlobalBase<ClanManager>.Instance.RequestClanVisit( Data.u_idx, OnResponse_VisitTown );
		}

		void OnResponse_VisitTown( JsonData jsonData, int errorCode )
		{
			// IsSuccess gets false here as its display argument, unlike the other handlers, which
			// pass SYSTEM_MESSAGE.
			if (GlobalFunction.IsSuccess( jsonData, errorCode, false ))
			{
				// Loads the other-user scene and passes the clan member list as the page to come
				// back to.
				GlobalBase<GameMain>.Instance.ChangeScene( GameMain.SCENE.OTHER_USER, UILobbyOtherUser.EBefore_Page.Clan, ECLAN_PAGE.MEMBER_LIST );
			}
		}
		#endregion
	}

	/// <summary>
	/// Holds one member row as read from server JSON; login_time is treated as seconds by SetTime.
	/// </summary>
	public class ClanMemberData
	{
		public string		u_idx;
		public string		user_name;
		public int			townhall_level;
		public int			costume_idx;
		public int			league_idx;
		public int			mini_game_cnt;
		public Global.USER_CLAN_GRADE	grade;
		public int			login_time;
		public int			end_time;


		public void UpdateData(JsonData jsonClanMember)
		{
			ConvertJson.To( jsonClanMember, "u_idx", ref u_idx );
			ConvertJson.To( jsonClanMember, "user_name", ref user_name );
			ConvertJson.To( jsonClanMember, "townhall_level", ref townhall_level );
			ConvertJson.To( jsonClanMember, "costume_idx", ref costume_idx );
			ConvertJson.To( jsonClanMember, "league_idx", ref league_idx );
			ConvertJson.To( jsonClanMember, "mini_game_cnt", ref mini_game_cnt );

			// The grade is read into an int starting at -1 and then cast, because the JSON holds a
			// number and the field is an enum.
			int grade = -1;
			ConvertJson.To( jsonClanMember, "grade", ref grade );
			this.grade = (Global.USER_CLAN_GRADE)grade;

			ConvertJson.To( jsonClanMember, "login_time", ref login_time );
			ConvertJson.To( jsonClanMember, "end_time", ref end_time );
		}
	}
}

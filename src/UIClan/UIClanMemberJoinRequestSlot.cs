/*
 * One row of the join-request list, showing the requester's avatar, town hall level, name, league
 * and remaining time. Up to three action buttons are set according to the local user's clan grade.
 * Allow and cancel send a request to the server. On success they update the stored clan info and
 * remove the row through the list controller, and allow also sends a socket notice. Visit asks
 * ClanManager to visit the requester and on success switches to the other-user scene.
 */
using UnityEngine;
using LitJson;
using JalroRio;
using JalroRio.Table;

namespace UIClan
{
    public class UIClanMemberJoinRequestSlot : UIListSlotBase<ClanMemberData>
    {

        UICard.UIAvatarInfo m_avatarInfo;
        UILabel m_lblTownhallLevel;
        UILabel m_lblUserName;
        UISprite m_imgleagueIcon;
        GameObject m_objTime;
        UILabel m_lblLastLoginTime;

        UIGrid gridBtns;

        /// <summary>
        /// Collected from GridBtns' children in hierarchy order. SetButtons indexes 0 to 2, so the
        /// prefab must supply at least three buttons.
        /// </summary>
        UIButton[] btns;

        /// <summary>
        /// Values map to button roles in SetButton. NONE hides the button.
        /// </summary>
        private enum BUTTON_TYPE : int
        {
            NONE = 0,// 아무것도 없음
            ALLOW = 1, // 허가
            CANCEL = 2, // 취소
            VISIT = 3, // 방문
            
        };

        /// <summary>
        /// Each lookup throws if its child or component is missing. The Info and GridBtns groups
        /// are skipped as a whole only when the group itself is absent.
        /// </summary>
        public override void Init()
        {

            if (IsInit == false)
            {
                base.Init();

                Transform TRinfo = transform.FindChild("Info");
                if (TRinfo != null)
                {
                    m_avatarInfo = TRinfo.FindChild("AvatarInfo_Icon").GetComponent<UICard.UIAvatarInfo>();
                    m_avatarInfo.SetDefault();
                    m_lblTownhallLevel = TRinfo.FindChild("lblClanTownhallLevel").GetComponent<UILabel>();
                    m_lblUserName = TRinfo.FindChild("lblUserName").GetComponent<UILabel>();
                    m_imgleagueIcon = TRinfo.FindChild("imgFrame/imgLeagueIcon").GetComponent<UISprite>();
                    m_objTime = UITool.FindGameObject(TRinfo, "Time");
                    m_lblLastLoginTime = TRinfo.FindChild("Time/lblLastLoginTime").GetComponent<UILabel>();

                }

                Transform TRBtns = transform.FindChild("GridBtns");
                if (TRBtns != null)
                {
                    gridBtns = TRBtns.GetComponent<UIGrid>();
                    btns = TRBtns.GetComponentsInChildren<UIButton>();
                }

            }

        }

        /// <summary>
        /// Init is called here as well, so the slot can be filled before its own initialisation
        /// ran. The avatar keeps its previous look when the costume index is not in the table.
        /// </summary>
        protected override void UpdateUI()
        {
            if (Data == null)
            {
                return;
            }

            Init();

            TableUnitCostume.Data costumeData = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData(Data.costume_idx);


            if (costumeData != null)
            {
                m_avatarInfo.SetData(costumeData.unit_idx, costumeData.idx, false, 1);
            }
			m_lblTownhallLevel.text = string.Format(GlobalFunction.GetString(10050197),Data.townhall_level );

			m_lblUserName.text = Data.user_name;


            SetLeagueInfo();
            SetTime();
            SetActionButtons();

        }

        void SetLeagueInfo()
        {
            // League index 1 is used when there is no data.
            int league_idx = 1;
            if (Data != null)
            {
                league_idx = Data.league_idx;
            }

            UITool.SetLeagueImage(m_imgleagueIcon, league_idx);
        }


        // =========================================================================
        // [남은시간 표시]
        // 클라에서 표시하는 시간이 아니고, 클랜에서 나갈 수 없는 기간이 남아 있을 경우 , 서버로 부터 받은 시간임 
        // 남은 시간이 있기 때문에,이게 0 이 아닌 경우 가입 신청 불가 (아주 기본적으로 체크 사항으로 함) (슬롯에서 확인함)
        // =========================================================================
        void SetTime()
        {
            if (Data == null)
            {
                return;
            }

            // The remaining-time row is hidden when the row belongs to the local user.
            if (GlobalBase<UserDataManager>.Instance.User_IDX == Data.u_idx)
            {
                m_objTime.SetActive(false);
            }
            else
            {
                m_objTime.SetActive(true);
                // Seconds left until end_time. For example, with end_time 1000 and server time 400
                // the result is 600 and is shown as 600 seconds. The value is truncated to int,
                // and a past end_time gives a negative number.
                double time = Data.end_time - TimeManager.Instance.ServerTime;

                System.TimeSpan span = new System.TimeSpan(0, 0, (int)time);

                string timeTxt = string.Empty;
                timeTxt = string.Format(GlobalFunction.GetString(10050010), UITool.ConvertTimeText((int)time, false, 0, UITool.ETIME_BASE_PART.NONE_ONE));
                m_lblLastLoginTime.text = timeTxt;
            }

        }

        // =========================================================================
        // [버튼]
        // 클랜 직급및 대상 멤버에 대한 확인이 필요하다
		// 내 직급이 1:클랜 마스터   2:클랜 부마스터   3:일반 클랜원 
		// 대상의 직급이 1:클랜 마스터   2:클랜 부마스터   3:일반 클랜원    4:클랜 가입 요청자 
        // =========================================================================
        void SetActionButtons()
        {

            // Master and submaster get allow, cancel and visit; normal members get visit only. Any
            // other grade hides all three buttons.
            switch (GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade)
            {
                case Global.USER_CLAN_GRADE.MASTER:
                    {
                        // 직급 1:클랜 마스터 인경우 : 허가 , 취소 , 방문 
                        SetButtons(BUTTON_TYPE.ALLOW, BUTTON_TYPE.CANCEL, BUTTON_TYPE.VISIT);
                    }
                    break;

                case Global.USER_CLAN_GRADE.SUBMASTER:
                    {
                        // 직급 2:클랜 부마스터 인경우 : 허가 , 취소 , 방문 
                        SetButtons(BUTTON_TYPE.ALLOW, BUTTON_TYPE.CANCEL, BUTTON_TYPE.VISIT);
                    }
                    break;

                case Global.USER_CLAN_GRADE.NORMAL:
                    {
                        // 직급 3:일반 클랜원  인경우 : 방문 
                        SetButtons(BUTTON_TYPE.VISIT, BUTTON_TYPE.NONE, BUTTON_TYPE.NONE);
                    }
                    break;

                default:
                    {
                        // 나머지 직급은 버튼 모두 비활성화 
                        SetButtons(BUTTON_TYPE.NONE, BUTTON_TYPE.NONE, BUTTON_TYPE.NONE);
                    }
                    break;
            }

        }


        // =========================================================================
        //
        // =========================================================================
        void SetButtons(BUTTON_TYPE btn1Type = BUTTON_TYPE.NONE, BUTTON_TYPE btn2Type = BUTTON_TYPE.NONE, BUTTON_TYPE btn3Type = BUTTON_TYPE.NONE)
        {
            // 각 버튼 기능 분기 
            SetButton(btns[0], btn1Type);
            // Buttons are reused across rows, so each one is reset. The grid must be repositioned
            // after the active states change so hidden buttons leave no gaps.
            SetButton(btns[1], btn2Type);
            SetButton(btns[2], btn3Type);

            // Grid의 경우 , 버튼 활성/비활성 후 Reposition 호출해 줘야 함
            gridBtns.Reposition();
        }

        // =========================================================================
        //
        // =========================================================================
        void SetButton(UIButton btn, BUTTON_TYPE btnType)
        {
            if (btn == null)
            {
                return;
            }

            // Active state, click handlers, style and icon are all rewritten on every call,
            // because a reused slot may have held a different button type.
            btn.gameObject.SetActive(true);
            btn.onClick.Clear();
            int textId = 0;
            UICommonButton btnType2 = btn.GetComponent<UICommonButton>();
            EventDelegate ed = null;
            string spriteName = string.Empty;
            switch (btnType)
            {

                    // ------------------------------------------
                case BUTTON_TYPE.ALLOW: // 허가
                    textId = 10050059;
                    btnType2.m_buttonType = UICommonButton.EButtonType.Positive;
                    ed = new EventDelegate(OnClick_Allow);
                    spriteName = "Icon_member_consent";
                    break;

                    // ------------------------------------------
                case BUTTON_TYPE.CANCEL: // 취소
                    textId = 10050060;
                    btnType2.m_buttonType = UICommonButton.EButtonType.Negative;
                    ed = new EventDelegate(OnClick_Cancel);
                    spriteName = "Icon_member_reject";
                    break;

                    // ------------------------------------------
                case BUTTON_TYPE.VISIT: // 방문
                    textId = 10050057;
                    btnType2.m_buttonType = UICommonButton.EButtonType.Normal;
                    ed = new EventDelegate(OnClick_Visit);
                    spriteName = "Icon_member_town";
                    break;

                    // ------------------------------------------
                case BUTTON_TYPE.NONE:
                    // For NONE, textId stays 0, the sprite name stays empty and no click handler
                    // is added.
                    btn.gameObject.SetActive(false);
                    break;

            }

            // Throws if a button lacks a "lblBtn" label or an "imgState" sprite child.
            UILabel lblBtn = btn.transform.FindChild("lblBtn").GetComponent<UILabel>();
            lblBtn.text = GlobalFunction.GetString(textId);

            UISprite imgSprite = btn.transform.FindChild("imgState").GetComponent<UISprite>();
            imgSprite.spriteName = spriteName;

            btnType2.SetButtonColor();

            if (ed != null)
            {
                btn.onClick.Add(ed);
            }
        }

        // =========================================================================
        // [허락 버튼]
        // =========================================================================
        public void OnClick_Allow()
        {
            // Reads Data at click time, so the request targets whichever member the slot holds
            // then.
            Request_Allow(Data.u_idx);
        }
        // =========================================================================
        // [취소 버튼]
        // =========================================================================
        public void OnClick_Cancel()
        {
            Request_Cancel(Data.u_idx);
        }

        // =========================================================================
        // [방문 버튼]
        // =========================================================================
        public void OnClick_Visit()
        {
            GlobalBase<ClanManager>.Instance.RequestClanVisit(Data.u_idx, OnResponce_VisitTown);
        }

        #region Request_Allow
        // =========================================================================
        // [가입승인 - 서버에 요청]
        // =========================================================================
        public void Request_Allow(string targetIdx)
        {
            // The packet extends the base packet with this clan's index and the requester's user
            // index. The true flag is passed straight to RequestHandler.Request.
            System.Collections.Generic.Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

            packet.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx); // 클랜 인덱스
            packet.Add("target_idx", targetIdx);  // 대상 인덱스


            SingletonBase<RequestHandler>.Instance.Request("/clan/join/allow", packet, OnResponce_Allow, true);

        }
        // =========================================================================
        // [가입승인 - 성공]
        // =========================================================================
        private void OnResponce_Allow(JsonData jsonData, int errorCode)
        {
            // Errors are shown as system messages by IsSuccess. On failure nothing changes and the
            // row stays.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
            {

                //---------------------------------------------
                // 소켓 보내기 - 가입승인 처리 알림
                JsonWriter jw = new JsonWriter();
                jw.WriteObjectStart();
                jw.WritePropertyName("t_idx");
                jw.Write(Data.u_idx);
                jw.WritePropertyName("t_name");
                jw.Write(Data.user_name);
                jw.WriteObjectEnd();
                // Sends the accepted user's index and name as JSON on the clan-allow socket event.
                SingletonBase<SocketIOManager>.Instance.Send(Global.SOCKETIO_EVENT.C2S_CLAN_ALLOW, jw.ToString());
                //---------------------------------------------

                // 클랜 - 가입 요청 중인 숫자 줄임
				UsersClanData.ClanData clanData = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData;
                UsersClanData.ClanInfo clanInfo = clanData.m_clanInfo;
                // The stored clan info's join-request count is adjusted before the row is removed,
                // so a list that refreshes on removal sees the updated data.
                clanInfo.MemberJoinRequestRemove();
                
                // Removes this slot's data through the owning controller. In
                // UIClanMemberJoinRequestList that override also refreshes the member page's new
                // mark.
                m_controller.RemoveData(Data); // 리스트에서 삭제

            }
        }
        #endregion Request_Allow



        #region Request_Cancel
        // =========================================================================
        // [가입취소 - 서버에 요청]
        // =========================================================================
        public void Request_Cancel(string targetIdx)
        {
            System.Collections.Generic.Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

            packet.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx); // 클랜 인덱스
            packet.Add("target_idx", targetIdx);


            SingletonBase<RequestHandler>.Instance.Request("/clan/join/cancel", packet, OnResponce_Cancel, true);

        }
        // =========================================================================
        // [가입취소 - 성공]
        // =========================================================================
        private void OnResponce_Cancel(JsonData jsonData, int errorCode)
        {
            // Same bookkeeping as allow but without a socket message: the stored clan info is
            // updated, then the row is removed.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
            {

				UsersClanData.ClanData clanData = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData;
				UsersClanData.ClanInfo clanInfo = clanData.m_clanInfo;
                clanInfo.MemberJoinRequestRemove();


                m_controller.RemoveData(Data);
            }


        }
        #endregion Request_Cancel

        #region Request_Visit

        // =========================================================================
        // [방문 완료]
        // =========================================================================
        private void OnResponce_VisitTown(JsonData jsonData, int errorCode)
        {
            // Passing false suppresses IsSuccess's error display on a failed visit. On success,
            // the scene change receives the Clan origin and the MEMBER_LIST page.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                // 방문 성공하면 , 다른 유저 마을로 이동 / 원래 클랜 페이지로 복귀 
                GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.OTHER_USER, new object[] { UILobbyOtherUser.EBefore_Page.Clan, ECLAN_PAGE.MEMBER_LIST });
            }
        }


        #endregion Request_Visit



    }
}

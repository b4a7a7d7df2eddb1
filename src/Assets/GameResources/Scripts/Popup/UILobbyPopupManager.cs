/*
 * Queues the popups that can appear in the lobby and shows them one at a time, in EPopup_Type's
 * declared order. Update runs each frame while the component is enabled: in CHECK it asks
 * CheckPopupOn whether the current type has something to show, and either opens it and switches to
 * VIEW or steps to the next type. A shown popup reports back through EndView, which returns the
 * state to CHECK on the same type, so a type with several pending entries, such as completed
 * buildings, repeats until none are left. Data for the league, building and defence popups comes
 * from server JSON through the Update methods. Reaching NONE ends the pass until CheckStart is
 * called again.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

using Global;
using JalroRio;

namespace UI_Lobby.LobbyPopup
{
    public class UILobbyPopupManager : SingletonBase<UILobbyPopupManager>
    {
        public enum EView_State
        {
            CHECK,
            VIEW,
            FINISH
        }

        /// <summary>
        /// Order matters here: SetNextPopupType steps by adding 1 to the enum value, so START moves
        /// on to PVP_LEAGUE_FINISH, and DEFENCE_FAIL is followed by NONE, where the pass stops.
        /// </summary>
        public enum EPopup_Type
        {
            START,
            PVP_LEAGUE_FINISH,
            BLDG_UPGRADE_COMPLETE,
            ATTENDANCE,
            DAILY_REWARD,
            DEFENCE_FAIL,
            NONE
        }
        private EPopup_Type m_viewPopupType = EPopup_Type.NONE;
        private EView_State m_viewState = EView_State.FINISH;
        /// <summary>
        /// Set when CheckStart arrives during a pass; the next step that finds nothing to show then
        /// jumps back to START instead of advancing.
        /// </summary>
        private bool m_restart = false;

        public UIPVP_LeagueFinish.Data m_season_reward = null;
        /// <summary>
        /// User building indexes whose upgrade-complete popup is still pending. AddCompleteList
        /// skips duplicates, and EndView removes one index per closed popup.
        /// </summary>
        private List<int> CompleteList = new List<int>(2);
        /// <summary>
        /// Building whose popup is open, so EndView can tell whether the popup being closed is the
        /// one currently viewed.
        /// </summary>
        private int viewBLDGIdx = 0;
        private UIDefenceFail.PlunderData m_defenceFail_data = null;


        /// <summary>
        /// When idle it starts a new pass at START; otherwise the current popup is left alone and
        /// only the restart flag is set.
        /// </summary>
        public void CheckStart()
        {
            if (EPopup_Type.NONE == m_viewPopupType)
            {
                m_viewPopupType = EPopup_Type.START;
                m_viewState = EView_State.CHECK;
                enabled = true;
            }
            else
            {
                m_restart = true;
                enabled = true;
            }
        }

        /// <summary>
        /// Called when a popup closes. Each case first drops the data that popup showed, so
        /// CheckPopupOn won't offer it again; the state returns to CHECK only when the closed type
        /// is the one being viewed.
        /// </summary>
        public void EndView(EPopup_Type popup_type, params object[] args)
        {
            bool bViewEnd = false;
            switch (popup_type)
            {
                case EPopup_Type.PVP_LEAGUE_FINISH:
                    {
                        if (null != m_season_reward)
                        {
                            m_season_reward.Release();
                        }

                        m_season_reward = null;

                        if (popup_type.Equals(m_viewPopupType))
                        {
                            bViewEnd = true;
                        }
                    }
                    break;

                case EPopup_Type.BLDG_UPGRADE_COMPLETE:
                    {
                        // The building index comes as the first extra argument; without it, the
                        // list is untouched and the view is not ended.
                        if(0<args.Length)
                        {
                            int user_bldg_idx = (int)args[0];
                            if(CompleteList.Contains(user_bldg_idx))
                            {
                                CompleteList.Remove(user_bldg_idx);
                            }

                            // Both type and building must match; for example, closing building 7's
                            // popup while 9's is on screen removes 7 from the list but keeps
                            // waiting on 9.
                            if (popup_type.Equals(m_viewPopupType) && user_bldg_idx.Equals(viewBLDGIdx))
                            {
                                bViewEnd = true;
                            }
                        }
                    }
                    break;

                case EPopup_Type.DEFENCE_FAIL:
                    {
                        GlobalBase<UserDataManager>.Instance.users.ViewEnd();

                        if (null != m_defenceFail_data)
                        {
                            m_defenceFail_data.Release();
                        }

                        m_defenceFail_data = null;

                        if (popup_type.Equals(m_viewPopupType))
                        {
                            bViewEnd = true;
                        }
                    }
                    break;

                default:
                    {
                        if (popup_type.Equals(m_viewPopupType))
                        {
                            bViewEnd = true;
                        }
                    }
                    break;
            }

            if (bViewEnd)
            {
                m_viewState = EView_State.CHECK;   
            }
        }

        void Update()
        {
            // During the tutorial the queue pauses but stays enabled, so it resumes once the
            // tutorial ends.
            if (GlobalFunction.IsTutorial)
                return;

            if (GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.LOBBY)
            {
                // Outside the lobby the component switches itself off, and CheckStart has to
                // enable it again.
                enabled = false;
                return;
            }
            
            if (EPopup_Type.NONE != m_viewPopupType)
            {
                switch (m_viewState)
                {
                    // VIEW and FINISH do nothing here; VIEW waits until EndView puts the state
                    // back to CHECK.
                    case EView_State.CHECK:
                        {
                            if (CheckPopupOn(m_viewPopupType))
                            {
                                OpenPopup(m_viewPopupType);
                            }
                            else
                            {
                                SetNextPopupType();
                            }
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// A pending restart wins over advancing, so data that arrived mid-pass is checked from the
        /// start of the order.
        /// </summary>
        void SetNextPopupType()
        {
            if (m_restart)
            {
                m_viewPopupType = EPopup_Type.START;
                m_viewState = EView_State.CHECK;
                m_restart = false;
            }
            else
            {
                m_viewPopupType = (EPopup_Type)((int)m_viewPopupType + 1);
                m_viewState = EView_State.CHECK;
            }
        }

        /// <summary>
        /// START and NONE have no case and return false, so the pass steps through them.
        /// </summary>
        bool CheckPopupOn(EPopup_Type popup_type)
        {
            bool bOpen = false;
            switch (popup_type)
            {
                case EPopup_Type.PVP_LEAGUE_FINISH:
                    {
                        bOpen = !(null == m_season_reward);
                    }
                    break;

                case EPopup_Type.BLDG_UPGRADE_COMPLETE:
                    {
                        bOpen = CompleteList.Count > 0;
                    }
                    break;

                case EPopup_Type.ATTENDANCE:
                    {
                        UIAttendance_Controller controller = SingletonBase<UIManager>.Instance.Get<UIAttendance_Controller>();
                        // Attendance shows only when the controller reports IsFirst and the
                        // attendance flag is not yet set.
                        bOpen = controller.IsFirst && !GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceYN;
                    }
                    break;

                case EPopup_Type.DAILY_REWARD:
                    {
                        bOpen = !GlobalBase<UserDataManager>.Instance.UsersEvent.PkgRuby_Yn;
                    }
                    break;

                case EPopup_Type.DEFENCE_FAIL:
                    {
                        bOpen = !(null == m_defenceFail_data);
                    }
                    break;
            }

            return bOpen;
        }

        void OpenPopup(EPopup_Type popup_type)
        {
            switch (popup_type)
            {
                case EPopup_Type.PVP_LEAGUE_FINISH:
                    {
                        // Every case moves to VIEW before activating, so Update stops re-checking
                        // while the popup is up.
                        m_viewState = EView_State.VIEW;
                        SingletonBase<UIManager>.Instance.Activate<UIPVP_LeagueFinish>(m_season_reward);
                    }
                    break;

                case EPopup_Type.BLDG_UPGRADE_COMPLETE:
                    {
                        m_viewState = EView_State.VIEW;

                        if(0<CompleteList.Count)
                        {
                            // The first pending building is shown; once its popup closes, EndView
                            // removes it and the next CHECK shows the following one.
                            viewBLDGIdx = CompleteList[0];
                        }

                        SingletonBase<UIManager>.Instance.Activate<UIBuildingComplete>(viewBLDGIdx); 
                    }
                    break;

                case EPopup_Type.ATTENDANCE:
                    {
                        m_viewState = EView_State.VIEW; 
                        SingletonBase<UIManager>.Instance.Activate<UIAttendance_Controller>(UIAttendance.Page_Type.Monthly);
                    }
                    break;

                case EPopup_Type.DAILY_REWARD:
                    {
                        m_viewState = EView_State.VIEW;
                        // The daily reward has no popup of its own at this point; the server
                        // response opens one.
                        RequestRubyPkgReceive();
                    }
                    break;

                case EPopup_Type.DEFENCE_FAIL:
                    {
                        m_viewState = EView_State.VIEW;
                        SingletonBase<UIManager>.Instance.Activate<UIDefenceFail>(m_defenceFail_data);

                        // After the defence-fail popup opens, every gold and lime gather
                        // building's timer has its get_time set to the current server time.
                        List<UserDataManager.Users_Bldg> bldgs = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER);
                        for (int i = 0; i < bldgs.Count; ++i)
                        {
                            BuildingTimer bldg_timer = ObjectManager.Instance.GetBuildingTimer(bldgs[i].Users_Bldg_IDX);
                            bldg_timer.get_time = GlobalBase<TimeManager>.Instance.ServerTime;
                        }

                        bldgs = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER);
                        for (int i = 0; i < bldgs.Count; ++i)
                        {
                            BuildingTimer bldg_timer = ObjectManager.Instance.GetBuildingTimer(bldgs[i].Users_Bldg_IDX);
                            bldg_timer.get_time = GlobalBase<TimeManager>.Instance.ServerTime;
                        }
                    }
                    break;
            }
            
        }





        /// <summary>
        /// Only league and building data come from this JSON; defence-fail data goes through
        /// UpdateDefenceFail.
        /// </summary>
        public void UpdateData(JsonData jsonData)
        {   
            UpdateLeagueFinish(jsonData);
            UpdateCompleteList(jsonData);
        }

        public void UpdateLeagueFinish(JsonData jsonData)
        {
            // Cleared on every call, so a response without season_reward drops any reward not yet
            // shown.
            m_season_reward = null;
            if (jsonData.Keys.Contains("season_reward") == true)
            {
                m_season_reward = new UIPVP_LeagueFinish.Data(jsonData["season_reward"]);
                
            }
        }

        public void UpdateCompleteList(JsonData jsonData)
        {
            // The list is replaced only when the key is present; a response without it leaves
            // pending buildings as they are.
            if (jsonData.Keys.Contains("bldg_complete_idx") == true)
            {
                CompleteList.Clear();

                JsonData listData = jsonData["bldg_complete_idx"];
                for (int i = 0; i < listData.Count; ++i)
                {
                    CompleteList.Add((int)listData[i]);
                }
            }
        }

        public void AddCompleteList(int user_bldg_idx)
        {
            if(!CompleteList.Contains(user_bldg_idx))
            {
                CompleteList.Add(user_bldg_idx);
            }
        }

        public void UpdateDefenceFail(JsonData jsonData)
        {
			// Defence-fail data is kept only while the user status is DEFENCE_FAIL, and an
			// existing object is updated in place rather than replaced.
			if(GlobalBase<UserDataManager>.Instance.users.Status == USER_STATUS.DEFENCE_FAIL)
			{
				if(null == m_defenceFail_data)
				{
					m_defenceFail_data = new UIDefenceFail.PlunderData(jsonData);
				}
				else
				{
					m_defenceFail_data.UpdateData(jsonData);
				}
			}
        }

		private void RequestRubyPkgReceive()
		{
			var packet = GlobalFunction.GetBasePackget();
			SingletonBase<RequestHandler>.Instance.Request
				(	"/user/ruby_pkg/receive", 
					packet, 
					OnResponseRubyPkgReceive,
					true);
		}

		/// <summary>
		/// On success the user data is updated and an OK popup shows the reward, with its item
		/// image when the reward type is not RWD_NON; pressing OK runs RubyPkgClose, which ends the
		/// view.
		/// </summary>
		private void OnResponseRubyPkgReceive(JsonData jsonData, int errorCode)
		{
			if(GlobalFunction.IsSuccess(jsonData,errorCode,RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

                ItemData item_data = new ItemData();

				if(jsonData.Keys.Contains("reward"))
				{
					item_data.UpdateData(jsonData["reward"]);
				}

                EventDelegate eventDelegate = new EventDelegate(RubyPkgClose);
				if(item_data.ItemType != Global.Reward_Type.RWD_NON)
				{
					UIPopup.ContentImage.ImageSetting imgSetting = new UIPopup.ContentImage.ImageSetting();
					imgSetting.spriteName = GlobalFunction.GetItemSpriteName(item_data.ItemType, item_data.ItemIdx, ref imgSetting.atlasName, true);
					imgSetting.pixelPerfect = true;

					PopupManager.instance.AddImagePopup(
						181001, 
						120162, 
						imgSetting, 
						PopupManager.POPUPTYPE.OK, 
						eventDelegate,
						null,
						true,
						UIBackgroundControl.EBackground_Type.COMMON);
				}
				else
				{
					PopupManager.instance.AddPopup(
						181001, 
						120162, 
						PopupManager.POPUPTYPE.OK, 
						eventDelegate,
						null,
						true,
						UIBackgroundControl.EBackground_Type.COMMON);
				}
			}
			else
			{
				// On failure the view is ended and the pass moves past DAILY_REWARD directly. User
				// data was not updated, so rechecking the same type would find the same flag and
				// send the request again.
				EndView(EPopup_Type.DAILY_REWARD);
				if (EPopup_Type.DAILY_REWARD == m_viewPopupType)
				{
					SetNextPopupType();
				}
			}
		}

		private void RubyPkgClose()
		{
			// Closes the reward popup, refreshes the displayed currency, then hands control back
			// to the queue through EndView.
			PopupManager.instance.Close (false);
			UIUserResouce_Manager.instance.UpdateMoney ();
			EndView(EPopup_Type.DAILY_REWARD);
		}
    }
}

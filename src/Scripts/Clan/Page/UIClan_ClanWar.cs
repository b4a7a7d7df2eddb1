/*
 * Runs the clan war page. Init finds the navigation buttons, the war-state panel, the stage view,
 * the stage list and the retry button under Anim/Content, and wires each button's click on the
 * first call. PrevOpen opens the child panels and draws them from cached clan data, then asks the
 * server for battle lobby data. On success the reply goes into the shared clan data and the page
 * is refreshed again; on failure the page goes back to the main lobby. While a declaration
 * cooldown is running, Update redraws its countdown every frame until SetDeclarationTime finds the
 * cooldown over.
 */
using UnityEngine;
using LitJson;

namespace UIClan
{
    public class UIClan_ClanWar : UIClanBase
    {
        /// <summary>
        /// Left-side navigation buttons, each of which opens another clan war page; a button not
        /// found under LeftButtons/Grid stays null and gets no click handler.
        /// </summary>
        private UIButton m_btnRecord = null;
        private UIButton m_btnUsers = null;
        private UIButton m_btnSchedule = null;

        /// <summary>
        /// SetDeclarationTime controls both this button and the label below: the label shows the
        /// cooldown, and the button is enabled only when no cooldown is running and the user's
        /// grade allows declaring.
        /// </summary>
        private UIButton m_btnDeclaration = null;
        private UILabel m_lblDeclarationRemainTime;

        private ClanWar.UIClan_ClanWar_State m_clanWarState = null;

        private ClanWar.UIClan_ClanWar_Stage m_clanWarStage = null;
        private ClanWar.UIClan_ClanWar_StageList m_clanWarStageList = null;

        /// <summary>
        /// Shown only on a war day when GetWar_Stageing is false; a click asks for confirmation
        /// before the retry request is sent.
        /// </summary>
        private UIButton m_btnRetry = null;

        // ------------------------------------------------------------------------

        private bool m_checkDeclarationRemainTime = false;

        // ------------------------------------------------------------------------
        protected override void Init()
        {
            // The lookups and delegate wiring below run only on the first call, so each button
            // gets one click handler.
            if (!this.IsInit)
            {
                base.Init();
                // page
                this.m_pageType = ECLAN_PAGE.CLAN_WAR;
                this.m_layerType = UICommonLayer.Layer_Type.POPUP_LAYER;
                this.m_titleIdx = 10050007;//클랜 전쟁
                this.m_backType = UIBackgroundControl.EBackground_Type.CLAN_WAR;
                this.m_sound = "BGM_CVC_LOBBY";

                // object
                Transform anchor = this.transform.FindChild("Anim/Content");

                // buttons
                Transform leftButtons = anchor.FindChild("LeftButtons/Grid");
                m_btnRecord = JalroRio.UITool.FindComponent<UIButton>(leftButtons, "btnRecord");
                if (m_btnRecord != null)
                {
                    EventDelegate.Add(m_btnRecord.onClick, new EventDelegate(this.OnClickRecord));
                }

                m_btnUsers = JalroRio.UITool.FindComponent<UIButton>(leftButtons, "btnUsers");
                if (m_btnUsers != null)
                {
                    EventDelegate.Add(m_btnUsers.onClick, new EventDelegate(this.OnClickUsers));
                }

                m_btnSchedule = JalroRio.UITool.FindComponent<UIButton>(leftButtons, "btnSchedule");
                if (m_btnSchedule != null)
                {
                    EventDelegate.Add(m_btnSchedule.onClick, new EventDelegate(this.OnClickSchedule));
                }

                // Its Open and Refresh are called from this page, which fetches no data of its own
                // for it.
                m_clanWarState = JalroRio.UITool.FindComponent<ClanWar.UIClan_ClanWar_State>(anchor, "WarState");

                Transform rightButtons = anchor.FindChild("RightButtons");
                m_btnDeclaration = JalroRio.UITool.FindComponent<UIButton>(rightButtons, "btnDeclaration");
                if (m_btnDeclaration != null)
                {
                    EventDelegate.Add(m_btnDeclaration.onClick, new EventDelegate(this.OnClickDeclaration));
                }
                m_lblDeclarationRemainTime = JalroRio.UITool.FindComponent<UILabel>(rightButtons, "lblRemainTime");

                m_clanWarStage = JalroRio.UITool.FindComponent<ClanWar.UIClan_ClanWar_Stage>(anchor, "Stage");
                m_clanWarStageList = JalroRio.UITool.FindComponent<ClanWar.UIClan_ClanWar_StageList>(anchor, "StageList/ScrollView");

                m_btnRetry = JalroRio.UITool.FindComponent<UIButton>(anchor, "btnRetry");
                EventDelegate.Add(m_btnRetry.onClick, new EventDelegate(this.OnClickRetry));
            }
        }

        /// <summary>
        /// Set data from other pages.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public override void SetData(params object[] args)
        {
        }

        /// <summary>
        /// Run before opening page
        /// </summary>
        protected override void PrevOpen()
        {
            // The child panels are opened before Refresh so the first draw uses cached clan data
            // while RequestClanBattle fetches fresh data; the reply triggers a second Refresh.
            base.PrevOpen();

            m_clanWarState.Open();
            m_clanWarStage.Open(true);
            m_clanWarStageList.Open(true);

            this.Refresh();
            this.RequestClanBattle();
        }

        /// <summary>
        /// Refresh to display changes in the contents of this page.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            m_clanWarState.Refresh();

            m_clanWarStage.Refresh();
            m_clanWarStageList.Refresh();

            // Calling it here re-arms m_checkDeclarationRemainTime, so if new data brings a future
            // cooldown end, Update starts ticking the label again.
            SetDeclarationTime();

            // On a war day the retry button shows only while GetWar_Stageing is false; on any
            // other day it stays hidden.
            if (Clan.ClanFunction.GetWar_IsTodaySchedule())
            {
                // ------------------------------------------------------------------------
                // 오늘 클랜전이다.
                m_btnRetry.gameObject.SetActive(Clan.ClanFunction.GetWar_Stageing().Equals(false));
            }
            else
            {
                // 클랜전 x
                m_btnRetry.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            // Once the cooldown has passed, the flag is false and Update does nothing until a
            // later SetDeclarationTime call sets it again.
            if (m_checkDeclarationRemainTime)
            {
                SetDeclarationTime();
            }
        }

        private void SetDeclarationTime()
        {
            // DeclareCooltime is a point in server time. For example, a cooldown end of 1000 with
            // a server time of 940 gives true here, and 60 is passed to ConvertTimeText below.
            m_checkDeclarationRemainTime = UserDataManager.Instance.UsersClan.ClanData.m_clanInfo.DeclareCooltime > TimeManager.Instance.ServerTime;
            if (m_checkDeclarationRemainTime)
            {
                m_lblDeclarationRemainTime.text = JalroRio.UITool.ConvertTimeText((int) (UserDataManager.Instance.UsersClan.ClanData.m_clanInfo.DeclareCooltime - TimeManager.Instance.ServerTime), false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_TWIN);
                JalroRio.UITool.SetButtonEnable(m_btnDeclaration, false);
            }
            else
            {
                // No cooldown: the label is cleared and the button's state depends only on the
                // member's grade.
                m_lblDeclarationRemainTime.text = string.Empty;

                // The grade stays NONE when the clan data or its info is null, which leaves the
                // button disabled.
                UsersClanData.ClanData clan = UserDataManager.Instance.UsersClan.ClanData;
                UsersClanData.ClanInfo info = null;
                Global.USER_CLAN_GRADE grade = Global.USER_CLAN_GRADE.NONE;
                if (clan != null)
                {
                    info = clan.m_clanInfo;
                }
                if (info != null)
                {
                    grade = clan.m_clanUsers.Grade;
                }

                // Only GROUP_MASTER and SUBMASTER grades get an enabled button; every other grade
                // is disabled.
                if (grade == Global.USER_CLAN_GRADE.GROUP_MASTER || grade == Global.USER_CLAN_GRADE.SUBMASTER)
                {
                    JalroRio.UITool.SetButtonEnable(m_btnDeclaration, true);
                }
                else
                {
                    JalroRio.UITool.SetButtonEnable(m_btnDeclaration, false);
                }
            }
        }

        public override void OnClickBack()
        {
            // After the base back handling, this page always switches to the main clan lobby.
            base.OnClickBack();
			this.ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        private void OnClickRecord()
        {
            this.ChangePage(ECLAN_PAGE.CLAN_WAR_RECORD);
        }

        private void OnClickUsers()
        {
            this.ChangePage(ECLAN_PAGE.CLAN_WAR_USERS);
        }

        private void OnClickSchedule()
        {
            this.ChangePage(ECLAN_PAGE.CLAN_WAR_SCHEDULE);
        }

        private void OnClickDeclaration()
        {
            // The grade is checked again at click time, and SetDeclarationTime is re-run before
            // the cooldown test, so the decision uses the current server time rather than the last
            // drawn state.
            Global.USER_CLAN_GRADE grade = UserDataManager.Instance.UsersClan.ClanData.m_clanUsers.Grade;
            if (grade != Global.USER_CLAN_GRADE.GROUP_MASTER && grade != Global.USER_CLAN_GRADE.SUBMASTER)
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10050114));
            }
            else
            {
                SetDeclarationTime();
                if (m_checkDeclarationRemainTime)
                {
                    UISystemMessage.ShowText(GlobalFunction.GetString(10050162));
                }
                else
                {
                    this.ChangePage(ECLAN_PAGE.CLAN_WAR_DECLARATION);
                }
            }
        }

        private void OnClickRetry()
        {
            // Only the OK choice has a delegate, so cancelling just dismisses the popup.
            PopupManager.instance.AddPopup(10000028, 10050115, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(PopupOK));
        }

        private void PopupOK()
        {
            // The confirmation popup is closed before the retry request is sent, and the response
            // handler redraws the page.
            PopupManager.instance.Close();
            ClanManager.Instance.RequestClanWarRetry(this.OnResponseClanWarRetry);
        }

        private void RequestClanBattle()
        {
            ClanManager.Instance.RequestClanBattleLobby(this.OnResponceClanBattle);
        }

        private void OnResponceClanBattle(JsonData jsonData, int errorCode)
        {
            // On success the reply is written into the shared clan data before Refresh, so every
            // child panel reads the new values.
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                UserDataManager.Instance.UsersClan.ClanData.UpdateData(jsonData);
                this.Refresh();
                this.EndPageLoad();
            }
            else
            {
                // On failure the page load is ended and OnClickBack sends the user to the main
                // clan lobby.
                this.EndPageLoad();
                OnClickBack();
            }
        }

        private void OnResponseClanWarRetry(JsonData jsonData, int errorCode)
        {
            // The page is redrawn whatever the response holds, using whatever clan data is current
            // at that point.
            this.Refresh();
        }
    }
}

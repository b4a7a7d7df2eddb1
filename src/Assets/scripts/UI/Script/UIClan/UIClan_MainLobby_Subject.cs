/*
 * Main clan lobby for a player who belongs to a clan. Init binds child widgets and creates bonus
 * and buff slots in child order. PrevOpen clears the notice input, then calls Refresh. Refresh
 * shows any pending attendance reward, then fills the clan name, notice, donation count and battle
 * timer, and updates every slot. FixedUpdate keeps the battle timer current. Most buttons only
 * forward a page through onChangePage. Editing the notice and collecting a bonus send requests
 * through ClanManager, and both responses end by calling Refresh again.
 */
using Clan;
using Global;
using JalroRio;
using LitJson;
using System;
using System.Text;
using UnityEngine;
using UsersClanData;

namespace UIClan
{
    public class UIClan_MainLobby_Subject : UIClanCircleFrame
    {
        public System.Action<ECLAN_PAGE, object[]> onChangePage;

        private UILabel m_lblClanLevelName;
        private UILabel m_lblNotice;
        private UIInput m_inputEditNotice;

        private UISprite m_imgMemberNewMark;

        private UILabel m_lblDonationDesc;

        private UILabel m_lblClanBattleDesc;
        private UISprite m_imgClanBattleNewMark;

        private UILabel m_lblClanOperationDesc;
        private UILabel m_lblClanRaidDesc;

        private UIClan.MainLobby.UIClan_MainLobby_BonusSlot[] m_bonusSlot;
        private UIClan.MainLobby.UIClan_MainLobby_BuffSlot[] m_buffSlot;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                Transform tf = this.transform;

                m_lblClanLevelName = UITool.FindComponent<UILabel>(tf.FindChild("ClanInfo/lblClanLevelName"));
                m_lblNotice = UITool.FindComponent<UILabel>(tf.FindChild("ClanInfo/lblClanNotice"));
                m_inputEditNotice = UITool.FindComponent<UIInput>(tf.FindChild("ClanInfo/inputEditNotice"));
                // Set replaces any existing submit handlers. The 60-character limit here pairs
                // with the CutByte call at 60 in OnSumitEditNotice.
                EventDelegate.Set(m_inputEditNotice.onSubmit, new EventDelegate(OnSumitEditNotice));
                m_inputEditNotice.characterLimit = 60;

                // The trigger is added at runtime so that losing focus clears the typed text,
                // through OnFocusOutEditNotice.
                UIEventTrigger trigger = m_inputEditNotice.gameObject.AddComponent<UIEventTrigger>();
                EventDelegate.Set(trigger.onDeselect, new EventDelegate(OnFocusOutEditNotice));

                m_imgMemberNewMark = UITool.FindComponent<UISprite>(tf, "LeftButtons/btnMemberList/imgNewMark");

                m_lblDonationDesc = UITool.FindComponent<UILabel>(tf.FindChild("RightButtons/btnDonation/lblDesc"));

                m_lblClanBattleDesc = UITool.FindComponent<UILabel>(tf.FindChild("RightButtons/btnClanBattle/lblDesc"));
                m_imgClanBattleNewMark = UITool.FindComponent<UISprite>(tf, "RightButtons/btnClanBattle/imgNewMark");



                m_lblClanOperationDesc = UITool.FindComponent<UILabel>(tf.FindChild("RightButtons/btnOperation/lblDesc"));
                m_lblClanRaidDesc = UITool.FindComponent<UILabel>(tf.FindChild("RightButtons/btnRaid/lblDesc"));


                // Slot i receives research type i, so the order that GetComponentsInChildren
                // returns decides each slot's type.
                m_bonusSlot = UITool.GetComponentsInChildren<UIClan.MainLobby.UIClan_MainLobby_BonusSlot>(tf.FindChild("LeftBottomAnchor/Grid"), tf.FindChild("Center"), true);
                for (int i = 0; i < m_bonusSlot.Length; ++i)
                {
                    m_bonusSlot[i].SetData((EResearch_Type)i);
                    // This delegate binds by method name with a parameter. Renaming
                    // OnClickBonusSlot or changing its signature breaks the binding without any
                    // compile error.
                    EventDelegate del = new EventDelegate(this, "OnClickBonusSlot");
                    del.parameters[0] = new EventDelegate.Parameter((EResearch_Type)i);
                    EventDelegate.Set(m_bonusSlot[i].GetComponent<UIButton>().onClick, del);
                }

                m_buffSlot = UITool.GetComponentsInChildren<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>(tf.FindChild("RightBottomAnchor/Grid"), true);
                for(int i = 0; i < m_buffSlot.Length; ++i)
                {
                    // Buff slots get type i in child order. Their button onClick is replaced so
                    // that a press opens the BUFF page; the slot's own exercise event is not used
                    // here.
                    m_buffSlot[i].SetData((ECLAN_BUFF_TYPE)i);
                    EventDelegate.Set(m_buffSlot[i].GetComponent<UIButton>().onClick, new EventDelegate(OnClickBuffSlot));
                }
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            m_inputEditNotice.value = string.Empty;

            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            ClanData clanData = UserDataManager.Instance.UsersClan.ClanData;

            // Reads at most two attendance entries. Example: with only one entry, the second item
            // type keeps its default enum value and the second count stays 0.
            if (clanData.m_clanAttendance != null)
            {
                EDEF_ITEM_TYPE[] itemType = new EDEF_ITEM_TYPE[2];
                int[] itemCount = new int[2];

                for (int i = 0; i < 2; ++i)
                {
                    if (clanData.m_clanAttendance.Count > i)
                    {
                        itemType[i] = clanData.m_clanAttendance[i].ItemType;
                        itemCount[i] = clanData.m_clanAttendance[i].ItemCount;
                    }
                }

                // CheckConfirmAttendance runs before the popup is queued, and after the reward
                // values have been copied.
                clanData.CheckConfirmAttendance();
                PopupManager.instance.AddResourceGetPopup(GlobalFunction.GetString(10130032), GlobalFunction.GetString(10050178), itemType[0], 0, itemCount[0], itemType[1], 0, itemCount[1]);
            }

            ClanInfo clanInfo = clanData.m_clanInfo;

            m_lblClanLevelName.text = string.Format("[3AB864]{0}[-] [FFC800]{1}[-]", UITool.GetLevelString(clanInfo.ClanLevel), clanInfo.ClanName);
            // Sets the input's defaultText to the current notice. Clearing value (in PrevOpen and
            // on focus loss) therefore makes the input show the notice again.
            m_inputEditNotice.defaultText = clanInfo.Notice;

            USER_CLAN_GRADE grade = clanData.m_clanUsers.Grade;
            // Only the guild master and submaster can edit the notice or see the member-list mark.
            // The mark appears when JoinRequestCount is above 0.
            if (grade == USER_CLAN_GRADE.GUILD_MASTER || grade == USER_CLAN_GRADE.SUBMASTER)
            {
                m_inputEditNotice.gameObject.SetActive(true);
                m_imgMemberNewMark.gameObject.SetActive(clanInfo.JoinRequestCount > 0);
            }
            else
            {
                m_inputEditNotice.gameObject.SetActive(false);
                m_imgMemberNewMark.gameObject.SetActive(false);
            }

            // Example: DonationCount 1 formats the string with 2 and 3. The cap of 3 is written
            // out here, not read from data.
            m_lblDonationDesc.text = string.Format(GlobalFunction.GetString(10050034), 3 - clanData.m_clanUsers.DonationCount, 3);

            SetClanBattleDesc();

            m_lblClanOperationDesc.text = GlobalFunction.GetString(10050037);
            m_lblClanRaidDesc.text = GlobalFunction.GetString(10050037);

            for (int i = 0; i < m_bonusSlot.Length; ++i)
            {
                m_bonusSlot[i].UpdateUI();
            }

            for (int i = 0; i < m_buffSlot.Length; ++i)
            {
                m_buffSlot[i].UpdateUI();
            }
        }

        /// <summary>
        /// Runs every fixed step so the battle countdown keeps moving while the page is open.
        /// </summary>
        private void FixedUpdate()
        {
            SetClanBattleDesc();
        }

        private void SetClanBattleDesc()
        {
            bool isNewMarkEnable = false;

            // Three cases. Before StartTime, it counts down to the start. Between StartTime and
            // EndTime, it counts down to the end and shows the new mark. After EndTime, the label
            // is empty. When no war is scheduled, it shows the same string as operation and raid.
            if (UserDataManager.Instance.UsersClan.ClanData != null && UserDataManager.Instance.UsersClan.ClanData.ClanWar.IsClanWarSchedule == true)
            {
                //진행중이거나 대기중일때 내용 표시
                if (UserDataManager.Instance.UsersClan.ClanData.ClanWar.StartTime > TimeManager.Instance.ServerTime)
                {
                    // The time difference is cast to int before formatting. Example: StartTime
                    // 7200 ahead of ServerTime passes 7200 with format 10050035, and HOUR is the
                    // base unit.
                    m_lblClanBattleDesc.text = UITool.ConvertTimeText((int)(UserDataManager.Instance.UsersClan.ClanData.ClanWar.StartTime - TimeManager.Instance.ServerTime), false, 10050035, UITool.ETIME_BASE_PART.HOUR);
                }
                else if (UserDataManager.Instance.UsersClan.ClanData.ClanWar.EndTime > TimeManager.Instance.ServerTime)
                {
                    isNewMarkEnable = true;
                    m_lblClanBattleDesc.text = UITool.ConvertTimeText((int)(UserDataManager.Instance.UsersClan.ClanData.ClanWar.EndTime - TimeManager.Instance.ServerTime), false, 10050036, UITool.ETIME_BASE_PART.HOUR);
                }
                else
                {
                    m_lblClanBattleDesc.text = string.Empty;
                }
            }
            else
            {
                m_lblClanBattleDesc.text = GlobalFunction.GetString(10050037);
            }

            m_imgClanBattleNewMark.enabled = isNewMarkEnable;
        }

        public void SetData(params object[] args)
        {
        }

#region INPUT & BUTTON EVENT
        private void OnSumitEditNotice()
        {
            // First cuts the value with StringHandle.CutByte at 60, then trims it. The trimmed
            // text is written back so the filter and the comparison see the final text.
            m_inputEditNotice.value = StringHandle.CutByte(m_inputEditNotice.value, 60, string.Empty);
            string trim_value = StringHandle.Trim(m_inputEditNotice.value);
            m_inputEditNotice.value = trim_value;

            ClanInfo clanInfo = UserDataManager.Instance.UsersClan.ClanData.m_clanInfo;
            // If the trimmed text equals the current notice, no request is sent.
            if (clanInfo.Notice.Equals(m_inputEditNotice.value))
            { return; }

            RequestClanNoticeEdit();
        }
        private void OnFocusOutEditNotice()
        {
            // Discards unsent text so the input falls back to showing the current notice through
            // defaultText.
            m_inputEditNotice.value = string.Empty;
        }

        public void OnClickInfo()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.INFO, null); }
        }
        public void OnClickMemberList()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.MEMBER_LIST, null); }
        }
        public void OnClickBoard()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.BOARD, null); }
        }
        public void OnClickLab()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.LAB, null); }
        }
        public void OnClickShop()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.SHOP, null); }
        }

        public void OnClickDonation()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.DONATION, null); }
        }

        public void OnClickClanBattle()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.CLAN_WAR, null); }
        }

        public void OnClickOperation()
        {
            if (onChangePage != null)
            {
                onChangePage(ECLAN_PAGE.OPERATION, null);
            }
        }

        public void OnClickClanRaid()
        {
            if (onChangePage != null)
            {
                onChangePage(ECLAN_PAGE.CLAN_RAID, null);
            }
        }

        public void OnClickSearch()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.SEARCH, null); }
        }

        private void OnClickBonusSlot(EResearch_Type slot_type)
        {
            // The research type index is sent as the resource id.
            ClanManager.Instance.RequestClanResourceGet((int)slot_type, OnResponseClanResourceGet);
        }

        private void OnClickBuffSlot()
        {
            if (onChangePage != null)
            { onChangePage(ECLAN_PAGE.BUFF, null); }
        }
#endregion

#region REQUEST DATA & RESPONSE DATA

        private void RequestClanNoticeEdit()
        {
            // Filtered text replaces the input value before sending. The server therefore receives
            // the masked version, with '*' as the mask character.
            m_inputEditNotice.value = Filter.StringFilter.Instance.Filter(m_inputEditNotice.value, '*');

            GlobalBase<ClanManager>.Instance.RequestClanNoticeEdit(m_inputEditNotice.value, OnResponseClanNoticeEdit);
        }

        private void OnResponseClanNoticeEdit(LitJson.JsonData jsonData, int errorCode)
        {
            bool isSucess = GlobalFunction.IsSuccess(jsonData, errorCode, false);
            if (isSucess == true)
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10000049));
            }

            // Refresh runs whether or not the request succeeded.
            Refresh();

            // SendMessage reaches every component on the input's GameObject, including the
            // UIEventTrigger added in Init. Deselecting it fires OnFocusOutEditNotice, which
            // clears the value.
            m_inputEditNotice.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        }
        
        private void OnResponseClanResourceGet(LitJson.JsonData jsonData, int errorCode)
        {
            bool isSucess = GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE);
            if (isSucess == true)
            {
                // 유저 보상 정보 업데이트
                UserDataManager.Instance.UpdateData(jsonData);

                // REPEAT_CLAN 테이블의 장작 - 받기를 통해 GOLD만 받지만 나중에 다른 재화가 늘어날 수 있으므로 소스에 의존성이 없도록 작성

                // 획득 전 보유량
                int gold_Pre = GlobalBase<UserDataManager>.Instance.users.GetItemPreCount(EDEF_ITEM_TYPE.GOLD);
                int lime_Pre = GlobalBase<UserDataManager>.Instance.users.GetItemPreCount(EDEF_ITEM_TYPE.LIME);
                int ruby_Pre = GlobalBase<UserDataManager>.Instance.users.GetItemPreCount(EDEF_ITEM_TYPE.RUBY);

                // 현재 보유량
                int gold = UserDataManager.Instance.users.Gold;
                int lime = UserDataManager.Instance.users.Lime;
                int ruby = UserDataManager.Instance.users.Ruby;

                // 밀린량을 더해준다. (message를 받을 수 없을 때)
                UIUserResouce_Manager.instance.UpdateGold(gold - gold_Pre);
                UIUserResouce_Manager.instance.UpdateLime(lime - lime_Pre);
                UIUserResouce_Manager.instance.UpdateRuby();

                // 추가된 량에 대해 리로스 획득 메세지를 출력
                if (gold > gold_Pre)
                {
                    int addGold = gold - gold_Pre;
                    string msg = string.Format(GlobalFunction.GetString(170184), addGold.ToString("#,0"), GlobalFunction.GetItemString(EDEF_ITEM_TYPE.GOLD));
                    UISystemMessage.ShowText(msg);
                }
                if (lime > lime_Pre)
                {
                    int addLime = lime - lime_Pre;
                    string msg = string.Format(GlobalFunction.GetString(170184), addLime.ToString("#,0"), GlobalFunction.GetItemString(EDEF_ITEM_TYPE.LIME));
                    UISystemMessage.ShowText(msg);
                }
                if (ruby > ruby_Pre)
                {
                    int addRuby = ruby - ruby_Pre;
                    string msg = string.Format(GlobalFunction.GetString(170184), addRuby.ToString("#,0"), GlobalFunction.GetItemString(EDEF_ITEM_TYPE.RUBY));
                    UISystemMessage.ShowText(msg);
                }
            }

            // Refresh runs even when the request failed.
            Refresh();
        }
#endregion
    }
}

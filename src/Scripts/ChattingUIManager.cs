/*
 * Runs the chat window: it sets up the tab toggles and the input field, sends typed messages over
 * the socket layer, and turns incoming socket events into formatted lines. Outgoing text goes
 * through OnSendChatButton, then CutByte and Trim, then the word filter, then the rate check, then
 * OnSendChat. The send event is chosen from currnetChatType, which OnTab keeps in step with the
 * selected toggle. Incoming events go through OnChat to AddChat, which writes to the general list,
 * to the clan list when the user has a clan, and optionally to the message strip. Init must run
 * before the tabs, the input or the send limit are used, because it finds the toggles and creates
 * the queue.
 */
namespace UIChatting
{
    using JalroRio;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIChattingManager : UIBase
    {
        /// <summary>
        /// Window length in seconds for the send limit. Together with CHECK_CHAT_COUNT it allows at
        /// most five sends in any sixty-second span.
        /// </summary>
        private const float CHECK_CHAT_TIME = 60f;
        private const int CHECK_CHAT_COUNT = 5;

        public UIInput inputMsg;
        public UITextList textList;
        public UITextList textListClan;
        public UIToggle[] tabs;
        public UILabel lblClanTab;
        private BoxCollider colliderClanTab;

        private ECHAT_TYPE currnetChatType = ECHAT_TYPE.NORMAL;

        /// <summary>
        /// Holds the Time.time of recent sends, oldest at the front. AddTimeChecker caps it at
        /// CHECK_CHAT_COUNT entries.
        /// </summary>
        private Queue<float> timeCheker = null;

        public UIChattingManager()
        {
        }

        protected override void Init()
        {
            if (true == IsInit)
                return;

            base.Init();

            // Toggles are taken in hierarchy order and each index is cast to ECHAT_TYPE. The first
            // child must therefore be the normal tab and the second the clan tab.
            this.tabs = transform.FindChild("Anim/Content/Top/Buttons").GetComponentsInChildren<UIToggle>();

            for (int i = 0; i < this.tabs.Length; ++i)
            {
                EventDelegate callback = new EventDelegate(this, "OnTab");
                // Each delegate carries its own tab type and toggle, so OnTab learns which tab
                // changed without looking it up.
                callback.parameters[0] = new EventDelegate.Parameter((ECHAT_TYPE)i);
                callback.parameters[1] = new EventDelegate.Parameter(this.tabs[i]);

                this.tabs[i].onChange.Add(callback);
            }

            // Kept so UpdateTab can make the clan tab unclickable for users without a clan.
            colliderClanTab = this.tabs[(int)ECHAT_TYPE.CLAN].GetComponent<BoxCollider>();

            EventDelegate.Add(this.inputMsg.onSubmit, new EventDelegate.Callback(OnSubmit_CheckComment));
            // The placeholder comes from a format string filled with the numbers 50 and 100. The
            // field itself accepts up to 100 characters.
            this.inputMsg.defaultText = string.Format(GlobalFunction.GetString(10000025), 50, 100);
            this.inputMsg.characterLimit = 100;

            // The queue is created here, so CheckTimeChecker and AddTimeChecker depend on Init
            // having run.
            timeCheker = new Queue<float>();
        }



        internal override void Activate(params System.Object[] args)
        {
            base.Activate(args);
            // Clan tab state is refreshed every time the window opens.
            UpdateTab();
            this.textList.Rebuild();
            this.textListClan.Rebuild();
            this.PlayAnim(true, true);
        }

        public void UpdateTab()
        {
            // A user counts as a clan member only when UsersClan exists and its ClanIdx is
            // positive. AddChat uses the same test.
            if (JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan != null
                && JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx > 0)
            {
                colliderClanTab.enabled = true;
                lblClanTab.color = Color.white;
            }
            else
            {
                lblClanTab.color = Color.gray;

                if (currnetChatType == ECHAT_TYPE.CLAN)
                {
                    // Turning the normal toggle on fires its onChange, and OnTab then sets
                    // currnetChatType to NORMAL. This keeps a user without a clan off the disabled
                    // clan tab.
                    tabs[(int)ECHAT_TYPE.NORMAL].Set(true);
                }

                colliderClanTab.enabled = false;
            }
        }

        public void AddChat(ECHAT_TYPE chatType, string msg, bool addSimpleChat = true)
        {
            switch (chatType)
            {
                case ECHAT_TYPE.NORMAL:
                    if (null != this.textList)
                    {
                        this.textList.Add(msg);
                    }
                    break;
                // Clan lines also go to the general list. The clan list gets them only for clan
                // members.
                case ECHAT_TYPE.CLAN:
                    if (null != this.textList)
                    {
                        this.textList.Add(msg);
                    }

                    if (null != this.textListClan
                        && JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan != null
                        && JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx > 0)
                    {
                        this.textListClan.Add(msg);
                    }
                    break;
                case ECHAT_TYPE.ALL:
                    if (null != this.textList)
                    {
                        this.textList.Add(msg);
                    }

                    if (null != this.textListClan
                        && JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan != null
                        && JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx > 0)
                    {
                        this.textListClan.Add(msg);
                    }
                    break;
            }

            // Passing false keeps a line in the window only, without echoing it to the message
            // strip.
            if(addSimpleChat == true)
            {
                if (null != UIUserResouce_Manager.instance)
                {
                    UIUserResouce_Manager.instance.SetChattingMessage(msg);
                }
            }
        }

        void OnSubmit_CheckComment()
        {
            // Runs on submit and shortens the text with StringHandle.CutByte at a limit of 100.
            inputMsg.value = StringHandle.CutByte(this.inputMsg.value, 100, string.Empty);
        }

        public void OnSendChatButton()
        {
            // The text is shortened and trimmed before the empty check, so input made only of
            // whitespace sends nothing and leaves the field unchanged.
            string sendStr = StringHandle.Trim(StringHandle.CutByte(this.inputMsg.value, 100, string.Empty));
            if (string.IsNullOrEmpty(sendStr))
                return;

            // The word filter runs before the rate check and replaces matched words with '*'.
            sendStr = Filter.StringFilter.Instance.Filter(sendStr, '*', false);

            // When the limit is hit, the warning line is shown locally with addSimpleChat false.
            // The input is kept so the user can retry.
            if (false == CheckTimeChecker())
            {
                AddChat(ECHAT_TYPE.ALL, GlobalFunction.GetString(14010007), false);
                return;
            }

            switch (currnetChatType)
            {
                case ECHAT_TYPE.NORMAL:
                    OnSendChat(Global.SOCKETIO_EVENT.C2S_CHAT, sendStr);
                    break;
                case ECHAT_TYPE.CLAN:
                    OnSendChat(Global.SOCKETIO_EVENT.C2S_CHAT_CLAN, sendStr);
                    break;
            }

            // A send is recorded only after it passes the limit check, so blocked attempts do not
            // extend the wait.
            AddTimeChecker();

            this.inputMsg.value = string.Empty;
        }

        /// <summary>
        /// Example: sends at 0, 10, 20, 30 and 40 seconds fill the queue. At 50 the oldest entry is
        /// 50 seconds old, which is not more than 60, so the send is refused. At 61 it is 61
        /// seconds old and the send is allowed.
        /// </summary>
        bool CheckTimeChecker()
        {
            // With fewer than five recorded sends, the check passes without looking at any times.
            if (timeCheker.Count <= 0
                || timeCheker.Count < CHECK_CHAT_COUNT)
                return true;

            if (Time.time - timeCheker.Peek() > CHECK_CHAT_TIME)
                return true;

            return false;
        }

        void AddTimeChecker()
        {
            // The newest time goes to the back, and adding a sixth drops the oldest. Peek in
            // CheckTimeChecker therefore sees the oldest of the last five sends.
            timeCheker.Enqueue(Time.time);
            if (timeCheker.Count > CHECK_CHAT_COUNT)
            {
                timeCheker.Dequeue();
            }
        }

        public void OnSendChat(Global.SOCKETIO_EVENT sioEvent, string msg)
        {
            JalroRio.SingletonBase<SocketIOManager>.Instance.Send(sioEvent, msg);
        }

        /// <summary>
        /// 소켓으로 받은 채팅 처리
        /// </summary>
        public void OnChat(Global.SOCKETIO_EVENT sioEvent, LitJson.JsonData jsonObj)
        {
            // Each case picks the target list and a format string fetched by id, reads fields from
            // the JSON, and builds jsonString. Cases that leave jsonString empty add nothing.
            ECHAT_TYPE chatType = ECHAT_TYPE.NORMAL;

            if (null == jsonObj)
                return;

            string format = string.Empty;
            string jsonString = string.Empty;
            string name = string.Empty;
            string msg = string.Empty;

            switch (sioEvent)
            {
                case Global.SOCKETIO_EVENT.S2C_CHAT:
                    chatType = ECHAT_TYPE.NORMAL;
                    format = GlobalFunction.GetString(14010005);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    ConvertJson.ToString(jsonObj, "m", ref msg);
                    jsonString = string.Format(format, name, msg);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CHAT_CLAN:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010021);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    ConvertJson.ToString(jsonObj, "m", ref msg);
                    jsonString = string.Format(format, name, msg);
                    break;
                case Global.SOCKETIO_EVENT.S2C_ITEM_GET:
                    chatType = ECHAT_TYPE.NORMAL;
                    format = GlobalFunction.GetString(14010008);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    int wh = 0;
                    int idx = 0;
                    ConvertJson.ToInt32(jsonObj, "wh", ref wh);
                    ConvertJson.ToInt32(jsonObj, "idx", ref idx);
                    // The "wh" value is itself used as a string id. The "idx" value selects a
                    // TableUnit row, whose name is inserted into the line.
                    jsonString = string.Format(format, name, GlobalFunction.GetString(wh), JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(idx).name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_ITEM_GET_CLAN:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010022);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    int wh2 = 0;
                    int idx2 = 0;
                    ConvertJson.ToInt32(jsonObj, "wh", ref wh2);
                    ConvertJson.ToInt32(jsonObj, "idx", ref idx2);
                    jsonString = string.Format(format, name, GlobalFunction.GetString(wh2), JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(idx2).name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_JOIN:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010009);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    jsonString = string.Format(format, name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_ALLOW:
                    // No text is built for this event, so the empty jsonString means no line is
                    // added.
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_WITHDRAW:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010010);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    jsonString = string.Format(format, name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_BANISH:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010011);
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    jsonString = string.Format(format, name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_BANISH_ME:
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_G_CH:
                    {
                        chatType = ECHAT_TYPE.CLAN;
                        format = GlobalFunction.GetString(14010012);
                        format = GlobalFunction.GetString(14010014);
                        int gradeType = 0;
                        int userIdx = 0;
                        ConvertJson.ToString(jsonObj, "name", ref name);
                        ConvertJson.ToInt32(jsonObj, "gd", ref gradeType);
                        ConvertJson.ToInt32(jsonObj, "ud", ref userIdx);

                        // A grade outside the three handled values keeps the format assigned just
                        // above.
                        Global.USER_CLAN_GRADE grade = (Global.USER_CLAN_GRADE)gradeType;

                        switch (grade)
                        {
                            case Global.USER_CLAN_GRADE.MASTER:
                                format = GlobalFunction.GetString(14010013);
                                break;
                            case Global.USER_CLAN_GRADE.SUBMASTER:
                                format = GlobalFunction.GetString(14010012);
                                break;
                            case Global.USER_CLAN_GRADE.NORMAL:
                                format = GlobalFunction.GetString(14010014);
                                break;
                        }

                        jsonString = string.Format(format, name);
                    }
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_BUFF_EN:
                    chatType = ECHAT_TYPE.CLAN;
                    ConvertJson.ToString(jsonObj, "name", ref name);
                    int idx3 = 0;
                    ConvertJson.ToInt32(jsonObj, "idx", ref idx3);

                    // The buff type is derived from the table index. An unhandled type leaves
                    // format empty, string.Format then yields an empty line, and that line is
                    // skipped.
                    Global.ECLAN_BUFF_TYPE buffType = Clan.ClanFunction.GetBuff_TypeByTable(idx3);
                    switch (buffType)
                    {
                        case Global.ECLAN_BUFF_TYPE.ATTACK_POWER:
                            format = GlobalFunction.GetString(14010015);
                            break;
                        case Global.ECLAN_BUFF_TYPE.ATTACK_SPEED:
                            format = GlobalFunction.GetString(14010016);
                            break;
                        case Global.ECLAN_BUFF_TYPE.HEALTH:
                            format = GlobalFunction.GetString(14010017);
                            break;
                        case Global.ECLAN_BUFF_TYPE.MOVE_SPEED:
                            format = GlobalFunction.GetString(14010018);
                            break;
                    }

                    jsonString = string.Format(format, name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_CLAN_LAB_EN:
                    chatType = ECHAT_TYPE.CLAN;
                    format = GlobalFunction.GetString(14010019);
                    int idx4 = 0;
                    ConvertJson.ToInt32(jsonObj, "sn", ref idx4);

                    // The "sn" field is cast to a research type to pick the line. Other values
                    // keep the format set before the switch.
                    switch ((Clan.EResearch_Type)idx4)
                    {
                        case Clan.EResearch_Type.GOLD_BONUS:
                            format = GlobalFunction.GetString(14010019);
                            break;
                        case Clan.EResearch_Type.LIME_BONUS:
                            format = GlobalFunction.GetString(14010020);
                            break;
                    }

                    jsonString = string.Format(format, name);
                    break;
                case Global.SOCKETIO_EVENT.S2C_NOTICE:
                    // Notices use ALL, so AddChat writes them to the general list and, for clan
                    // members, to the clan list as well.
                    chatType = ECHAT_TYPE.ALL;
                    format = GlobalFunction.GetString(14010006);
                    ConvertJson.ToString(jsonObj, "m", ref msg);
                    jsonString = string.Format(format, msg);
                    break;
            }

            // Skips events that produce no text, such as the clan allow and self-banish events.
            if (false == string.IsNullOrEmpty(jsonString))
                AddChat(chatType, jsonString);
        }

        void OnTab(ECHAT_TYPE chatType, UIToggle toggle)
        {
            // onChange fires when a toggle turns off as well as on. Only the toggle that became
            // active updates currnetChatType.
            if (null == toggle || false == toggle.value)
                return;

            if (currnetChatType == chatType)
                return;

            currnetChatType = chatType;
        }

        public override void OnClickBack()
        {
            // The flag blocks repeated presses while the window is closing.
            if (this.isDisableBackButton.Equals(true))
                return;

            this.isDisableBackButton = true;

            this.Close<UIChattingManager>();
        }

        /// <summary>
        /// These values double as tab indices in Init and UpdateTab, so their order must match the
        /// toggle order. ALL marks lines meant for both lists.
        /// </summary>
        public enum ECHAT_TYPE
        {
            NORMAL,
            CLAN,
            ALL,
        }
    }
}

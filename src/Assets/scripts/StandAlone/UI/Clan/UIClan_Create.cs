/*
 * Builds the clan creation page. Init sets up the mark preview, the name and introduction inputs,
 * two join-option select lists and the gold price tag. Each open refills the lists and the price,
 * and the page takes a mark code from the mark editor page or rolls a random one. Pressing create
 * validates the inputs in order and checks gold through GlobalFunction. When gold falls short, it
 * waits for the popup to call CheckClanCreate back with a ruby amount. RequestClanCreate filters
 * the texts and sends the request, and a successful response updates user data, joins the clan
 * socket room and returns to the main lobby.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UIClan
{
    public class UIClan_Create : UIClanBase
    {
        private UIClanMarkSlot	m_clanMark;
        private UIInput			m_clanName;
        private UIInput			m_clanIntroduce;
        private UISelectList	m_selectJoinCondition;
        private UISelectList	m_selectJoinType;
        private UICard.UIItemInfo m_createPrice;

        #region UIClanBase

        /// <summary>
        /// The body runs once, guarded by IsInit. Every widget is found by a path under
        /// Anim/Content, so renaming a node in the page prefab breaks these lookups.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_pageType	= ECLAN_PAGE.CREATE;
                m_titleIdx	= 10050017;
                m_sound		= "BGM_CLAN_LOBBY";

                Transform traContent = transform.FindChild("Anim/Content");

                m_clanMark = traContent.FindChild("Mark/Mark").FindComponent<UIClanMarkSlot>();
                m_clanMark.SetDefault();

                m_clanName = traContent.FindChild("ClanName/Input").FindComponent<UIInput>();
                // The 9 and 18 fill the two placeholders of the hint string. The 18 matches the
                // character limit below, the byte check in OnClickClanCreate and the cut in
                // OnSumitClanName, so change them together.
                m_clanName.defaultText = string.Format(GlobalFunction.GetString(10000025), 9, 18);

                m_clanName.characterLimit = 18;
                // On submit the name is cut to 18 bytes with StringHandle.CutByte. characterLimit
                // counts characters, while the create check counts bytes.
                EventDelegate.Add(m_clanName.onSubmit, OnSumitClanName);

                m_clanIntroduce = traContent.FindChild("ClanIntroduce/Input").FindComponent<UIInput>();
                // Same pattern as the name field: 30 and 60 go into the hint, and 60 is also the
                // byte limit used on submit and in OnClickClanCreate.
                m_clanIntroduce.defaultText = string.Format(GlobalFunction.GetString(10000025), 30, 60);
                m_clanIntroduce.characterLimit = 60;
                EventDelegate.Add(m_clanIntroduce.onSubmit, OnSumitClanIntroduce);

                Transform traConditionSelect = traContent.FindChild("JoinCondition/SelectList");
                m_selectJoinCondition = new UISelectList();
                m_selectJoinCondition.Init(traConditionSelect);

                Transform traJoinSelect = traContent.FindChild("JoinType/SelectList");
                m_selectJoinType = new UISelectList();
                m_selectJoinType.Init(traJoinSelect);

                Transform traPrice = traContent.FindChild("btnCreate/Price");
                // The price widget is added at runtime rather than found on the prefab, so Init
                // must stay one-shot or a second UIItemInfo would be added.
                m_createPrice = traPrice.gameObject.AddComponent<UICard.UIItemInfo>();
                m_createPrice.SetDefault();
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // Both lists are refilled on every open. The join condition list gets 0 and the join
            // type list gets 1 as the second argument to SetData.
            m_selectJoinCondition.SetData(GetSelectString_JoinCondition(), 0);
            m_selectJoinType.SetData(GetSelectString_JoinType(), 1);
            // Shows the setup cost in gold. OnClickClanCreate checks the user's gold against the
            // same GetClanSetupCost value.
            m_createPrice.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, Clan.ClanFunction.GetClanSetupCost(), true);
        }

        protected override void PostOpen()
        {
            base.PostOpen();

            EndPageLoad();
        }

		/// <summary>
		/// When present, args[0] must be a boxed int holding the mark code, or unboxing throws
		/// InvalidCastException. With null or empty args a random mark is rolled instead.
		/// </summary>
		public override void SetData(params object[] args)
		{
			if (args != null && args.Length > 0) {
				int markData = (int)args [0];
				m_clanMark.SetData (markData);
			} else {
				m_clanMark.SetRandom ();
			}
		}

        #endregion // UIClanBase

        #region CreatePage

        /// <summary>
        /// Keys are the table rows' Idx values, so a duplicate Idx in TableClanJoinCondition makes
        /// Dictionary.Add throw. An empty table gives an empty list.
        /// </summary>
        private Dictionary<int, string> GetSelectString_JoinCondition()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            List<TableClanJoinCondition.Data> lstData = TableManager.Instance.Get<TableClanJoinCondition>().GetDataList();
            for (int i = 0; i < lstData.Count; i++)
            {
                dic.Add(lstData[i].Idx, lstData[i].Desc);
            }

            return dic;
        }
        /// <summary>
        /// Keys are the two EClanJoinType values cast to int, each paired with its display string.
        /// </summary>
        private Dictionary<int, string> GetSelectString_JoinType()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            dic.Add((int)UsersClanData.EClanJoinType.CALL_PERMISSION, GlobalFunction.GetString(10050093));
            dic.Add((int)UsersClanData.EClanJoinType.FREEDOM, GlobalFunction.GetString(10050094));

            return dic;
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        /// <summary>
        /// Passes the current mark code along with the page change.
        /// </summary>
        public void OnClickMarkSet()
        {
            ChangePage(ECLAN_PAGE.MARK_SET, m_clanMark.Value);
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, each showing a system message: empty
        /// name, name over 18 bytes, then introduction over 60 bytes. A whitespace-only name passes
        /// here and is only trimmed later in RequestClanCreate.
        /// </summary>
        public void OnClickClanCreate()
        {
            if (string.IsNullOrEmpty(m_clanName.value))
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10050023));
                return;
            }

            if (StringHandle.ByteLength(m_clanName.value) > 18)
            {
                string errorMessage = string.Format(GlobalFunction.GetString(10000026), 9, 18, GlobalFunction.GetString(10050022));
                UISystemMessage.ShowText(errorMessage);
                return;
            }

            if (StringHandle.ByteLength(m_clanIntroduce.value) > 60)
            {
                string errorMessage = string.Format(GlobalFunction.GetString(10000026), 30, 60, GlobalFunction.GetString(10050024));
                UISystemMessage.ShowText(errorMessage);
                return;
            }

            // The returned value is the ruby amount needed to cover missing gold. When it is
            // positive, sending is left to CheckClanCreate, which EventDelegate finds by its name
            // string, so renaming that method breaks the flow.
            int needRuby = GlobalFunction.CheckUserResource_GoldLime(Clan.ClanFunction.GetClanSetupCost(), 0, true, new EventDelegate(this, "CheckClanCreate"), null);
            if (needRuby > 0)
            {
                return;
            }

            // Enough gold, so the request goes out with 0 rubies.
            RequestClanCreate(0);
        }

		/// <summary>
		/// Receives the ruby amount through the EventDelegate and closes the open popup first. If
		/// rubies are short too, CheckUserResourceAndLinkShopPopup returns false and no request is
		/// sent.
		/// </summary>
		private void CheckClanCreate(int needRuby)
        {
			PopupManager.instance.Close(false);

            if (false == GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, needRuby, UIBackgroundControl.EBackground_Type.COMMON))
            {
                return;
            }

            RequestClanCreate(needRuby);
        }

        private void OnSumitClanName()
        { 
            m_clanName.value = StringHandle.CutByte(m_clanName.value, 18);
        }
        private void OnSumitClanIntroduce()
        {
            m_clanIntroduce.value = StringHandle.CutByte(m_clanIntroduce.value, 60);
        }
        /// <summary>
        /// A name that contains a filtered word is rejected outright. If the introduction contains
        /// one, the input is replaced with its filtered text, a message is shown and the request
        /// stops, so the user sees the change and must press create again. The introduction passes
        /// through Filter once more when it is sent.
        /// </summary>
        private void RequestClanCreate(int needRuby)
        {
            m_clanName.value = m_clanName.value.Trim();
            var b = Filter.StringFilter.Instance.CheckFilterWord(m_clanName.value, true);
            if (b)
            {
                UISystemMessage.ShowText(10000038);
                return;
            }
            m_clanIntroduce.value = m_clanIntroduce.value.Trim();
            if (Filter.StringFilter.Instance.CheckFilterWord(m_clanIntroduce.value, false))
            {
                m_clanIntroduce.value = Filter.StringFilter.Instance.Filter(m_clanIntroduce.value);
                UISystemMessage.ShowText(10000095);
                return;
            }
			ClanManager.Instance.RequestClanCreate(
				m_clanName.value,
				Filter.StringFilter.Instance.Filter(m_clanIntroduce.value),
				m_selectJoinCondition.Value,
				m_selectJoinType.Value,
				m_clanMark.Value,
				needRuby,
				OnResponseClanCreate);
        }
        /// <summary>
        /// Only a successful response does anything; on failure IsSuccess shows a system message
        /// and the page stays open. UpdateData must run before the JSON is built, because c_idx and
        /// c_name are read back from UsersClan after the update.
        /// </summary>
        private void OnResponseClanCreate(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
            {
                UserDataManager.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();

                JsonWriter jsonWriter = new JsonWriter();
                jsonWriter.WriteObjectStart();
                jsonWriter.WritePropertyName("c_idx");
                jsonWriter.Write(UserDataManager.Instance.UsersClan.ClanIdx);
                jsonWriter.WritePropertyName("c_name");
                jsonWriter.Write(UserDataManager.Instance.UsersClan.ClanName);
                jsonWriter.WriteObjectEnd();
                // The payload is a JSON object with c_idx and c_name, sent as the clan join socket
                // event before the page changes.
                SocketIOManager.Instance.Send(Global.SOCKETIO_EVENT.C2S_CLAN_JOIN, jsonWriter.ToString());

                ChangePage(ECLAN_PAGE.MAIN_LOBBY);
            }
        }

        #endregion // CreatePage
    }
}

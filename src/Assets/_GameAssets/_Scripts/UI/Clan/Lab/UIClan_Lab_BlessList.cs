/*
 * Shows each clan bless type as a list slot and lets a clan master or submaster turn one on. A
 * slot click must pass a grade check and a price check against the clan's CAP. It then stores the
 * chosen type and opens a confirm popup. Confirming closes the popup and sends the enable request
 * through ClanManager. The response handler reads the stored type for its message and socket
 * payload, then calls OnDelRefresh so the owner can redraw.
 */
using JalroRio;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIClan.Lab
{
	public class UIClan_Lab_BlessList : UIListBase<Clan.EBless_Type>
	{
		public Action OnDelRefresh = null;

		/// <summary>
		/// Type picked by the last click that passed the checks; it is set just before the popup
		/// opens and read by the request and response handlers.
		/// </summary>
		Clan.EBless_Type m_requestBlessType;

		public UIClan_Lab_BlessList()
			: base()
		{ 
		}

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();


				// Builds entries 0 through NUM-1 and then one trailing NONE entry, which the slot
				// draws as locked; the starting capacity of NUM is one short, so the list grows
				// once.
				List<Clan.EBless_Type> list = new List<Clan.EBless_Type>((int)Clan.EBless_Type.NUM);
				for (byte i=0; i<(byte)Clan.EBless_Type.NUM; ++i)
					list.Add((Clan.EBless_Type)i);

				list.Add(Clan.EBless_Type.NONE);

				SetData(list);
			}
		}


		public override void OnClick_Slot(Clan.EBless_Type data, GameObject go)
		{
			base.OnClick_Slot(data, go);

			if (m_requestBlessType.Equals(Clan.EBless_Type.NONE) ||
				(int)m_requestBlessType >= (int)Clan.EBless_Type.NUM)
				return;



			//------------------------------------------------------------------
			// 클랜 등급 체크
			Global.USER_CLAN_GRADE clanGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			// Any other grade returns here with no popup and no message.
			if (clanGrade != Global.USER_CLAN_GRADE.SUBMASTER &&
				clanGrade != Global.USER_CLAN_GRADE.MASTER)
				return;
			//------------------------------------------------------------------


			//------------------------------------------------------------------
			// 돈계산 체크
			int amount = Clan.ClanFunction.GetBless_NeedPrice(data);
			// The cost is compared with the clan's CAP.
			if (amount > GlobalBase<UserDataManager>.Instance.UsersClan.CAP)
			{
				UISystemMessage.ShowText(
					GlobalFunction.GetNotEnoughString(Global.EDEF_ITEM_TYPE.CAP));

				return;
			}
			//------------------------------------------------------------------

			m_requestBlessType = data;

			string title = GlobalFunction.GetString(10130032);
			string content = Clan.ClanFunction.GetBless_OnPopupMessage(data);
			PopupManager.instance.AddUseResourcePopup(
				title,
				content,
				Global.EDEF_CASH_TYPE.CAP,
				amount,
				new EventDelegate(OnPopup_BlessOn),
				null,
				true,
				UIBackgroundControl.EBackground_Type.COMMON);

		}

		private void OnPopup_BlessOn()
		{
			PopupManager.instance.Close();

			RequestClanLabEnable();
		}

		private void RequestClanLabEnable()
		{
			GlobalBase<ClanManager>.Instance.RequestClanLabEnable((int)m_requestBlessType, OnResponceClanLabEnable);
		}

		private void OnResponceClanLabEnable(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, false) == true)
			{
				string text = string.Format(GlobalFunction.GetString(10050078),
					Clan.ClanFunction.GetBless_Name(m_requestBlessType));

				UISystemMessage.ShowText(text);

				// The payload is a single-property object, for example {"sn":2} when the stored
				// bless type is 2.
				JsonWriter jw = new JsonWriter();
				jw.WriteObjectStart();
				jw.WritePropertyName("sn");
				jw.Write((int)m_requestBlessType);
				jw.WriteObjectEnd();

				SingletonBase<SocketIOManager>.Instance.Send(
					Global.SOCKETIO_EVENT.C2S_CLAN_LAB_EN,
					jw.ToString()); // 켜졌다고 소켓을 날림
			}

			// Runs on failure too, so the owner is asked to refresh after every response.
			if (OnDelRefresh != null)
				OnDelRefresh();
		}

	}
}

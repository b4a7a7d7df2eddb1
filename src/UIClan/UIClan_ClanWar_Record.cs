/*
 * Shows the clan war history popup. ClanWarRecordData turns one JSON entry into typed fields. When
 * the page opens it requests the history for the player's clan, rebuilds its record list from the
 * "clan_war_record" array, and asks UIClan_ClanWar_RecordList to redraw. The page closes itself if
 * the request fails.
 */
namespace UIClan
{
	using JalroRio;
	using UnityEngine;
	using UIComponent;
	using LitJson;
	using System.Collections.Generic;

	public class ClanWarRecordData
	{
		public double 		reg_date;
		public int 			clan_idx;
		public int 			clan_level;
		public string 		clan_name;
		public int 			clan_mark;
		public CLAN_WAR_STATUS 		status;
		public int 			total_score;
		public int 			my_total_score;

		public ClanWarRecordData()
		{
		}

		public void UpdateData(JsonData jsonData)
		{
			// reg_date arrives as an int and is widened to double for TimeManager.
			var time = 0;
			ConvertJson.To(jsonData, "reg_date", ref time);
			this.reg_date = (double)time;

			ConvertJson.To(jsonData, "clan_idx", ref this.clan_idx);
			ConvertJson.To(jsonData, "clan_level", ref this.clan_level);
			ConvertJson.To(jsonData, "clan_name", ref this.clan_name);
			ConvertJson.To(jsonData, "clan_mark", ref this.clan_mark);

			// time is reused for status, so it is reset first; status then starts from 0 instead
			// of the date value.
			time = 0;
			ConvertJson.To(jsonData, "status", ref time);
			// The int is cast straight to the enum. A value with no named member matches no case
			// in the record slot.
			this.status = (CLAN_WAR_STATUS)time;
			
			ConvertJson.To(jsonData, "total_score", ref this.total_score);
			ConvertJson.To(jsonData, "my_total_score", ref this.my_total_score);
		}
	}

	public class UIClan_ClanWar_Record : UIClanBase
	{
		private UIClan_ClanWar_RecordList m_recordList;

		private List<ClanWarRecordData>	m_datas;
		
		public UIClan_ClanWar_Record () : base() { }

        protected override void Init()
        {
            if (this.IsInit == false)
            {
                base.Init();

                this.m_pageType = ECLAN_PAGE.CLAN_WAR_RECORD;

				var trContent = this.transform.FindChild("Anim/Content");
				this.m_recordList = trContent.GetComponentInChildren<UIClan_ClanWar_RecordList>();

				// The list is created once and handed to the record list. Later responses clear
				// and refill this same object instead of replacing it.
				this.m_datas = new List<ClanWarRecordData>();

				this.m_recordList.SetData(this.m_datas);

			}
		}

		public override void SetData (params object[] args)
		{
			this.Init();
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			// The list is opened before the request goes out. Rows appear only after the response
			// calls SetData.
			this.m_recordList.Open(true);

			this.RequestClanWarRecord();
		}

		public override void Refresh()
		{
			this.m_recordList.Refresh();
		}

		/// <summary>
		/// For a JsonData argument this overload is chosen over the params one. It clears first so
		/// a repeated response does not duplicate rows. If "clan_war_record" is missing, the list
		/// ends up empty.
		/// </summary>
		private void SetData(JsonData jsonData)
		{
			this.m_datas.Clear();

			if (jsonData.Keys.Contains("clan_war_record"))
			{
				var dataDatas = jsonData["clan_war_record"];

				for (int i=0; i<dataDatas.Count; ++i)
				{
					var newRecordData = new ClanWarRecordData();
					newRecordData.UpdateData(dataDatas[i]);

					this.m_datas.Add(newRecordData);
				}
			}

			this.Refresh();
		}

		public override void OnClickBack()
        {
            // Stored records are dropped before the base back handling and the popup close.
            this.m_datas.Clear();

            base.OnClickBack();

            this.ClosePopup(this.PageType);
        }

		private void RequestClanWarRecord()
		{
			var package = GlobalFunction.GetBasePackget();

			package.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

			// Sends the player's clan index. The response callback then fills the list or closes
			// the page.
			SingletonBase<RequestHandler>.Instance.Request("/clan/war/record", package, this.OnResponceClanWarRecord, true);
		}

		private void OnResponceClanWarRecord(JsonData jsonData, int errorCode)
        {
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.NONE))
            {
				this.SetData(jsonData);

				this.EndPageLoad();
			}
			else
            {
				// Loading is ended before leaving, on both the failure path and the success path.
				this.EndPageLoad();
				this.OnClickBack();
            }
		}
	}
}

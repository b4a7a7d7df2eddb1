/*
 * Shows the clan war schedule popup. ClanWarScheduleData holds one scheduled war from JSON and
 * tests whether a time falls inside its period. When the page opens it requests the schedule for
 * the player's clan and fills m_datas from "clan_war_schedule". Refresh then picks one entry and
 * hands it to the single schedule slot; a null entry makes the slot show its no-schedule state.
 */
namespace UIClan
{
	using JalroRio;
	using UnityEngine;
	using UIComponent;
	using LitJson;
	using System.Collections.Generic;

	public class ClanWarScheduleData
	{
		public double 		reg_date;
		public double 		end_date;
		public int 			clan_idx;
		public int 			clan_level;
		public string 		clan_name;
		public int 			clan_mark;

		/// <summary>
		/// These convert the stored server timestamps to local timestamps on every read, through
		/// the TimeManager singleton.
		/// </summary>
		public double localTimeStamp { get { return TimeManager.Instance.ConvertToLocalTimestamp(reg_date); } }
		public double localEndTimeStamp { get { return TimeManager.Instance.ConvertToLocalTimestamp(end_date); } }

		public ClanWarScheduleData()
		{
		}

		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.To(jsonData, "reg_date", ref this.reg_date);
			ConvertJson.To(jsonData, "end_date", ref this.end_date);

			ConvertJson.To(jsonData, "clan_idx", ref this.clan_idx);
			ConvertJson.To(jsonData, "clan_level", ref this.clan_level);
			ConvertJson.To(jsonData, "clan_name", ref this.clan_name);
			ConvertJson.To(jsonData, "clan_mark", ref this.clan_mark);
		}

		/// <summary>
		/// Both bounds are exclusive. With reg_date 1000 and end_date 2000, a time of 1500 gives
		/// true, while 1000 or 2000 gives false.
		/// </summary>
		public bool CompareDate(double newDate)
		{
			if (this.reg_date < newDate && this.end_date > newDate)
				return true;

			return false;
		}
	}

	public class UIClan_ClanWar_Schedule : UIClanBase
	{
		private List<ClanWarScheduleData>	m_datas;

		private UIClan_ClanWar_ScheduleSlot m_scheduleData;		

		public UIClan_ClanWar_Schedule () : base() { }

        protected override void Init()
        {
            if (this.IsInit == false)
            {
                base.Init();

                this.m_pageType = ECLAN_PAGE.CLAN_WAR_SCHEDULE;

				var trContent = this.transform.FindChild("Anim/Content");

				this.m_scheduleData = UITool.FindComponent<UIClan_ClanWar_ScheduleSlot>(trContent, "Slot");

				this.m_datas = new List<ClanWarScheduleData>();
			}
        }

		public override void SetData (params object[] args)
		{
			this.Init();
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			this.RequestClanWarSchedule();
		}

		public override void Refresh()
		{
			// m_datas is null until Init has run.
			if (this.m_datas != null)
			{
				// Picks the first entry by default. Any later entry whose period contains the
				// current server time replaces it, so with several matches the last match wins.
				// For example, entries A (past), B (current), C (current) pick C. An empty list
				// passes null to the slot.
				ClanWarScheduleData finalData = null;
				for (int i=0; i<this.m_datas.Count; ++i)
				{
					if (finalData == null)
					{
						finalData = this.m_datas[i];
					}
					else
					{
						if (this.m_datas[i].CompareDate(TimeManager.Instance.ServerTime))
						{
							finalData = this.m_datas[i];
						}
					}				
				}

				this.m_scheduleData.SetData(0, finalData);
			}
		}

		/// <summary>
		/// Clears first so a repeated response does not duplicate entries. If "clan_war_schedule"
		/// is missing, Refresh receives an empty list and shows no schedule.
		/// </summary>
		private void SetData(JsonData jsonData)
		{
			this.m_datas.Clear();

			if (jsonData.Keys.Contains("clan_war_schedule"))
			{
				var dataDatas = jsonData["clan_war_schedule"];

				for (int i=0; i<dataDatas.Count; ++i)
				{
					var newRecordData = new ClanWarScheduleData();					
					newRecordData.UpdateData(dataDatas[i]);					

					this.m_datas.Add(newRecordData);
				}
			}

			this.Refresh();
		}

		public override void OnClickBack()
        {
			// The null check covers a back press before Init has created the list.
			if (this.m_datas != null)
				this.m_datas.Clear();

            base.OnClickBack();

            this.ClosePopup(this.PageType);
        }

		private void RequestClanWarSchedule()
		{
			var package = GlobalFunction.GetBasePackget();

			package.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

			// Sends the player's clan index. The callback fills the data or closes the page.
			SingletonBase<RequestHandler>.Instance.Request("/clan/war/Schedule", package, this.OnResponceClanWarSchedule, true);
		}

		private void OnResponceClanWarSchedule(JsonData jsonData, int errorCode)
        {
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.NONE))
            {
				this.SetData(jsonData);

				this.EndPageLoad();
			}
			else
            {
				this.EndPageLoad();
				this.OnClickBack();
            }
		}
	}

}

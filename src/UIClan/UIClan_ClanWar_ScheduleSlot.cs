/*
 * Draws one clan war schedule entry. With no data it shows the current local time and a
 * no-schedule label. With data it shows the period as "start ~ end" in local time, and marks today
 * when the server time falls inside that period. An opponent clan_idx of zero or below is treated
 * as no opponent; otherwise both the player's clan and the opponent clan are shown through
 * UIClanSlot helpers.
 */
namespace UIClan
{
	using JalroRio;
	using SceneChangeData;
	using UIComponent;
	using UnityEngine;

	public class UIClan_ClanWar_ScheduleSlot : UIListSlotBase<ClanWarScheduleData>
    {
		private GameObject 		m_objToday;
		private GameObject		m_lblNoSchedule;

		private GameObject 		m_info;
		private UIClanSlot 		m_myClan;
		private UIClanSlot 		m_targetClan;
		private UILabel 		m_lblRegTime;
		
		public UIClan_ClanWar_ScheduleSlot () : base () {}

        public override void Init()
        {
            if (this.IsInit == false)
            {
                base.Init();

                var trSlot = this.transform;

				this.m_lblRegTime = trSlot.FindChild("lblRegTime").GetComponent<UILabel>();
				this.m_objToday = trSlot.FindChild("Today").gameObject;

				this.m_lblNoSchedule = trSlot.FindChild("lblNoSchedule").gameObject;
				
				this.m_info = trSlot.FindChild("Info").gameObject;
				// The clan slots are created with new and bound to their child transforms. They
				// are set up once here, under the IsInit guard.
				this.m_myClan = new UIClanSlot();
				this.m_myClan.Init(this.m_info.transform.FindChild("MyClan"));

				this.m_targetClan = new UIClanSlot();
				this.m_targetClan.Init(this.m_info.transform.FindChild("TargetClan"));
			}
        }

        protected override void UpdateUI()
        {
            this.Init();

			// A null entry means no schedule was chosen. The current local date is shown instead
			// of a period.
			if (this.Data == null)
			{
				this.m_objToday.SetActive(false);
				this.m_lblRegTime.text = UITool.ConvertDateTimeText(GlobalBase<TimeManager>.Instance.LocalDateTime, 10000043);
				this.m_info.SetActive(false);
				this.m_lblNoSchedule.SetActive(true);
			}
			else
			{
				// The today marker uses CompareDate, so it is off exactly at the start or end
				// timestamp.
				this.m_objToday.SetActive(this.Data.CompareDate(TimeManager.Instance.ServerTime));
				this.m_lblRegTime.text = string.Format("{0} ~ {1}", UITool.ConvertDateTimeText(GlobalBase<TimeManager>.Instance.GetLocalDateTime(this.Data.reg_date), 10000043), UITool.ConvertDateTimeText(GlobalBase<TimeManager>.Instance.GetLocalDateTime(this.Data.end_date), 10000043));

				// An entry without a valid opponent index still shows its period, but hides the
				// clan info.
				if (this.Data.clan_idx <= 0)
				{
					this.m_info.SetActive(false);
					this.m_lblNoSchedule.SetActive(true);
				}
				else
				{
					this.m_info.SetActive(true);
					this.m_lblNoSchedule.SetActive(false);

					// The player's side is read from the cached user clan data, not from the
					// schedule entry.
					this.m_myClan.SetData(GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.ClanMark, GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.ClanName, GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.ClanLevel);
					this.m_targetClan.SetData(this.Data.clan_mark, this.Data.clan_name, this.Data.clan_level);
				}
			}
		}		
    }
}

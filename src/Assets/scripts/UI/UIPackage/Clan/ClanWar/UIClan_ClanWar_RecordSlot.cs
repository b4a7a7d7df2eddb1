/*
 * Fills one row of the clan war record list from a ClanWarRecordData. It shows the registration
 * time as local date text, the opponent clan mark, and a result sentence picked by war status and
 * formatted with the opponent's level, name and scores.
 */
namespace UIClan
{
	using JalroRio;
    using LitJson;
	using UIComponent;
    using UnityEngine;

	public class UIClan_ClanWar_RecordSlot : UIListSlotBase<ClanWarRecordData>
    {
        private UILabel m_lblRegTime;
        private UILabel m_lblDesc;

        private UIClanMarkSlot m_markSlot;

        public UIClan_ClanWar_RecordSlot() : base() { }

        public override void Init()
        {
            // Looks up the widgets under Info once. IsInit turns repeat calls into no-ops.
            if (this.IsInit == false)
            {
                base.Init();

                var trSlot = this.transform;
                this.m_lblRegTime = trSlot.FindChild("Info/lblRegTime").GetComponent<UILabel>();
                this.m_lblDesc = trSlot.FindChild("Info/lblDesc").GetComponent<UILabel>();

                this.m_markSlot = trSlot.FindChild("Info/Mark").GetComponent<UIClanMarkSlot>();
            }
        }

        protected override void UpdateUI()
        {
            // Calling Init here guarantees the cached widgets exist before they are used, even if
            // this slot was not initialized separately.
            this.Init();

            this.m_lblRegTime.text = UITool.ConvertDateTimeText(GlobalBase<TimeManager>.Instance.GetLocalDateTime(this.Data.reg_date), 10000043);

            this.m_markSlot.SetData(this.Data.clan_mark);

            var descMsg = string.Empty;

            // A status with no case here leaves descMsg empty, so the description label ends up
            // blank.
            switch (this.Data.status)
            {
                case CLAN_WAR_STATUS.CONQUEST:      descMsg = GlobalFunction.GetString(10050128); break;
                case CLAN_WAR_STATUS.VICTORY:       descMsg = GlobalFunction.GetString(10050129); break;
                case CLAN_WAR_STATUS.TIE:           descMsg = GlobalFunction.GetString(10050130); break;
                case CLAN_WAR_STATUS.DEFEAT:        descMsg = GlobalFunction.GetString(10050131); break;
                case CLAN_WAR_STATUS.CONQUERED:     descMsg = GlobalFunction.GetString(10050132); break;
                case CLAN_WAR_STATUS.NONE:          descMsg = GlobalFunction.GetString(0); break;
            }

            // Placeholders: {0} clan_level, {1} clan_name, {2} my_total_score, {3} total_score.
            this.m_lblDesc.text = string.Format(descMsg, this.Data.clan_level, this.Data.clan_name, this.Data.my_total_score, this.Data.total_score);
        }
	}
}

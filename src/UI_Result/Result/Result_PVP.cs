/*
 * PVP and revenge result panel. UpdateUI picks the title by mode and writes the opponent's name
 * with a win or lose string. SetData fills the honor and rank point slots from its arguments,
 * resets a slot to an empty state of its item type when its data is missing, and repositions the
 * reward grid.
 */
using UnityEngine;
using JalroRio;
using UI_Result;

namespace UI_Result.Result
{
    public class Result_PVP : Result_Base
    {
        private UILabel pvp_resultTitle;
        private UILabel pvp_message;
        private UIGrid table;
        private Result_Slot m_slotHonor;
        private Result_Slot m_slotRank;

        protected override void UpdateUI()
        {
            // 170222 is the default, so PVP and any mode other than REVENGE use it; REVENGE uses
            // 10120012.
            int title_idx = 170222;
            if (this.Battle_Mode == UIResult_Manager.BattleMode.PVP)
                title_idx = 170222;
            else if (this.Battle_Mode == UIResult_Manager.BattleMode.REVENGE)
                title_idx = 10120012;
            this.pvp_resultTitle.text = GlobalFunction.GetString(title_idx);
            // Message reads "[opponent name] result", taking the name from UserDataManager's
            // target.
            this.pvp_message.text = string.Format("[{0}] {1}", GlobalBase<UserDataManager>.Instance.target.User_Name, GlobalFunction.GetString(this.IsWin ? 170076 : 170077));
        }

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation");
            // This title label sits under infomation, apart from the base title under BG.
            this.pvp_resultTitle = info.FindChild("lblPushTitle").GetComponent<UILabel>();
            this.pvp_message = info.FindChild("lblResultMessage").GetComponent<UILabel>();
            this.table = info.FindChild("reward").GetComponent<UIGrid>();

            Transform trans = this.table.transform.FindChild("honor");
            // Each slot wraps a child of the reward grid found by name.
            this.m_slotHonor = new Result_Slot(ref trans);

            trans = this.table.transform.FindChild("rankpoint");
            this.m_slotRank = new Result_Slot(ref trans);
        }

        protected override void OnRelease()
        {
            this.pvp_resultTitle = null;
            this.pvp_message = null;
            this.m_slotHonor = null;
            this.m_slotRank = null;

            base.OnRelease();
        }

        public override void SetData(params object[] args)
        {
            // Runs Init directly instead of base.SetData, which has the same effect since the base
            // only runs Init.
            this.Init();

            SLOT_Data honor = null;
            SLOT_Data rank = null;
            // args may be null or shorter than two; a missing entry leaves that slot empty.
            // Entries that are present must be SLOT_Data or the cast throws.
            if (args != null)
            {
                if (args.Length > 0)
                    honor = (SLOT_Data)args[0];
                if (args.Length > 1)
                    rank = (SLOT_Data)args[1];
            }

            if (honor == null)
            {
                this.m_slotHonor.OnReset(Global.EDEF_ITEM_TYPE.HONOR_POINT);
            }
            else
            {
                this.m_slotHonor.Create(honor);
            }

            if (rank == null)
            {
                this.m_slotRank.OnReset(Global.EDEF_ITEM_TYPE.RANK_POINT);
            }
            else
            {
                this.m_slotRank.Create(rank);
            }

            // Reposition lays out the grid again after the slot contents change.
            this.table.Reposition();
        }
    }
}

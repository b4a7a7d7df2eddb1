/*
 * Stage reward panel. Init finds the reward grid and its gold, lime and box slots. SetData fills
 * gold and lime from its arguments, resetting a slot whose data is missing, and repositions the
 * grid; UpdateUI fills the box slot with the box count passed to Open.
 */
using UnityEngine;
using UI_Result;

namespace UI_Result.Reward
{
    public class Reward_PVE : Reward_Base
    {
        private UIGrid table;
        private Result_Slot m_slotGold;
        private Result_Slot m_slotLime;
        private Result_Box m_slotBox;

        protected override void UpdateUI()
        {
            // Box_Count is set by Open before Init and UpdateUI run.
            this.m_slotBox.Create(this.Box_Count);
        }

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation/reward");
            this.table = info.GetComponent<UIGrid>();

            Transform trans = info.transform.FindChild("gold");
            this.m_slotGold = new Result_Slot(ref trans);
            trans = info.transform.FindChild("lime");
            this.m_slotLime = new Result_Slot(ref trans);
            trans = info.transform.FindChild("box");
            this.m_slotBox = new Result_Box(ref trans);
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            this.m_slotGold = null;
            this.m_slotLime = null;
            this.m_slotBox = null;
        }

        protected override void OnReset()
        {
            base.OnReset();
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);

            SLOT_Data gold = null;
            SLOT_Data lime = null;
            // Null or short args count as missing data; entries that are present must be SLOT_Data
            // or the cast throws.
            if (args != null)
            {
                if (args.Length > 0)
                    gold = (SLOT_Data)args[0];
                if (args.Length > 1)
                    lime = (SLOT_Data)args[1];
            }

            // A missing value resets the slot to an empty state of that item type.
            if (gold == null)
                this.m_slotGold.OnReset(Global.EDEF_ITEM_TYPE.GOLD);
            else
                this.m_slotGold.Create(gold);

            if (lime == null)
                this.m_slotLime.OnReset(Global.EDEF_ITEM_TYPE.LIME);
            else
                this.m_slotLime.Create(lime);

            // Reposition lays out the grid again after the slot contents change.
            this.table.Reposition();
        }
    }
}

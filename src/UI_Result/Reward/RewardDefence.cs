/*
 * Defence battle reward panel. SetData reads a status and a JSON reward list, turns gold and lime
 * items into slot data, and applies every item to the user's data; a slot with no data is reset.
 * UpdateUI clones a hidden template slot once for each first-clear item listed for the current
 * stage in the defence battle table, and sets a completed or failed sprite. OnRelease destroys the
 * template, sets each cloned slot to its default and clears the list.
 */
using JalroRio;
using System.Collections.Generic;
using UnityEngine;

namespace UI_Result.Reward
{
    public class Reward_Defence : Reward_Base
    {
        #region 컴포넌트 정보

        private UIGrid m_gridReward;

        private Result_Slot m_slotGold;
        private Result_Slot m_slotLime;

        private UIGrid m_gridFirst;
        private UISprite m_imgRewardState;
        private GameObject m_objFirstSlotBase;
        private List<UIComponent.UIRewardSlot> m_firstSlot;



        #endregion


        protected override void UpdateUI()
        {
            // The list is created lazily because OnRelease sets it to null.
            if (this.m_firstSlot == null) {
                this.m_firstSlot = new List<UIComponent.UIRewardSlot>();
            }


            int stageIdx = GlobalBase<BattleManager>.Instance.stageIdx;
            TableDefenceBattle tableDefenceBattle = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>();
            TableDefenceBattle.Data defenceBattleData = tableDefenceBattle.GetData(stageIdx);
            // One slot is cloned per first_items entry; an empty list adds none.
            int itemCount = defenceBattleData.first_items.Count;

            for (int i = 0; i < itemCount; i++) {
                // Each clone is added under the template's parent, the First/grid object.
                GameObject go_firstSlot = NGUITools.AddChild(this.m_objFirstSlotBase.transform.parent.gameObject, this.m_objFirstSlotBase);
                UIComponent.UIRewardSlot slot = new UIComponent.UIRewardSlot();
                slot.Init(go_firstSlot);
                this.m_firstSlot.Add(slot);
                slot.SetData(defenceBattleData.first_items[i]);
            }

            // Lays out the outer reward grid after the clones are added.
            this.m_gridReward.Reposition();

            // Success is true on WIN; otherwise it is true when the user's DefenceIdx differs from
            // stageIdx. E.g. a loss at stage 5 with DefenceIdx 7 shows Completed, with DefenceIdx
            // 5 it shows Failed.
            bool isSuccess = Battle_Result == UIResult_Manager.BattleResult.WIN;
            if(Battle_Result != UIResult_Manager.BattleResult.WIN) {
                isSuccess = GlobalBase<UserDataManager>.Instance.users.DefenceIdx != stageIdx;
            }
            this.m_imgRewardState.spriteName = isSuccess ? "btn_mission_Completed" : "btn_mission_Failed";
            // MakePixelPerfect resizes the sprite to the newly set sprite's native size.
            this.m_imgRewardState.MakePixelPerfect();
        }

        protected override void Init()
        {
            base.Init();


            // Gold and lime slots are children of infomation/reward; the first-clear grid,
            // template Slot and state sprite are under its First child.
            this.m_gridReward = UITool.FindComponent<UIGrid>(this.transform, "infomation/reward");
            Transform trans = UITool.FindGameObject(this.m_gridReward, "gold").transform;
            this.m_slotGold = new Result_Slot(ref trans);
            trans = UITool.FindGameObject(this.m_gridReward, "lime").transform;
            this.m_slotLime = new Result_Slot(ref trans);


            this.m_gridFirst = UITool.FindComponent<UIGrid>(this.m_gridReward, "First/grid");
            this.m_objFirstSlotBase = UITool.FindGameObject(this.m_gridFirst, "Slot");
            // The template itself stays hidden; only its clones carry reward data.
            this.m_objFirstSlotBase.SetActive(false);
            this.m_imgRewardState = UITool.FindComponent<UISprite>(this.m_gridReward, "First/imgRewardState");

        }

        protected override void OnRelease()
        {
            base.OnRelease();


            this.m_gridReward = null;
            this.m_slotGold = null;
            this.m_slotLime = null;

            this.m_gridFirst = null;
            this.m_imgRewardState = null;

            if (this.m_objFirstSlotBase != null)
            {
                // Destroy is Unity's deferred destroy, removing the template object at the end of
                // the frame.
                Destroy(this.m_objFirstSlotBase);
            }
            this.m_objFirstSlotBase = null;

            if (this.m_firstSlot != null) {
                for (int i = 0; i < this.m_firstSlot.Count; i++) {
                    // Each cloned slot is set back to its default before the list is cleared.
                    this.m_firstSlot[i].SetDefault(false);
                }
                this.m_firstSlot.Clear();
            }
            this.m_firstSlot = null;
            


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
            if (args != null)
            {
                if (args.Length > 0)
                {
                    // When args has entries it must carry the status string at 0 and the JsonData
                    // reward array at 1.
                    string status = (string)args[0];
                    LitJson.JsonData reward = (LitJson.JsonData)args[1];

                    // Only status "R" reads rewards; any other status leaves gold and lime null so
                    // both slots are reset.
                    if(status == "R")
                    {
                        for( byte i = 0; i < reward.Count; i++)
                        {
                            ItemData item = new ItemData(reward[i]);

                            // A later gold or lime entry replaces an earlier one, so only the last
                            // of each is shown, while every item, of any type, is applied to user
                            // data below.
                            if (item.ItemType == Global.EDEF_ITEM_TYPE.GOLD)
                                gold = new SLOT_Data(Reward_Type.GOLD, item.ItemCount, 0);
                            else if (item.ItemType == Global.EDEF_ITEM_TYPE.LIME)
                                lime = new SLOT_Data(Reward_Type.LIME, item.ItemCount, 0);

                            GlobalFunction.UpdateUserDataForReward(item, true);
                        }
                    }
                }

              
            }

            // A missing reward resets the slot to an empty state of its item type.
            if (gold == null)
                this.m_slotGold.OnReset(Global.EDEF_ITEM_TYPE.GOLD);
            else
                this.m_slotGold.Create(gold);

            if (lime == null)
                this.m_slotLime.OnReset(Global.EDEF_ITEM_TYPE.LIME);
            else
                this.m_slotLime.Create(lime);

            this.m_gridReward.Reposition();
        }
    }
}

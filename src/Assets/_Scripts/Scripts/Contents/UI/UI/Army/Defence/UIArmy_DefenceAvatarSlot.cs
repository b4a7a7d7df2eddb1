/*
 * Extends the avatar slot for the defence list. After the base update, it shows attribute data for
 * units whose battle type is "D". It then adds every skill of the unit that has at least one buff
 * condition of sub-type SKILL targeting BLDG, and finishes the update.
 */
namespace UIArmy
{
    using JalroRio;
    using System;
    using System.Collections.Generic;

    public class UIArmy_DefenceAvatarSlot : UIArmy_AvatarSlot
    {
        public UIArmy_DefenceAvatarSlot()
        {
        }

        protected override void UpdateUI()
        {
            base.UpdateUI();
            if (SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(this.Data).attr_battle_type == "D")
            {
                base.SetAttrData(true);
            }
            TableUnitSkill instance = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
            List<TableUnitSkill.Data> list = instance.GetDataByUnitIdx(this.Data);
            TableConditionList table2 = SingletonBase<TableManager>.Instance.Get<TableConditionList>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].unit_skill_buff_idx != null)
                {
                    for (int j = 0; j < list[i].unit_skill_buff_idx.Length; j++)
                    {
                        TableConditionList.Data data = table2.GetData(list[i].unit_skill_buff_idx[j]);
                        if ((data != null) && data.conditionSubType.Equals("SKILL") && data.conditionTargetType.Equals("BLDG"))
                        {
                            base.AddSkillIdx(list[i].idx);
                            // One matching condition is enough; breaking stops the same skill from
                            // being added twice.
                            break;
                        }
                    }
                }
            }
            base.UpdateUIFinish();
        }
    }
}

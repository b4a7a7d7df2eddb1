/*
 * Stores a percent MP-cost reduction on the target without changing attributes. A new component is
 * created only for a Sample_Unit, and a later equal or larger percent replaces the stored data.
 */
using UnityEngine;
using JalroRio;
public class SkillCondition_MPCostDownPCT : SkillConditionBase
{
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_MPCostDownPCT condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_MPCostDownPCT>(Global.SkillCondition_BuffType.MP_COST_DOWN_PCT);
        // A target that is not a Sample_Unit and has no existing condition falls to the null check
        // below and gets false.
        if (condition == null&&targetInfo is Sample_Unit)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_MPCostDownPCT>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
           
            
            return true;
        }
        if (condition == null) return false;
        // Unlike the flat MP-cost version, the swap here happens whatever the target's class.
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            condition._ConditionData = data;
            return true;
        }

        return false;
    }

    public override void OnUpdate()
    {

    }

    /// <summary>
    /// Only the base release runs, because no attribute was changed.
    /// </summary>
    public override void OnRelease()
    {

        base.OnRelease();
    }
}

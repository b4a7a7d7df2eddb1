/*
 * Percent attack-range buff. The component on the target adds CalcedValuePct to
 * ATT_DISTANCE.PctValue, is replaced only by an equal or larger percent, and removes its percent
 * on release.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_AttackDistancePCT : SkillConditionBase
{
    /// <summary>
    /// Looks up the target's existing ATTACK_DISTANCE_PCT condition. If there is none, attaches one
    /// and registers it in the target's SkillConditionGroup. Returns true on add or replace.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;
        
        SkillCondition_AttackDistancePCT condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_AttackDistancePCT>(Global.SkillCondition_BuffType.ATTACK_DISTANCE_PCT);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_AttackDistancePCT>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            condition._target.Attribute.ATT_DISTANCE.PctValue += condition._ConditionData.CalcedValuePct;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // The equal or larger percent wins. With 20 active, a new 30 is a net +10 to PctValue; a
        // new 15 returns false.
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            condition._target.Attribute.ATT_DISTANCE.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.ATT_DISTANCE.PctValue += condition._ConditionData.CalcedValuePct;
            return true;
        }

        return false;
    }

    public override void OnUpdate()
    {

    }

    public override void OnRelease()
    {
        if (_target != null)
        {
            // Removes exactly the percent now stored, which matches what the last successful
            // Approch added.
            _target.Attribute.ATT_DISTANCE.PctValue -= _ConditionData.CalcedValuePct;
        }

            base.OnRelease();
    }
}

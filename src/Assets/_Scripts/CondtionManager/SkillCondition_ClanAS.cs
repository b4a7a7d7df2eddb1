/*
 * Attack-speed percent buff looked up under CLAN_AS rather than ATTACK_SPEED_PCT. It writes the
 * same ATT_SPEED.PctValue. Only the largest CLAN_AS percent stays applied, and release removes it.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_ClanAS : SkillConditionBase
{
    /// <summary>
    /// Attaches and registers a SkillCondition_ClanAS on the target the first time. Later calls can
    /// only replace it with an equal or larger percent.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_ClanAS condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_ClanAS>(Global.SkillCondition_BuffType.CLAN_AS);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_ClanAS>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            condition._target.Attribute.ATT_SPEED.PctValue += condition._ConditionData.CalcedValuePct;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // Replaces the percent without stacking. With 10 active, a new 12 removes 10 and adds 12;
        // a new 5 returns false.
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            condition._target.Attribute.ATT_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.ATT_SPEED.PctValue += condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;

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
            // Subtracts the stored percent from ATT_SPEED.
            _target.Attribute.ATT_SPEED.PctValue -= _ConditionData.CalcedValuePct;
        }

        base.OnRelease();
    }
}

/*
 * Attack percent buff under CLAN_ATK. It adds CalcedValuePct to ATT.PctValue, keeps only the
 * largest percent, and removes it on release.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_ClanATK : SkillConditionBase
{

    /// <summary>
    /// Finds the target's CLAN_ATK condition. If there is none, adds the component, applies the
    /// percent and registers it.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_ClanATK condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_ClanATK>(Global.SkillCondition_BuffType.CLAN_ATK);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_ClanATK>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            condition._target.Attribute.ATT.PctValue += condition._ConditionData.CalcedValuePct;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // An equal or larger percent swaps in. With 10 active, a new 20 gives a net +10; a smaller
        // one returns false.
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            condition._target.Attribute.ATT.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.ATT.PctValue += condition._ConditionData.CalcedValuePct;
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
            // Removes the percent that the last successful Approch applied.
            _target.Attribute.ATT.PctValue -= _ConditionData.CalcedValuePct;
        }

        base.OnRelease();
    }
}

/*
 * Adds a flat attack bonus to a target. The first apply attaches a SkillCondition_Attack component
 * to the target's GameObject and adds its CalcedValue to ATT.FixValue. A later apply keeps only
 * the larger value, and OnRelease takes the stored value back off.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_Attack : SkillConditionBase
{

    /// <summary>
    /// Called on the manager's handler, but all state goes on the component found or created on the
    /// target. Returns true when the buff is added or replaced.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;
        
        SkillCondition_Attack condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_Attack>(Global.SkillCondition_BuffType.ATTACK);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_Attack>();
            condition._ConditionData = data;
            condition._target = targetInfo;

            condition._target.Attribute.ATT.FixValue += condition._ConditionData.CalcedValue;

            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // Buffs do not stack; an equal or larger value replaces the old one. With 10 active, a new
        // 15 does -10 then +15, a net +5 to ATT.FixValue. A new 8 returns false and changes
        // nothing.
        if (condition._ConditionData.CalcedValue <= data.CalcedValue)
        {
            condition._target.Attribute.ATT.FixValue -= condition._ConditionData.CalcedValue;
            condition._ConditionData = data;
            condition._target.Attribute.ATT.FixValue += condition._ConditionData.CalcedValue;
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
            // Subtracts the same CalcedValue that was added, so ATT.FixValue returns to its value
            // from before the buff.
            _target.Attribute.ATT.FixValue -= _ConditionData.CalcedValue;
        }
        

        base.OnRelease();
    }
}

/*
 * Flat move-speed buff under MOVE_SPEED. It adds the integer part of CalcedValue to
 * MOVE_SPEED.FixValue and keeps only the largest value. It takes that value off again on release.
 * Unlike SkillCondition_ClanMS, it never calls SetMoveAnimationSpeed.
 */
using UnityEngine;

public class SkillCondition_MoveSpeed : SkillConditionBase
{
    /// <summary>
    /// Returns true when the buff is added or replaced, and false when the incoming value is
    /// smaller.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_MoveSpeed condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_MoveSpeed>(Global.SkillCondition_BuffType.MOVE_SPEED);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_MoveSpeed>();
            condition._ConditionData = data;
            condition._target = targetInfo;

            // (int) truncates toward zero, so a CalcedValue of 7.9 adds 7. The add, the swap and
            // the release all use the same cast, so they cancel exactly.
            condition._target.Attribute.MOVE_SPEED.FixValue += (int)condition._ConditionData.CalcedValue;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // Compares the uncast values. A new 7.9 replaces 7.2 even though both add 7.
        if (condition._ConditionData.CalcedValue <= data.CalcedValue)
        {
            condition._target.Attribute.MOVE_SPEED.FixValue -= (int)condition._ConditionData.CalcedValue;
            condition._ConditionData = data;
            condition._target.Attribute.MOVE_SPEED.FixValue += (int)condition._ConditionData.CalcedValue;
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
            // Subtracts the same truncated amount that was added.
            _target.Attribute.MOVE_SPEED.FixValue -= (int)_ConditionData.CalcedValue;
        }

        base.OnRelease();
    }
}

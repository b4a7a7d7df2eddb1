/*
 * Holds an MP buff's ConditionData on the target without changing any attribute. The first apply
 * attaches and registers a SkillCondition_MP component. A later apply with an equal or larger
 * CalcedValue only swaps the stored data.
 */
using UnityEngine;

public class SkillCondition_MP : SkillConditionBase
{
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_MP condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_MP>(Global.SkillCondition_BuffType.MP);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_MP>();
            condition._ConditionData = data;
            condition._target = targetInfo;

            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            return true;
        }
        // A smaller value returns false and keeps the current data.
        if (condition._ConditionData.CalcedValue <= data.CalcedValue)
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
    /// Only the base release runs, since Approch changed no attribute.
    /// </summary>
    public override void OnRelease()
    {
        if (_target != null)
        {
        }

        base.OnRelease();
    }
}

using JalroRio;
using UnityEngine;

public class SkillCondition_ClanMS : SkillConditionBase
{
    /// <summary>
    /// Runs on the shared handler; the state lives on the target's component. There is one CLAN_MS
    /// condition per target. An equal or larger percent replaces the current one. Every change also
    /// resets the move animation speed from the new MOVE_SPEED.NowRate.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_ClanMS condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_ClanMS>(Global.SkillCondition_BuffType.CLAN_MS);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_ClanMS>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            condition._target.Attribute.MOVE_SPEED.PctValue += condition._ConditionData.CalcedValuePct;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            // This must follow the PctValue change so the animation speed reads the updated rate.
            condition._target.SetMoveAnimationSpeed(targetInfo.Attribute.MOVE_SPEED.NowRate);
            return true;
        }
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            // Subtract with the old data first. Replacing 10% with 20% nets +10, after which the
            // animation is resynced.
            condition._target.Attribute.MOVE_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.MOVE_SPEED.PctValue += condition._ConditionData.CalcedValuePct;
            condition._target.SetMoveAnimationSpeed(condition._target.Attribute.MOVE_SPEED.NowRate);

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

            _target.Attribute.MOVE_SPEED.PctValue -= _ConditionData.CalcedValuePct;
            // The animation rate is reset after the percent is removed, so playback matches the
            // restored speed.
            _target.SetMoveAnimationSpeed(_target.Attribute.MOVE_SPEED.NowRate);
        }

        base.OnRelease();
    }
}

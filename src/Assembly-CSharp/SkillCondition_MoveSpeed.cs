/*
 * Applies a flat move-speed bonus as a component on the target, with at most one instance per
 * target tracked through its SkillConditionGroup. Each instance adds CalcedValue × 0.01 to
 * MOVE_SPEED.FixValue and subtracts the same amount on release, then refreshes the move animation
 * speed.
 */
using UnityEngine;
using JalroRio;

public class SkillCondition_MoveSpeed : SkillConditionBase
{

	#region constructor
	public SkillCondition_MoveSpeed() : base() { }
	#endregion // constructor


	// 이동속도 증가 스킬 컨디션
	public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if( targetInfo == null ) return false;

		SkillCondition_MoveSpeed _condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_MoveSpeed>( Global.SkillCondition_BuffType.MOVE_SPEED );

		// On first application the bonus is added before the condition is registered. Example: a
		// CalcedValue of 20 raises FixValue by 0.2.
		if( _condition == null )
		{
			_condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_MoveSpeed>();
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			float fRateValue = (float)_condition._target.Attribute.MOVE_SPEED.FixValue;
			fRateValue += (_condition._ConditionData.CalcedValue * 0.01f);
			_condition._target.Attribute.MOVE_SPEED.FixValue = fRateValue;
			targetInfo.conditionInfo.SkillConditionGroup.Add_SkillCondition( _condition );
			targetInfo.SetMoveAnimationSpeed((float)targetInfo.Attribute.MOVE_SPEED.NowRate);
			return true;
		}
		else
		{
			// Only an equal or stronger effect replaces the current one. Its old share is removed
			// before the new share is added, so 20 followed by 30 leaves a net +0.3, not +0.5. A
			// weaker effect returns false and changes nothing.
			if( _condition._ConditionData.CalcedValue <= data.CalcedValue )
			{
				float fRateValue = (float)_condition._target.Attribute.MOVE_SPEED.FixValue;
				fRateValue -= (_condition._ConditionData.CalcedValue * 0.01f);
				_condition._target.Attribute.MOVE_SPEED.FixValue = fRateValue;
				_condition._ConditionData = data;

				fRateValue = (float)_condition._target.Attribute.MOVE_SPEED.FixValue;
				fRateValue += (_condition._ConditionData.CalcedValue * 0.01f);
				_condition._target.Attribute.MOVE_SPEED.FixValue = fRateValue;
				targetInfo.SetMoveAnimationSpeed((float)targetInfo.Attribute.MOVE_SPEED.NowRate);
				return true;
			}
		}

		return false;
	}

	public override void OnUpdate()
	{

	}

	public override void OnRelease()
	{
		if( _target != null )
		{
			// Subtracts the share recorded in _ConditionData, which matches what Approch last
			// added.
			float fRateValue = (float)_target.Attribute.MOVE_SPEED.FixValue;
			fRateValue -= (_ConditionData.CalcedValue * 0.01f);
			_target.Attribute.MOVE_SPEED.FixValue = fRateValue;
			_target.SetMoveAnimationSpeed((float)_target.Attribute.MOVE_SPEED.NowRate);
		}
		base.OnRelease();
	}

}

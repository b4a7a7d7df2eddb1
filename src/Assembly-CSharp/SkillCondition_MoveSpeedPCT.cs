/*
 * Percentage variant of the move-speed condition. One instance per target adds CalcedValuePct
 * directly to MOVE_SPEED.PctValue with no 0.01 scaling, removes it on release, and then refreshes
 * the move animation speed.
 */
using UnityEngine;
using JalroRio;

public class SkillCondition_MoveSpeedPCT : SkillConditionBase
{

	#region constructor
	public SkillCondition_MoveSpeedPCT() : base() { }
	#endregion // constructor


	// 이동속도 증가 스킬 컨디션
	public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if( targetInfo == null ) return false;

		SkillCondition_MoveSpeedPCT _condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_MoveSpeedPCT>( Global.SkillCondition_BuffType.MOVE_SPEED_PCT );

		if( _condition == null )
		{
			_condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_MoveSpeedPCT>();
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			_condition._target.Attribute.MOVE_SPEED.PctValue += _condition._ConditionData.CalcedValuePct;
			_condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition( _condition );
			_condition._target.SetMoveAnimationSpeed((float)targetInfo.Attribute.MOVE_SPEED.NowRate);
			return true;
		}
		else
		{
			// Replacement keeps PctValue balanced by taking the old percentage out and putting the
			// new one in. Example: with 10 applied and 15 arriving, PctValue ends at +15. A lower
			// value returns false and leaves the current one.
			if( _condition._ConditionData.CalcedValuePct <= data.CalcedValuePct )
			{
				_condition._target.Attribute.MOVE_SPEED.PctValue -= _condition._ConditionData.CalcedValuePct;
				_condition._ConditionData = data;
				_condition._target.Attribute.MOVE_SPEED.PctValue += _condition._ConditionData.CalcedValuePct;
				_condition._target.SetMoveAnimationSpeed((float)_condition._target.Attribute.MOVE_SPEED.NowRate);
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
			// Removes exactly the percentage this instance last added.
			_target.Attribute.MOVE_SPEED.PctValue -= _ConditionData.CalcedValuePct;
			_target.SetMoveAnimationSpeed((float)_target.Attribute.MOVE_SPEED.NowRate);
		}
		base.OnRelease();
	}

}

/*
 * Timed attack bonus. Applying it adds CalcedValue to the target's ATT.FixValue, and releasing it
 * subtracts the same amount, so the stat returns to its prior value. The group keeps one instance
 * per target, and OnUpdate removes it through the group once its timer passes EndTime.
 */
using UnityEngine;

public class BulletCondition_Attack : BulletConditionBase
{
	public float timer;

	#region implemented abstract members of BulletConditionBase
	
	public override bool Approch(BulletConditionBase.ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if (targetInfo == null) {
			return false;
		}

		BulletCondition_Attack _condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_Attack>(Global.BulletCondition_Type.ATTACK);
		if (_condition == null) {
			_condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_Attack>();
			_condition.timer = 0;
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			_condition._target.Attribute.ATT.FixValue = _condition._target.Attribute.ATT.FixValue + _condition._ConditionData.CalcedValue;
			_condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(_condition);

			_condition._effectIds = JalroRio.SingletonBase<EffectManager>.Instance.
				PlayBulletCondition (targetInfo.trs, _condition._ConditionData.conditionType);
			return true;
		} else {
			// Refreshes only if the new value is equal or larger. The old bonus is taken off
			// before _ConditionData is replaced, so FixValue 100 with bonus 20 goes 120 → 100 →
			// 130 for a new bonus of 30.
			if (_condition._ConditionData.CalcedValue <= data.CalcedValue) {
				_condition._target.Attribute.ATT.FixValue = _condition._target.Attribute.ATT.FixValue - _condition._ConditionData.CalcedValue;
				_condition.timer = 0;
				_condition._ConditionData = data;
				_condition._target.Attribute.ATT.FixValue = _condition._target.Attribute.ATT.FixValue + _condition._ConditionData.CalcedValue;

				
				return true;
			}
		}
		return false;
	}
	
	public override void OnRelease()
	{
		if (_target != null) {
			// Uses the current data, so it undoes exactly the last bonus applied.
			_target.Attribute.ATT.FixValue =_target.Attribute.ATT.FixValue - _ConditionData.CalcedValue;

		}
		base.OnRelease ();
	}		
	
	public override void OnUpdate()
	{
		timer += Time.deltaTime;
		if (timer > _ConditionData.EndTime) {
			if (_target != null) {
				_target.conditionInfo.BulletConditionGroup.Remove_BulletCondition (Global.BulletCondition_Type.ATTACK);
			}
		}
	}
	
	#endregion
}

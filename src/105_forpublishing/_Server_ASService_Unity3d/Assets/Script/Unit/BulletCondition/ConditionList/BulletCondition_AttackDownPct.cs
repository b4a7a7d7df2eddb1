/*
 * Timed percentage attack reduction on ATT.PctValue, using the level-scaled CalcedValuePct ratio
 * from ConditionData. The condition subtracts its ratio when attached and restores it on release.
 * OnUpdate removes it through the group once EndTime seconds pass.
 */
using UnityEngine;

public class BulletCondition_AttackDownPct : BulletConditionBase
{
	public float timer;

	#region implemented abstract members of BulletConditionBase

	public override bool Approch (BulletConditionBase.ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if (targetInfo == null) {
			return false;
		}

		BulletCondition_AttackDownPct _condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_AttackDownPct>(Global.BulletCondition_Type.ATTACK_DOWN_PCT);

		if (_condition == null) {
			
			_condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_AttackDownPct>();
			_condition.timer = 0;
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			_condition._target.Attribute.ATT.PctValue -= _condition._ConditionData.CalcedValuePct;
			_condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(_condition);

			_condition._effectIds = JalroRio.SingletonBase<EffectManager>.Instance.
				PlayBulletCondition (targetInfo.trs, _condition._ConditionData.conditionType);

			
			return true;
		} else {
						// Equal or larger ratios refresh. The old ratio is added back before the
						// new one is subtracted, so PctValue carries only one reduction; e.g. 0.10
						// replaced by 0.15 gives a net −0.15.
						if (_condition._ConditionData.CalcedValuePct <= data.CalcedValuePct) {
								_condition._target.Attribute.ATT.PctValue += _condition._ConditionData.CalcedValuePct;
								_condition.timer = 0;
								_condition._ConditionData = data;
								_condition._target.Attribute.ATT.PctValue -= _condition._ConditionData.CalcedValuePct;
					
								return true;
						}
				}
		return false;
	}

	public override void OnRelease()
	{
		if (_target != null) {
						// Restores exactly the ratio of the data held at release time.
						_target.Attribute.ATT.PctValue += _ConditionData.CalcedValuePct;
				}
		base.OnRelease ();
	}	
	
	public override void OnUpdate()
	{
		// timer counts seconds since the condition was attached or last refreshed.
		timer += Time.deltaTime;
		if (timer > _ConditionData.EndTime) {
			if (_target != null) {
				_target.conditionInfo.BulletConditionGroup.Remove_BulletCondition (Global.BulletCondition_Type.ATTACK_DOWN_PCT);
			}
		}
	}
	
	#endregion
}

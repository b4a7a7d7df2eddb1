/*
 * Timed damage over time proportional to the target's current HP. Each tick deals CalcedValuePct
 * of HP.NowValue, floored, until EndTime passes and the group removes the condition.
 */
using UnityEngine;

public class BulletCondition_FireDotPct : BulletConditionBase
{
	public float timer;
	public float steptimer;

	#region implemented abstract members of BulletConditionBase

	public override bool Approch (BulletConditionBase.ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if (targetInfo == null) {
			return false;
		}

		BulletCondition_FireDotPct _condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_FireDotPct>(Global.BulletCondition_Type.FIRE_DOT_PCT);

		if (_condition == null) {
			
			_condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_FireDotPct>();
			_condition.timer = 0;
			_condition.steptimer = 0;
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			
			_condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(_condition);
			_condition._effectIds = JalroRio.SingletonBase<EffectManager>.Instance.
				PlayBulletCondition(targetInfo.trs,data.conditionType);
			
			return true;
		} else {
			
			// Compares ratios; an equal or larger one resets the timers and replaces the data.
			if (_condition._ConditionData.CalcedValuePct <= data.CalcedValuePct) {
				_condition.timer = 0;
				_condition.steptimer = 0;
				_condition._ConditionData = data;
				return true;
			}
			
		}
		return false;
	}

	public override void OnUpdate()
	{
		timer += Time.deltaTime;
		steptimer += Time.deltaTime;
		// Both timers advance by the same frame time: timer bounds the whole duration, and
		// steptimer spaces the hits.
		if (timer > _ConditionData.EndTime) {
			if (_target != null) {
				_target.conditionInfo.BulletConditionGroup.Remove_BulletCondition (Global.BulletCondition_Type.FIRE_DOT_PCT);
			}
		} else {
			if (steptimer > _ConditionData.TICK ){
				if (_target != null) {
					// FloorToInt means small HP or small ratios can round to zero; 0.02 on 40 HP
					// gives 0.8, which deals 0.
					_target.OnHit (Mathf.FloorToInt(_ConditionData.CalcedValuePct * (float)_target.Attribute.HP.NowValue),null);
				}
				steptimer = 0;
			}
		}
	}
	#endregion
}

/*
 * Timed curse that changes no stat itself. It only holds ConditionData for the duration and
 * exposes its raw Value through GetAp, removing itself through the group after EndTime seconds.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BulletCondition_CurseAttack : BulletConditionBase
{
	public float timer;

	#region implemented abstract members of BulletConditionBase
	
	public override bool Approch(BulletConditionBase.ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if (targetInfo == null) {
			return false;
		}

		BulletCondition_CurseAttack _condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_CurseAttack>(Global.BulletCondition_Type.CURSE_ATK);
		if (_condition == null) {
			_condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_CurseAttack>();
			_condition.timer = 0;
			_condition._ConditionData = data;
			_condition._target = targetInfo;
			_condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(_condition);

			_condition._effectIds = JalroRio.SingletonBase<EffectManager>.Instance.
				PlayBulletCondition (targetInfo.trs, _condition._ConditionData.conditionType);

			return true;
		} else {
			
			// Unlike the other conditions, this refreshes when the new raw Value is equal or
			// smaller, and it compares Value rather than the level-scaled CalcedValue.
			if (_condition._ConditionData.Value >= data.Value) {
				_condition.timer = 0;
				_condition._ConditionData = data;
				
				return true;
			}
		}
		return false;
	}

	public ObscuredInt GetAp()
	{
		// Returns the unscaled Value wrapped as an ObscuredInt, so Lv does not affect it.
		return (ObscuredInt)_ConditionData.Value;
	}
	
	public override void OnUpdate()
	{
		timer += Time.deltaTime;
		if (timer > _ConditionData.EndTime) {
			if (_target != null) {
				_target.conditionInfo.BulletConditionGroup.Remove_BulletCondition (Global.BulletCondition_Type.CURSE_ATK);
			}
		}
	}
	
	#endregion
}

/*
 * Timed freeze. On attach it pauses the target's animation and, for a Sample_Unit, clears
 * TargetObject. Because it is FREEZING, the group also releases every other condition and sets
 * IsAction false. Release unpauses the target and clears it again, and OnUpdate removes the
 * condition through the group after EndTime seconds.
 */
using UnityEngine;

public class BulletCondition_Freezing : BulletConditionBase
{
	public float timer;

	#region implemented abstract members of BulletConditionBase

	public override bool Approch (BulletConditionBase.ConditionData data, IUnitTargetInfomation targetInfo)
	{
		if (targetInfo == null) {
			return false;
		}

		BulletCondition_Freezing _condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_Freezing>(Global.BulletCondition_Type.FREEZING);

		if (_condition == null) {
			
			_condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_Freezing>();
			_condition.timer = 0;
			_condition._ConditionData = data;
			_condition._target = targetInfo;

			// Registering here triggers the group's clearing of all other condition types on this
			// target.
			_condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(_condition);
			_condition._effectIds = JalroRio.SingletonBase<EffectManager>.Instance.
				PlayBulletCondition(targetInfo.trs, data.conditionType);
			_condition._target.AnimationPause (true);
			if (_condition._target as Sample_Unit != null) {
				(_condition._target as Sample_Unit).TargetObject = null;
			}
			return true;
		} else {

			// Refresh is decided by level, not value: an equal or higher Lv restarts the timer,
			// replaces the data and re-applies the pause.
			if (_condition._ConditionData.Lv <= data.Lv) {
				_condition.timer = 0;
				_condition._ConditionData = data;
				_condition._target.AnimationPause (true);

				if (_condition._target as Sample_Unit != null) {
					(_condition._target as Sample_Unit).TargetObject = null;
				}
				return true;
			}

		}
		return false;
	}

	public override void OnRelease()
	{		
		// AnimationPause(false) is called only when the target is a Sample_Unit.
		if (_target as Sample_Unit != null) {
			(_target as Sample_Unit).AnimationPause (false);
			(_target as Sample_Unit).TargetObject = null;
		}
		base.OnRelease ();
	}
	

	public override void OnUpdate()
	{
		timer += Time.deltaTime;
		if (timer > _ConditionData.EndTime) {
			if (_target != null) {
				_target.conditionInfo.BulletConditionGroup.Remove_BulletCondition (Global.BulletCondition_Type.FREEZING);
			}
		}
	}
	
	#endregion
}

/*
 * Stuns a target until EndTime, held as one component per target in its condition group. On first
 * apply and on any accepted reapply it forces a Sample_Unit target into its IDLE animation.
 * Reapplies are judged by level, not value, and OnRelease clears the unit's TargetObject.
 */
using UnityEngine;

public class BulletCondition_Stun : BulletConditionBase
{
  public float timer;

  public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
  {
    if (targetInfo == null)
      return false;

    BulletCondition_Stun condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_Stun>(Global.BulletCondition_Type.STUN);


    if (condition == null)
    {
      condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_Stun>();
      condition.timer = 0f;
      condition._ConditionData = data;
      condition._target = targetInfo;

      condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(condition);

      if (condition._target is Sample_Unit)
        (condition._target as Sample_Unit).UpdateAnimation(Global.Unit_Animation_State.IDLE);

      condition._effectIds = EffectManager.Instance.PlayBulletCondition(targetInfo.trs, data.conditionType);

      return true;
    }
    else
    {
      //campare level
      if(condition._ConditionData.Lv <= data.Lv)
      {
        condition.timer = 0f;
        condition._ConditionData = data;
        if (condition._target is Sample_Unit)
          (condition._target as Sample_Unit).UpdateAnimation(Global.Unit_Animation_State.IDLE);

        return true;
      }

      // A lower-level stun still restarts the timer and keeps the stronger data, yet Approch
      // returns false.
      condition.timer = 0f;
    }

    return false;

  }


  public override void OnRelease()
  {
    // Only Sample_Unit targets have their TargetObject cleared; other target types are released
    // without it.
    if(_target is Sample_Unit)
      (_target as Sample_Unit).TargetObject = null;
    
    base.OnRelease();
  }


  public override void OnUpdate()
  {
    timer += Time.deltaTime;

    if(timer > _ConditionData.EndTime && _target != null)
    {
      _target.conditionInfo.BulletConditionGroup.Remove_BulletCondition(Global.BulletCondition_Type.STUN);
    }
  }
}

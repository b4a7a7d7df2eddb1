/*
 * Deals a fixed amount of damage to the target every TICK seconds until EndTime, held as one
 * component per target in its condition group. Reapplying with an equal or higher CalcedValue
 * replaces the data and restarts both timers; a lower value is ignored.
 */
using UnityEngine;

public class BulletCondition_PoisonDot : BulletConditionBase
{
  public float timer;
  public float steptimer;

  public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
  {
    if(targetInfo == null)
      return false;

    BulletCondition_PoisonDot condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_PoisonDot>(Global.BulletCondition_Type.POISON_DOT);
    if(condition == null)
    {
      condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_PoisonDot>();
      condition.steptimer = 0f;
      condition.timer = 0f;
      condition._ConditionData = data;
      condition._target = targetInfo;
      condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(condition);
      condition._effectIds = EffectManager.Instance.PlayBulletCondition(targetInfo.trs, data.conditionType);

      return true;
    }
    else
    {
      if(condition._ConditionData.CalcedValue <= data.CalcedValue)
      {
        condition.steptimer = 0f;
        condition.timer = 0f;
        condition._ConditionData = data;

        return true;
      }
    }

    return false;
  }

  public override void OnUpdate()
  {
    timer += Time.deltaTime;
    steptimer += Time.deltaTime;

    // Expiry is checked before the tick, so no hit lands on the frame the condition is removed.
    if(timer > _ConditionData.EndTime)
    {
      if(_target != null)
        _target.conditionInfo.BulletConditionGroup.Remove_BulletCondition(Global.BulletCondition_Type.POISON_DOT);
    }
    else
    {
      // The tick timer resets to zero instead of subtracting TICK, so each interval runs a little
      // over TICK. With TICK 1 and EndTime 5, about four hits land before removal.
      if (steptimer > _ConditionData.TICK)
      {
        if(_target != null)
          _target.OnHit(_ConditionData.CalcedValue, null);
        steptimer = 0f;
      }
    }
    
  }
}

/*
 * Each TICK seconds until EndTime, deals damage equal to a fraction of the target's current HP,
 * held as one component per target. Reapplying with an equal or higher CalcedValuePct replaces the
 * data and restarts both timers; a lower fraction is ignored.
 */
using UnityEngine;

public class BulletCondition_PoisonDotPct : BulletConditionBase
{
  public float timer;
  public float steptimer;

  public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
  {
    if(targetInfo == null)
      return false;

    BulletCondition_PoisonDotPct condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_PoisonDotPct>(Global.BulletCondition_Type.POISON_DOT_PCT);
    if(condition == null)
    {
      condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_PoisonDotPct>();
      condition.timer = 0f;
      condition.steptimer = 0f;
      condition._ConditionData = data;
      condition._target = targetInfo;
      condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(condition);
      condition._effectIds = EffectManager.Instance.PlayBulletCondition(targetInfo.trs, data.conditionType);

      return true;
    }
    else
    {

      // Compares fractions, not damage amounts, so the resulting hits depend on the HP the target
      // has when each tick lands.
      if(condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
      {

        condition.timer = 0f;
        condition.steptimer = 0f;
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


    if(timer > _ConditionData.EndTime)
    {
      if(_target != null)
        _target.conditionInfo.BulletConditionGroup.Remove_BulletCondition(Global.BulletCondition_Type.POISON_DOT_PCT);
    }
    else
    {
      if (steptimer > _ConditionData.TICK)
      {
        if(_target != null)
          _target.OnHit(Mathf.FloorToInt(_ConditionData.CalcedValuePct * _target.Attribute.HP.NowValue), null);
        steptimer = 0f;
      }
    }
    
  }
}

/*
 * Applies a timed percentage cut to a target's REDUCE_DAMAGE attribute, held as one component per
 * target in its condition group. Approch either adds a new instance or swaps in new data when the
 * new percentage is not lower. OnUpdate asks the group to remove the instance after EndTime, and
 * OnRelease gives the percentage back.
 */
using UnityEngine;

public class BulletCondition_ReduceDamagePct : BulletConditionBase
{
  public float timer;

  public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
  {
    if(targetInfo == null)
      return false;

    BulletCondition_ReduceDamagePct condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_ReduceDamagePct>(Global.BulletCondition_Type.REDUCE_DAMAGE_PCT);
    if(condition == null)
    {
      condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_ReduceDamagePct>();
      condition.timer = 0f;
      condition._ConditionData = data;
      condition._target = targetInfo;
      // OnRelease adds back whatever percentage _ConditionData holds at release, so the stored
      // data must always match what was subtracted.
      condition._target.Attribute.REDUCE_DAMAGE.PctValue -= condition._ConditionData.CalcedValuePct;
      condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(condition);
      condition._effectIds = EffectManager.Instance.PlayBulletCondition(targetInfo.trs, condition._ConditionData.conditionType);

      return true;
    }
    else
    {
      // A weaker reapply is ignored and the timer keeps running. With 0.2 active and 0.3 incoming,
      // PctValue gets +0.2 and then -0.3, a net -0.3 from the base.
      if(condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
      {
        condition._target.Attribute.REDUCE_DAMAGE.PctValue += condition._ConditionData.CalcedValuePct;
        condition.timer = 0f;
        condition._ConditionData = data;
        condition._target.Attribute.REDUCE_DAMAGE.PctValue -= condition._ConditionData.CalcedValuePct;

        return true;
      }
    }

    return false;
  }


  public override void OnRelease()
  {
    if(_target != null)
      _target.Attribute.REDUCE_DAMAGE.PctValue += _ConditionData.CalcedValuePct;

    base.OnRelease();
  }


  public override void OnUpdate()
  {
    timer += Time.deltaTime;

    if(timer > _ConditionData.EndTime && _target != null)
    {
      _target.conditionInfo.BulletConditionGroup.Remove_BulletCondition(Global.BulletCondition_Type.REDUCE_DAMAGE_PCT);
    }
  }


}

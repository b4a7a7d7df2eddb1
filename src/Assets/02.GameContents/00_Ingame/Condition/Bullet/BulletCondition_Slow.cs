/*
 * Lowers both attack speed and move speed by the same percentage until EndTime, held as one
 * component per target in its condition group. After each change the move animation speed is reset
 * from MOVE_SPEED.NowRate. Reapplying with an equal or higher percentage undoes the old cut,
 * applies the new one and restarts the timer; OnRelease restores both speeds.
 */
using UnityEngine;

public class BulletCondition_Slow : BulletConditionBase
{
  public float timer;

  public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
  {
    if (targetInfo == null)
      return false;

    BulletCondition_Slow condition = targetInfo.conditionInfo.BulletConditionGroup.Get_BulletCondition<BulletCondition_Slow>(Global.BulletCondition_Type.SLOW);
    if (condition == null)
    {
      condition = targetInfo.trs.gameObject.AddComponent<BulletCondition_Slow>();
      condition.timer = 0f;
      condition._ConditionData = data;
      condition._target = targetInfo;
      // The two speeds are always changed as a pair, and OnRelease adds back exactly this amount
      // to each.
      condition._target.Attribute.ATT_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
      condition._target.Attribute.MOVE_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
      condition._target.conditionInfo.BulletConditionGroup.Add_BulletCondition(condition);
      condition._effectIds = EffectManager.Instance.PlayBulletCondition(targetInfo.trs, condition._ConditionData.conditionType);
      condition._target.SetMoveAnimationSpeed(targetInfo.Attribute.MOVE_SPEED.NowRate);

      return true;
    }
    else
    {
      // Undo first, then apply. With 0.2 active and 0.3 incoming, each speed gets +0.2 and then
      // -0.3, so the cut ends at 0.3 instead of stacking to 0.5.
      if(condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
      {
        condition._target.Attribute.ATT_SPEED.PctValue += condition._ConditionData.CalcedValuePct;
        condition._target.Attribute.MOVE_SPEED.PctValue += condition._ConditionData.CalcedValuePct;

        condition.timer = 0f;
        condition._ConditionData = data;
        condition._target.Attribute.ATT_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
        condition._target.Attribute.MOVE_SPEED.PctValue -= condition._ConditionData.CalcedValuePct;
        condition._target.SetMoveAnimationSpeed(targetInfo.Attribute.MOVE_SPEED.NowRate);

        return true;
      }
    }

    return false;
  }


  public override void OnRelease()
  {
    if (_target != null)
    {
      _target.Attribute.ATT_SPEED.PctValue += _ConditionData.CalcedValuePct;
      _target.Attribute.MOVE_SPEED.PctValue += _ConditionData.CalcedValuePct;
      // Resets the move animation from the restored rate so it matches the speed the unit now
      // moves at.
      _target.SetMoveAnimationSpeed(_target.Attribute.MOVE_SPEED.NowRate);
    }

    base.OnRelease();
  }


  //중첩불가
  public override void OnUpdate()
  {
    timer += Time.deltaTime;

    if (timer > _ConditionData.EndTime && _target != null)
    {
      _target.conditionInfo.BulletConditionGroup.Remove_BulletCondition(Global.BulletCondition_Type.SLOW);
    }
  }
}

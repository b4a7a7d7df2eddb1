/*
 * Percent max-HP buff under HP_PCT. It follows the same apply and release steps as the CLAN_HP
 * buff, but measures the change in max HP as whole numbers. The component keeps only the largest
 * percent. Each change refreshes the HUD through UpdateHP.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_HPPCT : SkillConditionBase
{
    /// <summary>
    /// Returns true when the buff is added or replaced, and false when the incoming percent is
    /// smaller.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_HPPCT condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_HPPCT>(Global.SkillCondition_BuffType.HP_PCT);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_HPPCT>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            // Both readings are cast to int before subtracting, which drops fractions. A maximum
            // going from 1000.0 to 1105.5 adds 1105 - 1000 = 105 to HP.FixValue.
            int originHpMax = (int)condition._target.Attribute.HP_MAX.NowValue;
            condition._target.Attribute.HP_MAX.PctValue += condition._ConditionData.CalcedValuePct;
            int nowHpMax = (int)condition._target.Attribute.HP_MAX.NowValue;
            int plusHpValue = nowHpMax - originHpMax;
            condition._target.Attribute.HP.FixValue += plusHpValue;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            UpdateHP(condition._target);
            return true;
        }
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            // The before value is taken with the old percent still applied, so only the net change
            // in whole HP is added.
            int originHpMax = (int)condition._target.Attribute.HP_MAX.NowValue;
            condition._target.Attribute.HP_MAX.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.HP_MAX.PctValue += condition._ConditionData.CalcedValuePct;
            int nowHpMax = (int)condition._target.Attribute.HP_MAX.NowValue;
            int plusHpValue = nowHpMax - originHpMax;
            condition._target.Attribute.HP.FixValue += plusHpValue;
            UpdateHP(condition._target);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clamps current HP to [1, HP_MAX.NowValue], then picks the AVATAR, UNIT or building HP bar by
    /// target class and unit type. Does nothing more when there is no UIHUD.
    /// </summary>
    void UpdateHP(IUnitTargetInfomation targetInfo)
    {
        targetInfo.Attribute.HP.NowValue = Mathf.Clamp(targetInfo.Attribute.HP.NowValue, 1, targetInfo.Attribute.HP_MAX.NowValue);
        UIHUD uiHud = UIManager.Instance.Get<UIHUD>();
        if (uiHud != null)
        {
            if (targetInfo is Sample_Unit)
            {
                if (targetInfo.Get_UnitType() == (int)Global.UNIT_TYPE.HERO)
                {
                    uiHud.SetHpUnit(targetInfo.trs, targetInfo.Attribute.HP.NowValue, Mathf.Max(targetInfo.Attribute.HP.NowValue, targetInfo.Attribute.HP_MAX.NowValue), UIHUDHp.HPTYPE.AVATAR);
                }
                else
                {
                        uiHud.SetHpUnit(targetInfo.trs, targetInfo.Attribute.HP.NowValue, Mathf.Max(targetInfo.Attribute.HP.NowValue, targetInfo.Attribute.HP_MAX.NowValue), UIHUDHp.HPTYPE.UNIT);
                }
            }
            else
            {
                uiHud.SetHpBuilding(targetInfo.trs, targetInfo.Attribute.HP.NowValue, Mathf.Max(targetInfo.Attribute.HP.NowValue, targetInfo.Attribute.HP_MAX.NowValue));
            }
        }
    }

    public override void OnUpdate()
    {

    }

    public override void OnRelease()
    {
        if (_target != null)
        {
            // Lowers only the maximum. UpdateHP's clamp then keeps current HP at or below it.
            _target.Attribute.HP_MAX.PctValue -= _ConditionData.CalcedValuePct;
            UpdateHP(_target);
        }

            base.OnRelease();
    }
}

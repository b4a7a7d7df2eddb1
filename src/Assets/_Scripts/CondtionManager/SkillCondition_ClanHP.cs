/*
 * Percent max-HP buff under CLAN_HP. Applying or replacing it changes HP_MAX.PctValue, then adds
 * the resulting change in HP_MAX.NowValue to HP.FixValue, so current HP grows along with the
 * maximum. UpdateHP then clamps current HP and refreshes the HUD bar. OnRelease lowers only the
 * maximum and lets UpdateHP bring current HP under it.
 */
using JalroRio;
using UnityEngine;

public class SkillCondition_ClanHP : SkillConditionBase
{
    /// <summary>
    /// Returns true when the buff is added or replaced, and false when the incoming percent is
    /// smaller than the active one.
    /// </summary>
    public override bool Approch(ConditionData data, IUnitTargetInfomation targetInfo)
    {
        if (targetInfo == null) return false;

        SkillCondition_ClanHP condition = targetInfo.conditionInfo.SkillConditionGroup.Get_SkillCondition<SkillCondition_ClanHP>(Global.SkillCondition_BuffType.CLAN_HP);
        if (condition == null)
        {
            condition = targetInfo.trs.gameObject.AddComponent<SkillCondition_ClanHP>();
            condition._ConditionData = data;
            condition._target = targetInfo;
            // Max HP is read before and after the percent change, and the difference is added to
            // current HP. If the maximum reads 1000 before and 1100 after, HP.FixValue gains 100.
            var originHpMax = condition._target.Attribute.HP_MAX.NowValue;
            condition._target.Attribute.HP_MAX.PctValue += condition._ConditionData.CalcedValuePct;
            var nowHpMax = condition._target.Attribute.HP_MAX.NowValue;
            var plusHpValue = nowHpMax- originHpMax;
            condition._target.Attribute.HP.FixValue += plusHpValue;
            condition._target.conditionInfo.SkillConditionGroup.Add_SkillCondition(condition);
            UpdateHP(condition._target);
            return true;
        }
        if (condition._ConditionData.CalcedValuePct <= data.CalcedValuePct)
        {
            // originHpMax is read while the old buff is still applied, so plusHpValue is only the
            // net change. A maximum of 1100 under the old buff and 1200 under the new one adds
            // 100.
            var originHpMax = condition._target.Attribute.HP_MAX.NowValue;
            condition._target.Attribute.HP_MAX.PctValue -= condition._ConditionData.CalcedValuePct;
            condition._ConditionData = data;
            condition._target.Attribute.HP_MAX.PctValue += condition._ConditionData.CalcedValuePct;
            var nowHpMax = condition._target.Attribute.HP_MAX.NowValue;
            var plusHpValue = nowHpMax - originHpMax;
            condition._target.Attribute.HP.FixValue += plusHpValue;
            UpdateHP(condition._target);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps HP.NowValue between 1 and HP_MAX.NowValue, so a change here never leaves the target at
    /// 0. Then redraws its HP bar if a UIHUD exists.
    /// </summary>
    void UpdateHP(IUnitTargetInfomation targetInfo)
    {
        targetInfo.Attribute.HP.NowValue = Mathf.Clamp(targetInfo.Attribute.HP.NowValue, 1, targetInfo.Attribute.HP_MAX.NowValue);
        UIHUD uiHud = UIManager.Instance.Get<UIHUD>();
        if (uiHud != null)
        {
            // A Sample_Unit hero uses the AVATAR bar and other units the UNIT bar. Every other
            // target uses the building bar.
            if (targetInfo is Sample_Unit)
            {
                if (targetInfo.Get_UnitType() == (int)Global.UNIT_TYPE.HERO)
                {
                    // The maximum passed is the larger of current and max HP, so it is never below
                    // the current value.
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
            // Only the maximum is reduced; HP.FixValue keeps what Approch added. UpdateHP's clamp
            // then pulls current HP down to the new maximum.
            _target.Attribute.HP_MAX.PctValue -= _ConditionData.CalcedValuePct;
            UpdateHP(_target);
        }

        base.OnRelease();
    }
}

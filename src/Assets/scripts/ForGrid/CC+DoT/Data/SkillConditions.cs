using System;

/// <summary>
/// Every field is an EffectData array. Unity keys saved values by field name, so keep the names
/// stable.
/// </summary>
[Serializable]
public class SkillConditions
{
    public EffectData[] ATTACK;  // 공격력 증가 값, 지속시간(sec)
    public EffectData[] ATTACK_PCT;  // 공격력 증가율(%), 지속시간(sec)
    public EffectData[] HP;  // 체력 증가 값, 지속시간(sec)
    public EffectData[] HP_PCT;  // 체력 증가율(%), 지속시간(sec)
    public EffectData[] MP;  // MP 회복(초당)
    public EffectData[] MP_PCT;  // MP 회복(초당, %)
    public EffectData[] ATTACK_SPEED_PCT;  // 공격속도(%), 지속시간(sec)
    public EffectData[] ATTACK_DISTANCE_PCT;
    public EffectData[] SKILL_COOLTIME_PCT;
    public EffectData[] MOVESPEED;
    public EffectData[] MOVESPEED_PCT;
    public EffectData[] MP_COST_DOWN;
    public EffectData[] MP_COST_DOWN_PCT;
}

using System;

// 버프 이펙트
[Serializable]
public class BuffEffects
{
    /// <summary>
    /// [Serializable] lets Unity save these arrays when the class is used as a field.
    /// </summary>
    public EffectData[] ATK_INC;  // 공격력 증가 버프
    public EffectData[] ATKSPD_INC;  // 공격속도 증가 버프
    public EffectData[] MOVE_INC;  // 이동속도 증가 버프

    public EffectData[] ATK_DEC;  // 공격력 감소 버프
    public EffectData[] ATKSPD_DEC;  // 공격속도 감소 버프
    public EffectData[] MOVE_DEC;  // 이동속도 감소 버프

    public EffectData[] HEAL;  // 회복 버프
    public EffectData[] STUN;  // 기절 상태
    public EffectData[] ABSORB;  // 흡수 이펙트
}

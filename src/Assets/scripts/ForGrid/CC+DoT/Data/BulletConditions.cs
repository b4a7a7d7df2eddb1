using System;

/// <summary>
/// Unity saves these fields by name, so renaming one drops values already stored for it.
/// </summary>
[Serializable]
public class BulletConditions
{
    public EffectData[] SLOW;  // 이속 감소 속도(%), 지속시간(hit)
    public EffectData[] STUN;  // 스턴 지속시간(hit)
    public EffectData[] FIREDOT;  // 화염 공격력, 지속시간(hit)
    public EffectData[] FIREDOTPCT;  // 화염 현재 체력 비례 공격력, 지속시간(hit)
    public EffectData[] POISONDOT;  // 독 공격력, 지속시간(hit)
    public EffectData[] POISONDOTPCT;  // 독 현재 체력 비례 공격력, 지속시간(hit)
    public EffectData[] FREEZING;  // 빙결 지속시간(hit)
    public EffectData[] ATTACK;  // 공격력 증가 감소
    public EffectData[] CURSEATTACK;  // 저주 대상 공격력 증가, 실 데이터에는 저주 확률이 하이드로 연결, 지속시간(hit)
    public EffectData[] ATTACKDOWN;
    public EffectData[] ATTACKSPEEDDOWNPCT;
    public EffectData[] CORROSIONDOT; // 부식 DOT 공격력, 지속시간, 방어력 감소(%)
    public EffectData[] CORROSIONDOT_PCT; // 부식 DOT 비례 공격력, 지속시간, 방어력 감소(%)
    public EffectData[] REDUCE_DAMAGE_PCT;
}

using System;
using UnityEngine;

[Serializable]
public class EffectData
{
    public UnityEngine.GameObject effectPrefab;  // 이펙트 프리팹
    public String effectName;                  // 이펙트 이름
    public float delayTime;                // 이펙트 지연 시간
    public Boolean isAttached;                // 목표 고정

    [Header("[ 머즐이 보낸 타겟 위치 사용 여부 ]")]
    public Boolean useMuzzle;
    public String spawnBoneName = String.Empty;

    public Vector3 scale = Vector3.one;     // 평균 스케일     
    public Vector3 rotate = Vector3.zero;   // 평균 회전   
    public Vector3 offset = Vector3.zero;   // 평균 오프셋

    /// <summary>
    /// Copies the prefab's name and drops the reference so only the name is kept. It does nothing
    /// when the prefab is already null.
    /// </summary>
    public void EffectNameInsert()
    {
        if (effectPrefab != null)
        {
            effectName = effectPrefab.name;
            effectPrefab = null;
        }
    }
}

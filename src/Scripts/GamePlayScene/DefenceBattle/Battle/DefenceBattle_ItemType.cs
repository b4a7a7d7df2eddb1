/*
 * Describes the summon entry for a defence battle item, including whether its spawning has ended.
 */
using UnityEngine;
using JalroRio;
using System.Runtime.Serialization;

/// <summary>
/// 방어전 아이템
/// </summary>
[System.Serializable]
public class DefneceBattle_ItemInfo : IDefenceBattle_SummonType
{
    public Global.DEFENCEBATTLE_SUMMONTYPE SummonType { get; set; }
    public string Idx { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// 스폰 종료 여부
    /// </summary>
    public bool isEnd { get; set; }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
}

/*
 * Serializable buff entry holding a summon type, an index, a value and an end flag through the
 * summon-type interface.
 */
using UnityEngine.Assertions;
using Vectrosity;
using Newtonsoft.Json;
using System;
using UnityEngine;

[System.Serializable]
public class DefenceBattle_BuffInfo  : IDefenceBattle_SummonType
{
    public Global.DEFENCEBATTLE_SUMMONTYPE SummonType { get; set; }
    public string Idx { get; set; }
    public string Value { get; set; }
    public bool isEnd { get; set; }
}

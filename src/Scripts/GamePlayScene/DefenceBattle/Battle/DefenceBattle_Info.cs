/*
 * Holds one defence battle summon entry: what to summon, its X and Z spawn point, its spawn time
 * and its slot number.
 */
using UnityEngine;

[System.Serializable]
public class DefenceBattle_Info
{
    public int array;

    public Global.DEFENCEBATTLE_SUMMONTYPE SummonType { get; set; }
    public string Idx { get; set; }
    public string Value { get; set; }

    public float SpawnX { get; set; }
    public float SpawnZ { get; set; }
    public float SpawnTime { get; set; }

    public int slotnumber { get; set; }

    /// <summary>
    /// The link to the spawned object is excluded from serialization.
    /// </summary>
    [System.NonSerialized]
    public DefObject Defobject;
}

/*
 * Defines the avatar creation table as a ScriptableObject asset that holds a list of entries. Each
 * entry stores a unit index, display bar values and a lock flag. It fetches its unit, costume and
 * skill rows from the table manager on demand and caches each one until the index changes.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "CreateAvatar Table/Create")]
public class CreateAvatar_ScriptObject : ScriptableObject 
{
    public List<CreateAvatarTable> Data;

    public CreateAvatarTable GetData(int arrayindex)
    {
       
        // Returns null only for an empty list; an index past the end throws from the List indexer.
        if (Data.Count > 0)
            return Data[arrayindex];
        else
            return null;
    }

}

[System.Serializable]
public class CreateAvatarTable
{
    public int Idx;

    /// <summary>
    /// Range only limits the inspector slider to 0 to 5; values set in code are not clamped.
    /// </summary>
    [Range(0, 5)]
    public int HpBar;
    [Range(0, 5)]
    public int ApBar;
    [Range(0, 5)]
    public int RangeBar;
    [Range(0, 5)]
    public int MoveSpeedBar;
    [Range(0, 5)]
    public int AtkSpeedBar;
    public bool IsLock;

    TableUnit.Data _unitData;
    public TableUnit.Data UnitData
    {
        get
        {
            // Refetches when the cached row's idx no longer matches Idx, so changing Idx picks up
            // the new unit.
            if (_unitData == null || _unitData.idx != Idx)
            {
                _unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(Idx);
            }
            return _unitData;
        }
    }

    TableUnitCostume.Data _unitCostumeData;
    public TableUnitCostume.Data UnitCostumeData
    {
        get
        {
            if (_unitCostumeData == null || _unitCostumeData.unit_idx != Idx)
            {
                _unitCostumeData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData(Idx);
            }
            return _unitCostumeData;
        }
    }

    TableUnitSkill.Data _unitSkillData;
    public TableUnitSkill.Data UnitSkillData
    {
        get
        {
            if (_unitSkillData == null || _unitSkillData.unit_idx != Idx)
            {
                // The skill row comes from the first entry of the unit's skill list, while the UI
                // shows entries 1 to 4 separately; the cache test compares the row's unit_idx with
                // Idx.
                _unitSkillData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(UnitData.skill_idx[0]);
            }
            return _unitSkillData;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage entry: its wing cost (default 1) and its map position (default zero).
/// </summary>
[System.Serializable]
public class ClanWar_StageData
{
    public int useWing = 1;
    public Vector2 position = Vector2.zero;
}

/// <summary>
/// ClanWar Stage Table Asset file.
/// This script file is required when an inspector object is added through the context menu.
/// </summary>
[System.Serializable]
[CreateAssetMenu(menuName = "ClanWar Stage Table/Create")]
public class Made_ClanWar_StageTable : ScriptableObject
{
    // ------------------------------------------------------------------------
    /// <summary>
    /// 타입별로 설정된 스테이지 리스트
    /// </summary>
    public List<ClanWar_StageData> stage_Data;

// ------------------------------------------------------------------------
    public int StageCount { get { return stage_Data.Count; } }

    /// <summary>
    /// 스테이지에 필요한 윙 갯수 리턴
    /// </summary>
    public int GetNeedWing(int stageIdx)
    {
        // An index at or past the end of the list returns a cost of 1, the same as the field
        // default.
        if (stage_Data.Count > stageIdx)
        {
            return stage_Data[stageIdx].useWing;
        }
        return 1;
    }

    /// <summary>
    /// 작성된 스테이지 위치
    /// </summary>
    public Vector2 GetPosition(int stageIdx)
    {
        // An index at or past the end of the list returns Vector2.zero.
        if (stage_Data.Count > stageIdx)
        {
            return stage_Data[stageIdx].position;
        }
        return Vector2.zero;
    }
}

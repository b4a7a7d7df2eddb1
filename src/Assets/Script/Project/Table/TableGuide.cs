/*
 * Loads guide steps from CSV and groups them. Each row carries its group, the group that follows
 * it, an on-condition and an off-condition, two marks and a description id. Rows are stored by
 * idx, but every query method looks up by group and scans the whole dictionary on each call. The
 * nested CheckData and MarkData readers share the row's column cursor, so the order of reads in
 * Data.Read fixes the CSV layout.
 */
using JalroRio;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TableGuide : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public TableGuide() { }

    [Serializable]
    public class Data
    {
        public int          idx = 0;
        public int          group = 0;                  //0은 가이드가 없는 상태
        public int          group_next = 0;             //다음 가이드 그룹. 0이면 종료.
        public Guide.CheckData start_data = null;       //가이드 on 체크
        public Guide.CheckData end_data = null;         //가이드 off 체크
        public MarkData     mark_1 = null;              //마크
        public MarkData     mark_2 = null;              //마크
        public int          desc = 0;                   //설명 멘트

        public Data(CSVLoader csvLoader, int nRows) { Read(csvLoader, nRows); }

        public void Read(CSVLoader csvLoader, int nRows)
        {
            // nCols is handed by ref to each nested reader, which gives this layout: 0 idx, 1
            // group, 2 group_next, 3-5 start_data, 6-8 end_data, 9-10 mark_1, 11-12 mark_2, 13
            // desc.
            int nCols = 0;

            csvLoader.ReadValue(nCols++, nRows, 0, out idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out group);
            csvLoader.ReadValue(nCols++, nRows, 0, out group_next);

            // At construction the nested objects are still null, so new ones are made. Calling
            // Read again on an existing Data refills them in place instead.
            if (start_data == null)
                start_data = new Guide.CheckData(csvLoader, nRows, ref nCols);
            else
                start_data.Read(csvLoader, nRows, ref nCols);

            if (end_data == null)
                end_data = new Guide.CheckData(csvLoader, nRows, ref nCols);
            else
                end_data.Read(csvLoader, nRows, ref nCols);

            if (mark_1 == null)
                mark_1 = new MarkData(csvLoader, nRows, ref nCols);
            else
                mark_1.Read(csvLoader, nRows, ref nCols);

            if (mark_2 == null)
                mark_2 = new MarkData(csvLoader, nRows, ref nCols);
            else
                mark_2.Read(csvLoader, nRows, ref nCols);

            csvLoader.ReadValue(nCols++, nRows, 0, out desc);
        }
    }

    [Serializable]
    public class MarkData
    {
        /// <summary>
        /// Values are spaced in blocks, with an explicit number starting each block. Members
        /// without a number continue from the previous one, so Lobby_Minion is 11 and
        /// WorldMap_DailyDungeon is 1702.
        /// </summary>
        public enum EMark_Type
        {
            NONE = -1,
            BLDG = 0,
            ENTER,
            CLOSE,

            Lobby_Avatar = 10,
            Lobby_Minion,
            Lobby_Construct,
            Lobby_Builder,
            Lobby_Gacha = 15,
            Lobby_Shop,
            Lobby_WorldMap,
            Lobby_PVP,
            Lobby_Clan = 20,
            Lobby_Mail,
            Lobby_Quest,
            Lobby_Friend,
            Lobby_BattleRecord,

            Lobby_BLDG_Info = 40,
            Lobby_BLDG_Upgrade,
            Lobby_BLDG_Cancel,
            Lobby_BLDG_SpeedUp_FP,
            Lobby_BLDG_SpeedUp_Ruby,
            Lobby_BLDG_MiniGame,
            Lobby_BLDG_Deck,
            Lobby_BLDG_Avatar,
            Lobby_BLDG_Minion,
            Lobby_BLDG_Remove,
            Lobby_BLDG_PubShop,
            Lobby_BLDG_SevenGate,
            Lobby_BLDG_BlockRemove,

            Avatar_Skill = 1000,
            Avatar_LevelUp,

            Construct_Tab = 1300,

            Gacha_RubyOne = 1500,

            WorldMap_Act = 1700,
            WorldMap_PVP,
            WorldMap_DailyDungeon,
        }

        public EMark_Type   mark_type = EMark_Type.NONE;
        public int          mark_value = 0;

        public MarkData(CSVLoader csvLoader, int nRows, ref int nCols) { Read(csvLoader, nRows, ref nCols); }

        public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
        {
            string reading_string;

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out reading_string);
            // Same fallback as CheckData: a blank or unparsable cell gives NONE. The value column
            // is still read, so the cursor always advances by two.
            if (string.IsNullOrEmpty(reading_string))
            {
                mark_type = EMark_Type.NONE;
            }
            else
            {
                try
                {
                    mark_type = (EMark_Type)Enum.Parse(typeof(EMark_Type), reading_string);
                }
                catch
                {
                    mark_type = EMark_Type.NONE;
                }
            }

            csvLoader.ReadValue(nCols++, nRows, 0, out mark_value);
        }
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            Data data = new Data(csvLoader, nRows);

            dict.Add(data.idx, data);
        }
    }

    /// <summary>
    /// Checks group membership, not dictionary keys: it returns true when any row's group equals
    /// the argument.
    /// </summary>
    public bool IsContainsKey(int group)
    {
        foreach(KeyValuePair<int,Data> pair in dict)
        {
            if (pair.Value.group == group)
                return true;
        }

        return false;
    }

    public Data[] GetGroupData(int group)
    {
        // Capacity 2 is only a starting size. The list grows for larger groups, and an unknown
        // group gives an empty array.
        List<Data> dataList = new List<Data>(2);

        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.group == group)
                dataList.Add(pair.Value);
        }

        return dataList.ToArray();
    }

    public Data GetGroupFirstData(int group)
    {
        Data first = null;
        // Keeps the first match in dictionary enumeration order and keeps scanning without
        // changing it. No match returns null.
        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.group == group
                && first == null)
            {
                first = pair.Value;
            }
        }

        return first;
    }
}

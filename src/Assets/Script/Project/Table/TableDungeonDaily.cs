/*
 * Loads daily dungeon rows from CSV into a dictionary keyed by each row's idx and answers lookups
 * by index, by weekday, or by weekday plus difficulty. Read clears and refills the dictionary,
 * building one read-only Data per row. Every query then scans or indexes that dictionary, and the
 * Today helpers just feed the local current weekday into the weekday queries. Read has to run
 * before any query, because an empty dictionary makes lookups return null, 0 or empty lists.
 */
using JalroRio;
using System;
using System.Collections.Generic;

public class TableDungeonDaily : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    /// <summary>
    /// One row, exposed only through getters, so its values are set solely by Read from the CSV.
    /// </summary>
    public class Data
    {
        private int m_idx = 0;
        private DayOfWeek m_week_type;
        private Global.EDIFFICULT m_difficult;
        private int m_need_bldg_level = 0;
        private int m_play_time = 0;
        private int m_entry_cnt = 0;
        private int m_reset_ruby = 0;
        private int m_reset_cnt = 0;
        private int m_need_wing = 0;
        private int m_avatar_idx = 0;
        private int m_avatar_level = 0;
        private int m_avatar_exp = 0;
        private int m_reward_idx = 0;
        private int m_name_idx = 0;
        private int m_desc_idx = 0;
        private string m_place = string.Empty;
        private string m_prefab = string.Empty;

        public Data(TableDefineString tableDefineString, TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows) { Read(tableDefineString, tableDefineConst, csvLoader, nRows); }

        public int                  idx { get { return m_idx; } }
        public DayOfWeek            week_type { get { return m_week_type; } }
        public Global.EDIFFICULT    difficult { get { return m_difficult; } }
        public int                  need_bldg_level { get { return m_need_bldg_level; } }
        public int                  play_time { get { return m_play_time; } }
        public int                  entry_cnt { get { return m_entry_cnt; } }
        public int                  reset_ruby { get { return m_reset_ruby; } }
        public int                  reset_cnt { get { return m_reset_cnt; } }
        public int                  need_wing { get { return m_need_wing; } }
        public int                  avatar_idx { get { return m_avatar_idx; } }
        public int                  avatar_level { get { return m_avatar_level; } }
        public int                  avatar_exp { get { return m_avatar_exp; } }
        public int                  reward_idx { get { return m_reward_idx; } }
        public int                  name_idx { get { return m_name_idx; } }
        public int                  desc_idx { get { return m_desc_idx; } }
        public string               place { get { return m_place; } }
        public string               prefab { get { return m_prefab; } }

        public void Read(TableDefineString tableDefineString, TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows)
        {
            // Columns are read strictly in order: 0 idx, 1 weekday, 2 difficulty, then the integer
            // columns through 14 desc_idx, then 15 place and 16 prefab. Inserting a CSV column
            // means shifting every later read.
            int nCols = 0;
            int reading_value = 0;
            csvLoader.ReadValue(nCols++, nRows, 0, out m_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            // The raw number is cast to the .NET DayOfWeek, where 0 is Sunday and 6 is Saturday,
            // so a cell of 1 means Monday. The cast does not validate, so a 9 is stored as is and
            // matches no real weekday.
            m_week_type = (DayOfWeek)reading_value;
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            m_difficult = (Global.EDIFFICULT)reading_value;
            csvLoader.ReadValue(nCols++, nRows, 0, out m_need_bldg_level);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_play_time);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_entry_cnt);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_reset_ruby);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_reset_cnt);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_need_wing);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_avatar_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_avatar_level);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_avatar_exp);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_reward_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_name_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out m_desc_idx);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out m_place);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out m_prefab);
        }
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            Data data = new Data(tableDefineString, tableDefineConst, csvLoader, nRows);

            // Dictionary.Add throws on a repeated key, so each row's idx must be unique across the
            // file.
            dict.Add(data.idx, data);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public Data GetData(int idx)
    {
        // A missing key gives null rather than an exception, so callers must check the result.
        if (!IsContainsKey(idx))
            return null;

        return dict[idx];
    }

    public List<Data> GetData(DayOfWeek week_type)
    {
        List<Data> dataList = new List<Data>();

        // The returned list follows dictionary enumeration order, not idx or difficulty order.
        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.week_type == week_type)
                dataList.Add(pair.Value);
        }

        return dataList;
    }

    public Data GetData(DayOfWeek week_type, Global.EDIFFICULT difficult)
    {
        Data data = null;

        // Returns the first entry met for the pair. If several rows share a weekday and
        // difficulty, which one wins depends on dictionary enumeration order. No match gives null.
        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.week_type == week_type)
            {
                if (pair.Value.difficult == difficult)
                {
                    data = pair.Value;
                    break;
                }
            }
        }

        return data;
    }

    public List<int> GetDataToIndex(DayOfWeek week_type)
    {
        List<int> dataList = new List<int>();

        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.week_type == week_type)
                dataList.Add(pair.Key);
        }

        return dataList;
    }

    public int GetDataToIndex(DayOfWeek week_type, Global.EDIFFICULT difficult)
    {
        // 0 doubles as the not-found result, so an entry whose own idx is 0 cannot be told apart
        // from no match.
        int idx = 0;

        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.week_type == week_type)
            {
                if (pair.Value.difficult == difficult)
                {
                    idx = pair.Key;
                    break;
                }
            }
        }

        return idx;
    }

    public List<Data> GetDataFromToday()
    {
        // DateTime.Today is the local date, so the weekday follows the device clock and time zone.
        return GetData(DateTime.Today.DayOfWeek);
    }

    public List<int> GetDataToIndexFromToday()
    {
        return GetDataToIndex(DateTime.Today.DayOfWeek);
    }
}

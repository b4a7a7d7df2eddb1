/*
 * Loads sub-guide steps from CSV, each with a group, the next group and a single CheckData
 * condition, and offers the same group-based queries as the main guide table. Rows are keyed by
 * idx, while IsContainsKey, GetGroupData and GetGroupFirstData all scan for a matching group.
 */
using JalroRio;
using System;
using System.Collections.Generic;

public class TableGuideSub : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public TableGuideSub() { }

    [Serializable]
    public class Data
    {
        public int              idx = 0;
        public int              group = 0;              //0은 가이드가 없는 상태
        public int              group_next = 0;         //다음 가이드 그룹. 0이면 종료.
        public Guide.CheckData  check_data = null;      //check
        public int              desc = 0;               //설명 멘트

        public Data(CSVLoader csvLoader, int nRows) { Read(csvLoader, nRows); }

        public void Read(CSVLoader csvLoader, int nRows)
        {
            // Column layout from the shared cursor: 0 idx, 1 group, 2 group_next, 3-5 check_data,
            // 6 desc.
            int nCols = 0;

            csvLoader.ReadValue(nCols++, nRows, 0, out idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out group);
            csvLoader.ReadValue(nCols++, nRows, 0, out group_next);

            // A fresh Data has no check_data yet, so one is created. A repeated Read reuses the
            // existing one.
            if (check_data == null)
                check_data = new Guide.CheckData(csvLoader, nRows, ref nCols);
            else
                check_data.Read(csvLoader, nRows, ref nCols);

            csvLoader.ReadValue(nCols++, nRows, 0, out desc);
        }
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            Data data = new Data(csvLoader, nRows);

            // A repeated idx makes Dictionary.Add throw.
            dict.Add(data.idx, data);
        }
    }

    public bool IsContainsKey(int group)
    {
        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (pair.Value.group == group)
                return true;
        }

        return false;
    }

    public Data[] GetGroupData(int group)
    {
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
        // When a group has several rows, the result depends on dictionary enumeration order. It is
        // null when none match.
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

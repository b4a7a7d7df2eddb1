/*
 * Loads color rows from CSV and groups them by group index, keeping each group's rows in file
 * order. Other tables such as TableClanMark use the group sizes. Colors are found by code, either
 * within a given group or within the first group in the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;


public class TableColor : JalroRio.TableBase
{
    /// <summary>
    /// Group index mapped to that group's rows in file order; a group exists only if at least one
    /// row names it.
    /// </summary>
    public Dictionary<int, List<Data>> dict = new Dictionary<int, List<Data>>();

    public class Data
    {
        int m_groupIdx;
        int m_code;
        string m_color;

        public int GroupIdx { get { return m_groupIdx; } }
        public int Code { get { return m_code; } }
        public string ColorValue { get { return m_color; } }


        public void UpdateData(JalroRio.CSVLoader csvLoader, int row)
        {
            int index = 0;
            csvLoader.ReadValue<int>(index++, row, 0, out m_groupIdx);
            csvLoader.ReadValue<int>(index++, row, 0, out m_code);
            csvLoader.ReadValue<string>(index++, row, string.Empty, out m_color);
        }
    }

    public TableColor()
    {
    }

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();

        for (int row = 0; row < csvLoader.Rows; row++)
        {
            Data data = new Data();
            data.UpdateData(csvLoader, row);

            // Creates the group list the first time a group index appears, so rows for one group
            // may be scattered through the file.
            if (!dict.ContainsKey(data.GroupIdx))
            {
                dict.Add(data.GroupIdx, new List<Data>());
            }

            dict[data.GroupIdx].Add(data);
        }
    }

    public byte GetColorCount(int groupIdx)
    {
        if (dict.ContainsKey(groupIdx))
        {
            // The cast to byte wraps above 255; a group of 300 rows would report 44.
            return (byte)dict[groupIdx].Count;
        }
        return 0;
    }

    public List<Data> GetColorList(int groupIdx)
    {
        if (dict.ContainsKey(groupIdx))
        {
            // Returns the stored list itself, so changes made by the caller change the table.
            return dict[groupIdx];
        }
        return null;
    }

    public string GetColorValue(int colorCode)
    {
        // Uses whichever group the dictionary enumerates first; Dictionary does not promise that
        // this is the lowest group index.
        List<int> keys = new List<int>(dict.Keys);
        if (keys.Count == 0)
        {
            return string.Empty;
        }
        return GetColorValue(keys[0], colorCode);
    }

    /// <summary>
    /// Linear scan within one group; if two rows share a code, the earlier row in the file wins. An
    /// unknown group or code gives an empty string.
    /// </summary>
    public string GetColorValue(int groupIdx, int colorCode)
    {
        if (dict.ContainsKey(groupIdx))
        {
            for (int i = 0; i < dict[groupIdx].Count; ++i)
            {
                if (dict[groupIdx][i].Code == colorCode)
                {
                    return dict[groupIdx][i].ColorValue;
                }
            }
        }
        return string.Empty;
    }

}

/*
 * Loads the fallback rewards for random composition. Each row pairs a minimum slot point with a
 * reward idx and is stored by idx. GetDataBySlotPoint picks the highest threshold that a given
 * slot point reaches, and GetMaxSlotPoint reports the top threshold.
 */
using System.Collections.Generic;
using System;

public class TableUnitComposeRandomFail : JalroRio.TableBase
{
    [Serializable]
    public class Data
    {
        private int idx;
        private int need_slot_point;
        private int reward_idx;

        public Data(JalroRio.CSVLoader csvLoader, int nRows)
        {
            Read(csvLoader, nRows);
        }

        public int Idx
        {
            get { return idx; }
        }

        public int NeedSlotPoint
        {
            get { return need_slot_point; }
        }

        public int RewardIdx
        {
            get { return reward_idx; }
        }

        public void Read(JalroRio.CSVLoader csvLoader, int nRows)
        {
            int nCols = 0;
            csvLoader.ReadValue(nCols++, nRows, 0, out this.idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out this.need_slot_point);
            csvLoader.ReadValue(nCols++, nRows, 0, out this.reward_idx);
        }
    }

    public Dictionary<int, TableUnitComposeRandomFail.Data> dict = new Dictionary<int, TableUnitComposeRandomFail.Data>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();

        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            TableUnitComposeRandomFail.Data d = new TableUnitComposeRandomFail.Data(csvLoader, nRows);
            dict.Add(d.Idx, d);
        }
    }

    public TableUnitComposeRandomFail.Data GetData(int idx)
    {
        if (dict.ContainsKey(idx) == false)
        {
            return null;
        }

        return dict[idx];
    }

    /// <summary>
    /// Returns the row with the largest NeedSlotPoint that does not exceed slot_point. With
    /// thresholds 0, 10 and 20, slot point 15 selects the 10 row, and a value below every threshold
    /// returns null. Because the comparison is strict, equal thresholds keep whichever row was
    /// enumerated first.
    /// </summary>
    public TableUnitComposeRandomFail.Data GetDataBySlotPoint(int slot_point)
    {
        var e = dict.GetEnumerator();
        TableUnitComposeRandomFail.Data data = null;
        while (e.MoveNext())
        {
            if(e.Current.Value.NeedSlotPoint <= slot_point)
            {
                if(data != null)
                {
                    if (data.NeedSlotPoint < e.Current.Value.NeedSlotPoint)
                    {
                        data = e.Current.Value;
                    }
                }
                else
                {
                    data = e.Current.Value;
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Starts from 0, so an empty table gives 0 and negative thresholds never raise the result.
    /// </summary>
    public int GetMaxSlotPoint()
    {
        var e = dict.GetEnumerator();
        int slot_point = 0;
        while (e.MoveNext())
        {
            slot_point = Math.Max(slot_point, e.Current.Value.NeedSlotPoint);
        }

        return slot_point;
    }
}

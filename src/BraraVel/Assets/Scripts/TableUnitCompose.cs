/*
 * Loads composition recipes from a CSV loader. Each row gives the resulting unit, a need_lime
 * amount and up to five material unit and count pairs, keyed by idx. GetData returns null for
 * unknown keys.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class TableUnitCompose : JalroRio.TableBase
{
    [Serializable]
    public class Data
    {
        public int idx;
        public int compose_unit_idx;
        public int need_lime;
        public int[] unit_idx = new int[5];
        public int[] unit_cnt = new int[5];
    }

    public Dictionary<int, TableUnitCompose.Data> dict = new Dictionary<int, TableUnitCompose.Data>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();
        
        int nCols;
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            nCols = 0;

            TableUnitCompose.Data d = new TableUnitCompose.Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out d.idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.compose_unit_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.need_lime);

            // The material columns are interleaved per slot: unit_idx[0], unit_cnt[0], unit_idx[1]
            // and so on. A row therefore spans 3 + 10 = 13 columns.
            for (int i = 0; i < 5; ++i)
            {
                csvLoader.ReadValue(nCols++, nRows, 0, out d.unit_idx[i]);
                csvLoader.ReadValue(nCols++, nRows, 0, out d.unit_cnt[i]);
            }

            dict.Add(d.idx, d);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public TableUnitCompose.Data GetData(int idx)
    {
        if (IsContainsKey(idx) == false)
        {
            return null;
        }

        return dict[idx];
    }
}

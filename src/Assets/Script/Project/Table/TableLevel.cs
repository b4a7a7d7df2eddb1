/*
 * Loads per-level requirements from CSV into a dictionary keyed by level, with four minion count
 * and gold pairs per level. Levels not in the table return null.
 */
using JalroRio;
using System.Collections.Generic;

public class TableLevel : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public class Data
    {
        public int level;
        public int avatar_need_exp;
        public int avatar_need_lime;
        public int vip_need_exp;
        public int[] minion_need_cnt = new int[4];
        public int[] minion_need_gold = new int[4];
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            int nCols = 0;

            Data data = new Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out data.level);
            csvLoader.ReadValue(nCols++, nRows, 0, out data.avatar_need_exp);
            csvLoader.ReadValue(nCols++, nRows, 0, out data.avatar_need_lime);
            // The pairs are interleaved in the file: i=0 reads columns 3 and 4, and i=3 reads 9
            // and 10. As a result, vip_need_exp comes from column 11 even though it is declared
            // earlier.
            for (int i = 0; i < 4; i++)
            {
                csvLoader.ReadValue(nCols++, nRows, 0, out data.minion_need_cnt[i]);
                csvLoader.ReadValue(nCols++, nRows, 0, out data.minion_need_gold[i]);
            }
            csvLoader.ReadValue(nCols++, nRows, 0, out data.vip_need_exp);

            dict.Add(data.level, data);
        }
    }

    public bool IsContainsKey(int level)
    {
        return dict.ContainsKey(level);
    }

    public Data GetData(int level)
    {
        if (!IsContainsKey(level))
            return null;

        return dict[level];
    }
}

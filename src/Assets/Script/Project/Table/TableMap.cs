/*
 * Loads map rows of idx, place and prefab from CSV into a dictionary keyed by idx. It answers
 * lookups by idx, with null for absent keys, and lists the distinct non-empty prefab names.
 */
using JalroRio;
using System.Collections.Generic;

public class TableMap : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public class Data
    {
        public int      idx = 0;
        public string   place = string.Empty;
        public string   prefab = string.Empty;
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            int nCols = 0;

            // A new Data is made for each row, so nothing from a previous Read survives the Clear.
            Data data = new Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out data.idx);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.place);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.prefab);

            // Dictionary.Add throws if two rows share an idx.
            dict.Add(data.idx, data);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public Data GetData(int idx)
    {
        if (!IsContainsKey(idx))
            return null;

        return dict[idx];
    }

    public string[] GetPrefabArray()
    {
        List<string> prefabList = new List<string>();

        // Duplicates are dropped by a linear Contains check, which keeps the first occurrence in
        // dictionary enumeration order.
        foreach (KeyValuePair<int, Data> pair in dict)
        {
            if (string.IsNullOrEmpty(pair.Value.prefab))
                continue;

            if (!prefabList.Contains(pair.Value.prefab))
                prefabList.Add(pair.Value.prefab);
        }

        return prefabList.ToArray();
    }
}

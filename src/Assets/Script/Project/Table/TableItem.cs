/*
 * Loads item rows from CSV into a dictionary keyed by idx, turning the name and description
 * columns into text through the string table. It can also list the distinct prefab names the items
 * use. TableDefineString must be obtainable from TableManager before Read runs.
 */
using JalroRio;
using System.Collections.Generic;

public class TableItem : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public class Data
    {
        public int      idx;
        public string   item_sub_type = string.Empty;
        public int      apply_cnt = 0;
        public string   name = null;
        public string   desc = null;
        public string   atlas = string.Empty;
        public string   sprite_name = string.Empty;
        public string   prefab = string.Empty;
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            int nCols = 0;
            int reading_value = 0;

            Data data = new Data();

            // Columns: 0 idx, 1 sub type, 2 apply count, 3 name id, 4 desc id, 5 atlas, 6 sprite,
            // 7 prefab.
            csvLoader.ReadValue(nCols++, nRows, 0, out data.idx);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.item_sub_type);
            csvLoader.ReadValue(nCols++, nRows, 0, out data.apply_cnt);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            // reading_value is reused for the name id and then the desc id. Each is resolved right
            // after its read, so the order of these lines matters.
            data.name = tableDefineString.GetValue(reading_value);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            data.desc = tableDefineString.GetValue(reading_value);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.atlas);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.sprite_name);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.prefab);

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

        foreach (KeyValuePair<int, Data> pair in dict)
        {
            // Empty prefabs are skipped and repeats are dropped, so two items sharing a prefab
            // yield one entry. List.Contains makes this quadratic in the item count.
            if (string.IsNullOrEmpty(pair.Value.prefab))
                continue;

            if(!prefabList.Contains(pair.Value.prefab))
                prefabList.Add(pair.Value.prefab);
        }

        return prefabList.ToArray();
    }
}

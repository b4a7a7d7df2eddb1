/*
 * Loads unit collection rows (idx, acquisition type, category, sub-category) from a CSV loader
 * into a dictionary keyed by idx. GetData returns null for unknown keys.
 */
using System.Collections.Generic;

public class TableUnitCollect : JalroRio.TableBase
{
    [System.Serializable]
    public class Data
    {
        public int idx;

        public Global.DEF_UNIT_GET_TYPE get_type;

        public int category;
        public int sub_category;
    }

    public Dictionary<int, TableUnitCollect.Data> dict = new Dictionary<int, TableUnitCollect.Data>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();

        TableDefineString tableString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

        int nCols;
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            nCols = 0;

            TableUnitCollect.Data d = new TableUnitCollect.Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out d.idx);

            string get_type;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out get_type);
            // The get_type cell is a name looked up in TableDefineConst and cast to
            // DEF_UNIT_GET_TYPE.
            d.get_type = (Global.DEF_UNIT_GET_TYPE)tableConst.GetValue(get_type);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.category);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.sub_category);

            // Dictionary.Add throws on a duplicate idx, which stops the load at that row.
            dict.Add(d.idx, d);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public TableUnitCollect.Data GetData(int idx)
    {
        if (IsContainsKey(idx) == false)
        {
            return null;
        }

        return dict[idx];
    }
}

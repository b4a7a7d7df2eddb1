/*
 * Loads expert skill rows from CSV into a dictionary keyed by idx. Most numbers and the battle
 * type are stored as anti-cheat obscured values, and the description is resolved through the
 * string table. Read needs TableManager to supply TableDefineString, and lookups by idx go through
 * IsContainsKey, so absent keys yield null.
 */
using JalroRio;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class TableExpertSkill : TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public class Data
    {
        public ObscuredInt              idx;
        public Global.MINION_ATTR_TYPE  experttype;
        public ObscuredString           battletype;
        public ObscuredInt              typechance;
        
        public int                      rarity;
        public ObscuredInt              raritychance;

        public ObscuredInt              val1min;
        public ObscuredInt              val1max;

        public ObscuredInt              val2min;
        public ObscuredInt              val2max;

        /// <summary>
        /// Holds the resolved description text, not the numeric index that the column stores.
        /// </summary>
        public string                   desc_idx;

        public string                   effect;
    }

    public override void Read(CSVLoader csvLoader)
    {
        dict.Clear();

        TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();

        for (int nRows = 0; nRows < csvLoader.Rows; nRows++)
        {
            int nCols = 0;
            int reading_value = 0;
            string reading_string;

            Data data = new Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            // ObscuredInt is assigned from a plain int through the library's implicit conversion,
            // and the same pattern repeats for each obscured field.
            data.idx = reading_value;

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out reading_string);
            // There is no fallback here: a blank or unknown type name makes Enum.Parse throw and
            // aborts the whole Read.
            data.experttype = (Global.MINION_ATTR_TYPE)System.Enum.Parse(typeof(Global.MINION_ATTR_TYPE), reading_string);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out reading_string);
            data.battletype = reading_string;

            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            data.typechance = reading_value;

            csvLoader.ReadValue(nCols++, nRows, 0, out data.rarity);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_value);
            data.raritychance = reading_value;

            int reading_val1min, reading_val1max, reading_val2min, reading_val2max;
            // Columns 6 to 9 are read in this order: val1 min, val1 max, val2 min, val2 max.
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_val1min);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_val1max);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_val2min);
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_val2max);
            data.val1min = reading_val1min;
            data.val1max = reading_val1max;

            data.val2min = reading_val2min;
            data.val2max = reading_val2max;

            int reading_desc = 0;
            csvLoader.ReadValue(nCols++, nRows, 0, out reading_desc);
            data.desc_idx = tableDefineString.GetValue(reading_desc);
            
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out data.effect);

            // A duplicate idx throws from Dictionary.Add.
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
}

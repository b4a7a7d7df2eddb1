/*
 * Maps string keys to integer constants from CSV. Each row's description key is resolved through
 * TableDefineString while the row is read. Because of that, TableDefineString must be read first,
 * or every description comes out empty. Unknown keys give 0 or an empty string.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TableDefineConst : JalroRio.TableBase {

    public class Data
    {
        public int data;
        public string desc;
    }

    public Dictionary<string, Data> dict = new Dictionary<string, Data>();

    public TableDefineConst() {
    }

    public override void Read(JalroRio.CSVLoader csvLoader) {
        dict.Clear();

		// Fetched once before the loop and used for every row's description.
		TableDefineString defineString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();

		string key;
        for (int row = 0; row < csvLoader.Rows; row++) {
            Data data = new Data();
			int index = 0;

            csvLoader.ReadValue<string>(index++, row, string.Empty, out key);
            csvLoader.ReadValue<int>(index++, row, 0, out data.data);
			string desc_key;
			csvLoader.ReadValue<string>(index++, row, string.Empty, out desc_key);
			// Stores the resolved text, not the key, so later changes to TableDefineString do not
			// reach it.
			data.desc = defineString.GetValue(desc_key);
			
			// A repeated key makes Add throw.
			dict.Add(key, data);
        }
    }

    public bool IsContainsKey(string key) {
        return dict.ContainsKey(key);
    }

	public int GetValue(string key) {
		// A missing key returns 0, the same as a constant whose value is 0.
		if (!IsContainsKey(key))
			return 0;

		return dict[key].data;
	}

	public string GetDesc(string key) {
		if (!IsContainsKey(key))
			return string.Empty;
		
		return dict[key].desc;
	}

}

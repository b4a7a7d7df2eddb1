/*
 * Reads collection definitions from CSV into a dictionary keyed by each row's idx. A row lists
 * unit indices and a buff given by target, target index, type, a flat value and a percent value.
 * Text ids for name and description are kept as ints. GetData returns null for unknown ids, and
 * GetDataKeys hands out a copy of the id set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class TableCollection : JalroRio.TableBase {

    /// <summary>
    /// One collection row. value and value_pct are ObscuredInt, so they are filled by converting
    /// from plain ints.
    /// </summary>
    public class Data {
        public int idx;

        public List<int> unit_idx;

        public Global.COLLECTIONTARGET buff_target;

		public int buff_target_idx;

        public Global.COLLECTIONTYPE buff_type;

        public ObscuredInt value;

        public ObscuredInt value_pct;

        public int name_idx;

        public int desc_idx;
    }

    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public TableCollection() {
    }

    public override void Read(JalroRio.CSVLoader csvLoader) {
        // Clearing first makes a second Read replace the table rather than merge into it.
        dict.Clear();

		int index = 0;
        int value;
        int value_pct;

        for (int row = 0; row < csvLoader.Rows; row++)
        {
			index = 0;

            Data data = new Data();
            csvLoader.ReadValue(index++, row, 0, out data.idx);
            {
				// Up to seven unit indices share one column. unit_idx gets one entry per element
				// of buf, zeros included, so callers see the unused slots; it stays null only if
				// the loader leaves buf null.
				int[] buf = new int[7];
				csvLoader.ReadValue(index++, row, 0, ref buf);
				if(buf != null)
				{
					data.unit_idx = new List<int>();
					for(int i = 0; i < buf.Length; ++i)
						data.unit_idx.Add(buf[i]);
				}
            }
			{
				string strTarget = string.Empty;
				csvLoader.ReadValue(index++, row, string.Empty, out strTarget);
				// Enum.Parse throws when the cell text is not a member name of the enum, which
				// stops the whole Read.
				data.buff_target = (Global.COLLECTIONTARGET)System.Enum.Parse(typeof(Global.COLLECTIONTARGET), strTarget);
			}
			csvLoader.ReadValue(index++, row, 0, out data.buff_target_idx);
			{
				string strType = string.Empty;
				csvLoader.ReadValue(index++, row, string.Empty, out strType);
				data.buff_type = (Global.COLLECTIONTYPE)System.Enum.Parse(typeof(Global.COLLECTIONTYPE), strType);
			}
            // ReadValue writes plain ints, so the two values pass through locals and convert to
            // ObscuredInt when assigned.
            csvLoader.ReadValue(index++, row, 0, out value);
            csvLoader.ReadValue(index++, row, 0, out value_pct);
            data.value = value;
            data.value_pct = value_pct;
            csvLoader.ReadValue(index++, row, 0, out data.name_idx);
            csvLoader.ReadValue(index++, row, 0, out data.desc_idx);

            // A repeated idx makes Add throw.
            dict.Add(data.idx, data);
        }
    }

    public bool IsContainsKey(int idx) {
        return dict.ContainsKey(idx);
    }

	public Data GetData(int idx) {
		if (!IsContainsKey(idx))
			return null;

		return dict[idx];
	}

    public List<int> GetDataKeys() {
        // A new list, so changing it does not change the table.
        List<int> list = new List<int>(dict.Keys);
        return list;
    }
}

/*
 * Loads condition definitions from CSV, keyed by idx, each holding a name, sub type, target type
 * and base values. Beside the value, percent value and time there are increase values, and the
 * tick is also stored. GetBulletConditionData and GetSkillConditionData each build a new
 * ConditionData from a stored row plus a caller-supplied level. Both return null for an unknown
 * idx.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TableConditionList : JalroRio.TableBase {

    /// <summary>
    /// One condition row. Its numeric fields are ObscuredInt and are filled by converting from
    /// plain ints.
    /// </summary>
    public class Data {
        public int idx;

		public string conditionName;

		public string conditionSubType;

		public string conditionTargetType;

        public ObscuredInt value;

        public ObscuredInt value_increase;

        public ObscuredInt value_pct;

        public ObscuredInt value_pct_increase;

		public ObscuredInt time;

		public ObscuredInt time_increase;

        public ObscuredInt tick;
    }

    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public TableConditionList() {
    }

    public override void Read(JalroRio.CSVLoader csvLoader) {
        // Clearing first makes a second Read replace the table rather than merge into it.
        dict.Clear();

		int index = 0;
		int value;
		int value_increase;
		int value_pct;
		int value_pct_increase;
		int time;
		int time_increase;
        int tick;

        for (int row = 0; row < csvLoader.Rows; row++)
        {
			index = 0;

			Data data = new Data();

			// Column order is idx, name, sub type, target type, value, value increase, percent,
			// percent increase, time, time increase, tick.
			csvLoader.ReadValue(index++, row, 0, out data.idx);
			csvLoader.ReadValue(index++, row, string.Empty, out data.conditionName);
			csvLoader.ReadValue(index++, row, string.Empty, out data.conditionSubType);
			csvLoader.ReadValue(index++, row, string.Empty, out data.conditionTargetType);
			// ReadValue writes plain ints, so each number goes through a local before it is stored
			// as ObscuredInt.
			csvLoader.ReadValue(index++, row, 0, out value);
            data.value = value;
			csvLoader.ReadValue(index++, row, 0, out value_increase);
			data.value_increase = value_increase;
			csvLoader.ReadValue(index++, row, 0, out value_pct);
			data.value_pct = value_pct;
			csvLoader.ReadValue(index++, row, 0, out value_pct_increase);
			data.value_pct_increase = value_pct_increase;
			csvLoader.ReadValue(index++, row, 0, out time);
			data.time = time;
			csvLoader.ReadValue(index++, row, 0, out time_increase);
			data.time_increase = time_increase;
			csvLoader.ReadValue(index++, row, 0, out tick);
			data.tick = tick;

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

	/// <summary>
	/// Each call builds a new ConditionData from the stored row and the given level, and returns
	/// null when the idx is unknown.
	/// </summary>
	public BulletConditionBase.ConditionData GetBulletConditionData(int idx, int level)
	{
        if (!IsContainsKey(idx))
            return null;

        Data data = dict[idx];
        return new BulletConditionBase.ConditionData(data.conditionName,
            data.conditionSubType,
            data.conditionTargetType,
            data.value,
            data.value_increase,
            data.value_pct,
            data.value_pct_increase,
            data.time,
            data.time_increase,
            data.tick, 
            level);
	}

	/// <summary>
	/// Same as GetBulletConditionData, but builds the skill form of ConditionData from the same
	/// row.
	/// </summary>
	public SkillConditionBase.ConditionData GetSkillConditionData(int idx, int level)
	{
        if (!IsContainsKey(idx))
            return null;

        Data data = dict[idx];
        return new SkillConditionBase.ConditionData(data.conditionName,
            data.conditionSubType,
            data.conditionTargetType,
            data.value,
            data.value_increase,
            data.value_pct,
            data.value_pct_increase,
            data.time,
            data.time_increase,
            data.tick, 
            level);
	}

    /// <summary>
    /// Nothing is ever added to the list, so this always returns an empty array.
    /// </summary>
    public string[] GetPrefabArray()
    {
        List<string> list = new List<string> ();

        return list.ToArray ();
    }

}

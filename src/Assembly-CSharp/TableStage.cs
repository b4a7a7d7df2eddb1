/*
 * Loads stage rows, resolving the type column through TableDefineString's sibling TableDefineConst
 * and the name and description keys through TableDefineString. Both tables must therefore be
 * loaded in TableManager before this Read runs. Each stage is stored by idx in dict and also
 * appended to its act's list in dicActStageList, which GetData(act, stageNum) and GetDataList
 * search. last_idx tracks the highest idx seen. Star times stay in the CSV's integer units until
 * read through the getStar properties.
 */
using UnityEngine;

using System.Collections.Generic;

using JalroRio;

public class TableStage : TableBase
{
	public class Data
	{
		public int idx;
		public byte	stage_type;
		public int act_idx;
		public int stage_num;
		public int need_wing;
		public int need_wing_sweep;
		public int star1_time;
		public int star2_time;
		public int star3_time;
		public int play_time;
		public int avatar_exp;

		public int reward_gold;
		public int reward_lime;
		public int reward_idx;

		public int next_stage_idx;

		public string name;
		public string desc;

		public string place;

		public string atlas;
		public string sprite_name;
		public string prefab;

		public Data()
		{
		}

		/// <summary>
		/// Scaled by 0.001, so a stored 45000 reads as 45.0.
		/// </summary>
		public float getStar1Time { get { return this.star1_time * 0.001f; } }
		public float getStar2Time { get { return this.star2_time * 0.001f; } }
		public float getStar3Time { get { return this.star3_time * 0.001f; } }
	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	/// <summary>
	/// Holds stages per act in CSV row order; GetDataList hands these same lists to callers.
	/// </summary>
	Dictionary<int, List<Data>> dicActStageList = new Dictionary<int, List<Data>>();

	// 가장 마지막에 있는 스테이지의 인덱스.
	int last_idx = 1;
	/// <summary>
	/// last_idx starts at 1, so this reports 1 for an empty table or when every idx is lower.
	/// </summary>
	public int LastStageIdx
	{
		get { return last_idx; }
	}

	/// <summary>
	/// Constructor
	/// </summary>
	public TableStage()
		: base()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		// dicActStageList and last_idx are not reset here, only dict.
		this.dict.Clear();

		TableDefineString table_defineString = TableManager.Instance.Get<TableDefineString>();
		TableDefineConst table_defineConst = TableManager.Instance.Get<TableDefineConst>();
		
		
		for (int i = 0; i < csvLoader.Rows; ++i)
		{
			// Columns are read by a fixed order, so inserting a CSV column shifts every field
			// after it.
			int nCols = 0;
			string nName = string.Empty;
			string nDesc = string.Empty;
			string nType = string.Empty;
			
			Data data = new Data();

			csvLoader.ReadValue(nCols++, i, 0, out data.idx);

			csvLoader.ReadValue(nCols++, i, string.Empty, out nType);
			// The cast to byte keeps only the low eight bits of the const value; for example, 257
			// becomes 1.
			data.stage_type = (byte)table_defineConst.GetValue(nType);

			csvLoader.ReadValue(nCols++, i, 0, out data.act_idx);
			csvLoader.ReadValue(nCols++, i, 0, out data.stage_num);

			csvLoader.ReadValue(nCols++, i, 0, out data.need_wing);
			csvLoader.ReadValue(nCols++, i, 0, out data.need_wing_sweep);
			csvLoader.ReadValue(nCols++, i, 0, out data.star1_time);
			csvLoader.ReadValue(nCols++, i, 0, out data.star2_time);
			csvLoader.ReadValue(nCols++, i, 0, out data.star3_time);

			csvLoader.ReadValue(nCols++, i, 0, out data.play_time);

			csvLoader.ReadValue(nCols++, i, 0, out data.reward_gold);
			csvLoader.ReadValue(nCols++, i, 0, out data.reward_lime);
			csvLoader.ReadValue(nCols++, i, 0, out data.reward_idx);

			csvLoader.ReadValue(nCols++, i, 0, out data.next_stage_idx);

			csvLoader.ReadValue(nCols++, i, string.Empty, out nName);
			data.name = table_defineString.GetValue(nName);
			csvLoader.ReadValue(nCols++, i, string.Empty, out nDesc);
			data.desc = table_defineString.GetValue(nDesc);

			csvLoader.ReadValue(nCols++, i, string.Empty, out data.place);

			csvLoader.ReadValue(nCols++, i, string.Empty, out data.atlas);
			csvLoader.ReadValue(nCols++, i, string.Empty, out data.sprite_name);
			csvLoader.ReadValue(nCols++, i, string.Empty, out data.prefab);

			// Add throws on a duplicate idx.
			this.dict.Add(data.idx, data);
			last_idx = Mathf.Max(last_idx, data.idx);

			if (!dicActStageList.ContainsKey(data.act_idx))
			{
				List<Data> list = new List<Data>();
				list.Add(data);

				dicActStageList.Add(data.act_idx, list);
			}
			else
			{
				dicActStageList[data.act_idx].Add(data);
			}
		}
	}

	public bool IsContainsKey(int idx)
	{
		return this.dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if (false == this.IsContainsKey(idx)) return null;
		
		return dict[idx];
	}

	public Data GetData(int actIdx, int stageNum)
	{
		if (dicActStageList.ContainsKey(actIdx))
		{
			List<Data> list = dicActStageList[actIdx];
			Data data = null;
			// The first stage in the act's list with a matching number wins; the result is null if
			// none matches or the act is unknown.
			for (int i = 0; i < list.Count; ++i)
			{
				if(list[i].stage_num == stageNum)
				{
					data = list[i];
					break;
				}
			}

			return data;
		}
		else
		{
			return null;
		}
	}

	public List<Data> GetDataList(int actIdx)
	{
		if (dicActStageList.ContainsKey(actIdx))
		{
			// Returns the stored list itself, so a caller's changes alter the table; the result is
			// null when the act has no stages.
			return dicActStageList[actIdx];
		}

		return null;
	}

	// 스테이지 숫자만 따로 반환합니다.
	public int GetStageCount()
	{
		return dict.Count;
	}

	public string[] GetPrefabArray()
	{
		List<string> list = new List<string>();
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			KeyValuePair<int, Data> pair = ie.Current;
			// Empty prefab names are skipped, and each name is added once, in first-seen order.
			if (string.IsNullOrEmpty(pair.Value.prefab)) continue;
			if (list.Contains(ie.Current.Value.prefab) == false)
			{
				list.Add(ie.Current.Value.prefab);
			}
		}
		return list.ToArray();
	}
}

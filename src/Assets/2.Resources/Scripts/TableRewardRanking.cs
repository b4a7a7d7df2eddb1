/*
 * Loads ranking reward rows grouped by group_idx, so each key maps to a list of Data in CSV order,
 * one per row. Constant names for the reward type and the two item types go through
 * TableDefineConst and are stored as bytes. GetData hands back a fresh list that holds the same
 * Data objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;

public class TableRewardRanking : TableBase 
{
	public class Data
	{
		public int					group_idx;

		public byte					reward_type;

		public int					ranking_min;
		public int					ranking_max;

		public byte					item_type_1;
		public int					item_idx_1;
		public int					item_cnt_1;

		public byte					item_type_2;
		public int					item_idx_2;
		public int					item_cnt_2;
	}

	/// <summary>
	/// Each group's list keeps rows in CSV order; the first row of a new group creates its list.
	/// </summary>
	public Dictionary<int, List<Data>> dict = new Dictionary<int, List<Data>>(2);

	public TableRewardRanking()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

		int nIndex;
		int nRow;

		int tempVal;

		string tempString;

		for (nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			nIndex = 0;
			Data data = null;
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			if(dict.ContainsKey(tempVal).Equals(false))
			{
				dict.Add(tempVal, new List<Data>(2));
			}

			data = new Data();
			// The Data is added to its group before its fields are read, and the fields are filled
			// in on the same object afterward.
			dict[tempVal].Add(data);
			data.group_idx = tempVal;
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			// The constant value is narrowed to a byte, so only its low 8 bits are kept; the two
			// item types below are narrowed the same way.
			data.reward_type = (byte)tableDefineConst.GetValue(tempString);	

			csvLoader.ReadValue(nIndex++, nRow, 0, out data.ranking_min);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.ranking_max);

			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.item_type_1 = (byte)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.item_idx_1);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.item_cnt_1);
			
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.item_type_2 = (byte)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.item_idx_2);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.item_cnt_2);
		}		
	}
	
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	/// <summary>
	/// Returns null for an unknown group, otherwise a new list holding the same Data objects.
	/// Adding items to or removing them from the result leaves dict unchanged, but editing a Data
	/// changes the stored row.
	/// </summary>
	public List<Data> GetData(int idx)
	{
		if (!IsContainsKey(idx))
		{
			return null;
		}

		List<Data> result = new List<Data>(2);
		for(int i = 0; i < dict[idx].Count; ++i)
		{
			result.Add(dict[idx][i]);
		}

		return result;
	}
}

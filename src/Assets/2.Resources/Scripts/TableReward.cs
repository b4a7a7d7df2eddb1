/*
 * Loads reward definitions in which several CSV rows may share one idx and together build one
 * Data. Each row carries up to five item groups. They are appended to parallel lists, so index i
 * in item_type, item_idx, chance, cnt_min and cnt_max describes one entry.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

public class TableReward : TableBase 
{
	/// <summary>
	/// The five lists always grow together, so they keep equal length.
	/// </summary>
	public class Data
	{
		public int				idx;

		public byte				chance_type;
		public int				loop_cnt;

		public List<Global.EDEF_ITEM_TYPE>	item_type = new List<Global.EDEF_ITEM_TYPE>();		//획득 아이템
		public List<int>					item_idx = new List<int>();
		public List<int>					chance = new List<int>();
		public List<int>					cnt_min = new List<int>();
		public List<int>					cnt_max = new List<int>();
	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	public TableReward()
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
			// For a repeated idx, the existing Data is reused and nIndex is advanced by 2 to skip
			// the chance type and loop count columns, so only the first row's values count.
			if(dict.ContainsKey(tempVal))
			{
				data = dict[tempVal];
				nIndex += 2;
			}
			else
			{
				data = new Data();
				data.idx = tempVal;
				dict.Add(data.idx, data);

				csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
				data.chance_type = (byte)tableDefineConst.GetValue(tempString);
				csvLoader.ReadValue(nIndex++, nRow, 0, out data.loop_cnt);
			}

			// Reads up to five groups of five columns each. All five columns of a group are read
			// before the type check, and the first NONE type ends the row. Example: a row for idx
			// 100 with three items then NONE, followed by another idx 100 row with two items,
			// leaves five entries in each list.
			for(int c = 0; c < 5; ++c)
			{
				csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
				Global.EDEF_ITEM_TYPE item_type = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
				int item_idx;
				int chance;
				int cnt_min;
				int cnt_max;
				csvLoader.ReadValue(nIndex++, nRow, 0, out item_idx);
				csvLoader.ReadValue(nIndex++, nRow, 0, out chance);
				csvLoader.ReadValue(nIndex++, nRow, 0, out cnt_min);
				csvLoader.ReadValue(nIndex++, nRow, 0, out cnt_max);		
				if(item_type == Global.EDEF_ITEM_TYPE.NONE)
					break;

				data.item_type.Add(item_type);
				data.item_idx.Add(item_idx);
				data.chance.Add(chance);
				data.cnt_min.Add(cnt_min);
				data.cnt_max.Add(cnt_max);
			}				
		}		
	}
	
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if (!IsContainsKey(idx))
		{
			return null;
		}

		return dict[idx];
	}
}

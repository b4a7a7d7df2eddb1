/*
 * Loads act rows, each holding an idx, four star reward tiers, and a name and description looked
 * up from numeric keys. Each tier reads a needed star count, then hands the shared column counter
 * to ItemData, so the tiers occupy consecutive column blocks. Data and StarData refresh existing
 * objects when read again instead of replacing them.
 */
using System.Collections.Generic;

using UnityEngine;

using JalroRio;

public class TableStageAct : TableBase
{
	public const byte kRewardCount = 4;

	public class Data
	{
		public class StarData
		{
			public int need_star;

			public ItemData item_data;

			// Constructor
			public StarData(CSVLoader csvLoader, int nRows, ref int nCols)
			{
				this.UpdateData(csvLoader, nRows, ref nCols);
			}

			// method
			public void UpdateData(CSVLoader csvLoader, int nRows, ref int nCols)
			{
				csvLoader.ReadValue(nCols++, nRows, 0, out this.need_star);
				
				if (this.item_data == null) this.item_data = new ItemData(csvLoader, nRows, ref nCols);
				else this.item_data.UpdateData(csvLoader, nRows, ref nCols);
			}
		}

		public int idx;
		public StarData[] star_data;
		
		public string name;
		public string desc;
		
		// Constructor
		public Data(CSVLoader csvLoader, int nRows)
		{
			this.UpdateData(csvLoader, nRows);
		}

		// method
		public void UpdateData(CSVLoader csvLoader, int nRows)
		{
			int nCols = 0;

			csvLoader.ReadValue(nCols++, nRows, 0, out this.idx);

			// The tier array is allocated once, and each of the four slots is reused on later
			// reads.
			if (this.star_data == null) this.star_data = new StarData[4];
			for (int i = 0; i < 4; ++i)
			{
				if (this.star_data[i] == null) this.star_data[i] = new StarData(csvLoader, nRows, ref nCols);
				else this.star_data[i].UpdateData(csvLoader, nRows, ref nCols);
			}

			int temp = 0;

			// The name and description cells are numeric string keys resolved by
			// GlobalFunction.GetString, placed after all four tiers.
			csvLoader.ReadValue(nCols++, nRows, 0, out temp);
			this.name = GlobalFunction.GetString(temp);

			temp = 0;
			csvLoader.ReadValue(nCols++, nRows, 0, out temp);
			this.desc = GlobalFunction.GetString(temp);
		}
	}


	// public
	public Dictionary<int, TableStageAct.Data> dict = new Dictionary<int, TableStageAct.Data>();

	
	// Constructor
	public TableStageAct()
		: base()
	{
	}
	
	// method
	public override void Read(CSVLoader csvLoader)
	{
		this.dict.Clear();

		for (int i = 0; i < csvLoader.Rows; ++i)
		{
			TableStageAct.Data data = new TableStageAct.Data(csvLoader, i);
			// Add throws on a duplicate idx.
			this.dict.Add(data.idx, data);
		}
	}

	public bool IsContainsKey(int idx)
	{
		return this.dict.ContainsKey(idx);
	}

	public TableStageAct.Data GetData(int idx)
	{
		if (false == this.IsContainsKey(idx)) return null;
		
		return dict[idx];
	}

	public int MaxActIndex()
	{
		// Starting at 1 means an empty table, or one with all keys below 1, returns 1; otherwise
		// the largest key wins, so keys 1, 3, 2 give 3.
		int max = 1;

		var it = this.dict.Keys.GetEnumerator();

		while (it.MoveNext())
		{
			if (it.Current > max)
				max = it.Current;
		}

		return max;
	}
}

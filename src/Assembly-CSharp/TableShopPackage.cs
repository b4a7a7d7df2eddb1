/*
 * Loads shop package rows from a CSV into a dictionary keyed by each row's first column. Several
 * rows can share one package index, and those rows are found again by a linear scan over every
 * entry. Read builds one Data per row. Each Data reads its fixed columns in order, then hands the
 * running column counter to ItemData for the reward fields.
 */
using System.Collections.Generic;

using JalroRio;

public class TableShopPackage : TableBase
{
	[System.Serializable]
	public class Data
	{
		// Properties
		private int idx;

		private int package_idx;

		private Global.EDEF_ITEM_TYPE need_type;

		private int need_idx;

		private int need_level;

		private int step;

		private ItemData reward;

		public int IDX { get { return this.idx; } }

		public int Package_IDX { get { return this.package_idx; } }

		public Global.EDEF_ITEM_TYPE Need_Type { get { return this.need_type; } }

		public int Need_IDX { get { return this.need_idx; } }

		public int Need_Level { get { return this.need_level; } }

		public int Step { get { return this.step; } }

		public ItemData Reward { get { return this.reward; } }

		// Constructor
		public Data(CSVLoader csvLoader, int nRows)
		{
			// Read can also be called again on an existing Data; it then refreshes the reward
			// object in place instead of allocating a new one.
			this.Read(csvLoader, nRows);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows)
		{
			int nCols = 0;
			string need_type_value = string.Empty;

			csvLoader.ReadValue(nCols++, nRows, 0, out this.idx);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.package_idx);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out need_type_value);
			// An empty need-type cell maps to UNKNOWN; any other text is turned into an enum value
			// through GlobalFunction.GetConstValue.
			if (string.IsNullOrEmpty(need_type_value) == true) this.need_type = Global.EDEF_ITEM_TYPE.UNKNOWN;
			else this.need_type = (Global.EDEF_ITEM_TYPE)GlobalFunction.GetConstValue(need_type_value);

			csvLoader.ReadValue(nCols++, nRows, 0, out this.need_idx);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.need_level);
			
			// Step is the last fixed column. nCols is then passed by ref, so the reward starts at
			// the next column and advances the count itself.
			csvLoader.ReadValue(nCols++, nRows, 0, out this.step);

			// 보상데이터
			if (this.reward == null) this.reward = new ItemData(csvLoader, nRows, ref nCols);
			else this.reward.UpdateData(csvLoader, nRows, ref nCols);
		}
	}

	
	// public
	public Dictionary<int, TableShopPackage.Data> dict = new Dictionary<int, TableShopPackage.Data>();

	
	// Constructor
	public TableShopPackage() : base()
	{
	}

	// method
	public override void Read(CSVLoader csvLoader)
	{
		// Clearing first lets the table be read again without keeping rows from an earlier load.
		this.dict.Clear();

		for (int i = 0; i < csvLoader.Rows; ++i)
		{
			TableShopPackage.Data data = new TableShopPackage.Data(csvLoader, i);
			// Dictionary.Add throws on a duplicate IDX, so every row needs a distinct first
			// column.
			this.dict.Add(data.IDX, data);
		}
	}

	/// <summary>
	/// Returns true at the first row with this package index; the cost grows with the whole table.
	/// </summary>
	public bool IsContainsPackage(int package_idx)
	{
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			if (ie.Current.Value.Package_IDX == package_idx) return true;
		}

		return false;
	}

	public TableShopPackage.Data[] GetPackageData(int package_idx)
	{
		List<TableShopPackage.Data> list = new List<TableShopPackage.Data>(2);
		
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			var pair = ie.Current;
			// Rows come back in dictionary enumeration order; an unknown package gives an empty
			// array, not null.
			if (pair.Value.Package_IDX == package_idx) list.Add(ie.Current.Value);
		}

		return list.ToArray();
	}
}

/*
 * Loads shop items into a dictionary keyed by idx. For rows with a Google product id, it also
 * builds a reverse map from that id to idx. Each Data parses its own row in its constructor, and
 * its name and desc properties look up text by index on every read. The lookup methods fetch a
 * product by idx, resolve a Google product id to an idx, or gather products by item type.
 */
using UnityEngine;
using System.Collections.Generic;
using WebSocketSharp;
using JalroRio;

public class TableShop : TableBase 
{
	public class Data
	{		
		public int										idx;
		public int										shop_type;
		public int										category;
		public Global.EDEF_SHOP_SALE_TYPE				sale_type;
		public Global.EDEF_ITEM_TYPE					item_type;
		public int										table_idx;
		public string									pid_google;
		public string									pid_apple;
		public string									pid_etc;
		public string									etc_const_1;
		public int										etc_num_1;
		public string									etc_const_2;
		public int										etc_num_2;
		public int										name_idx;
		public int										desc_idx;
		public string									atlas;
		public string									sprite_name;
		public string									tracking;

		/// <summary>
		/// Columns are read in order through nIndex. Sale type comes in as an int and is cast; item
		/// type comes in as a constant name passed to GlobalFunction.GetConstValue.
		/// </summary>
		public Data(CSVLoader csvLoader, int nRow)
		{
			int nIndex = 0;

			int	temp_int = 0;
			string temp_string = string.Empty;

			csvLoader.ReadValue(nIndex++, nRow, 0, out idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out shop_type);
			csvLoader.ReadValue(nIndex++, nRow, 0, out category);
			csvLoader.ReadValue(nIndex++, nRow, 0, out temp_int);
			this.sale_type = (Global.EDEF_SHOP_SALE_TYPE)temp_int;
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out temp_string);
			this.item_type = (Global.EDEF_ITEM_TYPE) GlobalFunction.GetConstValue(temp_string);
			csvLoader.ReadValue(nIndex++, nRow, 0, out table_idx);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out pid_google);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out pid_apple);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out pid_etc);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out etc_const_1);
			csvLoader.ReadValue(nIndex++, nRow, 0, out etc_num_1);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out etc_const_2);
			csvLoader.ReadValue(nIndex++, nRow, 0, out etc_num_2);			
			csvLoader.ReadValue(nIndex++, nRow, 0, out name_idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out desc_idx);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out atlas);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out sprite_name);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tracking);
		}


		#region GetString
		public string name
		{
			get { return GlobalFunction.GetString(this.name_idx); }
		}

		public string desc
		{
			get { return GlobalFunction.GetString(this.desc_idx); }
		}
		#endregion
	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
    /// <summary>
    /// Maps a Google product id to a shop idx; Read fills it only for rows with a non-empty
    /// pid_google.
    /// </summary>
    public Dictionary<string, int> dicGooglepidFromIdx = new Dictionary<string, int>();

	public TableShop() {}

	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		for (int nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			Data data = new Data(csvLoader, nRow);		
			// Dictionary.Add throws on a repeated idx.
			dict.Add(data.idx, data);

			// Rows without a Google product id stay out of the reverse map. When two rows share
			// one id, the later row's idx replaces the earlier one.
			if (!WebSocketSharp.Ext.IsNullOrEmpty(data.pid_google))
			{
				if (!dicGooglepidFromIdx.ContainsKey(data.pid_google))
				{
					dicGooglepidFromIdx.Add(data.pid_google, data.idx );
				}
				else
				{
					dicGooglepidFromIdx[data.pid_google] = data.idx;
				}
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

    /// <summary>
    /// Maps a Google product id to its shop idx, returning -1 when the id is not in the map.
    /// </summary>
    public int GetGooglePidFromIdx(string pid)
    {
        if (dicGooglepidFromIdx.ContainsKey(pid))
            return dicGooglepidFromIdx[pid];
        else
            return -1;
    }

	/// <summary>
	/// Collects every product whose item_type matches, in dictionary enumeration order; returns an
	/// empty array when none match.
	/// </summary>
	public Data[] GetDataByItemType(Global.EDEF_ITEM_TYPE item_type)
	{
		List<Data> list = new List<Data>();
		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while(iter.MoveNext())
		{
			if(iter.Current.Value.item_type == item_type)
			{
				list.Add(iter.Current.Value);
			}
		}
		return list.ToArray();
	}
}

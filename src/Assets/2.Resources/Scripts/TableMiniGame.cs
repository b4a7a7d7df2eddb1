/*
 * Loads the mini-game CSV into a dictionary keyed by idx, with one Data per row. It also keeps a
 * list of the distinct need_bldg_idx values in the order they first appear. Read turns the game
 * type name into Global.MiniGameType with Enum.Parse, item-type names into Global.EDEF_ITEM_TYPE
 * through TableDefineConst, and text keys into strings through TableDefineString. Both helper
 * tables are fetched from TableManager at the start of Read, so they need to be loaded first. The
 * query methods look up a row by idx, filter rows by building, pick a building by position, or
 * gather the distinct prefab names.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

public class TableMiniGame : TableBase 
{
	/// <summary>
	/// One CSV row: the building and level it needs, game settings, a goal count plus an own and a
	/// friend reward for each of three star tiers, display text already resolved to strings, and
	/// art references.
	/// </summary>
	public class Data
	{
		public int							idx;
		public int 							need_bldg_idx;
		public byte							need_bldg_level;
		public byte							num;
		public Global.MiniGameType 			game_type;
		public int 							playtime;
		public int							condition;
		public byte 						show_object_cnt;
		public string 						reward_type;
		public string 						reward_give_type;
		public string 						goal_type;
		public int							star1_goal_cnt;
		public Global.EDEF_ITEM_TYPE 		star1_item_type;
		public int 							star1_item_idx;
		public int							star1_item_cnt;
		public Global.EDEF_ITEM_TYPE 		star1_item_type_friend;
		public int 							star1_item_idx_friend;
		public int							star1_item_cnt_friend;
		public int							star2_goal_cnt;
		public Global.EDEF_ITEM_TYPE 		star2_item_type;
		public int 							star2_item_idx;
		public int							star2_item_cnt;
		public Global.EDEF_ITEM_TYPE 		star2_item_type_friend;
		public int 							star2_item_idx_friend;
		public int							star2_item_cnt_friend;
		public int							star3_goal_cnt;
		public Global.EDEF_ITEM_TYPE 		star3_item_type;
		public int 							star3_item_idx;
		public int							star3_item_cnt;
		public Global.EDEF_ITEM_TYPE 		star3_item_type_friend;
		public int 							star3_item_idx_friend;
		public int							star3_item_cnt_friend;
		public string						name;
		public string						desc_goal;
		public string						desc_way;
		public string						desc_reward;
		public string						desc_tip;
		public string						atlas;
		public string						sprite_name;									
		public string						prefab;

	}

	/// <summary>
	/// Rows keyed by idx; Read clears it before refilling.
	/// </summary>
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	/// <summary>
	/// Distinct need_bldg_idx values in the order they first appear in the CSV, appended by Read.
	/// </summary>
	public List<int> lstBLDG = new List<int>();

	public TableMiniGame()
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

		// Each column is read by bumping nIndex, so the reads must stay in the CSV's column order;
		// inserting a column means adding a read at the matching spot, or every later field shifts
		// by one.
		for (nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			nIndex = 0;
			Data data = new Data();
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.need_bldg_idx);
			csvLoader.ReadValue(nIndex++, nRow, (byte)0, out data.need_bldg_level);
			csvLoader.ReadValue(nIndex++, nRow, (byte)0, out data.num);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			// Enum.Parse throws when the cell is empty or names no MiniGameType member, and that
			// exception ends the whole load.
			data.game_type = (Global.MiniGameType)System.Enum.Parse(typeof(Global.MiniGameType), tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.playtime);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.condition);		
			csvLoader.ReadValue(nIndex++, nRow, (byte)0, out data.show_object_cnt);
			// The literals "F", "SAME" and "N" are passed as the default arguments for these three
			// text columns.
			csvLoader.ReadValue(nIndex++, nRow, "F", out data.reward_type);
			csvLoader.ReadValue(nIndex++, nRow, "SAME", out data.reward_give_type);
			csvLoader.ReadValue(nIndex++, nRow, "N", out data.goal_type);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star1_goal_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			// The cell holds a constant name; TableDefineConst.GetValue turns it into the number
			// that is cast to the item type. The same pattern repeats for the friend reward and
			// for stars 2 and 3.
			data.star1_item_type = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star1_item_idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star1_item_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.star1_item_type_friend = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star1_item_idx_friend);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star1_item_cnt_friend);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star2_goal_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.star2_item_type = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star2_item_idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star2_item_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.star2_item_type_friend = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star2_item_idx_friend);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star2_item_cnt_friend);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star3_goal_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.star3_item_type = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star3_item_idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star3_item_cnt);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.star3_item_type_friend = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star3_item_idx_friend);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.star3_item_cnt_friend);
			// These five columns hold integer keys; the text is resolved now, so Data keeps the
			// strings rather than the keys.
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			data.name = tableDefineString.GetValue(tempVal);
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			data.desc_goal = tableDefineString.GetValue(tempVal);
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			data.desc_way = tableDefineString.GetValue(tempVal);
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			data.desc_reward = tableDefineString.GetValue(tempVal);
			csvLoader.ReadValue(nIndex++, nRow, 0, out tempVal);
			data.desc_tip = tableDefineString.GetValue(tempVal);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.atlas);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.sprite_name);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.prefab);
			
			// Dictionary.Add throws on a repeated idx, so each idx must be unique in the CSV.
			dict.Add(data.idx, data);

			// The Contains check keeps lstBLDG free of duplicates; for example, rows needing
			// buildings 3, 5, 3 leave it as [3, 5].
			if (!lstBLDG.Contains(data.need_bldg_idx))
				lstBLDG.Add (data.need_bldg_idx);
			
		}		
	}
	
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	/// <summary>
	/// Returns null rather than throwing when idx is absent.
	/// </summary>
	public Data GetData(int idx)
	{
		if (!IsContainsKey(idx))
		{
			return null;
		}

		return dict[idx];
	}

	/// <summary>
	/// Scans every entry and collects those whose need_bldg_idx equals bldg, in dictionary
	/// enumeration order; returns an empty list when none match.
	/// </summary>
	public List<Data> GetDataList(int bldg)
	{
		var iter = dict.GetEnumerator ();
		List<Data> lst = new List<Data> ();
		while(iter.MoveNext ())
		{
			if (iter.Current.Value.need_bldg_idx == bldg) 
				lst.Add (iter.Current.Value);
		}
		return lst;
	}

	//building idx list
	public List<int> GetBLDGList(){
		// Returns the live list itself, so changes made by the caller show up here.
		return lstBLDG;
	}

	/// <summary>
	/// Returns the building at position count in lstBLDG, or 0 when count is past the end; with [3,
	/// 5], count 1 gives 5 and count 2 gives 0.
	/// </summary>
	public int GetBLDG(int count){
		if(lstBLDG.Count > count){
			return lstBLDG [count];
		}
		return 0;
	}

	/// <summary>
	/// Builds the list of prefab names, skipping empty ones and keeping only the first copy of
	/// each, in dictionary enumeration order.
	/// </summary>
	public string[] GetPrefabArray()
	{
		List<string> prefabs = new List<string> ();
		var iter = dict.GetEnumerator ();
		while(iter.MoveNext ())
		{
			if (string.IsNullOrEmpty (iter.Current.Value.prefab))
				continue;
			
			if (prefabs.Contains (iter.Current.Value.prefab))
				continue;
			
			prefabs.Add (iter.Current.Value.prefab);
		}
		return prefabs.ToArray ();
	}
		
}

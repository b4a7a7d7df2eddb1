/*
 * Loads the PvP league CSV into a dictionary keyed by idx. Each Data holds a rank-point range,
 * rewards and display fields. Read resolves item-type names through TableDefineConst and the
 * league name through TableDefineString, so both tables need to be loaded first. getLeagueIcon
 * maps a rank-point value to the sprite of the league whose range contains it.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

public class TablePVPLeague : TableBase 
{
	/// <summary>
	/// One league row: inclusive rank-point bounds, member cap, currency and experience rewards,
	/// reward references, three item reward slots and art names.
	/// </summary>
	public class Data
	{
		public int							idx;
		public int							rank_point_min;
		public int							rank_point_max;
		public int							user_max_cnt;
		public int							avatar_exp;
		public int							gold;
		public int							lime;
		public int							success_reward_idx;
		public string						box_prefab;
		public int							daily_pvp_reward_idx;
		public Global.EDEF_ITEM_TYPE 		reward_item_type_1;
		public int 							reward_item_idx_1;
		public int							reward_item_cnt_1;
		public Global.EDEF_ITEM_TYPE 		reward_item_type_2;
		public int 							reward_item_idx_2;
		public int							reward_item_cnt_2;
		public Global.EDEF_ITEM_TYPE 		reward_item_type_3;
		public int 							reward_item_idx_3;
		public int							reward_item_cnt_3;
		public string						name;
		public string						atlas;
		public string						sprite;
	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	public TablePVPLeague()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

		int nIndex;
		int nRow;
	
		string tempString, tempString2;

		// nIndex counts columns, so the reads must stay in CSV column order.
		for (nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			nIndex = 0;
			Data data = new Data();
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.idx);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.rank_point_min);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.rank_point_max);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.user_max_cnt);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.avatar_exp);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.gold);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.lime);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.success_reward_idx);	
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.box_prefab);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.daily_pvp_reward_idx);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			// Each of the three reward slots reads a constant name, then an idx and a count;
			// TableDefineConst turns the name into the item type.
			data.reward_item_type_1 = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_idx_1);		
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_cnt_1);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.reward_item_type_2 = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_idx_2);		
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_cnt_2);
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString);
			data.reward_item_type_3 = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_idx_3);		
			csvLoader.ReadValue(nIndex++, nRow, 0, out data.reward_item_cnt_3);
			// The name cell is read as a string and passed to the string overload of
			// TableDefineString.GetValue.
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out tempString2);
			data.name = tableDefineString.GetValue(tempString2);	
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.atlas);		
			csvLoader.ReadValue(nIndex++, nRow, string.Empty, out data.sprite);		
			
			// A repeated idx makes Dictionary.Add throw.
			dict.Add(data.idx, data);
		}		
	}
	
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	/// <summary>
	/// Returns null when idx is absent.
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
	/// Both bounds are inclusive: with a league spanning 100 to 199, rank points 100 and 199 both
	/// match. If ranges overlap, the first match in dictionary enumeration order wins. string.Empty
	/// comes back when no range contains the value.
	/// </summary>
	public string getLeagueIcon(int rankpoint)
	{
		foreach( KeyValuePair<int, Data> pair in dict )
		{
			if(pair.Value.rank_point_min <= rankpoint && pair.Value.rank_point_max >= rankpoint)
			{			
				return pair.Value.sprite;
			}
		}
		return string.Empty;
	}
}

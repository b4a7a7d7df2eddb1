/*
 * Loads the block upgrade steps from CSV into dict, keyed by the level column rather than an idx.
 * Each Data gives the next level, the gold cost, the required base building level and an icon
 * sprite name. Read clears dict first, so reloading replaces all steps.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableBuildingBlock : JalroRio.TableBase 
{
	#region Data Classes
	public class Data
	{
		public int level;							// 레벨
		public int next_level;						// 다음레벨
		public int need_gold;						// 필요골드
		public int need_bldg_level;					// 필요 본진 레벨
		public string sprite_name;					// 블록 아이콘 이름
	}
	#endregion
	
	#region Variables
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		dict.Clear();

		int nCol;
		
		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			// The column cursor restarts at 0 for each row, so the CSV must keep this exact column
			// order.
			nCol = 0;
			
			Data data = new Data();
			
			csvLoader.ReadValue(nCol++, i, 0, out data.level);
			csvLoader.ReadValue(nCol++, i, 0, out data.next_level);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_gold);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_bldg_level);
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.sprite_name);

			// Two rows with the same level make Dictionary.Add throw.
			dict.Add(data.level, data);
		}
	}
	#endregion
	
	#region Idx check
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	/// <summary>
	/// The argument is a level; the method returns null if no row has it.
	/// </summary>
	public Data GetData(int idx)
	{
		if( IsContainsKey(idx) == false) return null;
		return dict[idx];
	}
	#endregion
}

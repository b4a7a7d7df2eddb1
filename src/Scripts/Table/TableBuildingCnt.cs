/*
 * Builds a two-level lookup from CSV: the level in column 0 maps to a dictionary from a group key
 * to an allowed count. Group keys come from the header names after the first, with "bldg_"
 * stripped and the rest parsed as an int. For example, the header "bldg_12" gives key 12. GetCnt
 * turns any missing level or group into a count of 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableBuildingCnt : JalroRio.TableBase 
{	
	#region Variables
	/// <summary>
	/// int : 본부건물 레벨
	/// int : 건축 가능 지정값 (Key)
	/// </summary>
	public Dictionary< int, Dictionary<int,int> > dict = new Dictionary< int, Dictionary<int,int> >();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		dict.Clear();
		
		List<string> colsList = csvLoader.colsList;
		// Without header names nothing is loaded, and dict stays empty.
		if(colsList == null || colsList.Count <= 0) return;
		
		List<int> bldgIdxList = new List<int>();
		// The 0 at index 0 stands in for the level column, so bldgIdxList[j] lines up with CSV
		// column j when every header parses.
		bldgIdxList.Add(0);
		int idx = 0;
		for(int i = 1 ; i < colsList.Count ; i++)
		{
			if(int.TryParse(colsList[i].Replace("bldg_", string.Empty), out idx))
				bldgIdxList.Add(idx);
		}

		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			int nBaseLevel = 0;
			csvLoader.ReadValue( 0, i, 0, out nBaseLevel );
			
			// A repeated level makes Add throw. Two headers that parse to the same key also throw
			// on the inner Add.
			dict.Add(nBaseLevel, new Dictionary<int, int>());
			
			for (int j = 1 ; j < colsList.Count ; j++)
			{
				int bldgCnt = 0;
				
				csvLoader.ReadValue(j, i, 0, out bldgCnt);
				
				dict[nBaseLevel].Add(bldgIdxList[j], bldgCnt);
			}
		}
	}
	#endregion
	
	#region Idx check
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Dictionary<int, int> GetData(int idx)
	{
		if( IsContainsKey(idx) == false) return null;
		return dict[idx];
	}
	
	/// <summary>
	/// For example, GetCnt(3, 12) reads the cell in the row whose level is 3, under the bldg_12
	/// header. An unknown level or group returns 0 rather than throwing.
	/// </summary>
	public int GetCnt(int townHallLevel, int groupIdx)
	{
		if( IsContainsKey(townHallLevel) == false) return 0;

		if (dict[townHallLevel].ContainsKey(groupIdx) == false) return 0;

		return dict[townHallLevel][groupIdx];
	}
	#endregion
}

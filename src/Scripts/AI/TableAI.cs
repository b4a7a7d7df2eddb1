/*
 * Loads AI targeting settings from CSV into dict, keyed by idx. The search_type text is turned
 * into a byte through TableDefineConst, fetched from the TableManager singleton, so that table
 * must be loaded first. The search_1 cell holds an integer array that is copied into
 * Global.SearchType values, and the remaining columns are read as plain integers and strings. Read
 * clears dict first, so reloading replaces all entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableAI : JalroRio.TableBase
{
	#region Data Classes
	[System.Serializable]
	public class Data
	{
		public int idx;													// AI 인덱스
		public byte search_type;										// AI의 기본 탐색 타입 (0 : AIRSoldier, 1 : HeadgearSoldier, 2 : LandSoldier, 3 : AirUnits, 4 : LandUnits)
		/// <summary>
		/// The four-element initializer also sets the size of the buffer Read uses for the search_1
		/// cell.
		/// </summary>
		public Global.SearchType[] search_1 = new Global.SearchType[4];	// 1차 탐색 방법 포함
		public int search_1_dmg;										// 1차 탐색 데미지
		public int search_2;											// 2차 탐색 방법 (0 : 데미지, 1 : 데미지/생산력, 2 : 생산력, 3 : 거리, 4 : 데미지*거리, 5 : 데미지/생산력*거리, 6 : 생산력*거리, 7 : 랜덤)
		public int search_2_dmg;										// 2차 탐색 데미지
		public int search_3;											// 3차 탐색 방법 (0 : 데미지, 1 : 데미지/생산력, 2 : 생산력, 3 : 거리, 4 : 데미지*거리, 5 : 데미지/생산력*거리, 6 : 생산력*거리, 7 : 랜덤)
		public int search_3_dmg;										// 3차 탐색 데미지
		public string astar_type;
		public string death_condition;
		public int ai_boundary_set;
	}
	#endregion
	
	#region Variables
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		this.dict.Clear();

		TableDefineString tableString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
		
		int nCol;
		string strSearchType;
		
		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			nCol = 0;
			
			Data data = new Data();
			
			csvLoader.ReadValue(nCol++, i, 0, out data.idx);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strSearchType);
			// Casting to byte keeps only the low 8 bits of the constant's value.
			data.search_type = (byte)tableConst.GetValue(strSearchType);

			// The buffer starts with search_1's length, 4. ReadValue takes it by ref, and the copy
			// loop then walks the buffer as ReadValue leaves it.
			int[] arrSearch1 = new int[data.search_1.Length];
			csvLoader.ReadValue(nCol++, i, 0, ref arrSearch1);

			for(int j = 0 ; j < arrSearch1.Length ; j++)
				data.search_1[j] = (Global.SearchType)arrSearch1[j];

			// The single search_1 cell takes one column, so the damage column follows directly
			// after it.
			csvLoader.ReadValue(nCol++, i, 0, out data.search_1_dmg);
			csvLoader.ReadValue(nCol++, i, 0, out data.search_2);
			csvLoader.ReadValue(nCol++, i, 0, out data.search_2_dmg);
			csvLoader.ReadValue(nCol++, i, 0, out data.search_3);
			csvLoader.ReadValue(nCol++, i, 0, out data.search_3_dmg);
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.astar_type);
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.death_condition);
			csvLoader.ReadValue(nCol++, i, 0, out data.ai_boundary_set);
					
			// Dictionary.Add throws on a duplicate idx.
			dict.Add(data.idx, data);
		}
	}
	#endregion
	
	#region Idx check
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if( IsContainsKey(idx) == false) return null;
		return dict[idx];
	}
	#endregion
}

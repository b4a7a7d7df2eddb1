/*
 * Loads bullet definitions from CSV into dict, keyed by idx. The bullet type text is mapped to a
 * byte through TableDefineConst, taken from the TableManager singleton. Speed and condition index
 * are read into plain ints and then stored as ObscuredInt from the CodeStage anti-cheat library.
 * GetPrefabArray gathers the distinct prefab names across all bullets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableBullet : JalroRio.TableBase 
{
	#region Data Classes
	public class Data
	{
		public int idx;										// 불릿 인덱스
		public byte bullet_type;									// 불릿 타입(직사/곡사)
		/// <summary>
		/// ObscuredInt keeps the value encrypted in memory and converts implicitly to and from int.
		/// </summary>
		public ObscuredInt speed;							// 불릿 속도(초당)
		public bool guided_yn;								// 유도탄 여부 (default-FALSE)
		public ObscuredInt condition_idx;					// 특수 효과 인덱스 (default-0, 특수 효과가 없을 경우)
		public string prefab;								// 불릿 프리팹명
	}
	#endregion
	
	#region Variables
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		dict.Clear();
		
		TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
		
		int nCol;
		string strBulletType;
		int nSpeed_temp;
		int nCondition_idx_temp;
		
		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			nCol = 0;
			
			Data data = new Data();
			
			csvLoader.ReadValue(nCol++, i, 0, out data.idx);	
			csvLoader.ReadValue(nCol++, i, string.Empty, out strBulletType);
			data.bullet_type = (byte)tableConst.GetValue(strBulletType);
			// An out argument must match its parameter type exactly, so the value is read into an
			// int and then assigned to the ObscuredInt field.
			csvLoader.ReadValue(nCol++, i, 0, out nSpeed_temp);	
			data.speed = nSpeed_temp;
			csvLoader.ReadValue(nCol++, i, false, out data.guided_yn);
			csvLoader.ReadValue(nCol++, i, 0, out nCondition_idx_temp);
			data.condition_idx = nCondition_idx_temp;
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.prefab);	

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

	/// <summary>
	/// Skips empty or null prefab names and keeps the first occurrence of each name in enumeration
	/// order. For example, prefabs "a", "a" and "" give a one-element array containing "a".
	/// List.Contains is a linear search, so the cost grows with the square of the number of
	/// distinct names.
	/// </summary>
	public string[] GetPrefabArray()
	{
		List<string> prefabList = new List<string>();

		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while (iter.MoveNext())
		{
			KeyValuePair<int, Data> data = iter.Current;
			if (string.IsNullOrEmpty(data.Value.prefab))
				continue;
			else if(!prefabList.Contains(iter.Current.Value.prefab))
				prefabList.Add(iter.Current.Value.prefab);
		}
		return prefabList.ToArray();
	}
	#endregion
}

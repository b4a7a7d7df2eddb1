/*
 * Loads the regular attendance rewards from CSV into dict, keyed by each row's idx. Each row has
 * an index in column 0 and an attendance type string in column 1, and the reward ItemData is read
 * from column 2 onward. Read clears dict first, so reloading replaces every entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableAttendance_NR : JalroRio.TableBase 
{
	#region Data Classes
	[System.Serializable]
	public class Data 
	{
		public int idx;									            // 인덱스
		public string attd_type;										// 출석부 타입 (normal : 일반 출석부, msg : 출석체크 완료 하였습니다 라는 문구가 나옴)
		#region Reward
		public ItemData item_data;	// 보상
		#endregion
		
		public Data(JalroRio.CSVLoader csvLoader, int nRows) 
		{ 
			Read(csvLoader, nRows); 
		}

		public void Read(JalroRio.CSVLoader csvLoader, int nRows)
		{
			int nCol = 0;
			
			csvLoader.ReadValue(nCol++, nRows, 0, out idx);

            string strValue = string.Empty;
			// A missing cell gives an empty string, so attd_type is empty rather than null.
			csvLoader.ReadValue(nCol++, nRows, string.Empty, out strValue);
			this.attd_type = strValue;
			
			// nCol is 2 here and is passed by ref, so ItemData reads its own columns and moves the
			// cursor on.
			if (this.item_data == null) this.item_data = new ItemData(csvLoader, nRows, ref nCol);
			else this.item_data.UpdateData(csvLoader, nRows, ref nCol);
		}
	}
	#endregion
	
	#region Variables
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		this.dict.Clear();

		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			Data data = new Data(csvLoader, i);
			// Duplicate idx values in the CSV make Dictionary.Add throw.
			this.dict.Add(data.idx, data);
		}
	}
	#endregion
	
	#region Idx check
	public bool IsContainsKey(int idx) 
	{
		// This is a linear scan comparing each value's idx. Since keys are set from idx in Read,
		// it gives the same answer as ContainsKey.
		Dictionary<int, TableAttendance_NR.Data>.Enumerator iter = this.dict.GetEnumerator();
        while (iter.MoveNext()) 
		{
			if(iter.Current.Value.idx == idx)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns null for an unknown idx.
	/// </summary>
	public Data GetData(int idx)
	{
		if( this.IsContainsKey(idx) ) 
			return dict[idx];
		else 
			return null;
	}
	
	/// <summary>
	/// 데이터 갯수
	/// </summary>
	public int Count { get{ return dict.Count; } }
	#endregion
}

/*
 * Loads building definitions from CSV into dict, keyed by idx. Text cells for the building type
 * and the two attack types become numbers through TableDefineConst. Name and description keys are
 * resolved to display text through TableDefineString. Both tables come from the TableManager
 * singleton, so they must already be loaded when Read runs. Callers look buildings up by idx, by
 * the first with a given building type, or as the list sharing a group_idx.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableBuilding : JalroRio.TableBase 
{
	#region Data Classes
	/// <summary>
	/// One CSV row. The fields are read in the declared order, except that name and desc hold
	/// resolved text rather than the string keys.
	/// </summary>
	public class Data
	{
		public int idx;										// 고유 ID
		public int group_idx;								// 그룹번호 (배치제한 카테고리)
		public int category;								// 건물 카테고리
		public Global.DEF_BLDG_TYPE bldg_type;					// 건물 타입
		public int need_bldg_idx;							// 해금 조건 (건물인덱스)
		public int need_bldg_cnt;							// 해금 조건 (건물 필요 갯수)
		public DEFENCE_MODULE_SEARCH_TYPE module_search_type;	// 탐색타입
		public DEFENCE_MODULE_ATTACK_TYPE module_attack_type;	// 공격타입
		public byte attack_type;							// 건물 공격 타입 (Global.DEF_BLDG_ATTACK_TYPE)
		public byte attack_target_type;						// 건물 공격 타겟 타입 (Global.DEF_BLDG_ATTACK_TARGET)
		public int size;									// 건물 사이즈
		public bool walkable_yn;							// 보행 가능 여부
		public string name;									// 건물 이름
		public string desc;									// 건물 설명
		public string atlas;								// 아틀라스
		public string sprite_name;							// UI 스프라이트 이름

		// 파괴 가능 검사
		public bool canDestroy
		{
			get
			{
				// Categories 4 and 5 are the only ones that cannot be destroyed; for example,
				// category 3 returns true.
				if (category == 4) 
					return false;
				if (category == 5) 
					return false;

				return true;
			}
		}
	}
	#endregion
	
	#region Variables
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		dict.Clear();
		
		TableDefineString tableString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
		
		int nCol;
		string strBldgType;
		string strAttackType;
		string strAttackTargetType;
		string strStringKeyName;
		string strStringKeyDesc;
		int nSearchType_temp;
		int nAttackType_temp;
		
		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			// nCol is reset for each row. Each ReadValue consumes the next column, so inserting or
			// reordering a CSV column shifts every field after it.
			nCol = 0;
			
			Data data = new Data();
			
			csvLoader.ReadValue(nCol++, i, 0, out data.idx);
			csvLoader.ReadValue(nCol++, i, 0, out data.group_idx);
			csvLoader.ReadValue(nCol++, i, 0, out data.category);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strBldgType);
			// The text cell is mapped to a number by TableDefineConst and then cast to the enum;
			// no check is made that the value is a defined member.
			data.bldg_type = (Global.DEF_BLDG_TYPE)tableConst.GetValue(strBldgType);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_bldg_idx);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_bldg_cnt);
			// Search and attack module types are stored as plain integers in the CSV, so they are
			// cast straight to their enums.
			csvLoader.ReadValue(nCol++, i, 0, out nSearchType_temp);
			data.module_search_type = (DEFENCE_MODULE_SEARCH_TYPE)nSearchType_temp;
			csvLoader.ReadValue(nCol++, i, 0, out nAttackType_temp);
			data.module_attack_type = (DEFENCE_MODULE_ATTACK_TYPE)nAttackType_temp;
			csvLoader.ReadValue(nCol++, i, string.Empty, out strAttackType);
			data.attack_type = (byte)tableConst.GetValue(strAttackType);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strAttackTargetType);
			data.attack_target_type = (byte)tableConst.GetValue(strAttackTargetType);
			csvLoader.ReadValue(nCol++, i, 0, out data.size);
			csvLoader.ReadValue(nCol++, i, false, out data.walkable_yn);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strStringKeyName);
			// Only the resolved string is kept, so the original key is not available after
			// loading.
			data.name = tableString.GetValue(strStringKeyName);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strStringKeyDesc);
			data.desc = tableString.GetValue(strStringKeyDesc);
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.atlas);
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.sprite_name);
			
			// Dictionary.Add throws on a repeated idx.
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
	/// Returns the first building with this type in dictionary enumeration order, or null if there
	/// is none. If several rows share a type, only one of them is reachable here.
	/// </summary>
	public Data GetData(Global.DEF_BLDG_TYPE bldgType)
	{
		List<Data> bldgList = new List<Data>();

		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while (iter.MoveNext())
		{
			KeyValuePair<int, Data> data = iter.Current;
			if ( data.Value.bldg_type == bldgType )
				return iter.Current.Value;
		}

		return null;
	}

	/// <summary>
	/// Always returns a new list, which is empty when no building has this group_idx.
	/// </summary>
	public List<Data> GetDataByGroupIdx(int groupIdx)
	{
		List<Data> bldgList = new List<Data>();

		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while (iter.MoveNext())
		{
			KeyValuePair<int, Data> data = iter.Current;
			if ( data.Value.group_idx == groupIdx )
				bldgList.Add(iter.Current.Value);
		}

		return bldgList;
	}
	#endregion
}

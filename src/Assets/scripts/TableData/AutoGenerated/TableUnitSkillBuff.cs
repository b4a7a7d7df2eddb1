/*
 * Loads the unit skill buff table from CSV into Data records keyed by index, one record per row.
 * Category columns hold symbolic names that TableDefineConst resolves into byte codes, so that
 * table must be loaded first; the remaining columns are read as plain numbers or a boolean.
 * GetData returns null for an unknown index.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using System.Collections.Generic;
using JalroRio;

// TableUnitSkillBuff ver : 2018-08-23 17:52:55

//--------------------------------------------------------
public class TableUnitSkillBuff : TableBase
{
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();		// <인덱스, 데이터>

	public class Data
	{
		public int				idx;			    //인덱스
		/// <summary>
		/// Points back to a row of TableUnitSkill by its idx.
		/// </summary>
		public int				skill_idx;		    //Table_Unit_Skill의 인덱스		
		public byte				buff_type;		    //그룹 분류
		public byte				buff_sub_type;	    //세분화된 분류
		public byte				stat_type;		    //퍼센트로만 적용되는 경우는 빈 셀로 설정
		public byte				buff_fx_type;	    //이펙트 종류
		public bool				pct_yn;			    //퍼센트 여부
		public int				buff_value;		    //버프 수치
		public int				buff_increase;	    //한 레벨당 오르는 수치
		public int				buff_time;		    //버프 유지 시간
		public int				buff_time_increase;	//버프 유지 시간 증가
	}

	//--------------------------------------------------------
	public TableUnitSkillBuff()
	{
	}

	//--------------------------------------------------------
	public override void Read(CSVLoader csvLoader)
	{
		// Clearing first makes a second Read replace the table's rows rather than merge with them.
		dict.Clear();

		var tableDefineConst = TableManager.Instance.Get<TableDefineConst>();

		for( int y = 0; y < csvLoader.Rows; ++y )
		{
			// The column order matches the order of the statements below, since x advances once
			// per read.
			int x = 0;

			var data = new Data();
			csvLoader.ReadValue( x++, y, 0,				    out data.idx );
			csvLoader.ReadValue( x++, y, 0,				    out data.skill_idx );
			// Each category cell is a symbolic name that TableDefineConst converts; the result is
			// then narrowed to byte.
			string s_buff_type 					= "";	    csvLoader.ReadValue( x++, y, "",			out s_buff_type );			        data.buff_type			                    = (byte)tableDefineConst.GetValue(s_buff_type);
			string s_buff_sub_type 				= "";	    csvLoader.ReadValue( x++, y, "",			out s_buff_sub_type );			    data.buff_sub_type		                    = (byte)tableDefineConst.GetValue(s_buff_sub_type);
			string s_stat_type 					= "";	    csvLoader.ReadValue( x++, y, "",			out s_stat_type );				    data.stat_type			                    = (byte)tableDefineConst.GetValue(s_stat_type);
			string s_buff_fx_type 					= "";	    csvLoader.ReadValue( x++, y, "",			out s_buff_fx_type );			    data.buff_fx_type			                = (byte)tableDefineConst.GetValue(s_buff_fx_type);
			csvLoader.ReadValue( x++, y, false,				out data.pct_yn );				
			csvLoader.ReadValue( x++, y, 0,				    out data.buff_value );				
			csvLoader.ReadValue( x++, y, 0,				    out data.buff_increase );			
			csvLoader.ReadValue( x++, y, 0,				    out data.buff_time );				
			csvLoader.ReadValue( x++, y, 0,				    out data.buff_time_increase );		

			// Dictionary.Add throws on a duplicate idx, so indexes must be unique within the file.
			dict.Add(data.idx, data);
		}
	}

	//--------------------------------------------------------
	public bool IsContainsKey(int idx)
	{
			return dict.ContainsKey(idx);
	}

	//--------------------------------------------------------
	public Data GetData(int idx)
	{
		if(IsContainsKey(idx) == false)
			return null;

		return dict[idx];
	}
}	// TableUnitSkillBuff

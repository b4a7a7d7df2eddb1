/*
 * Loads the unit skill table from CSV rows into Data records, indexed both by skill index and by
 * unit index. Read walks each row column by column: numeric cells are converted directly, symbolic
 * cells go through TableDefineConst into byte codes, and name and description keys go through
 * TableDefineString, so those two tables must already be loaded in TableManager. GetData looks up
 * one skill by index and GetDataByUnitIdx returns every skill row of a unit; both return null when
 * nothing matches.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using System;
using System.Collections.Generic;
using JalroRio;

// TableUnitSkill ver : 2018-09-21 11:22:38

//--------------------------------------------------------
public class TableUnitSkill : TableBase
{
	/// <summary>
	/// Keyed by Data.idx and filled only by Read.
	/// </summary>
	public Dictionary<int, Data> dict = new Dictionary<int, Data>();		// <유닛 스킬 ID, 데이터>

	// attack_type 값 (Global.ATTACKTYPE 의 번호) : 스킬 버튼의 조준 방식을 정한다.
	public enum AttackType
	{
		/// <summary>
		/// Each member takes its number from Global.ATTACKTYPE, so casting between the two enums
		/// keeps the same value.
		/// </summary>
		AT_BEELINE_MOVING = Global.ATTACKTYPE.DRAG_PIERCE,
		AT_STRAIGHTCURVE = Global.ATTACKTYPE.DRAG_FAN,
		AT_CIRCLE = Global.ATTACKTYPE.CIRCLE,
		AT_CURVE_PART_HORIZONTAL = Global.ATTACKTYPE.HORIZON_TIGILIN,
		AT_CURVE_PART_VERTICAL = Global.ATTACKTYPE.VERTICAL,
		AT_RAIN_FIXED = Global.ATTACKTYPE.ATTACK_POINT,
		AT_ALLON_FIXED = Global.ATTACKTYPE.ALLSKILL,
		AT_ALLON_MOVING = Global.ATTACKTYPE.ALLHEAL,
	}
	/// <summary>
	/// Maps a unit index to all its skill rows in file order; the lists hold the same Data objects
	/// as dict.
	/// </summary>
	private Dictionary<int, List<Data> > dicUnitIdx = new Dictionary<int, List<Data>>();	// 유닛 ID

	[Serializable]
	public class Data
	{
		public int				idx;							// 테이블의 인덱스
		public int				unit_idx;						// 유닛ID
		/// <summary>
		/// ObscuredInt fields come from the anti-cheat library and are assigned from plain ints
		/// read in Read.
		/// </summary>
		public ObscuredInt		unit_level;						// 레벨 제한
		public ObscuredInt		skill_level_max;					// 스킬 레벨 제한
		public ObscuredInt		need_mp;							// 스킬 발동에 필요 마나
		public ObscuredInt		need_mp_increase;					// 스킬 발동에 필요 마나 증가치
		public byte				skill_type;						// 스킬 종류(밸런스|보스)
		/// <summary>
		/// Holds up to four buff table indexes and is filled from a single CSV column.
		/// </summary>
		public int[]			unit_skill_buff_idx = new int[4];	// 유닛 스킬 버프 테이블 인덱스
		public ObscuredInt		ap_multiple;						// 일반 공격력 배율(단위=%, 적용유닛=전체타입, 처리=데미지랑 계산)
		public ObscuredInt		ap_multiple_increase;				// 일반 공격력 배율 성장치(단위=%, 적용유닛=전체타입, 처리=데미지랑 계산)
		public ObscuredInt		skill_cooltime;					// 스킬 지속 타임(최초발동~종료까지)
		public byte				skill_target_type;				// 지정대상 종류(None|Enemy|Ally, 적용유닛=전체타입)
		public byte				skill_target_sub_type;			// 지정대상 세부조건분류(None|All|random|소환몬스터종류번호, 적용유닛=전체타입)
		public byte				skill_trigger_type;				// 스킬 발동 Trigger종류(None|Trigger, 적용유닛=전체타입)
		public byte				skill_location_type;				// 스킬 발동 위치(Around|Position, 적용유닛=전체타입||전체형상)
		public int				skill_location_range;				// 스킬 발동범위(반경[cm], 원형형상일때만 사용, 적용유닛=전체타입, 처리=가상의 원)
		public byte				attack_type;						// 추가 공격 종류(Normal|Bullet|Missile|AreaAttack, 적용유닛=전체타입)
		public ObscuredInt		attack_distance;					// 총알/미사일 사정거리
		public ObscuredInt		attack_random_radius;				// 랜덤형 추가 공격 발동시 발동범위(반경[cm], 적용유닛=전체타입, 처리=원점으로부터의 반경)
		public ObscuredInt		bullet_idx;						// 총알 인덱스
		/// <summary>
		/// name and desc hold the text resolved through TableDefineString, not the raw keys from
		/// the CSV.
		/// </summary>
		public string			name;							// 스킬 이름
		public string			desc;							// 스킬 설명
		public string			atlas;							// 스킬 아이콘 아틀라스 명칭
		public string			sprite_name;						// 스킬 아이콘 스프라이트 명칭
	}

	//--------------------------------------------------------
	public TableUnitSkill()
	{
	}

	//--------------------------------------------------------
	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		var tableDefineString = TableManager.Instance.Get<TableDefineString>();
		var tableDefineConst = TableManager.Instance.Get<TableDefineConst>();

		for( int y = 0; y < csvLoader.Rows; ++y )
		{
			// x advances once per ReadValue, so the order of the statements below is the column
			// order; inserting or removing a column shifts every later field.
			int x = 0;

			var data = new Data();
			csvLoader.ReadValue( x++, y, 0,				                out data.idx );
			csvLoader.ReadValue( x++, y, 0,				                out data.unit_idx );
			// A field of type ObscuredInt cannot be passed as an out int, so each such column is
			// read into a local and then assigned.
			int unit_level;															csvLoader.ReadValue( x++, y, 0,				out unit_level );				data.unit_level = unit_level;
			int skill_level_max;													csvLoader.ReadValue( x++, y, 0,				out skill_level_max );			data.skill_level_max = skill_level_max;
            int need_mp = 0;                                                        csvLoader.ReadValue( x++, y, 0,				out need_mp );					data.need_mp = need_mp;
            
            int need_mp_increase;                                                   csvLoader.ReadValue( x++, y, 0,				out need_mp_increase );			data.need_mp_increase = need_mp_increase;
			// The cell holds a symbolic name that TableDefineConst turns into a number, which is
			// then narrowed to byte.
			string s_skill_type											= "";		csvLoader.ReadValue( x++, y, "",			out s_skill_type );				data.skill_type				= (byte)tableDefineConst.GetValue(s_skill_type);
			// Uses ref rather than out, passing the existing four-element array to ReadValue.
			csvLoader.ReadValue( x++, y, 0,				                ref data.unit_skill_buff_idx );																					
			int ap_multiple;														csvLoader.ReadValue( x++, y, 0,				out ap_multiple );				data.ap_multiple = ap_multiple;
			int ap_multiple_increase;												csvLoader.ReadValue( x++, y, 0,				out ap_multiple_increase );		data.ap_multiple_increase = ap_multiple_increase;
			int skill_cooltime;														csvLoader.ReadValue( x++, y, 0,				out skill_cooltime );			data.skill_cooltime = skill_cooltime;
			string s_skill_target_type 									= "";		csvLoader.ReadValue( x++, y, "",			out s_skill_target_type );		data.skill_target_type		= (byte)tableDefineConst.GetValue(s_skill_target_type);
			string s_skill_target_sub_type 								= "";		csvLoader.ReadValue( x++, y, "",			out s_skill_target_sub_type );	data.skill_target_sub_type	= (byte)tableDefineConst.GetValue(s_skill_target_sub_type);
			string s_skill_trigger_type 								= "";		csvLoader.ReadValue( x++, y, "",			out s_skill_trigger_type );		data.skill_trigger_type		= (byte)tableDefineConst.GetValue(s_skill_trigger_type);
			string s_skill_location_type 								= "";		csvLoader.ReadValue( x++, y, "",			out s_skill_location_type );	data.skill_location_type	= (byte)tableDefineConst.GetValue(s_skill_location_type);
			// skill_location_range is a plain int, so it is read straight into the field.
			csvLoader.ReadValue( x++, y, 0,				                out data.skill_location_range );																				
			string s_attack_type 									= "";		        csvLoader.ReadValue( x++, y, "",			out s_attack_type );	        data.attack_type			= (byte)tableDefineConst.GetValue(s_attack_type);

			int attack_distance;							csvLoader.ReadValue( x++, y, 0,				out attack_distance );				data.attack_distance = attack_distance;
			int attack_random_radius;						csvLoader.ReadValue( x++, y, 0,				out attack_random_radius );			data.attack_random_radius = attack_random_radius;
			int bullet_idx;									csvLoader.ReadValue( x++, y, 0,				out bullet_idx );					data.bullet_idx = bullet_idx;
	
			string s_name 					= "";							csvLoader.ReadValue( x++, y, "",			out s_name );					data.name = tableDefineString.GetValue(s_name);
			string s_desc 					= "";							csvLoader.ReadValue( x++, y, "",			out s_desc );					data.desc = tableDefineString.GetValue(s_desc);
			// Atlas and sprite names are stored as written, with no lookup.
			csvLoader.ReadValue( x++, y, "",			out data.atlas );					
			csvLoader.ReadValue( x++, y, "",			out data.sprite_name );				

			// Dictionary.Add throws on a repeated idx, so each row's idx must be unique within the
			// file.
			dict.Add(data.idx, data);

			// 딕셔너리 데이터 추가
			if(!dicUnitIdx.ContainsKey(data.unit_idx))
			{
				// The first skill for this unit starts a new list; later rows append in file
				// order.
				List<Data> table = new List<Data>();
				table.Add(data);
				dicUnitIdx.Add(data.unit_idx, table);
			}
			else
			{
				dicUnitIdx[data.unit_idx].Add(data);
			}			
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
		// Unknown indexes return null rather than throwing.
		if(IsContainsKey(idx) == false)
			return null;

		return dict[idx];
	}

	//--------------------------------------------------------
	public List<Data> GetDataByUnitIdx(int unit_idx)
	{
		if(dicUnitIdx.ContainsKey(unit_idx) == false)
			return null;

		// Returns the stored list itself, so changes a caller makes to it alter the table's data.
		return dicUnitIdx[unit_idx];
	}
}	// TableUnitSkill

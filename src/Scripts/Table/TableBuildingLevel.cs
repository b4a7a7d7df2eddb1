/*
 * Loads per-level stats for each building from CSV. Rows are grouped by building idx into lists
 * kept in CSV row order, so each building's levels sit in one list. Text cells for the building
 * type and the trap types are mapped to bytes through TableDefineConst, which must already be
 * loaded in TableManager. After each row is read, several integer columns are scaled down so they
 * are stored as fractions. Lookups return either all levels of a building or the first entry
 * matching one level.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableBuildingLevel : JalroRio.TableBase 
{
	#region Data Classes
	public class Data
	{
		public int idx;											// 고유 ID
		public int bldg_level;									// 건물 레벨
		public byte bldg_type;										// 건물 타입 Global.DEF_BLDG_TYPE
		public int bldg_level_next;								// 다음 레벨
		public int need_bldg_idx;								// 해금 조건 (건물인덱스)
		public int need_bldg_level;								// 해금 조건 (건물레벨)
		/// <summary>
		/// need_time and cooldown are kept as read, unlike the scaled float fields below.
		/// </summary>
		public int need_time;									// 요구시간 (초단위)
		public int need_gold;									// 요구 금액(골드)
		public int need_lime;									// 요구 금액(라임)

		public int resource_output;								// 자원생산량 (금광, 라임광, 골드저장소, 라임저장고)
		public int resource_keep;								// 자원보관량

		public int hp;											// HP (플레이어건물)
		public int damage;										// 데미지 (방어건물)
		public int cooldown;									// 쿨타임
		public float attack_speed;								// 공격 속도
		public float attack_distance;							// 공격거리
		public float attack_distance_non;						// 최소 공격거리
		public float attack_damage_range;						// 공격 데미지 범위값
		public float attack_random_radius;						// 공격 범위
		
		#region Bullet
		public int bullet_idx;									// 불릿 인덱스
		public int bullet_delay_first;							// 첫 번째 불릿 발사 시까지의 딜레이 시간
		public float bullet_delay;								// 불릿 딜레이
		public int bullet_cnt;									// 불릿 갯수
		#endregion
		
		#region Buff
		/// <summary>
		/// Six slots is the buffer size handed to ReadValue for the buff column.
		/// </summary>
		public int[] buff_idx = new int[6];		// 스탯에 영향을 미치는 버프(체력, 분당 생산량, 데미지, 공격속도, 사거리, 회복력)의 인덱스 (최대 6개)
		#endregion
		
		#region Trap
		public byte trap_reaction_type;								// 트랩 반응 타입 Global.DEF_TRAP_REACTION_TYPE
		public byte trap_damage_type;								// 트랩 데미지 타입 Global.DEF_TRAP_DAMAGE_TYPE
		public float trap_delay;								// 트랩 반응시간
		#endregion
		
		public string prefab;									// 건물 프리팹 ( 방어건물이 링크함 )
		public int look_level;									// 투시 레벨
	}
	#endregion
	
	#region Variables
	/// <summary>
	/// int : 건물 인덱스
	/// List<Data>: 건물 레벨에 따른 데이터
	/// </summary>
	public Dictionary<int, List<Data>> dict = new Dictionary<int, List<Data>>();
	#endregion
	
	#region Read
	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		dict.Clear();
		
		TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
		
		int nCol;
		string strBldgType;
		string strTrapReactionType;
		string strTrapDamageType;
		
		for(int i = 0 ; i < csvLoader.Rows ; i++)
		{
			nCol = 0;
			
			Data data = new Data();
			
			csvLoader.ReadValue(nCol++, i, 0, out data.idx);
			csvLoader.ReadValue(nCol++, i, 0, out data.bldg_level);
			csvLoader.ReadValue(nCol++, i, string.Empty, out strBldgType);
			data.bldg_type = (byte)tableConst.GetValue(strBldgType);
			csvLoader.ReadValue(nCol++, i, 0, out data.bldg_level_next);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_bldg_idx);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_bldg_level);	
			csvLoader.ReadValue(nCol++, i, 0, out data.need_time);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_gold);
			csvLoader.ReadValue(nCol++, i, 0, out data.need_lime);
			
			csvLoader.ReadValue(nCol++, i, 0, out data.resource_output);
			csvLoader.ReadValue(nCol++, i, 0, out data.resource_keep);
			
			csvLoader.ReadValue(nCol++, i, 0, out data.hp);
			csvLoader.ReadValue(nCol++, i, 0, out data.damage);
			csvLoader.ReadValue(nCol++, i, 0, out data.cooldown);
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.attack_speed);	
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.attack_distance);	
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.attack_distance_non);
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.attack_damage_range);	
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.attack_random_radius);	
			
			csvLoader.ReadValue(nCol++, i, 0, out data.bullet_idx);	
			csvLoader.ReadValue(nCol++, i, 0, out data.bullet_delay_first);
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.bullet_delay);
			csvLoader.ReadValue(nCol++, i, 0, out data.bullet_cnt);
			
			// The whole buff array comes from a single column and is passed by ref, so the trap
			// columns start right after it.
			csvLoader.ReadValue(nCol++, i, 0, ref data.buff_idx);	
			
			csvLoader.ReadValue(nCol++, i, string.Empty, out strTrapReactionType);
			data.trap_reaction_type = (byte)tableConst.GetValue(strTrapReactionType);
			
			csvLoader.ReadValue(nCol++, i, string.Empty, out strTrapDamageType);
			data.trap_damage_type = (byte)tableConst.GetValue(strTrapDamageType);
			
			csvLoader.ReadValue(nCol++, i, 0.0f, out data.trap_delay);
			
			csvLoader.ReadValue(nCol++, i, string.Empty, out data.prefab);

            csvLoader.ReadValue(nCol++, i, 0, out data.look_level);

			// Scaling must come after all the reads, because ReadValue overwrites these fields.
			// For example, attack_speed 1500 becomes 1.5, attack_distance 350 becomes 3.5, and
			// trap_delay 200 becomes 0.2.
			data.attack_speed			/= 1000.0f;
			data.attack_distance		/= 100.0f;
			data.attack_distance_non	/= 100.0f;
			data.attack_damage_range	/= 100.0f;
			data.attack_random_radius	/= 100.0f;
			data.bullet_delay			/= 1000.0f;
			data.trap_delay				/= 1000.0f;

			// The list is created on the first row for a building. Later rows with that idx are
			// appended, including any that repeat a level.
			if (dict.ContainsKey(data.idx) == false)
			{
				List<Data> list = new List<Data>();
				dict.Add(data.idx, list);
			}

			dict[data.idx].Add(data);
		}
	}
	#endregion
	
	#region Idx check
	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}
	
	public Data[] GetData(int idx)
	{
		if( IsContainsKey(idx) == false) return null;
		// ToArray returns a new array on each call, but its elements are the same Data objects
		// held in dict.
		return dict[idx].ToArray();
	}
	
	/// <summary>
	/// Scans the building's list in CSV order and returns the first entry with this bldg_level.
	/// Returns null if the building or the level is absent.
	/// </summary>
	public Data GetData(int idx, int level)
	{
		Data result = null;

		if( IsContainsKey(idx) == false) return null;

		for ( int i = 0 ; i < dict[idx].Count ; i++)
		{
			if (dict[idx][i].bldg_level == level)
			{
				result = dict[idx][i];
				break;
			}
		}
		return result;
	}
	#endregion
}

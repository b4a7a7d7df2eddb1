using System.Collections.Generic;
using JalroRio;
using UnityEngine;

namespace TutorialData
{
	/// <summary>
	/// Reads three consecutive columns starting at nCols and leaves nCols just past them.
	/// </summary>
	[System.Serializable]
	public class CheckData
	{
		// 체크 타입입니다.
		public string check_type; // IN, REMOVE, COUNT, A, TIME

		// 체크 조건 : 타입에 따라 다릅니다.
		public string check_condition; // NOTE(Row), Building(Row, Os), UNIT, UI

		// 체크 수치
		public int check_value;

		// Constructor
		public CheckData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			this.Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out this.check_type);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out this.check_condition);

			csvLoader.ReadValue(nCols++, nRows, 0, out this.check_value);
		}
	}
}

/// <summary>
/// Tutorial steps keyed by idx; server_step groups steps and client_step orders them within a
/// group.
/// </summary>
public class TableTutorial : TableBase
{
	[System.Serializable]
	public class Data
	{
		public const byte kRewardCount = 3;

		public int idx; // 인덱스
		public int server_step; // 서버 처리
		public int server_step_next; // 서버 처리 다음 단계
		public int client_step; // 클라이언트 처리
		public int client_step_next; // 클라이언트 처리 다음 단계

		// 조건 데이터
		public ConditionData t_data;
		// 백 그라운드 데이터
		public BackgroundData b_data;
		// 손가락 데이터
		public FingerData f_data;
		// 카메라 데이터.
		public CameraData c_data;

		// 보상 유무. Count
		public bool reward_yn;

		// 보상 값들.
		public List<ItemData> r_data;

		// 설명.
		public ExplainData e_data;

		// Constructor
		public Data(TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows)
		{
			this.Read(tableDefineConst, csvLoader, nRows);
		}

		// method
		public void Read(TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows)
		{
			// Column order is fixed: each sub-reader advances nCols by ref, so reordering these
			// calls shifts every later field.
			int nCols = 0;
			string str_value = string.Empty;

			csvLoader.ReadValue(nCols++, nRows, 0, out this.idx);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.server_step);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.server_step_next);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.client_step);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.client_step_next);

			if (this.t_data == null) this.t_data = new ConditionData(csvLoader, nRows, ref nCols);
			else this.t_data.Read(csvLoader, nRows, ref nCols);
			
			if (this.b_data == null) this.b_data = new BackgroundData(csvLoader, nRows, ref nCols);
			else this.b_data.Read(csvLoader, nRows, ref nCols);
			
			if (this.f_data == null) this.f_data = new FingerData(csvLoader, nRows, ref nCols);
			else this.f_data.Read(csvLoader, nRows, ref nCols);
			
			if (this.c_data == null) this.c_data = new CameraData(csvLoader, nRows, ref nCols);
			else this.c_data.Read(csvLoader, nRows, ref nCols);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str_value);
			// ToUpper makes "y" count too; anything else, including an empty cell, means no
			// reward.
			this.reward_yn = string.Equals(str_value.ToUpper(), "Y");

			if (this.r_data == null) this.r_data = new List<ItemData>(3);
			// Cleared on each read, so every row gets fresh ItemData objects in the loop below.
			this.r_data.Clear();

			if (this.reward_yn == true)
			{
				for (int i = 0; i < kRewardCount; i++)
				{
					if (this.r_data.Count <= i) this.r_data.Add(new ItemData(csvLoader, nRows, ref nCols));
					else this.r_data[i].UpdateData(csvLoader, nRows, ref nCols);
				}
			}
			else
			{
				// Skips the reward columns so the explain columns stay aligned; nine must equal
				// what the three ItemData reads would consume.
				nCols += 9;
			}

			if (this.e_data == null) this.e_data = new ExplainData(csvLoader, nRows, ref nCols);
			else this.e_data.Read(csvLoader, nRows, ref nCols);
		}
	}

	[System.Serializable]
	public class ConditionData
	{
		/// 조건 타입.
		public enum T_Type
		{
			NONE,
			LOAD,
			SCENE, // 해당 스테이지가 특정 작업을 수행하면 넘어감.
			SCENE_CHECK, // 해당 스테이지가 특정 작업을 수행하면 넘어감.
			BLDG,
			// 특정 스텝에서 특정 버튼을 누르면 튜토리얼을 중단함. [step, 버튼index]
			BREAK_TUTORIAL,
			CHECK,
			CAMERA,
			// 몇 초 이상 기다린후 다음 스텝으로 넘어감.[몇 초 후]
			WAIT_TIME,
			UI_BUTTON,
			// 특정 아바타를 소환한다.[아바타 코드, 슬롯 번호, 시간]
			SUMMON,
			// 아바타의 소환게이지를 채운다. [해금 중인 아벤져들, 아벤져 코드, 소환게이지]
			SUMMON_GAUGE,
			// 일꾼 자동 생성을 시킴.
			AUTO_SPAWN,
			// 스킬을 사용시킴. [스킬 index, 타일 index]
			USE_SKILL,
			// 무적 시간.
			INVINCIBLE,
			// 특정 오브젝트를 밀어버림.
			DESTROY,
			GAME_FINISH,
			DEFENCE_AVATAR
		}

		public T_Type t_type; // 조건 타입

		public string t_sub_type; // 조건의 세부 타입

		public string t_sub_type_condition; // 조건의 세부 조건.
		
		public int t_check_client_step_next; // 스텝이 완료된 이후에 넘어갈 다음 스텝

		// 이 단계에서 시간이 멈춰야 하는지를 표시.
		public bool t_time_stop;

		// Constructor
		public ConditionData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			this.Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			string obj_type = string.Empty;
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out obj_type);
			// An empty cell means NONE; any other value must be an exact T_Type name or Enum.Parse
			// throws.
			if(string.IsNullOrEmpty(obj_type) == true) this.t_type = T_Type.NONE;
			else this.t_type = (T_Type)System.Enum.Parse(typeof(T_Type), obj_type);
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out this.t_sub_type);
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out this.t_sub_type_condition);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.t_check_client_step_next);

			string timeStop = string.Empty;
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out timeStop);
			// Only "Y" in any case stops time; an empty cell leaves it false.
			this.t_time_stop = string.Equals(timeStop.ToUpper(), "Y");
		}
	}

	[System.Serializable]
	public class BackgroundData
	{
		// Enum
		/// 배경 타입.
		public enum B_Type
		{
			NONE,
			// 검은색.
			BLACK,
			// 하얀색.
			WHITE,
			// Object.
			TARGET,
			// UI.
			UI_TARGET,
			// Grid.
			SPAWN_AREA,
			// 사각형 작게.
			BOX,
			// 네모 반짝.
			ONE,
		}
		
		public B_Type b_type; // 배경 타입

		public UIWidget.Pivot b_anchor; // 시작 위치 기준점
		// Position.
		public int b_pos_x, b_pos_y; // 시작 위치

		// Size.
		public int b_size_x, b_size_y; // 크기

		// Constructor
		public BackgroundData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			// Reads six columns: type, anchor, then position and size.
			string str = string.Empty;

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			if(string.IsNullOrEmpty(str) == true) this.b_type = B_Type.NONE;
			else this.b_type = (B_Type)System.Enum.Parse(typeof(B_Type), str);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			// An empty anchor cell defaults to Center.
			if(string.IsNullOrEmpty(str) == true) this.b_anchor = UIWidget.Pivot.Center;
			else this.b_anchor = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), str);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.b_pos_x);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.b_pos_y);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.b_size_x);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.b_size_y);
		}
	}

	/// <summary>
	/// Reads seven columns: type, then anchor and position for the start and for the end.
	/// </summary>
	[System.Serializable]
	public class FingerData
	{
		public enum F_Type
		{
			NONE,
			TOUCH,
			DRAG,
			TARGET, // Object
			UI_TARGET, // UI 대상.
			SPAWN_AREA, // 스폰 sub_type, 타겟 condition 참조.
		}

		public F_Type f_type; // 손가락 타입

		public UIWidget.Pivot s_anchor; // 시작 위치 기준점
		public int f_s_pos_x, f_s_pos_y; // 시작 위치

		public UIWidget.Pivot e_anchor; // 종료 위치 기준점
		public int f_e_pos_x, f_e_pos_y; // 종료 지점

		// Constructor
		public FingerData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			string str = string.Empty;

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			if(string.IsNullOrEmpty(str) == true) this.f_type = F_Type.NONE;
			else this.f_type = (F_Type)System.Enum.Parse(typeof(F_Type), str);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			// Empty anchors default to Center, same as the background anchor.
			if(string.IsNullOrEmpty(str) == true) this.s_anchor = UIWidget.Pivot.Center;
			else this.s_anchor = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), str);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.f_s_pos_x);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.f_s_pos_y);

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			if(string.IsNullOrEmpty(str) == true) this.e_anchor = UIWidget.Pivot.Center;
			else this.e_anchor = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), str);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.f_e_pos_x);
			csvLoader.ReadValue(nCols++, nRows, 0, out this.f_e_pos_y);
		}
	}

	/// <summary>
	/// Reads six columns; positions are floats, the time an integer in milliseconds.
	/// </summary>
	[System.Serializable]
	public class CameraData
	{
		public enum C_Type
		{
			NONE,	
			// index position 으로 고정.
			FIXED,	
			// index 의 object 를 따라 다님.
			FOLLOW,	
			// 최초 위치에서 이동 위치로 이동함.
			MOVE,
		}

		public C_Type c_type; // 카메라 타입

		public float c_s_pos_x, c_s_pos_y; // 시작 지점
		public float c_e_pos_x, c_e_pos_y; // 종료 지점

		public float c_time; // 이동 시간.

		// Constructor
		public CameraData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			string str = string.Empty;

			csvLoader.ReadValue(nCols++, nRows, string.Empty, out str);
			if(string.IsNullOrEmpty(str) == true) this.c_type = C_Type.NONE;
			else this.c_type = (C_Type)System.Enum.Parse(typeof(C_Type), str);

			csvLoader.ReadValue(nCols++, nRows, 0.0f, out this.c_s_pos_x);
			csvLoader.ReadValue(nCols++, nRows, 0.0f, out this.c_s_pos_y);

			csvLoader.ReadValue(nCols++, nRows, 0.0f, out this.c_e_pos_x);
			csvLoader.ReadValue(nCols++, nRows, 0.0f, out this.c_e_pos_y);

			int tempTime = 0;
			csvLoader.ReadValue(nCols++, nRows, 0, out tempTime);
			// Time is stored in milliseconds: 1500 gives 1.5 seconds.
			this.c_time = tempTime * 0.001f;
		}
	}

	[System.Serializable]
	public class ExplainData
	{
		// ex. floatingDialog 를 이용해서 Npc 가 대화를 하는 경우 연출에 사용합니다.
		public int desc_idx;

		public string desc_spritename;

		// Constructor
		public ExplainData(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			Read(csvLoader, nRows, ref nCols);
		}

		// method
		public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
		{
			csvLoader.ReadValue(nCols++, nRows, 0, out this.desc_idx);
			csvLoader.ReadValue(nCols++, nRows, string.Empty, out this.desc_spritename);
		}
	}

	/// <summary>
	/// public
	/// </summary>
	public Dictionary<int, TableTutorial.Data> dict = new Dictionary<int, TableTutorial.Data>();

	/// <summary>
	/// Constructor
	/// </summary>
	public TableTutorial() : base()
	{
	}

	/// <summary>
	/// method
	/// </summary>
	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		TableDefineConst table_defineConst = TableManager.Instance.Get<TableDefineConst>();

		for (int i = 0; i < csvLoader.Rows; ++i)
		{
			TableTutorial.Data data = new Data(table_defineConst, csvLoader, i);
			// Add throws on a repeated idx.
			this.dict.Add(data.idx, data);
		}
	}

	/// <summary>
	/// Matches on server_step, not on the idx key of dict, so it asks whether a group exists.
	/// </summary>
	public bool IsContainsKey(int server_step)
	{
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			if (ie.Current.Value.server_step == server_step) return true;
		}

		return false;
	}

	/// <summary>
	/// First row in dictionary order whose server_step and client_step both match; null if none.
	/// </summary>
	public TableTutorial.Data GetData(int group, int step)
	{
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			if (ie.Current.Value.server_step == group)
			{
				if (ie.Current.Value.client_step == step) return ie.Current.Value;
			}
		}
		
		return null;
	}

	public TableTutorial.Data[] GetGroupData(int group)
	{
		List<TableTutorial.Data> list = new List<TableTutorial.Data>(2);
		
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			if (ie.Current.Value.server_step == group) list.Add(ie.Current.Value);
		}

		return list.ToArray();
	}

	/// <summary>
	/// The row with the smallest client_step in the group; on a tie the one enumerated first is
	/// kept. Null for an unknown group.
	/// </summary>
	public TableTutorial.Data GetGroupFirstData(int group)
	{
		TableTutorial.Data firstData = null;
		
		var ie = this.dict.GetEnumerator();
		while (ie.MoveNext())
		{
			if (ie.Current.Value.server_step == group)
			{
				if (firstData == null) firstData = ie.Current.Value;
				else if (firstData.client_step > ie.Current.Value.client_step) firstData = ie.Current.Value;
			}
		}

		return firstData;
	}

	/// <summary>
	/// Concatenates r_data of the rewarded rows in the group, unmerged; entries of NULL type are
	/// included.
	/// </summary>
	public List<ItemData> GetRewardData(int group)
	{
		// 그룹 전체 데이터를 구한다.
		TableTutorial.Data[] datas = this.GetGroupData(group);
		List<ItemData> tempItemDataList = new List<ItemData>(2);

		for (int i = 0; i < datas.Length; i++)
		{
			// 보상 여부가 Yes 인 경우만 추가를 한다.
			if (datas[i].reward_yn == false) continue;

			tempItemDataList.AddRange(datas[i].r_data);
		}

		return tempItemDataList;
	}

	/// <summary>
	/// 그룹의 범위로 리워드 조회. 동일한 리워드는 개수를 합쳐서 반환한다.
	/// </summary>
	public List<ItemData> GetRewardData(int start_group, int end_group)
	{
		List<ItemData> dic = new List<ItemData>(2);

		bool isSame = false;
		// Both ends are inclusive; a start_group above end_group yields an empty list.
		for (int i = start_group; i <= end_group; i++)
		{
			List<ItemData> datas = this.GetRewardData(i);
			for (int j = 0; j < datas.Count; j++)
			{
				// Rewards of type NULL are dropped before merging.
				if (datas[j].ItemType == Global.EDEF_ITEM_TYPE.NULL) continue;

				isSame = false;
				for (int z = 0; z < dic.Count; z++)
				{
					// Entries merge on matching type and index: counts 100 and 50 become one entry
					// of 150.
					if (dic[z].ItemType == datas[j].ItemType && dic[z].ItemIdx == datas[j].ItemIdx)
					{
						isSame = true;
						dic[z].SetData_Count(dic[z].ItemCount + datas[j].ItemCount);
						break;
					}
				}

				// Only the first occurrence is added; later matches fold into it through
				// SetData_Count.
				if (isSame == false) dic.Add(new ItemData(datas[j]));
			}
		}

		return dic;
	}
}

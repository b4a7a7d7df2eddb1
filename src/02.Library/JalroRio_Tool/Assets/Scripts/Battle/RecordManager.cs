/*
 * Builds a battle record and turns it into a Base64 JSON string, then reads such a string back and
 * replays it. The header setters fill recordGroup.Header.Offensive and Defensive, and the Add_*
 * methods append commands to offenceCmd in call order. One shared settings object handles both
 * writing and reading. LoadRecord and then PlayRecord reset the play cursor. After that,
 * Record_Update is called repeatedly and plays the commands as the replay clock passes their
 * Timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 전투 기록 : 공격측/방어측 정보 (header) 와 전투 중의 명령들 (소환, 이동, 스킬, 종료) 을 시간과 함께 모은다.
/// The record goes to the server as Base64 JSON (WriteRecordBase64) and comes back for the replay (LoadRecord),
/// where Record_Update plays each command when the replay clock reaches its time.
/// </summary>
public class RecordManager
{
	private const string VERSION = "1";

	/// <summary>
	/// TypeNameHandling.Auto writes $type where the runtime type differs from the declared
	/// RecordBody, so the command subclasses in offenceCmd survive the round trip.
	/// </summary>
	private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.Auto,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		ContractResolver = new BlankCreator(),
		Binder = new RecordBinder(),
	};

	// 기록의 $type 은 RecordBody 계열 명령 클래스만 허용한다.
	private class RecordBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// The default binder resolves the name first; a null result, or a type outside the
			// RecordBody hierarchy, throws, and that aborts DeserializeObject in LoadRecord.
			Type type = base.BindToType(assemblyName, typeName);
			if (type == null || !typeof(RecordBody).IsAssignableFrom(type))
			{
				throw new JsonSerializationException("Unexpected record type: " + typeName);
			}
			return type;
		}
	}

	// 기록 클래스들은 인자 없는 생성자가 없다 (AvatarInfo 등): 읽을 때는 빈 오브젝트를 만들어 필드를 채운다.
	private class BlankCreator : Newtonsoft.Json.Serialization.DefaultContractResolver
	{
		protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
		{
			var contract = base.CreateObjectContract(objectType);
			// The fallback is used only for types with no usable creator. GetUninitializedObject
			// skips all constructors and field initializers, so fields missing from the JSON stay
			// at null or 0.
			if (contract.DefaultCreator == null && !objectType.IsAbstract)
			{
				contract.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
			}
			return contract;
		}
	}

	public RecordGroup recordGroup;
	public bool IsPlay;

	/// <summary>
	/// Index of the next command in offenceCmd to play; every command before it has already run.
	/// </summary>
	private int m_playIndex;
	/// <summary>
	/// Lab attributes keyed by unit idx; a later call for the same idx replaces the earlier list.
	/// </summary>
	private Dictionary<int, List<UserDataManager.Users_Minion.LabAttribute>> m_labAttributes = new Dictionary<int, List<UserDataManager.Users_Minion.LabAttribute>>();

	public RecordManager()
	{
		// Both sides start with empty UnitBuilding objects, so the header setters have something
		// to add to.
		recordGroup = new RecordGroup(new RecordHeader(VERSION, new RecordHeader.UnitBuilding(), new RecordHeader.UnitBuilding()));
	}

	#region Header

	public void CreateOffensive()
	{
		if (recordGroup.offenceCmd == null)
		{
			recordGroup.offenceCmd = new List<RecordBody>();
		}
		// Clearing keeps the same list instance; the play cursor is reset together with it.
		recordGroup.offenceCmd.Clear();
		m_playIndex = 0;
	}

	public void CreateDefensive()
	{
		recordGroup.Header.Defensive = new RecordHeader.UnitBuilding();
	}

	public void OnClear()
	{
		// Clears the commands, lab attributes and playback state, but leaves the header as it is.
		if (recordGroup.offenceCmd != null)
		{
			recordGroup.offenceCmd.Clear();
		}
		m_labAttributes.Clear();
		m_playIndex = 0;
		IsPlay = false;
	}

	public void Set_Token(int token)
	{
		recordGroup.Header.token = token;
	}

	public void Set_OffUidx(string uidx)
	{
		recordGroup.Header.Offensive.Add_uIdx(uidx);
	}

	public void Set_OffensiveAvatar(int idx, int level, int decreasehp, int[] skillIdx, int[] skillLv)
	{
		recordGroup.Header.Offensive.Add_Avatar(new RecordHeader.UnitBuilding.AvatarInfo(idx, level, decreasehp, skillIdx, skillLv));
	}

	public void Set_OffMinions(RecordHeader.UnitBuilding.MinionInfo[] minions)
	{
		recordGroup.Header.Offensive.Add_Minions(minions);
	}

	public void Set_OffensiveSummonEnergy(int energy)
	{
		recordGroup.Header.Offensive.Add_SummonEnergy(energy);
	}

	public void Set_OffCollectionList(int[] collection)
	{
		recordGroup.Header.Offensive.Add_Collection(collection);
	}

	public RecordHeader.UnitBuilding.AvatarInfo Get_OffenceAvatarSkill()
	{
		return recordGroup.Header.Offensive.avatar;
	}

	public void Set_DefUidx(string uidx)
	{
		recordGroup.Header.Defensive.Add_uIdx(uidx);
	}

	public void Set_DefMap(JsonData jsonBldgs, ref int mapLevel)
	{
		RecordHeader.UnitBuilding.BldgInfo[] bldgs = new RecordHeader.UnitBuilding.BldgInfo[jsonBldgs.Count];
		for (int i = 0; i < jsonBldgs.Count; i++)
		{
			bldgs[i] = new RecordHeader.UnitBuilding.BldgInfo(jsonBldgs[i]);
		}
		recordGroup.Header.Defensive.Add_Map(bldgs);
		recordGroup.Header.Defensive.Add_MapLevel(mapLevel);
	}

	public void Set_DefensiveAvatar(JsonData jsonAvatar, JsonData jsonAvatarSkill)
	{
		RecordHeader.UnitBuilding.AvatarInfo avatar = new RecordHeader.UnitBuilding.AvatarInfo(jsonAvatar);
		if (jsonAvatarSkill != null && jsonAvatarSkill.IsArray)
		{
			avatar.skill_Idx = new int[jsonAvatarSkill.Count];
			avatar.skill_Lv = new int[jsonAvatarSkill.Count];
			for (int i = 0; i < jsonAvatarSkill.Count; i++)
			{
				// Each skill entry is read as a dictionary; a missing skill_idx or skill_level key
				// becomes 0 instead of throwing.
				avatar.skill_Idx[i] = ((System.Collections.IDictionary)jsonAvatarSkill[i]).Contains("skill_idx") ? (int)jsonAvatarSkill[i]["skill_idx"] : 0;
				avatar.skill_Lv[i] = ((System.Collections.IDictionary)jsonAvatarSkill[i]).Contains("skill_level") ? (int)jsonAvatarSkill[i]["skill_level"] : 0;
			}
		}
		recordGroup.Header.Defensive.Add_Avatar(avatar);
	}

	public void Set_DefensiveBarrack(JsonData jsonBarrack)
	{
		RecordHeader.UnitBuilding.BarrackInfo[] barracks = new RecordHeader.UnitBuilding.BarrackInfo[jsonBarrack.Count];
		for (int i = 0; i < jsonBarrack.Count; i++)
		{
			barracks[i] = new RecordHeader.UnitBuilding.BarrackInfo(jsonBarrack[i]);
		}
		recordGroup.Header.Defensive.Add_Barrack(barracks);
	}

	public void Set_DefCollectionList(int[] collection)
	{
		recordGroup.Header.Defensive.Add_Collection(collection);
	}

	public void Add_LabAttribue(int unitIdx, List<UserDataManager.Users_Minion.LabAttribute> labs)
	{
		// The list is stored before the early return, even when minions or labs is null.
		m_labAttributes[unitIdx] = labs;
		RecordHeader.UnitBuilding.MinionInfo[] minions = recordGroup.Header.Offensive.minions;
		if (minions == null || labs == null)
		{
			return;
		}
		for (int i = 0; i < minions.Length; i++)
		{
			// Only minions with this idx whose expertdata is still null get the lab skills;
			// entries that already hold expertdata are skipped.
			if (minions[i] != null && minions[i].idx == unitIdx && minions[i].expertdata == null)
			{
				for (int j = 0; j < labs.Count; j++)
				{
					minions[i].Set_ExpertSkill(labs[j].Idx, labs[j].Value1, labs[j].Value2);
				}
			}
		}
	}

	#endregion

	#region Commands

	/// <summary>
	/// Commands are kept in call order. Record_Update stops at the first command whose Timer is
	/// still ahead, so later commands wait behind it.
	/// </summary>
	private void Add(RecordBody body)
	{
		if (recordGroup.offenceCmd == null)
		{
			recordGroup.offenceCmd = new List<RecordBody>();
		}
		recordGroup.offenceCmd.Add(body);
	}

	public void Add_Spawn(UNITSPAWN body) { Add(body); }
	public void Add_SearchTarget(SEARCHTARGET body) { Add(body); }
	public void Add_UnitorBuildDestroy(UnitorBuild_Destroy body) { Add(body); }
	public void Add_Over(RecordOver body) { Add(body); }
	public void Add_RetreatBtn(RecordRetreatOver body) { Add(body); }
	public void Add_SkillClicked(RecordDragSkillClick body) { Add(body); }
	public void Add_SkillCancel(RecordDragSkillCancel body) { Add(body); }
	public void Add_DragSkill(RecordDragSkill body) { Add(body); }
	public void Add_MoveSquadPoint(RecordMoveSquadPoint body) { Add(body); }
	public void Add_MoveSquadTarget(RecordMoveSquadTarget body) { Add(body); }
	public void Add_MovePoint(RecordMovePoint body) { Add(body); }
	public void Add_MoveTarget(RecordMoveTarget body) { Add(body); }

	#endregion

	#region Write / Load / Play

	public string WriteRecordBase64()
	{
		// Serializes with the shared settings so each command's $type is written, then
		// Base64-encodes the UTF-8 bytes.
		string json = JsonConvert.SerializeObject(recordGroup, s_settings);
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}

	public void LoadRecord(JsonData recordData)
	{
		string text = recordData.ToString();
		// Invalid Base64 text throws a FormatException; a rejected $type throws a
		// JsonSerializationException.
		string json = Encoding.UTF8.GetString(Convert.FromBase64String(text));
		recordGroup = JsonConvert.DeserializeObject<RecordGroup>(json, s_settings);
		// A missing command list becomes an empty one, so Record_Update and Add can use it.
		if (recordGroup.offenceCmd == null)
		{
			recordGroup.offenceCmd = new List<RecordBody>();
		}
		m_playIndex = 0;
	}

	public void PlayRecord()
	{
		m_playIndex = 0;
		IsPlay = true;
	}

	// 리플레이 시계 (CommanderManager.recordflowTimer) 가 지난 명령들을 차례로 실행한다.
	public void Record_Update()
	{
		if (!IsPlay || recordGroup.offenceCmd == null)
		{
			return;
		}
		float now = CommanderManager.instance.recordflowTimer;
		// Plays every command that is due, several in one frame if needed: with Timers 1.0, 1.5
		// and 3.0 and a clock of 2.0, the first two run and the cursor stops at index 2.
		while (m_playIndex < recordGroup.offenceCmd.Count && recordGroup.offenceCmd[m_playIndex].Timer <= now)
		{
			Play(recordGroup.offenceCmd[m_playIndex]);
			m_playIndex++;
		}
	}

	private void Play(RecordBody body)
	{
		UnitManager unitManager = JalroRio.SingletonBase<UnitManager>.Instance;
		// Types not listed below are skipped, and the cursor still moves past them.
		switch (body.types)
		{
			case RecordBody.TYPES.MINIONSPAWN:
				{
					UNITSPAWN spawn = (UNITSPAWN)body;
					unitManager.Record_SpawnMinion(spawn.objname, spawn.uidx, spawn.idx, spawn.layer, new Vector3(spawn.x, spawn.y, spawn.z), 0);
				}
				break;
			case RecordBody.TYPES.AVATARSPAWN:
				{
					UNITSPAWN spawn = (UNITSPAWN)body;
					// Avatar spawns pass the header's decreasehp, or 0 when no offensive avatar
					// was recorded; minion spawns always pass 0.
					unitManager.Record_SpawnAvatar(spawn.objname, spawn.uidx, spawn.idx, spawn.layer, new Vector3(spawn.x, spawn.y, spawn.z), recordGroup.Header.Offensive.avatar == null ? 0 : recordGroup.Header.Offensive.avatar.decreasehp);
				}
				break;
			case RecordBody.TYPES.MOVEPOINT:
				{
					RecordMovePoint move = (RecordMovePoint)body;
					unitManager.MoveAll(new Vector3(move.x, move.y, move.z));
				}
				break;
			case RecordBody.TYPES.MOVETARGET:
				{
					GameObject target = GameObject.Find(((RecordMoveTarget)body).tname);
					if (target != null)
					{
						unitManager.MoveAll(target.transform);
					}
				}
				break;
			case RecordBody.TYPES.MOVE_SQUADPOINT:
				{
					RecordMoveSquadPoint move = (RecordMoveSquadPoint)body;
					CommanderManager.instance.OffensivePlayer.MoveSquad(move.minionidx, new Vector3(move.x, move.y, move.z));
				}
				break;
			case RecordBody.TYPES.MOVE_SQUADTARGET:
				{
					RecordMoveSquadTarget move = (RecordMoveSquadTarget)body;
					GameObject target = GameObject.Find(move.tname);
					if (target != null)
					{
						CommanderManager.instance.OffensivePlayer.MoveSquad(move.minionidx, target.transform.position, target.transform);
					}
				}
				break;
			case RecordBody.TYPES.USE_DRAGSKILL:
				{
					RecordDragSkill skill = (RecordDragSkill)body;
					unitManager.OnAvatarSkill(skill.num, new Vector3(skill.x, skill.y, skill.z));
				}
				break;
			case RecordBody.TYPES.OVER:
			case RecordBody.TYPES.BACKBUTTON_OVER:
				// This stops later Record_Update calls. The while loop does not check IsPlay, so
				// commands already due in the same call still run.
				IsPlay = false;
				break;
		}
	}

	#endregion
}

/*
 * Loads game data tables as components on this GameObject, each decrypted from a text asset. A
 * patch bundle is used when PatchManager has one under the table's name, and otherwise the
 * built-in resource. LoadGame queues one loader per table, runs them one after another, and
 * advances the patch screen's gauge by an equal share after each. Afterwards tables are looked up
 * by type with GetComponent through Get and IsLoaded, and removed by Unload/UnloadGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class TableManager : JalroRio.SingletonBase<TableManager>
{
	#region variable

	/// <summary>
	/// Decryption key and IV for every table text; they must be set through the string properties
	/// before any Load runs.
	/// </summary>
	private ObscuredString	encodeKey;
	private ObscuredString	encodeIV;

	/// <summary>
	/// Loaded straight from Resources inside LoadGame rather than as a table component, so it
	/// counts toward no progress and UnloadGame does not remove it.
	/// </summary>
	public Made_ClanWar_StageTable TableClanWarStage;

	#endregion

	#region property

	public string EncodeKey
	{
		set	{ encodeKey = value; }
		get	{ return encodeKey; }
	}

	public string EncodeIV
	{
		set	{ encodeIV = value; }
		get	{ return encodeIV; }
	}

	#endregion
	

	public IEnumerator LoadStringLocal()
	{
		yield return StartCoroutine(Load<TableDefineStringLocal>("_define_string_local"));
	}
	public IEnumerator LoadString()
	{
		yield return StartCoroutine(Load<TableDefineString>("_define_string"));
	}

	public IEnumerator LoadPatch()
	{
		yield break;


	}

	public void UnloadPatch()
	{

	}

	public IEnumerator LoadGame()
	{
		// Load is an iterator, so Enqueue only creates the enumerator; no table work happens until
		// it is dequeued and started below.
		Queue<IEnumerator> loader = new Queue<IEnumerator>();
		loader.Enqueue(Load<TableDefineConst>("_define_const"));
        loader.Enqueue(Load<TableColor>("color"));
		loader.Enqueue(Load<TableTutorial>("tutorial"));
		loader.Enqueue(Load<TableGuide>("guide"));
		loader.Enqueue(Load<TableGuideSub>("guide_sub"));
		loader.Enqueue(Load<TableAttendance_Monthly>("attendance"));
		loader.Enqueue(Load<TableAttendance_NR>("attendance_nr"));
		loader.Enqueue(Load<TableBuilding>("building"));
		loader.Enqueue(Load<TableBuildingCnt>("building_cnt"));
		loader.Enqueue(Load<TableBuildingLevel>("building_level"));
		loader.Enqueue(Load<TableBuildingBlock>("building_block"));
		loader.Enqueue(Load<TableBullet>("bullet"));
		loader.Enqueue(Load<TableLevel>("level"));
		loader.Enqueue(Load<TableShop>("shop"));
		loader.Enqueue(Load<TableShopPackage>("shop_package"));
		loader.Enqueue(Load<TableUnit>("unit"));
		loader.Enqueue(Load<TableUnitSkill>("unit_skill"));
		loader.Enqueue(Load<TableUnitSkillBuff>("unit_skill_buff"));
		loader.Enqueue(Load<TableUnitCostume>("unit_costume"));
		loader.Enqueue(Load<TableUnitCompose>("unit_compose"));
		loader.Enqueue(Load<TableUnitComposeRandom>("unit_compose_random"));
		loader.Enqueue(Load<TableUnitComposeRandomFail>("unit_compose_random_fail"));
		loader.Enqueue(Load<TableUnitLabAttr>("unit_lab_attr"));
		loader.Enqueue(Load<TableCollection>("unit_collect_buff"));
		loader.Enqueue(Load<TableUnitCollect>("unit_collect"));
		loader.Enqueue(Load<TableMap>("map"));
		loader.Enqueue(Load<TableStageAct>("stage_act"));
		loader.Enqueue(Load<TableStage>("stage"));
		loader.Enqueue(Load<TablePVPLeague>("pvp_league"));
		loader.Enqueue(Load<TableReward>("reward"));
		loader.Enqueue(Load<TableMiniGame>("mini_game"));
		loader.Enqueue(Load<TableItem>("item"));
		loader.Enqueue(Load<TableQuest>("quest"));
		loader.Enqueue(Load<TableRewardRanking>("reward_ranking"));
		loader.Enqueue(Load<TableAI>("unit_ai"));
		loader.Enqueue(Load<TableConditionList>("bullet_condition"));
		loader.Enqueue(Load<TableClanMark>("clan_mark"));
		loader.Enqueue(Load<TableClanJoinCondition>("clan__join_condition"));
		loader.Enqueue(Load<TableClanLab>("clan__lab"));
		loader.Enqueue(Load<TableClanDonation>("clan__donation"));
		loader.Enqueue(Load<TableDungeonDaily>("dungeon_daily"));
		// Runs synchronously at this point, before any queued table has loaded.
		TableClanWarStage = Resources.Load<Made_ClanWar_StageTable>("Table/clanwar_stageData");
		loader.Enqueue(Load<TableSoundFile>("sound"));
		loader.Enqueue(Load<TableDefenceBattle>("defence_war"));
		loader.Enqueue(Load<TablePopupGuide>("popup_guide"));

		{
			UIPatch patch = JalroRio.SingletonBase<UIManager>.Instance.Get<UIPatch>();
			{
				// Taken before the loop starts dequeuing. With the 44 queued tables each step adds
				// 1/44 ≈ 0.0227, which sums to 1.0.
				float allcount = (float)loader.Count;
				while (loader.Count > 0)
				{
					yield return StartCoroutine(loader.Dequeue());

					if (patch != null)
					{
						// The gauge animation is started but not awaited, so loading continues
						// while it plays.
						StartCoroutine(patch.LoadGageShowAddedValue(1.0f / allcount));
					}
					yield return YieldInsturctionCache.WaitForEndOfFrame;
				}
			}
		}
	}

	/// <summary>
	/// Also removes TableDefineString, which LoadString loads rather than LoadGame.
	/// </summary>
	public void UnloadGame()
	{
		Unload<TableDefineString>();
		Unload<TableDefineConst>();
		Unload<TableColor>();
		Unload<TableTutorial>();
		Unload<TableGuide>();
		Unload<TableGuideSub>();
		Unload<TableAttendance_Monthly>();
		Unload<TableBuilding>();
		Unload<TableBuildingCnt>();
		Unload<TableBuildingLevel>();
		Unload<TableBuildingBlock>();
		Unload<TableBullet>();
		Unload<TableLevel>();
		Unload<TableShop>();
		Unload<TableShopPackage>();
		Unload<TableUnit>();
		Unload<TableUnitSkill>();
		Unload<TableUnitSkillBuff>();
        Unload<TableUnitCostume>();
		Unload<TableUnitCompose>();
		Unload<TableUnitComposeRandom>();
		Unload<TableUnitComposeRandomFail>();
		Unload<TableUnitLabAttr>();
		Unload<TableUnitCollect>();
		Unload<TableCollection>();
		Unload<TableMap>();
		Unload<TableStageAct>();
		Unload<TableStage>();
		Unload<TablePVPLeague>();
		Unload<TableReward>();
		Unload<TableMiniGame>();
		Unload<TableItem>();
		Unload<TableQuest>();
		Unload<TableRewardRanking>();
		Unload<TableAI>();
		Unload<TableConditionList>();
		Unload<TableClanMark>();
		Unload<TableClanJoinCondition>();
		Unload<TableClanLab>();
		Unload<TableClanDonation>();
		Unload<TableDungeonDaily>();
		Unload<TableDefenceBattle>();
		Unload<TablePopupGuide>();
	}

	/// <summary>
	/// A table already on the GameObject is kept as is, so calling Load again for the same type
	/// does nothing.
	/// </summary>
	private IEnumerator Load<T>(string tableName) where T : JalroRio.TableBase
	{
		T table = gameObject.GetComponent<T>();
		if (table != null) { yield break; }

		string strText;

		// A patch bundle takes priority over the built-in resource of the same name.
		if (JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(tableName))
		{
			AssetBundleCreateRequest request = JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.Load_Bundle(tableName);
			// A null request leaves the table absent and logs nothing.
			if(null != request)
			{
				while (request.isDone == false) { yield return YieldInsturctionCache.WaitForEndOfFrame; }

				TextAsset data = request.assetBundle.mainAsset as TextAsset;

				strText = CryptoHandle.Decode(data.text, encodeKey, encodeIV);

				// Unload(false) frees the bundle but keeps the TextAsset already read from it.
				request.assetBundle.Unload(false);

				table = gameObject.AddComponent<T>();
				// On a failed parse the component is destroyed, so Get returns null and a later
				// Load tries again.
				if (!table.Load(strText))
				{
					JalroRio.Debugger.LogError("ERROR : TABLE LOAD FAIL - {0}", tableName);
					Destroy(table);
					yield break;
				}
			}
		}
		else
		{
			ResourceRequest request = JalroRio.ResourceLoader.GetPrefabAsync(JalroRio.ResourceLoader.DATA.TABLE, tableName);
			if (null != request)
			{
				// Polls every frame until the async resource load finishes.
				while (request.isDone == false) { yield return null; }

				table = gameObject.AddComponent<T>();

				TextAsset data = request.asset as TextAsset;
				strText = CryptoHandle.Decode( data.text, encodeKey, encodeIV );
				if (!table.Load(strText))
				{
					JalroRio.Debugger.LogError("ERROR : TABLE LOAD FAIL - {0}", tableName);
					Destroy(table);
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so GetComponent can still find the
	/// table within the same frame.
	/// </summary>
	private bool Unload<T>() where T : JalroRio.TableBase
	{
		T table = GetComponent<T>();
		if (table == null) { return false; }
		Destroy(table);
		return true;
	}

	public bool IsLoaded<T>() where T : JalroRio.TableBase
	{
		T table = GetComponent<T>();
		if (table == null) { return false; }
		// A present component can still report false through its own IsLoaded flag.
		return table.IsLoaded;
	}

	public T Get<T>() where T : JalroRio.TableBase
	{
		T table = GetComponent<T>();
		if (table == null) { return null; }
		return table;
	}

}

/*
 * Builds lookup tables from game data that map unit and building indices to the bullets they fire,
 * then fills one shared pool of bullet prefabs so battles can spawn and return bullets without
 * loading them again. Initialize must run first, because every Load method reads the two tables it
 * builds. Each Load variant gathers the indices for one kind of battle (live, tutorial, defence or
 * replayed record) and hands each bullet list to LoadToPool, which registers any prefab not yet
 * pooled and preloads its first boom effect. Spawn, Despawn and DespawnAll all reach the same pool
 * through GetSpawnPool, which creates it on this GameObject when it is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JalroRio;

// 전투에 사용되는 것들
public class BulletPool : SingletonBase<BulletPool>
{
	/// <summary>
	/// Bullet list for one unit or building index; mainIdx repeats the dictionary key.
	/// </summary>
	class BulletIndexData
	{
		public	int mainIdx;
		public	List<TableBullet.Data> bulletDatas = new List<TableBullet.Data>();
	}
	/// <summary>
	/// Keyed by unit idx; only units whose skills yield at least one bullet get an entry.
	/// </summary>
	private	Dictionary<int, BulletIndexData> unitBulletTable;
	/// <summary>
	/// Keyed by building level idx; holds each distinct bullet with a non-empty prefab.
	/// </summary>
	private	Dictionary<int, BulletIndexData> buildingBulletTable;

	public void Initialize()
	{
		unitBulletTable = new Dictionary<int, BulletIndexData>();
		buildingBulletTable = new Dictionary<int, BulletIndexData>();

		TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
		TableUnitSkill tableUnitSkill = TableManager.Instance.Get<TableUnitSkill>();
		TableBuildingLevel tableBuildingLevel = TableManager.Instance.Get<TableBuildingLevel>();
		TableBullet tableBullet = TableManager.Instance.Get<TableBullet>();

		BulletIndexData bulletData = null;
		foreach (var data in tableUnit.dict)
		{
			bulletData = new BulletIndexData();
			bulletData.mainIdx = data.Value.idx;

			// Each skill slot with a positive skill index and a positive bullet_idx adds one
			// bullet, so a unit with skills [3, 0, 7] can add up to two.
			for (int i = 0; i < data.Value.skill_idx.Length; ++i)
			{
				int skillIdx = data.Value.skill_idx[i];
				if (skillIdx <= 0)
					continue;

				var skillDatas = tableUnitSkill.GetData(skillIdx);
				if (skillDatas.bullet_idx <= 0)
					continue;

				var bulletDatas = tableBullet.GetData(skillDatas.bullet_idx);
				bulletData.bulletDatas.Add(bulletDatas);
			}

			if (bulletData.bulletDatas.Count > 0)
				unitBulletTable.Add(bulletData.mainIdx, bulletData);
		}

		bulletData = null;
		var etorBuilding = tableBuildingLevel.dict.GetEnumerator();
		var indexlist = new List<int>();
		// Each dictionary value is a list of building rows. indexlist is cleared per value, so a
		// bullet_idx repeated inside one list is stored once, while the same bullet in another
		// list is stored again.
		while (etorBuilding.MoveNext())
		{
			indexlist.Clear();
			var buildings = etorBuilding.Current.Value;
			for (int i = 0; i < buildings.Count; ++i)
			{
				if (buildings[i].bullet_idx <= 0 || indexlist.Contains(buildings[i].bullet_idx))
					continue;

				var bulletDatas = tableBullet.GetData(buildings[i].bullet_idx);
				if (bulletDatas == null || string.IsNullOrEmpty(bulletDatas.prefab))
					continue;

				// Several rows can share one building idx, so their bullets are appended to the
				// existing entry rather than added twice.
				if (buildingBulletTable.ContainsKey(buildings[i].idx))
					bulletData = buildingBulletTable[buildings[i].idx];
				else
				{
					bulletData = new BulletIndexData();
					bulletData.mainIdx = buildings[i].idx;
					buildingBulletTable.Add(bulletData.mainIdx, bulletData);
				}

				bulletData.bulletDatas.Add(bulletDatas);
				indexlist.Add(buildings[i].bullet_idx);
			}
		}
	}

	public IEnumerator Load_TutorialNPC(List<DefenceBattle_Info> unitarray)
	{
		for (int i = 0; i < unitarray.Count; i++)
		{
			// int.Parse throws on non-numeric Idx text instead of skipping the unit.
			var unitIdx = int.Parse(unitarray[i].Idx);
			if (!unitBulletTable.ContainsKey(unitIdx))
			{
				continue;
			}

			yield return StartCoroutine(LoadToPool(unitBulletTable[unitIdx].bulletDatas.GetEnumerator()));
		}
	}
	public IEnumerator Load_DefenceBattleNPC(List<int> unitarray)
	{
		for (int i = 0; i < unitarray.Count; i++)
		{
			var unitIdx = unitarray[i];
			if (!unitBulletTable.ContainsKey(unitIdx))
			{
				continue;
			}

			yield return StartCoroutine(LoadToPool(unitBulletTable[unitIdx].bulletDatas.GetEnumerator()));
		}
	}

	/// <summary>
	/// Preloads bullets in this order: own avatar, target avatar, units of the selected minion
	/// deck, target barracks, spawned buildings, then tutorial units. Indices with no table entry
	/// are skipped, and a prefab reached twice is pooled once because LoadToPool checks the pool
	/// first.
	/// </summary>
	public IEnumerator Load()
	{
		int avatarIndex = UserDataManager.Instance.GetSelectedAvatarIDX();
		if (unitBulletTable.ContainsKey(avatarIndex))
			yield return StartCoroutine(LoadToPool(unitBulletTable[avatarIndex].bulletDatas.GetEnumerator()));

		if (UserDataManager.Instance.targetAvatarIdx > 0)
		{
			int enemyavatar = UserDataManager.Instance.targetAvatarIdx;
			if (unitBulletTable.ContainsKey(enemyavatar))
				yield return StartCoroutine(LoadToPool(unitBulletTable[enemyavatar].bulletDatas.GetEnumerator()));
		}

		if (UserDataManager.Instance.users_minion_decks.ContainsKey(UserDataManager.Instance.users.Unit_Deck_Select_Num))
		{
			TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
			var minion_decks = UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num];
			var etor = minion_decks.GetEnumerator();
			while (etor.MoveNext())
			{
				if (!unitBulletTable.ContainsKey(etor.Current.Value.Unit_IDX))
					continue;

				yield return StartCoroutine(LoadToPool(unitBulletTable[etor.Current.Value.Unit_IDX].bulletDatas.GetEnumerator()));
			}
		}

		// 상대 병영
		if (UserDataManager.Instance.targetBarracks != null)
		{
			var etor = UserDataManager.Instance.targetBarracks.GetEnumerator();
			while (etor.MoveNext())
			{
				if (etor.Current.Value.UnitIndex <= 0)
					continue;

				if (!unitBulletTable.ContainsKey(etor.Current.Value.UnitIndex))
					continue;

				yield return StartCoroutine(LoadToPool(unitBulletTable[etor.Current.Value.UnitIndex].bulletDatas.GetEnumerator()));
			}
		}

		var buildingIndexList = ObjectManager.Instance.GetSpawnedBuildingIndexList();
		for (int i = 0; i < buildingIndexList.Count; ++i)
		{
			if (!buildingBulletTable.ContainsKey(buildingIndexList[i]))
				continue;

			yield return StartCoroutine(LoadToPool(buildingBulletTable[buildingIndexList[i]].bulletDatas.GetEnumerator()));
		}

		for (int i = 0; i < UnitManager.Instance.listTutorialUnit.Count; i++)
		{
			var UnitIdx = int.Parse(UnitManager.Instance.listTutorialUnit[i].Idx);
			if (!unitBulletTable.ContainsKey(UnitIdx))
			{
				continue;
			}
			yield return StartCoroutine(LoadToPool(unitBulletTable[UnitIdx].bulletDatas.GetEnumerator()));
		}
	}

	public IEnumerator Load_Record()
	{
		int avatarIndex = 0;
		// avatarIndex stays 0 when the offensive avatar is missing, and no unit bullets are loaded
		// for it unless the table has key 0.
		if(CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar != null)
		avatarIndex = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx;
		if (unitBulletTable.ContainsKey(avatarIndex))
			yield return StartCoroutine(LoadToPool(unitBulletTable[avatarIndex].bulletDatas.GetEnumerator()));

		if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar != null)
		{
			if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar.idx > 0)
			{
				int enemyavatar = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar.idx;
				if (unitBulletTable.ContainsKey(enemyavatar))
					yield return StartCoroutine(LoadToPool(unitBulletTable[enemyavatar].bulletDatas.GetEnumerator()));
			}
		}

		var offenminion = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions;
		if (offenminion != null)
		{
			for (int i = 0; i < offenminion.Length; i++)
			{
				if (offenminion[i].idx > 0)
				{
					if (!unitBulletTable.ContainsKey(offenminion[i].idx))
						continue;

					yield return StartCoroutine(LoadToPool(unitBulletTable[offenminion[i].idx].bulletDatas.GetEnumerator()));
				}
			}
		}

		var defenminion = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.minions;
		if (defenminion != null)
		{
			for (int i = 0; i < defenminion.Length; i++)
			{
				if (defenminion[i].idx > 0)
				{
					if (!unitBulletTable.ContainsKey(defenminion[i].idx))
						continue;

					yield return StartCoroutine(LoadToPool(unitBulletTable[defenminion[i].idx].bulletDatas.GetEnumerator()));
				}
			}
		}

		// building may have bullet
		var buildingIndexList = ObjectManager.Instance.GetSpawnedBuildingIndexList();
		for (int i = 0; i < buildingIndexList.Count; ++i)
		{
			if (!buildingBulletTable.ContainsKey(buildingIndexList[i]))
				continue;

			yield return StartCoroutine(LoadToPool(buildingBulletTable[buildingIndexList[i]].bulletDatas.GetEnumerator()));
		}
		yield return null;
	}

	/// <summary>
	/// Each prefab is loaded and its first boom effect finished before the next bullet, then one
	/// end-of-frame wait follows the whole list.
	/// </summary>
	IEnumerator LoadToPool(List<TableBullet.Data>.Enumerator etor)
	{
		PathologicalGames.SpawnPool shared = GetSpawnPool();
		while (etor.MoveNext())
		{
			// The pool is keyed by the prefab string, so a bullet already pooled from an earlier
			// list is skipped here.
			if (string.IsNullOrEmpty(etor.Current.prefab) || shared.prefabPools.ContainsKey(etor.Current.prefab))
				continue;

			GameObject goPrefab = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.BULLET, etor.Current.prefab) as GameObject;
			if (goPrefab == null)
				continue;

			// Sets the loaded prefab's name to the table's prefab string before it is handed to
			// the new PrefabPool.
			goPrefab.name = etor.Current.prefab;
			PathologicalGames.PrefabPool newlist = new PathologicalGames.PrefabPool(goPrefab.transform);
			// ReApplyShaders is attached only when running in the Windows editor, and only once
			// per prefab.
			if (Application.platform == RuntimePlatform.WindowsEditor
				&& goPrefab.GetComponent<ReApplyShaders>() == null)
				goPrefab.AddComponent<ReApplyShaders>();
			shared.CreatePrefabPool(newlist);

			BulletBase bulletbase = goPrefab.GetComponent<BulletBase>();
			if (bulletbase != null
				&& bulletbase.boomEffects != null
				&& bulletbase.boomEffects.Length > 0)
			{
				// Only boomEffects[0] is preloaded; later entries are not handled here.
				yield return StartCoroutine(SingletonBase<BoomPool>.Instance.LoadToPool(bulletbase.boomEffects[0].effectName));
			}
		}

		yield return YieldInsturctionCache.WaitForEndOfFrame;
	}

	public void Unload()
	{
		PathologicalGames.SpawnPool shared = GetSpawnPool();
		shared.DespawnAll();
		// Removes the SpawnPool component; the next GetSpawnPool call creates a fresh pool named
		// "Bullet".
		DestroyImmediate(shared);
	}

	public Transform RequestSpawn(string prefab, Transform parent)
	{
		return Spawn(prefab, parent);
	}

	public void ReturnSpawned(Transform tr)
	{
		Despawn(tr);
	}

	public void Reset()
	{
		DespawnAll();
	}

	Transform Spawn(string prefabName,
						Transform parent,
						string tag = null)
	{
		if (string.IsNullOrEmpty(prefabName))
			return null;

		// Only the text after the last '/' is used as the pool key, e.g. "fx/arrow" spawns
		// "arrow"; a name without '/' is used unchanged.
		string[] prefabNames = prefabName.Split(new char[] { '/' });
		PathologicalGames.SpawnPool ResourceLoader = GetSpawnPool();
		var tr = ResourceLoader.Spawn(prefabNames[prefabNames.Length - 1]);
		if (tr == null)
			return null;

		tr.parent = parent;
		if (string.IsNullOrEmpty(tag) == false)
			tr.tag = tag;

		return tr;
	}

	void Despawn(Transform spawned)
	{
		var ResourceLoader = GetSpawnPool();
		// Transforms this pool did not spawn are ignored, so a double return does nothing.
		if (ResourceLoader.IsSpawned(spawned) == false)
			return;

		// Returned bullets are re-parented under this manager's transform.
		ResourceLoader.Despawn(spawned, this.transform);
	}

	void DespawnAll()
	{
		var ResourceLoader = GetSpawnPool();
		var etor = ResourceLoader.prefabPools.GetEnumerator();
		while (etor.MoveNext())
		{
			var prefabpool = etor.Current;
			if (prefabpool.Value == null || prefabpool.Value.spawned == null)
				continue;

			// Walks backwards and stops before index 0, so the first spawned instance is left for
			// the step below.
			for (int i = prefabpool.Value.spawned.Count - 1; i > 0; i--)
			{
				if (prefabpool.Value._spawned[i] != null)
					ResourceLoader.Despawn(prefabpool.Value.spawned[i], this.transform);
			}

			// When exactly one spawned instance remains, despawned copies beyond one are culled at
			// once, e.g. totalCount 5 gives cullMaxPerPass 4. Culling is switched off again right
			// after that last despawn.
			if (prefabpool.Value.spawned.Count == 1)
			{
				if (prefabpool.Value.despawned.Count > 1)
				{
					prefabpool.Value.cullAbove = 1;
					prefabpool.Value.cullDelay = 0;
					prefabpool.Value.cullDespawned = true;
					prefabpool.Value.cullMaxPerPass = prefabpool.Value.totalCount - 1;
				}
				ResourceLoader.Despawn(prefabpool.Value.spawned[0], this.transform);
				prefabpool.Value.cullDespawned = false;
			}
		}
	}

	PathologicalGames.SpawnPool GetSpawnPool()
	{
		PathologicalGames.SpawnPool sp = GetComponent<PathologicalGames.SpawnPool>();
		// Creates the pool on first use, so every spawn and despawn shares the single "Bullet"
		// pool on this GameObject.
		if (sp == null)
			sp = PathologicalGames.PoolManager.Pools.Create("Bullet", gameObject);
		return sp;
	}
}

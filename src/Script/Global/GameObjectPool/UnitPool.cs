/*
 * Loads unit prefabs into two PathologicalGames spawn pools and hands out or takes back their
 * instances. The Offence pool sits on this object and the Defence pool on a separate object that
 * GetSpawnPool creates on demand. The load coroutines read deck, costume, friend or enemy data to
 * get prefab names. Each name is loaded synchronously when PatchManager already holds it, and
 * otherwise through ResourceLoader over several frames. Either way it is registered as a
 * PrefabPool only once. RequestSpawn, ReturnSpawned and the despawn helpers then route instances
 * by pool name or by layer, reparenting returned ones under the owning pool's object.
 */
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

public class UnitPool : SingletonBase<UnitPool>
{
    /// <summary>
    /// Parent for despawned Defensive-layer instances. It is assigned only inside GetSpawnPool, and
    /// only when the Defence pool did not exist yet.
    /// </summary>
    private GameObject DefencePoolObj;
    private GameObject RecordPoolObj;

    /// <summary>
    /// 출전 유닛 로드
    /// </summary>
    public IEnumerator Load_DeckUnit_Preload()
    {
        // Minion units are removed before loading here. The preload variant has no reset flag,
        // unlike Load_DeckUnit.
        SpawnPool spawnPool = GetSpawnPool();
        spawnPool.RemoveUnit("Minion");

        // If the selected deck number has no entry in users_minion_decks, nothing is loaded and
        // the coroutine just yields once.
        if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
        {
            var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
            foreach (var deck in GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num])
            {
                string prefab = tableUnit.GetData(deck.Value.Unit_IDX).prefab;

                if (PatchManager.Instance.isContainKey(prefab))
                {
                    // A patched prefab goes through plain LoadPrefab. Only the asynchronous branch
                    // uses the BattleReady registration.
                    LoadPrefab(spawnPool, prefab, "Offensive");
                }
                else
                {
                    // Each asynchronous load finishes before the next deck entry is looked at, so
                    // prefabs register in deck order.
                    yield return LoadPrefabAsync_BattleReady(spawnPool, prefab, "Offensive");
                }
            }
        }
        yield return null;

    }

    /// <summary>
    /// 출전 유닛 로드
    /// </summary>
    public IEnumerator Load_DeckUnit(bool reset = true)
    {
        SpawnPool spawnPool = GetSpawnPool();
        // With reset false, existing Minion entries stay. LoadPrefab and LoadPrefabAsync then skip
        // any prefab name the pool already has.
        if (reset) 
        {
            spawnPool.RemoveUnit("Minion");
        }

        if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
        {
            var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
            foreach (var deck in GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num])
            {
                string prefab = tableUnit.GetData(deck.Value.Unit_IDX).prefab;

                if (PatchManager.Instance.isContainKey(prefab))
                {
                    LoadPrefab(spawnPool, prefab, "Offensive");
                }
                else
                {
                    yield return LoadPrefabAsync(spawnPool, prefab, "Offensive");
                }
            }
        }
        yield return null;

    }

    /// <summary>
    /// 아바타 로드
    /// </summary>
    public IEnumerator Load_AvatarUnit(bool reset = true)
    {
        SpawnPool spawnPool = GetSpawnPool();
        if (reset) 
        {
            spawnPool.RemoveUnit("Avatar");
        }
 
        var tableUnitCostume = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
        // The avatar prefab comes from the costume table row of the user's selected costume, not
        // from the unit table.
        var avatarCostumeIdx = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarCostumeIdx();
        var costumeData = tableUnitCostume.GetData(avatarCostumeIdx);

        if (PatchManager.Instance.isContainKey(costumeData.prefab))
        {
            LoadPrefab(spawnPool, costumeData.prefab, "Offensive");
        }
        else
        {
            yield return LoadPrefabAsync(spawnPool, costumeData.prefab, "Offensive");
        }
		
        yield return null;
    }
	
/// <summary>
    /// 출전 유닛 로드
    /// </summary>
    public IEnumerator Load_TargetDeckUnit()
    {
        SpawnPool spawnPool = GetSpawnPool();

        // Only the first entry the dictionary enumeration yields is loaded, because of the break
        // below. An empty target_minion_deck loads nothing. Existing pool entries are not removed
        // first.
        foreach (var deckItem in GlobalBase<UserDataManager>.Instance.target_minion_deck)
        {
            var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();

            foreach (var deck in deckItem.Value)
            {
                string prefab = tableUnit.GetData(deck.Value.Unit_IDX).prefab;

                if (PatchManager.Instance.isContainKey(prefab))
                {
                    LoadPrefab(spawnPool, prefab, "Offensive");
                }
                else
                {
                    yield return LoadPrefabAsync(spawnPool, prefab, "Offensive");
                }
            }

            break;
        }
        yield return null;
    }


    /// <summary>
    /// 아바타 로드
    /// </summary>
    public IEnumerator Load_TargetAvatarUnit()
    {
        SpawnPool spawnPool = GetSpawnPool();

        var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
        var tableUnitCostume = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();

        // The costume prefab is loaded only if it also appears in this array. Repeated matches
        // cost nothing, because both loaders return early once the name is registered.
        string[] prefabArrayUnitCostume = tableUnitCostume.GetPrefabArray();

        int avatarIdx = GlobalBase<SocialManager>.Instance.TargetFriendInfo.Costume_IDX;
        var costumeData = tableUnitCostume.GetData(avatarIdx);

        // An unknown Costume_IDX ends the coroutine without loading anything or yielding a frame.
        if (costumeData == null)
            yield break;

        for (int i = 0; i < prefabArrayUnitCostume.Length; i++)
        {
            if (prefabArrayUnitCostume[i] == costumeData.prefab)
            {
                if (PatchManager.Instance.isContainKey(costumeData.prefab))
                {
                    LoadPrefab(spawnPool, costumeData.prefab, "Offensive");
                }
                else
                {
                    yield return LoadPrefabAsync(spawnPool, costumeData.prefab, "Offensive");
                }
            }
        }

        yield return null;
    }
	
    /// <summary>
    /// 출전 유닛 로드
    /// </summary>
    public IEnumerator Load_DefencePool(Dictionary<int, int> defunits)
    {
        // The literal "Offence" reaches the Offence pool only if it equals TagMask.Offence.
        // Otherwise GetSpawnPool falls through to the SpawnPool component on this object.
        string poolname = "Offence";
        string layer = "Offensive";
		
        SpawnPool spawnPool = GetSpawnPool(poolname);

        var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();

        // Each key is a unit table index and each value is how many instances to preload. For
        // example, {101: 3} registers unit 101's prefab with preloadAmount 3. This path always
        // loads synchronously from ResourceLoader and ignores PatchManager.
        foreach (var units in defunits)
        {
            int amount = units.Value;
            int idx = units.Key;
			
            TableUnit.Data _data = tableUnit.GetData(idx);
            string unitName = _data.prefab;
            LoadPrefabAmount(spawnPool, unitName, amount, layer);
        }

        yield return null;

    }


    /// <summary>
    /// 출전 유닛 로드
    /// </summary>
    public IEnumerator Load_RecordUnit(string turntype, int[] units)
    {

        string poolname = string.Empty;
        string layer = string.Empty;

        // turntype is compared with the enum member names. Any other string leaves poolname and
        // layer empty, so the Offence pool is used with an empty layer name.
        if (turntype == TurnType.Offence.ToString())
        {
            poolname = "Offence";
            layer = "Offensive";
        }
        else if (turntype == TurnType.Defence.ToString())
        {
            poolname = "Defence";
            layer = "Defensive";
        }

        // The pool is fetched, and created if needed, before the null check on units. A null array
        // still sets up both pools.
        SpawnPool spawnPool = GetSpawnPool(poolname);

        var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();

        if (units == null)
            yield break;

        for (int i = 0; i < units.Length; i++)
        {
            TableUnit.Data _data = tableUnit.GetData(units[i]);
            // Indexes missing from the unit table are skipped instead of stopping the whole load.
            if (_data == null)
                continue;

            string unitName = _data.prefab;

            if (PatchManager.Instance.isContainKey(unitName))
            {
                LoadPrefab(spawnPool, unitName, layer);
            }
            else
            {
                yield return LoadPrefabAsync(spawnPool, unitName, layer);
            }
        }
        yield return null;

    }

    /// <summary>
    /// 보스 몬스터 로드
    /// </summary>
    /// <returns></returns>
    public IEnumerator Load_Enemy(string[] units, System.Action next)
    {
        // Enemy prefabs always go into the Defence pool on the Defensive layer, whatever pool the
        // caller uses elsewhere.
        SpawnPool spawnPool = GetSpawnPool(TagMask.Defence);

        if (units != null)
        {
            for (int i = 0; i < units.Length; i++)
            {
                if (PatchManager.Instance.isContainKey(units[i]))
                {
                    LoadPrefab(spawnPool, units[i], "Defensive");
                }
                else
                {
                    yield return LoadPrefabAsync(spawnPool, units[i], "Defensive");
                }
            }
        }

        // The battle flag is raised only after every enemy prefab is registered. It is raised even
        // when units is null.
        GlobalBase<BattleManager>.Instance.isPlayingBattle = true;

        // Load complited
        if (next != null)
            next();
        yield return null;
    }

    /// <summary>
    /// 보스 몬스터 로드
    /// </summary>
    /// <returns></returns>
    public IEnumerator Load_Enemy(string[] units)
    {
        SpawnPool spawnPool = GetSpawnPool(TagMask.Defence);

        if (units != null)
        {
            for (int i = 0; i < units.Length; i++)
            {
                if (PatchManager.Instance.isContainKey(units[i]))
                {
                    LoadPrefab(spawnPool, units[i], "Defensive");
                }
                else
                {
                    yield return LoadPrefabAsync(spawnPool, units[i], "Defensive");
                }
            }
        }

        GlobalBase<BattleManager>.Instance.isPlayingBattle = true;
        yield return null;

    }

    /// <summary>
    /// Preloads only the fixed "unit_balloon" prefab into the Offence pool. Unlike the other
    /// loaders, it ends without a final extra frame.
    /// </summary>
    public IEnumerator Load()
    {
        var tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
        var tableUnitCostume = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();

        string[] prefabArrayUnit = tableUnit.GetPrefabArray();
        string[] prefabArrayUnitCostume = tableUnitCostume.GetPrefabArray();
		
        SpawnPool spawnPool = GetSpawnPool();
        string[] units = { "unit_balloon" };

        for (int i = 0; i < units.Length; i++)
        {
            if (PatchManager.Instance.isContainKey(units[i]))
            {
                LoadPrefab(spawnPool, units[i], "Offensive");
            }
            else
            {
                yield return LoadPrefabAsync(spawnPool, units[i], "Offensive");
            }
        }
    }

    public void Unload()
    {
        SpawnPool spawnPool = GetSpawnPool();
        // Every instance is despawned before the SpawnPool component is destroyed. After that,
        // GetComponent finds nothing, and the next GetSpawnPool call creates the Offence pool
        // again.
        spawnPool.DespawnAll();
        Destroy(spawnPool);
    }

    public Transform RequestSpawn(string prefab, Transform parent, string poolname = "")
    {
        // Spawns without setting a tag. An empty poolname selects the Offence pool.
        return Spawn(prefab, parent, null, poolname);
    }

    public void ReturnSpawned(Transform tr)
    {
        Despawn(tr);
    }

    /// <summary>
    /// 풀링되어있는 유닛 전체 회수
    /// </summary>
    public void Reset()
    {
        DespawnAll();
    }

    /// <summary>
    /// 넘어온 prefab 이름으로 스폰 후 부모를 연결해준다.
    /// </summary>
    /// <param name="prefabName"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    private Transform Spawn(string prefabName, Transform parent, string tag = null, string poolname = "")
    {
        // Only the last path segment is used as the pool key, so "units/orc" spawns the prefab
        // registered as "orc".
        if (string.IsNullOrEmpty(prefabName)) return null;

        string[] pathList = prefabName.Split('/');

        SpawnPool spawnPool = GetSpawnPool(poolname);
        Transform unitTr = spawnPool.Spawn(pathList[pathList.Length - 1]);
        // Null is returned when the pool gave nothing or when parent is null. In the second case,
        // the instance spawned above is not handed back to the caller.
        if (unitTr == null || parent == null) return null;

        unitTr.parent = parent;

        if (!string.IsNullOrEmpty(tag))
        {
            unitTr.tag = tag;
        }

        return unitTr;
    }

    /// <summary>
    /// 넘어온 Transform를 회수 처리한다.
    /// </summary>
    /// <param name="spawned"></param>
    private void Despawn(Transform spawned)
    {
        if (spawned != null)
        {
            // The pool is chosen by the instance's layer, the layer LoadPrefab set recursively.
            // Defensive instances return under DefencePoolObj, and all others return under this
            // object.
            if (spawned.gameObject.layer == LayerMask.NameToLayer("Defensive"))
            {
                SpawnPool spawnPool = GetSpawnPool(TagMask.Defence);
                // IsSpawned makes the call do nothing for transforms this pool does not track,
                // including ones already despawned.
                if (spawnPool == null || !spawnPool.IsSpawned(spawned)) return;
                spawnPool.Despawn(spawned, DefencePoolObj.transform);
            }
            else
            {
                SpawnPool spawnPool = GetSpawnPool();
                if (spawnPool == null || !spawnPool.IsSpawned(spawned)) return;
                spawnPool.Despawn(spawned, transform);
            }
        }
        else
        {
            // A null transform takes the Offence pool branch, and IsSpawned decides whether
            // anything happens.
            SpawnPool spawnPool = GetSpawnPool();
            if (spawnPool == null || !spawnPool.IsSpawned(spawned)) return;
            spawnPool.Despawn(spawned, transform);
        }
    }

    private void DespawnAll()
    {
        // Each pool is drained only if GetSpawnPool returns one. Offence instances go back under
        // this transform and Defence instances under DefencePoolObj.
        if (GetSpawnPool(TagMask.Offence) != null)
        {
            SpawnPool spawnPool = GetSpawnPool(TagMask.Offence);
            DespawnPool(ref spawnPool, transform);
            spawnPool = null;
        }

        if (GetSpawnPool(TagMask.Defence) != null)
        {
            SpawnPool spawnPool = GetSpawnPool(TagMask.Defence);
            DespawnPool(ref spawnPool, DefencePoolObj.transform);
            spawnPool = null;
        }
    }

    private void DespawnPool(ref SpawnPool spawnPool, Transform parent)
    {
        Dictionary<string, PrefabPool>.Enumerator etor = spawnPool.prefabPools.GetEnumerator();

        while (etor.MoveNext())
        {
            KeyValuePair<string, PrefabPool> data = etor.Current;
            if (data.Value == null || data.Value.spawned == null) continue;

            // The loop walks backwards because each Despawn takes an entry out of the spawned
            // list, which would shift the indexes still ahead of a forward loop.
            for (int i = data.Value.spawned.Count - 1; i > -1; i--)
            {
                spawnPool.Despawn(data.Value.spawned[i], parent);
            }

            // Handles a pool that still lists exactly one spawned instance after the loop.
            if (data.Value.spawned.Count == 1)
            {
                // When more than one despawned instance is held, culling is set to trim above one,
                // with no delay. It may remove up to totalCount - 1 per pass; for totalCount 5
                // that is 4 per pass.
                if (data.Value.despawned.Count > 1)
                {
                    data.Value.cullAbove = 1;
                    data.Value.cullDelay = 0;
                    data.Value.cullDespawned = true;
                    data.Value.cullMaxPerPass = data.Value.totalCount - 1;
                }

                spawnPool.Despawn(data.Value.spawned[0], parent);

                // Culling is switched off again right after that despawn, so later despawns in
                // this pool do not trigger it.
                data.Value.cullDespawned = false;
            }

        }
    }

    /// <summary>
    /// Returns only Minion-tagged instances of the Offence pool to this transform. Defence pool
    /// instances and other tags stay spawned.
    /// </summary>
    public void DesapwanUnit()
    {
        SpawnPool spawnPool = GetSpawnPool(TagMask.Offence);
        Dictionary<string, PrefabPool>.Enumerator etor = spawnPool.prefabPools.GetEnumerator();

        while (etor.MoveNext())
        {
            KeyValuePair<string, PrefabPool> data = etor.Current;
            if (data.Value == null || data.Value.spawned == null) continue;

            for (int i = data.Value.spawned.Count - 1; i > -1; i--)
            {
                if (data.Value.spawned[i].CompareTag("Minion") && spawnPool != null)
                {
                    spawnPool.Despawn(data.Value.spawned[i], transform);
                }
            }
        }

    }

    public void DestroyMinionPool()
    {
        SingletonBase<UnitManager>.Instance.Reset();
        // Inactive children are included, so despawned instances parented under this object are
        // found as well.
        Seeker[] seekers = transform.GetComponentsInChildren<Seeker>(true);

        // 공격쪽 유닛
        SpawnPool spawnPool = GetSpawnPool();
        if (spawnPool != null)
        {
            for (int i = 0; i < seekers.Length; i++)
            {
                // For each Minion-tagged Seeker, the Offence pool's prefab entry with the same
                // object name is removed.
                if (seekers[i].CompareTag("Minion"))
                {
                    if (spawnPool != null)
                    {
                        spawnPool.prefabs._Remove(seekers[i].name);
                    }
                }
            }
        }

        // The children are collected again after the Offence entries are removed, before the
        // Defence pass runs.
        seekers = transform.GetComponentsInChildren<Seeker>(true);

        // 방어쪽 유닛
        spawnPool = null;
        spawnPool = GetSpawnPool(TagMask.Defence);
        if (spawnPool != null)
        {
            for (int i = 0; i < seekers.Length; i++)
            {
                // The Defence pool entries are chosen by the Defensive layer instead of the tag.
                if (seekers[i].gameObject.layer == LayerMask.NameToLayer("Defensive"))
                {
                    if (spawnPool != null)
                    {
                        spawnPool.prefabs._Remove(seekers[i].name);
                    }
                }
            }

            // The Avatar and Minion units are removed from the Defence pool only. The Offence
            // pool's units are not removed here.
            spawnPool.RemoveUnit("Avatar");
            spawnPool.RemoveUnit("Minion");
        }

        seekers = null;
        spawnPool = null;
    }

    public SpawnPool GetSpawnPool(string poolname = "")
    {
        // Both pools are created lazily the first time this object has no SpawnPool component. The
        // Defence pool is only created if the PoolManager does not hold one already.
        var spawnPool = GetComponent<SpawnPool>();
        if (spawnPool == null)
        {
            PoolManager.Pools.Create(TagMask.Offence, gameObject);

            if (!PoolManager.Pools.ContainsKey(TagMask.Defence))
            {
                DefencePoolObj = new GameObject("DefecneUnitPool");
                DefencePoolObj.transform.position = Vector3.zero;
                DefencePoolObj.transform.localScale = Vector3.one;
                PoolManager.Pools.Create(TagMask.Defence, DefencePoolObj);
            }
        }

        // An empty name or the Offence name gets the Offence pool, and the Defence name gets the
        // Defence pool. Any other name returns the component found above, which is null on the
        // call that created the pools.
        if (poolname == string.Empty || poolname == TagMask.Offence)
        {
            return PoolManager.Pools[TagMask.Offence];
        }

        switch (poolname)
        {
            case TagMask.Defence:
                return PoolManager.Pools[poolname];
        }

        return spawnPool;
    }
    public void LoadPrefab(SpawnPool spawnPool, string prefab, string layer = "Offensive")
    {
        // The call is skipped if the prefab name is already registered. This is why repeated load
        // calls for one unit are cheap.
        if (spawnPool.prefabs.ContainsKey(prefab))
        {
            return;
        }

        GameObject go = PatchManager.Instance.Load_File_Sync<GameObject>(prefab);
        if (go == null)
        {
            Debug.LogError("Error");
        }

        // The loaded object is renamed to the prefab string so the pool's prefab entry uses that
        // name. That lets the ContainsKey check above match on later calls.
        go.name = prefab;
        // The layer is set on the loaded object and all its children before registration. Despawn
        // later reads that layer to pick the pool.
        GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));

        var unit = new PrefabPool(go.transform);
        spawnPool.CreatePrefabPool(unit);
    }

    public void LoadPrefab_Preload(SpawnPool spawnPool, string prefab, string layer = "Offensive")
    {
        if (spawnPool.prefabs.ContainsKey(prefab))
        {
            return;
        }

        GameObject go = PatchManager.Instance.Load_File_Sync<GameObject>(prefab);
        if (go == null)
        {
            Debug.LogError("Error");
        }

        go.name = prefab;
        GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));

        var unit = new PrefabPool(go.transform);
        // Same steps as LoadPrefab, but the pool is registered through
        // CreatePrefabPool_BattleReady.
        spawnPool.CreatePrefabPool_BattleReady(unit);
    }

    public void LoadPrefabAmount(SpawnPool spawnPool, string prefab, int amount, string layer = "Offensive")
    {
        if (spawnPool.prefabs.ContainsKey(prefab))
        {
            return;
        }

        // Loads synchronously from ResourceLoader's unit data instead of PatchManager.
        GameObject go = ResourceLoader.GetPrefab(ResourceLoader.DATA.UNIT, prefab) as GameObject;

        if (go == null)
        {
            Debug.LogError("Error");
        }

        go.name = prefab;

        GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));

        PrefabPool unit = new PrefabPool(go.transform);
        // The preloaded flag is cleared and preloadAmount is set before registration, so the pool
        // gets the requested count to create.
        unit._preloaded = false;
        unit.preloadAmount = amount;
        spawnPool.CreatePrefabPool(unit);
    }

    public IEnumerator LoadPrefabAsyncAmount(SpawnPool spawnPool, string prefab, int amount, string layer = "Offensive")
    {
        if (spawnPool.prefabs.ContainsKey(prefab))
        {
            // A name that is already registered ends the coroutine at once, without waiting a
            // frame.
            yield break;
        }

        ResourceRequest request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UNIT, prefab);

        if (request != null)
        {
            // The request is polled once per frame at end of frame until it finishes.
            while (!request.isDone)
            {
                yield return YieldInsturctionCache.WaitForEndOfFrame;
            }

            GameObject go = request.asset as GameObject;
            // A null request, or an asset that is not a GameObject, ends the load silently with
            // nothing registered.
            if (go != null)
            {
                // The asset keeps its own name here. Later ContainsKey checks match only when that
                // name equals the prefab string.
                GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));

                PrefabPool unit = new PrefabPool(go.transform);
                // Same preload setup as LoadPrefabAmount, applied after the asynchronous load
                // finishes.
                unit._preloaded = false;
                unit.preloadAmount = amount;
                spawnPool.CreatePrefabPool(unit);
            }
        }
    }

    public IEnumerator LoadPrefabAsync(SpawnPool spawnPool, string prefab, string layer = "Offensive")
    {
        if (spawnPool.prefabs.ContainsKey(prefab))
        {
            yield break;
        }
        ResourceRequest request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UNIT, prefab);

        if (request != null)
        {
            while (!request.isDone)
            {
                yield return YieldInsturctionCache.WaitForEndOfFrame;
            }

            GameObject go = request.asset as GameObject;
            if (go != null)
            {
                GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));

                PrefabPool unit = new PrefabPool(go.transform);
                // No preload amount is set here, so the pool keeps the PrefabPool's own defaults.
                spawnPool.CreatePrefabPool(unit);
            }
        }
    }

    public IEnumerator LoadPrefabAsync_BattleReady(SpawnPool spawnPool, string prefab, string layer = "Offensive")
	{
		if(spawnPool.prefabs.ContainsKey(prefab))
		{
			yield break;
		}
		
		ResourceRequest request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UNIT, prefab);
		
		if(request != null)
		{
			while(!request.isDone)
			{
				yield return YieldInsturctionCache.WaitForEndOfFrame;
			}
			
			GameObject go = request.asset as GameObject;
			if(go != null)
			{
				GlobalFunction.RecursiveSetLayer(go.transform, LayerMask.NameToLayer(layer));
				
				PrefabPool unit = new PrefabPool(go.transform);
				// This is the asynchronous counterpart used by Load_DeckUnit_Preload. It registers
				// through CreatePrefabPool_BattleReady instead of CreatePrefabPool.
				spawnPool.CreatePrefabPool_BattleReady(unit);
			}
		}
	}
}

/*
 * Keeps map prefabs in a PathologicalGames SpawnPool named "Map" on this singleton's own
 * GameObject. GetSpawnPool creates that pool on first use. Load is a coroutine that preloads only
 * the home-town map, the first prefab in the map table. Spawn adds any other map prefab
 * synchronously the first time it is asked for. Prefabs come from PatchManager bundles when it
 * holds the key, otherwise from ResourceLoader's map data. Reset returns every spawned instance,
 * then destroys every prefab pool except the home-town one, so that map stays ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

public class MapPool : JalroRio.SingletonBase<MapPool>
{
	/// <summary>
	/// Full path of the home-town map. Load sets it and DestroyPoolObject reads it, so Load must
	/// have run before Reset.
	/// </summary>
	string homeTownMapName;

	#region public 함수.
	public IEnumerator Load()
	{
		TableMap tableMap = JalroRio.SingletonBase<TableManager>.Instance.Get<TableMap>();
		{
			string[] mapNames = tableMap.GetPrefabArray();
			// Index 0 of the table's prefab array is taken as the home-town map; an empty array
			// throws here.
			homeTownMapName = mapNames[0];
			yield return StartCoroutine(AddPrefabPool(homeTownMapName));
		}

		yield return null;
	}

	private IEnumerator AddPrefabPool( string prefabName )
	{
		SpawnPool spawnPool = GetSpawnPool();

		if(JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(prefabName))
		{
			AssetBundleCreateRequest resourceRequest = JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.Load_Bundle(prefabName);
			if(resourceRequest != null)
			{
				// Polls once per frame until the bundle has finished loading.
				while(!resourceRequest.isDone)
					yield return null;
				
				var goPrefab = resourceRequest.assetBundle.mainAsset as GameObject;
				// ReApplyShaders is added only when running in the Windows editor, and only if the
				// prefab lacks one.
				if(Application.platform == RuntimePlatform.WindowsEditor) {
					if(goPrefab.GetComponent<ReApplyShaders>() == null) {
						goPrefab.AddComponent<ReApplyShaders>();
					}
				}

				// 임시
				if(goPrefab != null && goPrefab.transform.FindChild("shadowmap"))
				{
					Transform obj = goPrefab.transform.FindChild("shadowmap");
					Vector3 pos = obj.localPosition;
					// Keeps the shadowmap child's x and z but sets its local y to -0.7 on the
					// prefab itself, so every spawned copy inherits it.
					obj.localPosition = VVector3.GetVec3( pos.x, -0.7f, pos.z );
				}

				PrefabPool prefabPool = new PrefabPool(goPrefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);
				// Unload(false) releases the bundle but keeps the already loaded prefab object,
				// which the new pool still references.
				resourceRequest.assetBundle.Unload(false);
			}
			yield return null;
		}
		else
		{
			ResourceRequest resourceRequest = JalroRio.ResourceLoader.GetPrefabAsync(JalroRio.ResourceLoader.DATA.MAP, prefabName);
			if(resourceRequest != null)
			{
				while(!resourceRequest.isDone)
					yield return null;
		
				var goPrefab = resourceRequest.asset as GameObject;
				
				// 임시
				if(goPrefab != null && goPrefab.transform.FindChild("shadowmap"))
				{
					Transform obj = goPrefab.transform.FindChild("shadowmap");
					Vector3 pos = obj.localPosition;
					obj.localPosition = VVector3.GetVec3( pos.x, -0.7f, pos.z );
				}
				
				PrefabPool prefabPool = new PrefabPool(goPrefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);
			}			
		}
	}

	public void Unload()
	{
		SpawnPool spawnPool = GetSpawnPool();
		spawnPool.DespawnAll();
		Destroy(spawnPool);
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
		DestroyPoolObject();
	}
	#endregion

	#region private 함수

	private Transform Spawn( string prefabName , Transform parent, string tag = null )
	{
		if( string.IsNullOrEmpty(prefabName) )
			return null;

		// Pools are keyed by the last path segment, so "maps/town" becomes "town", while the
		// loaders receive the full path.
		string[] split = prefabName.Split('/');
		
		SpawnPool spawnPool = GetSpawnPool();
		if(spawnPool.prefabs.ContainsKey(split[split.Length-1]) == false)
		{
			if(JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(prefabName))
			{
				GameObject prefab = JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync<GameObject>(prefabName);
				if(Application.platform == RuntimePlatform.WindowsEditor) {
					if(prefab.GetComponent<ReApplyShaders>() == null) {
						prefab.AddComponent<ReApplyShaders>();
					}
				}
				PrefabPool prefabPool = new PrefabPool(prefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);
			}
			else
			{
				var prefab = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.MAP, prefabName) as GameObject;	
				PrefabPool prefabPool = new PrefabPool(prefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);
			}
		}

		// The instance is reparented after spawning; the tag is set only when a non-empty one is
		// passed, which RequestSpawn never does.
		Transform transform = spawnPool.Spawn(split[split.Length-1]);
		transform.parent = parent;
		if(string.IsNullOrEmpty(tag) == false)
			transform.tag = tag;

		return transform;
	}

	private void Despawn(Transform spawned)
	{
		SpawnPool spawnPool = GetSpawnPool();
		// Transforms this pool did not spawn are ignored rather than passed to the pool.
		if(spawnPool.IsSpawned(spawned) == false)
			return;

		// Despawned instances are parked under this singleton's transform.
		spawnPool.Despawn(spawned, this.transform);
	}

	private void DespawnAll()
	{
		SpawnPool spawnPool = GetSpawnPool();

		foreach( var pool in spawnPool.prefabPools )
		{
			// Walks from the end down to index 1 so each despawn does not shift entries still to
			// be visited. Index 0 is handled below.
			for (int i = pool.Value.spawned.Count-1; i > 0 ; --i)
			{
				spawnPool.Despawn(pool.Value.spawned[i], this.transform);
			}

			if(pool.Value.spawned.Count == 1)
			{
				// With more than one idle instance, culling is turned on with no delay, keeping
				// one instance and allowing up to totalCount - 1 removals in one pass. It is
				// switched off again after the last despawn.
				if(pool.Value.despawned.Count > 1)
				{
					pool.Value.cullAbove = 1;
					pool.Value.cullDelay = 0;
					pool.Value.cullDespawned = true;
					pool.Value.cullMaxPerPass = pool.Value.totalCount - 1;
				}
				spawnPool.Despawn(pool.Value.spawned[0], this.transform);
				pool.Value.cullDespawned = false;
			}
		}
	}

	private void DestroyPoolObject()
	{
		SpawnPool spawnPool = GetSpawnPool();
		List<PrefabPool> listPrefabPool = spawnPool.GetPool;
		// Iterates backwards because RemoveAt shrinks the list.
		for(int i = listPrefabPool.Count - 1; i >= 0; --i)
		{
			// Pool prefabs carry the bare name, so the home-town path is cut after its last '/'
			// before comparing; that pool is kept.
			if(listPrefabPool[i].prefab.name == homeTownMapName.Substring(homeTownMapName.LastIndexOf('/') + 1))
			{
				continue;
			}
			// The name lookup, the pool's objects and the list entry are removed together so the
			// three stay in step.
			spawnPool.prefabs._Remove(listPrefabPool[i].prefab.name);
			listPrefabPool[i].SelfDestruct();
			listPrefabPool.RemoveAt(i);
		}
	}

	private SpawnPool GetSpawnPool()
	{
		// The pool is looked up on each call and recreated as "Map" if missing, so after Unload
		// destroys it the next call starts a fresh pool.
		SpawnPool pool = GetComponent<SpawnPool>();
		if(pool == null)
			pool = PoolManager.Pools.Create("Map" , gameObject);

		return pool;
	}
	#endregion
}

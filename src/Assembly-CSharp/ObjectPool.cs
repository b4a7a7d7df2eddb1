/*
 * Pools building prefabs in a SpawnPool named "Object" on this singleton's GameObject, created on
 * first use by GetSpawnPool. Load_Hometown walks the user's buildings, finds each prefab by
 * building index and level, and preloads them one at a time. Load itself yields at once. Spawn
 * builds a missing pool synchronously from ResourceLoader's building data only. Reset destroys
 * every prefab pool and clears the pool's lists and lookup, without despawning first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

public class ObjectPool : JalroRio.SingletonBase<ObjectPool>
{
	#region public 함수.
	public IEnumerator Load()
	{
		yield break;
	}
	public IEnumerator Load_Hometown()
	{
		TableBuildingLevel tableBuildingLevel = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
		{
			SpawnPool spawnPool = GetSpawnPool();
			
			foreach( var bldg in JalroRio.GlobalBase<UserDataManager>.Instance.users_bldgs )
			{
				string prefab = tableBuildingLevel.GetData(bldg.Value.Bldg_IDX, bldg.Value.Bldg_Level).prefab;

				// Each prefab waits for the previous one to finish. Buildings sharing a prefab are
				// skipped by Load_Prefab's key check.
				yield return StartCoroutine( Load_Prefab(spawnPool, prefab) );
			}
		}
	}
	
	private IEnumerator Load_Prefab(SpawnPool spawnPool, string prefab)
	{
		// The key here is the table's prefab string as given, while Spawn looks pools up by the
		// last path segment.
		if(spawnPool.prefabs.ContainsKey(prefab))
			yield break;
		
		if(JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(prefab))
		{
			// Patched prefabs load synchronously, but the coroutine still yields one frame after
			// pooling.
			GameObject goPrefab = JalroRio.GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync<GameObject>(prefab);
			{
				PrefabPool prefabPool = new PrefabPool(goPrefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);
				yield return null;			
			}
		}
		else
		{
			ResourceRequest resourceRequest = JalroRio.ResourceLoader.GetPrefabAsync(JalroRio.ResourceLoader.DATA.BUILDING, prefab);
			if(resourceRequest != null)
			{
				// Polls once per frame until the asynchronous load is done.
				while(!resourceRequest.isDone)
					yield return null;
				
				var goPrefab = resourceRequest.asset as GameObject;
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
		DestroyPoolObject();
	}
	#endregion

	#region private 함수

	private Transform Spawn( string prefabName , Transform parent, string tag = null )
	{
		if( string.IsNullOrEmpty(prefabName) )
			return null;

		string[] split = prefabName.Split('/');
		
		SpawnPool spawnPool = GetSpawnPool();
		string poolKey = split[split.Length-1];
		if( spawnPool.prefabs.ContainsKey(poolKey) == false )
		{
			{
				GameObject prefab = null;
				// Only the bare name is passed to ResourceLoader. If the prefab is not found,
				// Spawn returns null instead of spawning.
				prefab = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.BUILDING, poolKey) as GameObject;	
				if(prefab == null)
					return null;

				PrefabPool prefabPool = new PrefabPool(prefab.transform);
				spawnPool.CreatePrefabPool(prefabPool);			
			}
		}

		Transform transform = spawnPool.Spawn(poolKey);
		transform.parent = parent;
		if(string.IsNullOrEmpty(tag) == false)
			transform.tag = tag;
		
		return transform;
	}

	private void Despawn(Transform spawned)
	{
		SpawnPool spawnPool = GetSpawnPool();
		if(spawnPool.IsSpawned(spawned) == false)
			return;

		spawnPool.Despawn(spawned, this.transform);
	}

	private void DespawnAll()
	{
		SpawnPool spawnPool = GetSpawnPool();
		foreach( var pool in spawnPool.prefabPools )
		{
			// Despawns from the end down to index 1; index 0 is despawned separately below.
			for (int i = pool.Value.spawned.Count-1; i > 0 ; --i)
			{
				spawnPool.Despawn(pool.Value.spawned[i], this.transform);
			}
			
			if(pool.Value.spawned.Count == 1)
			{
				// When more than one instance is idle, culling is enabled immediately to trim down
				// to one. It is disabled again after the final despawn.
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

		// After each pool self-destructs, the pool list, name lookup and spawned list are emptied
		// so later Spawn calls rebuild pools from scratch.
		foreach(PrefabPool pool in spawnPool.GetPool)
		{
			pool.SelfDestruct ();
		}
		spawnPool.GetPool.Clear();
		spawnPool.prefabs._Clear ();
		spawnPool.GetSpawned.Clear ();
	}

	private SpawnPool GetSpawnPool()
	{
		// Looks up the SpawnPool on each call and creates an "Object" pool if none exists, for
		// example after Unload destroyed it.
		SpawnPool pool = GetComponent<SpawnPool>();
		if(pool == null)
			pool = PoolManager.Pools.Create("Object" , gameObject);
		
		return pool;
	}
	#endregion
}

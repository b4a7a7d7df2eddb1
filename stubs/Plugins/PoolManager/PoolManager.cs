// Small working version of PathologicalGames PoolManager written for this project, with the game's own additions (CreatePrefabPool_BattleReady, RemoveUnit, prefabs._Remove/_Clear, GetPool, GetSpawned).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	// Every live SpawnPool by name.
	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> m_pools = new Dictionary<string, SpawnPool>();

		// Adds a SpawnPool to the owner object; a name that is already taken by a live pool gives that pool back.
		public SpawnPool Create(string poolName, GameObject owner)
		{
			SpawnPool pool;
			if (m_pools.TryGetValue(poolName, out pool) && pool != null)
			{
				return pool;
			}
			pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			m_pools[poolName] = pool;
			return pool;
		}

		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return m_pools.TryGetValue(poolName, out pool) && pool != null;
		}

		public SpawnPool this[string poolName]
		{
			get { return m_pools[poolName]; }
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool current;
			if (pool.poolName != null && m_pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
			{
				m_pools.Remove(pool.poolName);
			}
		}
	}

	// The prefabs a pool can spawn, by name.
	public class PrefabsDict
	{
		private readonly Dictionary<string, Transform> m_prefabs = new Dictionary<string, Transform>();

		public bool ContainsKey(string prefabName)
		{
			return m_prefabs.ContainsKey(prefabName);
		}

		public void _Remove(string prefabName)
		{
			m_prefabs.Remove(prefabName);
		}

		public void _Clear()
		{
			m_prefabs.Clear();
		}

		internal void Add(string prefabName, Transform prefab)
		{
			m_prefabs[prefabName] = prefab;
		}

		internal bool TryGetValue(string prefabName, out Transform prefab)
		{
			return m_prefabs.TryGetValue(prefabName, out prefab);
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public PrefabsDict prefabs = new PrefabsDict();

		private readonly List<PrefabPool> m_prefabPools = new List<PrefabPool>();
		private readonly List<Transform> m_spawned = new List<Transform>();

		// The pools themselves; the game edits this list directly.
		public List<PrefabPool> GetPool
		{
			get { return m_prefabPools; }
		}

		// Every instance that is out of the pool.
		public List<Transform> GetSpawned
		{
			get { return m_spawned; }
		}

		// A fresh name-to-pool table on each read, so that despawning while enumerating it is safe.
		public Dictionary<string, PrefabPool> prefabPools
		{
			get
			{
				Dictionary<string, PrefabPool> result = new Dictionary<string, PrefabPool>();
				foreach (PrefabPool pool in m_prefabPools)
				{
					result[pool.prefab.name] = pool;
				}
				return result;
			}
		}

		// Registers the pool under its prefab's name and makes its preload instances; a name already pooled keeps its pool.
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			PrefabPool existing = m_prefabPools.Find(p => p.prefab != null && p.prefab.name == prefabPool.prefab.name);
			if (existing != null)
			{
				prefabs.Add(existing.prefab.name, existing.prefab);
				return;
			}
			prefabPool.spawnPool = this;
			m_prefabPools.Add(prefabPool);
			prefabs.Add(prefabPool.prefab.name, prefabPool.prefab);
			prefabPool.Preload();
		}

		// The same, used while a battle gets ready: the preload instances exist before the battle starts.
		public void CreatePrefabPool_BattleReady(PrefabPool prefabPool)
		{
			CreatePrefabPool(prefabPool);
		}

		// Takes a despawned instance of the named prefab (or makes one), activates it and sends OnSpawned. Null for an unknown name.
		public Transform Spawn(string prefabName)
		{
			Transform prefab;
			if (!prefabs.TryGetValue(prefabName, out prefab))
			{
				Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
				return null;
			}
			PrefabPool pool = m_prefabPools.Find(p => p.prefab == prefab);
			if (pool == null)
			{
				pool = new PrefabPool(prefab);
				pool.spawnPool = this;
				m_prefabPools.Add(pool);
			}
			Transform instance = pool.SpawnInstance();
			m_spawned.Add(instance);
			instance.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		// Deactivates the instance, puts it under the given parent and sends OnDespawned.
		public void Despawn(Transform instance, Transform parent)
		{
			PrefabPool pool = m_prefabPools.Find(p => p._spawned.Contains(instance));
			if (pool == null)
			{
				Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned here");
				return;
			}
			m_spawned.Remove(instance);
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.parent = parent;
			pool.DespawnInstance(instance);
		}

		public void DespawnAll()
		{
			foreach (Transform instance in m_spawned.ToArray())
			{
				Despawn(instance, transform);
			}
		}

		public bool IsSpawned(Transform instance)
		{
			return instance != null && m_spawned.Contains(instance);
		}

		// Drops every pool whose prefab (or any of its instances) carries the tag: its instances are destroyed and its name forgotten.
		public void RemoveUnit(string tag)
		{
			for (int i = m_prefabPools.Count - 1; i >= 0; --i)
			{
				PrefabPool pool = m_prefabPools[i];
				if (!pool.HasTag(tag))
				{
					continue;
				}
				foreach (Transform instance in pool._spawned)
				{
					m_spawned.Remove(instance);
				}
				prefabs._Remove(pool.prefab.name);
				pool.SelfDestruct();
				m_prefabPools.RemoveAt(i);
			}
		}

		private void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		public bool _preloaded;
		public bool cullDespawned;
		public int cullAbove = 50;
		public int cullDelay = 60;
		public int cullMaxPerPass = 5;

		public List<Transform> _spawned = new List<Transform>();
		public List<Transform> _despawned = new List<Transform>();

		internal SpawnPool spawnPool;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		public List<Transform> spawned
		{
			get { return _spawned; }
		}

		public List<Transform> despawned
		{
			get { return _despawned; }
		}

		public int totalCount
		{
			get { return _spawned.Count + _despawned.Count; }
		}

		// Destroys every instance, out or in.
		public void SelfDestruct()
		{
			foreach (Transform instance in _spawned)
			{
				if (instance != null)
				{
					Object.Destroy(instance.gameObject);
				}
			}
			foreach (Transform instance in _despawned)
			{
				if (instance != null)
				{
					Object.Destroy(instance.gameObject);
				}
			}
			_spawned.Clear();
			_despawned.Clear();
		}

		internal void Preload()
		{
			if (_preloaded)
			{
				return;
			}
			_preloaded = true;
			while (totalCount < preloadAmount)
			{
				Transform instance = MakeInstance();
				instance.gameObject.SetActive(false);
				_despawned.Add(instance);
			}
		}

		internal Transform SpawnInstance()
		{
			Transform instance;
			if (_despawned.Count > 0)
			{
				instance = _despawned[_despawned.Count - 1];
				_despawned.RemoveAt(_despawned.Count - 1);
			}
			else
			{
				instance = MakeInstance();
			}
			_spawned.Add(instance);
			instance.gameObject.SetActive(true);
			return instance;
		}

		// Back into the pool; with cullDespawned set, despawned instances above cullAbove are destroyed at once (at most cullMaxPerPass).
		internal void DespawnInstance(Transform instance)
		{
			_spawned.Remove(instance);
			instance.gameObject.SetActive(false);
			_despawned.Add(instance);
			if (cullDespawned)
			{
				int culled = 0;
				while (_despawned.Count > cullAbove && culled < cullMaxPerPass)
				{
					Transform extra = _despawned[0];
					_despawned.RemoveAt(0);
					Object.Destroy(extra.gameObject);
					culled++;
				}
			}
		}

		internal bool HasTag(string tag)
		{
			if (prefab != null && prefab.tag == tag)
			{
				return true;
			}
			return _spawned.Exists(t => t != null && t.tag == tag) || _despawned.Exists(t => t != null && t.tag == tag);
		}

		// A copy of the prefab named like it, kept under the pool's object.
		private Transform MakeInstance()
		{
			GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
			go.name = prefab.name;
			go.transform.parent = spawnPool.transform;
			return go.transform;
		}
	}
}

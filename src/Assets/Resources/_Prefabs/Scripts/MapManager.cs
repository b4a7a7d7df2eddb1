/*
 * Thin front for the MapPool singleton. Load reads the TableMap table and then waits for the pool
 * to load, while Spawn, Despawn, Reset and Unload pass straight through. Spawned objects are
 * parented under this transform, which is cached in Start, so a Spawn before Start passes a null
 * parent.
 */
using UnityEngine;
using System.Collections;

public class MapManager : JalroRio.SingletonBase<MapManager>
{
	Transform tr;

	TableMap tableMap;

	void Start()
	{
		tr = transform;
	}

	public IEnumerator Load()
	{
		tableMap = JalroRio.SingletonBase<TableManager>.Instance.Get<TableMap>();
        yield return StartCoroutine(JalroRio.SingletonBase<MapPool>.Instance.Load());
    }

	public void Unload()
	{
        JalroRio.SingletonBase<MapPool>.Instance.Unload();
    }

	public Transform Spawn(string prefab)
	{
        return JalroRio.SingletonBase<MapPool>.Instance.RequestSpawn(prefab, tr);
    }

	public void Despawn(Transform spawned)
	{
        JalroRio.SingletonBase<MapPool>.Instance.ReturnSpawned(spawned);
    }

	public void Reset()
	{
        JalroRio.SingletonBase<MapPool>.Instance.Reset();
    }
}

/*
 * Keeps a pool of reusable hit-effect objects, one list of copies per effect kind. Awake sets up
 * the prefab array and the pool dictionary and publishes the static instance. Start runs
 * Load_Effect, which first loads every prefab and then fills each kind's pool with inactive copies
 * parented under this object. Get_Effect returns a free copy, and grows the pool when none is
 * free. Callers must wait until loading has finished: a kind with no pool entry makes the
 * dictionary lookup in Get_Effect throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public class HitEffectManager : MonoBehaviour
{
	public static HitEffectManager instance;


	/// <summary>
	/// Initial pool size for each kind. Get_Effect can grow a pool past these counts when every
	/// copy is in use.
	/// </summary>
	private const int 							arrowBoom_Max = 10;
	private const int 							minionHit_Max = 10;
	private const int 							avatarHit_Max = 6;
	private const int 							deathBoom_Max = 6;
	private const int 							minionSpawn_Max = 6;
	private const int 							NormalArrow_S_Boom_Max = 12;
	private const int 							NormalArrow_M_Boom_Max = 12;
	private const int 							Resurrection_Max = 6;
	private const int 							deathBoom_a_Max = 10;
	private const int 							deathBoom_e_Max = 10;
	private const int 							phoenix_max = 10;

	private const int							gold_hit_max = 5;
	private const int							lime_hit_max = 5;

	private const int							gatebreaker_hit_max = 5;

	private const int							arrowpoint_max = 20;

	/// <summary>
	/// Each value before SIZE is an index into objs, and SIZE is the array length. A new kind must
	/// go before SIZE and needs its own LoadResource and CreateEffectObj calls in Load_Effect.
	/// </summary>
	public enum HIT_EFFECTTYPE
	{
		ARROW_BOOM = 0,
		MINION_HIT,
		AVATAR_HIT,
		DEATH,
		MINION_SPAWN,
		NormalArrow_S_Boom,
		NormalArrow_M_Boom,
		RESURRECTION,
		DEATH_A,
		DEATH_E,
		PHOENIX,
		GOLD_HIT,
		LIME_HIT,
		GATEBREAKER_HIT,
		ARROWPOINT,
		SIZE
	}
	
	/// <summary>
	/// Loaded prefab for each kind, indexed by the enum's int value. A slot stays null if its
	/// prefab was not found, and that kind then gets no pool.
	/// </summary>
	private GameObject[] objs;
	
	/// <summary>
	/// Pool of instantiated copies for each kind. A copy counts as free while it is inactive in the
	/// hierarchy.
	/// </summary>
	public  Dictionary <HitEffectManager.HIT_EFFECTTYPE, List<Transform>> dicEffects;

	/// <summary>
	/// Set at the start of loading rather than the end, so a second call to Load_Effect returns at
	/// once even while the first is still running.
	/// </summary>
	public bool IsInit = false;
	
	void Awake()
	{
		objs = new GameObject[(int)(HIT_EFFECTTYPE.SIZE)];

		dicEffects = new Dictionary <HIT_EFFECTTYPE, List<Transform>>();

		instance = this;
	}

	IEnumerator Start()
	{
		yield return StartCoroutine(Load_Effect());
	}

	/// <summary>
	/// Prefers the patch store when it holds the key: it loads synchronously, renames the prefab to
	/// the key and yields one frame. In the Windows editor it also adds ReApplyShaders if that
	/// component is missing. Otherwise it falls back to ResourceLoader without yielding, and the
	/// slot is null if the result is not a GameObject.
	/// </summary>
	IEnumerator LoadResource(HitEffectManager.HIT_EFFECTTYPE effType, string prefab)
	{
		if(PatchManager.Instance.isContainKey(prefab))
		{
			objs[(int)effType] = PatchManager.Instance.Load_File_Sync<GameObject>(prefab);
			objs[(int)effType].name = prefab;

			if(Application.platform == RuntimePlatform.WindowsEditor && objs[(int)effType].GetComponent<ReApplyShaders>() == null)
			{
				objs[(int)effType].AddComponent<ReApplyShaders>();
			}
			
			yield return null;
		}
		else
		{
			objs[(int)effType] = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, prefab) as GameObject;
		}
	}

	/// <summary>
	/// Does nothing if the prefab for the kind is null. Otherwise it instantiates maxCount inactive
	/// copies and either creates the kind's list or appends to the existing one, which is how
	/// Get_Effect adds a single extra copy.
	/// </summary>
	void CreateEffectObj(HitEffectManager.HIT_EFFECTTYPE effType, int maxCount)
	{
		if(objs[(int)effType] != null)
		{
			List<Transform> tempList = new List<Transform>();
			
			for(int i=0; i< maxCount; i++)
			{
				// Parenting to this transform keeps every pooled copy under the manager.
				GameObject go = (GameObject)Instantiate(objs[(int)effType], transform);
				go.SetActive(false);
				tempList.Add(go.transform);
			}
			
			if(dicEffects.ContainsKey(effType) == false)
			{
				dicEffects.Add(effType, new List<Transform>(tempList));
			}
			else
			{
				dicEffects[effType].AddRange(tempList);
			}
		}
	}

	IEnumerator Load_Effect()
	{
        if (IsInit)
        {
            yield break;
        }

        IsInit = true;		

        yield return LoadResource(HIT_EFFECTTYPE.ARROW_BOOM, "FX_Arrow_Boom");
        yield return LoadResource(HIT_EFFECTTYPE.MINION_HIT, "FX_Minion_Hit");
        yield return LoadResource(HIT_EFFECTTYPE.AVATAR_HIT, "FX_Avatar_Hit");
        yield return LoadResource(HIT_EFFECTTYPE.DEATH, "FX_Death");
        yield return LoadResource(HIT_EFFECTTYPE.MINION_SPAWN, "FX_Minion_Spawn");
        yield return LoadResource(HIT_EFFECTTYPE.NormalArrow_S_Boom, "FX_NormalArrow_S_Boom");
        yield return LoadResource(HIT_EFFECTTYPE.NormalArrow_M_Boom, "FX_NormalArrow_S_Boom");
        yield return LoadResource(HIT_EFFECTTYPE.RESURRECTION, "FX_Resurrection");
        yield return LoadResource(HIT_EFFECTTYPE.DEATH_A, "FX_Minion_Death_a");
        yield return LoadResource(HIT_EFFECTTYPE.DEATH_E, "FX_Minion_Death_e");
        yield return LoadResource(HIT_EFFECTTYPE.PHOENIX, "FX_Phoenix_Hit");
        yield return LoadResource(HIT_EFFECTTYPE.GOLD_HIT, "FX_Goldstorage_Hit");
        yield return LoadResource(HIT_EFFECTTYPE.LIME_HIT, "FX_Limestorage_Hit");
        yield return LoadResource(HIT_EFFECTTYPE.GATEBREAKER_HIT, "FX_minion_gatebreaker_hit");
        yield return LoadResource(HIT_EFFECTTYPE.ARROWPOINT, "FX_Target_Arrow");

        // Pools are built only after all prefabs have loaded, because CreateEffectObj reads objs.
        CreateEffectObj(HIT_EFFECTTYPE.ARROW_BOOM, arrowBoom_Max);
        CreateEffectObj(HIT_EFFECTTYPE.MINION_HIT, minionHit_Max);
        CreateEffectObj(HIT_EFFECTTYPE.AVATAR_HIT, avatarHit_Max);
        CreateEffectObj(HIT_EFFECTTYPE.DEATH, deathBoom_Max);
        CreateEffectObj(HIT_EFFECTTYPE.MINION_SPAWN, minionSpawn_Max);
        CreateEffectObj(HIT_EFFECTTYPE.NormalArrow_S_Boom, NormalArrow_S_Boom_Max);
        CreateEffectObj(HIT_EFFECTTYPE.NormalArrow_M_Boom, NormalArrow_M_Boom_Max);
        CreateEffectObj(HIT_EFFECTTYPE.RESURRECTION, Resurrection_Max);
        CreateEffectObj(HIT_EFFECTTYPE.DEATH_A, deathBoom_a_Max);
        CreateEffectObj(HIT_EFFECTTYPE.DEATH_E, deathBoom_e_Max);
        CreateEffectObj(HIT_EFFECTTYPE.PHOENIX, phoenix_max);
        CreateEffectObj(HIT_EFFECTTYPE.GOLD_HIT, gold_hit_max);
        CreateEffectObj(HIT_EFFECTTYPE.LIME_HIT, lime_hit_max);
        CreateEffectObj(HIT_EFFECTTYPE.GATEBREAKER_HIT, gatebreaker_hit_max);
        CreateEffectObj(HIT_EFFECTTYPE.ARROWPOINT, arrowpoint_max);
    }

	/// <summary>
	/// Scans the list in order and returns the first copy that is not active. The caller claims it
	/// by activating it, and deactivating it returns it to the pool. If all copies are busy, one
	/// inactive copy is appended and the recursive call finds it. For example, when all 10
	/// ARROW_BOOM copies are active, an 11th is created and returned.
	/// </summary>
	public GameObject Get_Effect(HIT_EFFECTTYPE _type)
	{
        for (int i = 0; i < dicEffects[_type].Count; i++)
        {
            if (dicEffects[_type][i].gameObject.activeInHierarchy == false)
            {
                return dicEffects[_type][i].gameObject;
            }
        }

        CreateEffectObj(_type, 1);

        return Get_Effect(_type);
    }
}

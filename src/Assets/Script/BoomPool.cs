/*
 * Keeps a pool of effect instances keyed by effect prefab name, where an inactive instance counts
 * as free and an active one as in use. LoadToPool can warm the pool ahead of time, one extra
 * instance per call. Each PlayEffect overload walks its EffectData array, takes a pooled or newly
 * loaded instance for the first entry with a non-empty effectName, and stops there. It then
 * places, rotates, scales and activates that instance. Unload destroys every tracked instance,
 * including ones reparented to owners, and empties the pool.
 */
using JalroRio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomPool : SingletonBase<BoomPool>
{
    /// <summary>
    /// Maps prefab name to every instance created for it. An entry is free while its GameObject is
    /// inactive, and reuse depends only on activeSelf.
    /// </summary>
    private Dictionary<string, List<GameObject>> dicBoomObjects = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Each call adds one more inactive instance under the pool's transform, even when the key
    /// already exists. It yields until end of frame so several preloads can be spread across
    /// frames. A null load adds nothing.
    /// </summary>
    public IEnumerator LoadToPool(string prefab)
    {
        GameObject goPrefab = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, prefab);
        if (dicBoomObjects.ContainsKey(prefab))
        {
            if (goPrefab != null)
                dicBoomObjects[prefab].Add(goPrefab);
        }
        else if (goPrefab != null)
        {
            dicBoomObjects[prefab] = new List<GameObject>();
            dicBoomObjects[prefab].Add(goPrefab);
        }

        if (goPrefab != null)
        {
            goPrefab.transform.parent = transform;
            goPrefab.gameObject.SetActive(false);
        }
        yield return YieldInsturctionCache.WaitForEndOfFrame;
    }

    /// <summary>
    /// After Clear, the next request for any name finds no key, so Get_BoomTrs loads a fresh list.
    /// </summary>
    public void Unload()
    {
        if (dicBoomObjects != null)
        {
            foreach (KeyValuePair<string, List<GameObject>> tmpdic in dicBoomObjects)
            {
                for (int j = 0; j < tmpdic.Value.Count; j++)
                {
                    Destroy(tmpdic.Value[j]);
                }
            }
            dicBoomObjects.Clear();
        }
    }

    /// <summary>
    /// Stops at the first entry that produces a transform. Spawn returns null only for an empty
    /// effectName, so later entries act as fallbacks for blank names.
    /// </summary>
    public void PlayEffect(Transform ownerTransform, EffectData[] effectDataArray)
    {
        Transform tr = null;
        for (int i = 0; i < effectDataArray.Length; i++)
        {
            tr = Spawn(effectDataArray[i].effectName);
            if (tr != null)
            {
                ResetEffect(ownerTransform, effectDataArray[i], tr);
                break;
            }
        }
    }    
    
    /// <summary>
    /// The tag stays unchanged here because this Spawn overload copies the pool object's own tag.
    /// </summary>
    public void PlayEffect(Vector3 position, EffectData[] effectDataArray)
    {
        Transform tr = null;
        for (int i = 0; i < effectDataArray.Length; i++)
        {
            tr = Spawn(effectDataArray[i].effectName, position);
            if (tr != null)
            {
                ResetEffect(position, effectDataArray[i], tr);
                break;
            }
        }
    }

    /// <summary>
    /// A zero scale is treated as unit scale. Without a bone, the position is the owner's world
    /// position plus a world-axis offset. With a bone, the offset follows the bone's axes unless
    /// the effect is attached.
    /// </summary>
    private void ResetEffect(Transform ownerTransform, EffectData effectData, Transform effecttemp)
    {
        if (effectData.scale == Vector3.zero)
        {
            effectData.scale = Vector3.one;
        }

        if (string.IsNullOrEmpty(effectData.spawnBoneName))
        {            
            // These values are local to the instance's current parent, which is the pool for fresh
            // instances. Setting Transform.parent afterwards keeps the world pose.
            effecttemp.transform.localPosition = ownerTransform.position + effectData.offset;
            effecttemp.transform.localRotation = Quaternion.Euler(effectData.rotate); 
            if (effectData.isAttached)
                effecttemp.transform.parent = ownerTransform;
        }
        else
        {
            // If the bone is missing, an error is logged and the owner's root is used, so the
            // effect still plays.
            Transform tr = GlobalFunction.RecursiveFindChildTransform(ownerTransform, effectData.spawnBoneName);
            if (tr == null)
            {
                Debugger.LogError(string.Format("Failed to find {0} transform in {1}", effectData.spawnBoneName, ownerTransform.name));
                tr = ownerTransform;
            }

            if (effectData.isAttached)
            {
                // When attached, the offset and rotation are relative to the bone, so the effect
                // follows it.
                effecttemp.transform.parent = tr;
                effecttemp.transform.localPosition = effectData.offset;
                effecttemp.transform.localRotation = Quaternion.Euler(effectData.rotate);                
            }
            else
            {
                // Expresses the offset in the bone's axes. For example, a bone at (5,0,0) with
                // identity rotation and offset (0,1,2) gives (5,1,2).
                Vector3 rightOffset = tr.right * effectData.offset.x;
                Vector3 upOffset = tr.up * effectData.offset.y;
                Vector3 forwardOffset = tr.forward * effectData.offset.z;
                
                effecttemp.transform.localPosition = tr.position + rightOffset + upOffset + forwardOffset;
                effecttemp.transform.localRotation = tr.rotation * Quaternion.Euler(effectData.rotate);
            }            
        }

        effecttemp.transform.localScale = effectData.scale;
        effecttemp.gameObject.SetActive(true);
    }    
    
    /// <summary>
    /// With a bone name set, the world position from Spawn is kept and the rotation is left as it
    /// was. Without a bone, the position is overwritten as local position plus offset.
    /// </summary>
    private void ResetEffect(Vector3 position, EffectData effectData, Transform effecttemp)
    {
        if (effectData.scale == Vector3.zero)
        {
            effectData.scale = Vector3.one;
        }

        if (string.IsNullOrEmpty(effectData.spawnBoneName))
        {
            effecttemp.transform.localPosition = position + effectData.offset;
            effecttemp.transform.localRotation = Quaternion.Euler(effectData.rotate);
        }

        effecttemp.transform.localScale = effectData.scale;
        effecttemp.gameObject.SetActive(true);
    }

    private Transform Spawn(string prefabName, Vector3 pos)
    {
        if (string.IsNullOrEmpty(prefabName)) return null;
        Transform tmp = Get_BoomTrs(prefabName);
        tmp.position = pos;
        // Copies the tag of the pool's own GameObject onto the effect.
        if (!string.IsNullOrEmpty(base.tag))
        {
            tmp.tag = base.tag;
        }
        return tmp;
    }

    private Transform Spawn(string prefabName, string tag = null)
    {
        if (string.IsNullOrEmpty(prefabName)) return null;
        Transform tmp = Get_BoomTrs(prefabName);
        if (!string.IsNullOrEmpty(tag))
        {
            tmp.tag = tag;
        }
        return tmp;
    }

    /// <summary>
    /// Returns an instance that is still inactive, because activation happens in ResetEffect. A new
    /// instance is created and appended only when every pooled one is active.
    /// </summary>
    private Transform Get_BoomTrs(string prefabName)
    {
        if (dicBoomObjects.ContainsKey(prefabName))
        {
            // Instances destroyed elsewhere, for example with an owner they were attached to,
            // compare equal to null under Unity's operator and are purged before scanning.
            dicBoomObjects[prefabName].RemoveAll(g => g == null);
            for (int i = 0; i < dicBoomObjects[prefabName].Count; i++)
            {
                if (!dicBoomObjects[prefabName][i].gameObject.activeSelf)
                {
                    return dicBoomObjects[prefabName][i].transform;
                }
            }
        }
        else
        {
            GameObject go1 = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, prefabName);
            go1.SetActive(false);
            go1.transform.parent = transform;

            dicBoomObjects.Add(prefabName, new List<GameObject>() { go1 });
            return go1.transform;
        }
        GameObject go = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, prefabName);
        go.SetActive(false);
        go.transform.parent = transform;
        dicBoomObjects[prefabName].Add(go.gameObject);
        return go.transform;
    }
}

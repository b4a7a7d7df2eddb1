/*
 * A draggable rain cloud in a mini game. It starts with a looping idle effect, and dragging moves
 * moveTargetTransform by the pointer's movement. When a collider tagged "Avatar" enters its
 * trigger, it switches to rain effects and plays a healing effect on the avatar. While the avatar
 * stays inside, totalValue drops by valuePerSec for each second that builds up. When totalValue
 * reaches zero or less, the cloud plays a disappear effect and sound, reports success to
 * MiniGameManager and destroys itself. Leaving the trigger goes back to the idle effect, and the
 * stored effect IDs let OnDestroy stop whatever is still playing.
 */
using UnityEngine;
using JalroRio;

public class MiniGame_CloudObject : MonoBehaviour
{
    public Transform moveTargetTransform;
    public EffectData idleEffect, rainyEffect,rainy2Effect, disappearEffect, affectedEffect;

    public int totalValue;
    public int valuePerSec;

    /// <summary>
    /// Time is added up only while the avatar is inside, and a partial second carries over between
    /// visits.
    /// </summary>
    float elapsedTime;

    int idleEffectID, rainyEffectID, rainy2EffectID, disappearEffectID, affectedEffectID;

    Transform tr;
    Vector3 lastPosition;


    // Use this for initialization
    void Start()
    {
        tr = transform;

        // A prefab assigned in the Inspector is kept, and only a missing one is loaded by name.
        if (idleEffect.effectPrefab == null)
            idleEffect.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_MiniGame_cloud_idle") as GameObject;
        if (rainyEffect.effectPrefab == null)
            rainyEffect.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_MiniGame_cloud_Rain") as GameObject;
        if (rainy2Effect.effectPrefab == null)
            rainy2Effect.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_MiniGame_Rain") as GameObject;
        if (disappearEffect.effectPrefab == null)
            disappearEffect.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_MiniGame_cloud_Exit") as GameObject;
        if (affectedEffect.effectPrefab == null)
            affectedEffect.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_MiniGame_Healing") as GameObject;
        

        idleEffectID = SingletonBase<EffectManager>.Instance.PlayEffect(tr, idleEffect, 1.0f, true);
    }

    void OnDestroy()
    {
        SingletonBase<EffectManager>.Instance.StopEffect(idleEffectID);
        SingletonBase<EffectManager>.Instance.StopEffect(rainyEffectID);
        SingletonBase<EffectManager>.Instance.StopEffect(rainy2EffectID);
        SingletonBase<EffectManager>.Instance.StopEffect(disappearEffectID);
        SingletonBase<EffectManager>.Instance.StopEffect(affectedEffectID);
    }

    void OnDragStart(Vector3 worldPosition)
    {
        lastPosition = worldPosition;
    }

    void OnDragUpdate(Vector3 worldPosition)
    {
        // Moves the target by the same change the pointer made; dragging from (0,0,0) to (1,0,2)
        // moves the target by (1,0,2).
        Vector3 offset = lastPosition - worldPosition;
        moveTargetTransform.position -= offset;
        lastPosition = worldPosition;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Avatar"))
        {
            SingletonBase<EffectManager>.Instance.StopEffect(idleEffectID);

            rainyEffectID = SingletonBase<EffectManager>.Instance.PlayEffect(tr, rainyEffect, 1.0f, true);
            rainy2EffectID = SingletonBase<EffectManager>.Instance.PlayEffect(tr, rainy2Effect, 1.0f, true);
            affectedEffectID = SingletonBase<EffectManager>.Instance.PlayEffect(other.transform, affectedEffect, 1.0f, true);
            SoundManager.PlaySFX("minigame_rain_ing");
        }
    }

    void OnTriggerStay(Collider other)            
    {
        if (other.CompareTag("Avatar"))               
        {
            elapsedTime += Time.deltaTime;
            // Setting the value to 0 drops any time beyond the full second. With totalValue 10 and
            // valuePerSec 3, the value goes 7, 4, 1, -2, and the cloud ends on the fourth second.
            if (elapsedTime >= 1.0f)
            {
                totalValue -= valuePerSec;
                elapsedTime = 0.0f;
                if (totalValue <= 0)
                {
					// The disappear effect is placed at the cloud's pose rather than attached to
					// it, since the cloud is destroyed right after.
					SingletonBase<EffectManager>.Instance.PlayEffect(disappearEffect.effectPrefab, tr.position, tr.rotation, tr.localScale);
                    SoundManager.PlaySFX("minigame_rain_end");
                    SingletonBase<MiniGameManager>.Instance.Success(0, true);
                    Destroy(this.gameObject);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)      
    {
        if (other.CompareTag("Avatar"))
        {
            SingletonBase<EffectManager>.Instance.StopEffect(affectedEffectID);
            SingletonBase<EffectManager>.Instance.StopEffect(rainyEffectID);
            SingletonBase<EffectManager>.Instance.StopEffect(rainy2EffectID);

            // The new idle ID replaces the one stopped on entry, so OnDestroy stops the idle
            // effect now playing.
            idleEffectID = SingletonBase<EffectManager>.Instance.PlayEffect(tr, idleEffect, 1.0f, true);
        }
    
    }
}

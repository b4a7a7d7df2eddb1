/*
 * Plays a unit's visual and sound feedback for spawning, moving, attacks, skills, hits, HP
 * thresholds, death, stun and selection. It works two ways: Start builds local pools of effect
 * clones under an "Effect Group" child that Awake creates, and getEffect hands out free clones
 * that coroutines switch on after a delay; other effects go through the EffectManager singleton,
 * whose returned instance ID arrays are kept in fields so later calls can stop them. Delays are
 * divided by the fever multiplier and CommanderManager's AllUnitSpeed. OnRelease destroys every
 * pooled clone and clears the references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using JalroRio;
using UnityEngine;
using WebSocketSharp;
using Random=UnityEngine.Random;

/// <summary>
/// 일반지상유닛 이펙트처리
/// </summary>
public class StateEffect : MonoBehaviour
{

    /// <summary>
    /// Inspector lists of effects. Only attack, melee hit, bullet hit, skill 1, skill 2, heal and
    /// the two foot lists are pooled in Start; the rest are played through EffectManager.
    /// </summary>
    public EffectData[] spawnEffects;
    public EffectData[] moveEffects;
    public EffectData[] attackEffects;
    public EffectData[] meleeHitEffects;
    public EffectData[] bulletHitEffects;
    public EffectData[] skill1Effects;
    public EffectData[] skill2Effects;
    public EffectData[] hitEffects;
    public EffectData[] hp70Effects;
    public EffectData[] hp30Effects;
    public EffectData[] deathEffects;
    public EffectData[] stunEffects;
    public EffectData[] healEffects;
    public EffectData[] LeftFootEffects;
    public EffectData[] RightFoodEffects;

    /// <summary>
    /// Sound lists passed to PlaySFX, which plays every entry in order.
    /// </summary>
    public SFXData[] spawnSounds;
    public SFXData[] moveSounds;
    public SFXData[] attackSounds;
    public SFXData[] meleehitSounds;
    public SFXData[] skill1Sounds;
    public SFXData[] skill2Sounds;
    public SFXData[] hitSounds;
    public SFXData[] hp70Sounds;
    public SFXData[] hp30Sounds;
    public SFXData[] deathSounds;
    public SFXData[] stunSounds;
    public SFXData[] selectSounds;

    private Transform tr;

    /// <summary>
    /// Collected once in Awake from all children; SetTrail switches them together.
    /// </summary>
    protected TrailRenderer[] trailRenderers;

    /// <summary>
    /// Instance IDs returned by EffectManager.PlayEffect. The HP threshold handlers treat a
    /// non-null array as an effect that is still running and use it to avoid restarting it.
    /// </summary>
    private int[] spawnEffectInstanceIDs;
    private int[] moveEffectInstanceIDs;
    private int[] attackEffectInstanceIDs;
    private int[] skill1EffectInstanceIDs;
    private int[] skill2EffectInstanceIDs;
    private int[] hitEffectInstanceIDs;
    private int[] hp70EffectInstanceIDs;
    private int[] hp30EffectInstanceIDs;
    private int[] deathEffectInstanceIDs;
    private int[] stunEffectInstanceIDs;
    /// <summary>
    /// Sprite under "shape" for units tagged Minion, or under "Base" otherwise; it stays null when
    /// that child is missing, and the hit flash is then skipped.
    /// </summary>
    tk2dSprite unitsprite;

    /// <summary>
    /// Parent of all pooled clones, created in Awake. HealHit looks up a child with the same name
    /// on the target.
    /// </summary>
    GameObject particleObj;

    /// <summary>
    /// Transform from the last OnAttackState call; HealHit places heal effects on it.
    /// </summary>
    private Transform target;

    Light pointLight;

    /// <summary>
    /// Keys of dicEffects; getEffect maps each key to its EffectData array.
    /// </summary>
    public enum Effect_Type
    {
        MOVE,
        MELEEHIT,
        MINIONHIT,
        ATTACK,
        SKILL1,
        SKILL2,
        BULLETHIT,
        HEALHIT,
        LEFTFOOT,
        RIGHTFOOT
    }

    /// <summary>
    /// For each type, one pool per EffectData entry, at the same index as in the array, so
    /// getEffect can pair pool k with entry k.
    /// </summary>
    private Dictionary<Effect_Type, List<List<GameObject>>> dicEffects = new Dictionary<Effect_Type, List<List<GameObject>>>(default(FastEnumIntEqualityComparer<Effect_Type>));

    /// <summary>
    /// Objects in this list are skipped by getEffect; the show coroutines remove an object once
    /// they activate it.
    /// </summary>
    private List<GameObject> usingEffects = new List<GameObject>();

    /// <summary>
    /// Reset to 1 in OnEnable and OnRelease.
    /// </summary>
    public float feverspeed = 1;
    public float conditinoEffectScale = 1.0f; //컨디션 스킬에 의한 이펙트 크기

    /// <summary>
    /// Divisor for attack and skill delays: a 0.6 s delay with fever 2 and AllUnitSpeed 1 waits 0.3
    /// s.
    /// </summary>
    private float _feverTime = 1; //공격 만 피버타임 처리

    private void Awake()
    {
        // Cached so later calls avoid repeated transform lookups.
        tr = transform;
        trailRenderers = GetComponentsInChildren<TrailRenderer>();

        if (this.CompareTag("Minion"))
        {
            if(tr.FindChild("shape"))
                unitsprite = tr.FindChild("shape").GetComponent<tk2dSprite>();
        }
        else
        {
            if(tr.FindChild("Base"))
                unitsprite = tr.FindChild("Base").GetComponent<tk2dSprite>();
        }



        // Holder for pooled clones. It is a child of the unit at the local origin, so pooled
        // effects follow the unit.
        particleObj = new GameObject("Effect Group");
        particleObj.transform.parent = gameObject.transform;
        particleObj.transform.localPosition = Vector3.zero;
        particleObj.transform.rotation = Quaternion.identity;

        gameObject.AddComponent<DragHit_Event>();

        // The light stays hidden until EnablePointLight flashes it.
        if(tr.FindChild("pointlight"))
        {
            pointLight = tr.FindChild("pointlight").GetComponent<Light>();
            pointLight.gameObject.SetActive(false);
        }
    }

    IEnumerator Load_PoolEffect()
    {
        yield return null;
    }

    void Start()
    {
        // These three are always registered, even with an empty array (add_Effect then returns an
        // empty list). Each entry gets 2 clones, and bullet hits get 5.
        dicEffects.Add(Effect_Type.ATTACK, add_Effect(Effect_Type.ATTACK, attackEffects, 2));
        dicEffects.Add(Effect_Type.MELEEHIT, add_Effect(Effect_Type.MELEEHIT, meleeHitEffects, 2));
        dicEffects.Add(Effect_Type.BULLETHIT, add_Effect(Effect_Type.BULLETHIT, bulletHitEffects, 5));

        // Skill, heal and foot pools are registered only when their arrays have entries, so
        // getEffect returns null for them otherwise. Foot pools get 3 clones per entry.
        if (skill1Effects.Length > 0)
        {
            dicEffects.Add(Effect_Type.SKILL1, add_Effect(Effect_Type.SKILL1, skill1Effects, 2));
        }
        if (skill2Effects.Length > 0)
        {
            dicEffects.Add(Effect_Type.SKILL2, add_Effect(Effect_Type.SKILL2, skill2Effects, 2));
        }

        if (healEffects.Length > 0)
        {
            dicEffects.Add(Effect_Type.HEALHIT, add_Effect(Effect_Type.HEALHIT, healEffects, 2));
        }

        if (LeftFootEffects.Length > 0)
        {
            dicEffects.Add(Effect_Type.LEFTFOOT, add_Effect(Effect_Type.LEFTFOOT, LeftFootEffects, 3));
        }

        if (RightFoodEffects.Length > 0)
        {
            dicEffects.Add(Effect_Type.RIGHTFOOT, add_Effect(Effect_Type.RIGHTFOOT, RightFoodEffects, 3));
        }
    }

    /// <summary>
    /// Runs on every re-enable to hide effects left active from the last use and to reset fever
    /// speed.
    /// </summary>
    void OnEnable()
    {
        feverspeed = 1;
        particleObj.transform.localPosition = Vector3.zero;
        particleObj.transform.rotation = Quaternion.identity;
        // The first element is the group's own transform, so the loop starts at 1. The parent-name
        // check hides only direct children, and leaves the inner parts of each effect alone.
        Transform[] tchild = particleObj.GetComponentsInChildren<Transform>();
        if (tchild != null)
        {
            for (int i = 1; i < tchild.Length; i++)
            {
                if (tchild[i].parent.name == "Effect Group")
                {
                    tchild[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Builds one pool of cnt clones per EffectData entry. For example, 3 attack entries with cnt 2
    /// give 3 lists of 2. A failed clone is left out, but its list is still added so indices stay
    /// aligned with the array.
    /// </summary>
    List<List<GameObject>> add_Effect(Effect_Type _type, EffectData[] _effectlist, int cnt = 1)
    {
        List<List<GameObject>> _values = new List<List<GameObject>>();
        if (_effectlist != null)
        {
            for (int i = 0; i < _effectlist.Length; i++)
            {
                List<GameObject> effectPool = new List<GameObject>();
                for (int j = 0; j < cnt; j++)
                {
                    GameObject _effectprefab = CreateEffectObj(_effectlist[i]);
                    if (_effectprefab != null)
                    {
                        // Applies the configured scale, which replaces the Vector3.one set in
                        // CreateEffectObj.
                        _effectprefab.transform.localScale = _effectlist[i].scale;
                        effectPool.Add(_effectprefab);
                    }
                }
                _values.Add(effectPool);
            }
        }
        return _values;
    }

    /// <summary>
    /// Clones one effect as an inactive child of the Effect Group. It returns null when neither a
    /// prefab nor a name is set.
    /// </summary>
    private GameObject CreateEffectObj(EffectData effectData)
    {
        if (effectData.effectPrefab == null && string.IsNullOrEmpty(effectData.effectName))
        {
            Debug.LogError("프리팹 오류:" + transform.name);
            return null;
        }

        GameObject _effectprefab = null;
        // A resource name takes priority over the prefab reference. The name is looked up among
        // effect resources first, then among bullet resources.
        if (!string.IsNullOrEmpty(effectData.effectName))
        {
            _effectprefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, effectData.effectName) as GameObject;

            if (_effectprefab == null)
            {
                _effectprefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.BULLET, effectData.effectName) as GameObject;
            }

            _effectprefab = (GameObject) Instantiate(_effectprefab, Vector3.zero, _effectprefab.transform.rotation);
        }
        else
        {
            _effectprefab = (GameObject) Instantiate(effectData.effectPrefab, Vector3.zero, effectData.effectPrefab.transform.rotation);
        }

        if (_effectprefab == null)
        {
            return null;
        }

        // On iPhone, each clone gets a ReApplyShaders component unless it already has one.
        if (Application.platform == RuntimePlatform.IPhonePlayer
            && _effectprefab != null && _effectprefab.GetComponent<ReApplyShaders>() == null)
        {
            _effectprefab.AddComponent<ReApplyShaders>();
        }

        // The clone is reset to the group's origin and unit scale, and stays inactive until a
        // caller shows it.
        _effectprefab.transform.parent = particleObj.transform;
        _effectprefab.transform.localPosition = Vector3.zero;
        _effectprefab.transform.localScale = Vector3.one;
        _effectprefab.SetActive(false);
        return _effectprefab;
    }

    /// <summary>
    /// Trails are switched off whenever the unit is spawned or despawned.
    /// </summary>
    void OnSpawned()
    {
        SetTrail(false);
    }


    void OnDespawned()
    {
        SetTrail(false);
    }

    /// <summary>
    /// Minions use a pooled spawn effect from HitEffectManager, placed at the unit's position.
    /// Other units play spawnEffects through EffectManager, and their IDs are not kept.
    /// </summary>
    public void OnSpawnState(bool showSpawnEffect)
    {
        if (showSpawnEffect)
        {
            if (this.CompareTag("Minion"))
            {
                GameObject go = HitEffectManager.instance.Get_Effect(HitEffectManager.HIT_EFFECTTYPE.MINION_SPAWN);
                if (go != null)
                {
                    go.transform.position = this.transform.position;
                    go.SetActive(true);
                }
            }
            else
            {
                SingletonBase<EffectManager>.Instance.PlayEffect(tr, spawnEffects);
            }
        }
    }

    void OnMoveStateEnter()
    {
        // The IDs are kept so that OnMoveStateExit can stop exactly these effects.
        moveEffectInstanceIDs = SingletonBase<EffectManager>.Instance.PlayEffect(tr, moveEffects);
    }

    void OnMoveStateExit()
    {
        // Returns early when exit is called without a matching enter, or when it is called twice.
        if (moveEffectInstanceIDs == null)
        {
            return;
        }

        for(int i = 0; i < moveEffectInstanceIDs.Length; i++)
        {
            SingletonBase<EffectManager>.Instance.StopEffect(tr, moveEffectInstanceIDs[i]);
        }

        moveEffectInstanceIDs = null;
    }

    /// <summary>
    /// Sets the delay divisor. Values above 1 shorten delays; zero makes the divisor zero, so the
    /// delays become infinite.
    /// </summary>
    public void FeverTimeOnAttackState(float _fevertime)
    {
        _feverTime = _fevertime;
    }

    /// <summary>
    /// skillNum 0 is a normal attack, and 1 or 2 play a skill. Any other value only switches trails
    /// off. trPosition becomes the heal target and the muzzle fallback position.
    /// </summary>
    public void OnAttackState(int skillNum, Transform trPosition = null)
    {
        List<GameObject> list = null;
        target = trPosition;

        switch(skillNum)
        {
            case 0:
                list = getEffect(Effect_Type.ATTACK, trPosition);
                if (list != null && this.isActiveAndEnabled)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Every pooled attack object takes its delay and placement from the first
                        // attack EffectData.
                        StartCoroutine(ShowAttackEffect(list[i], attackEffects[0], trPosition));
                    }
                }

                // The sound plays even when the component is inactive. Coroutines are started only
                // when it is active, because StartCoroutine needs an active object.
                PlaySFX(attackSounds);
                if (this.isActiveAndEnabled)
                {
                    StartCoroutine(MeleeHit());
                    if (healEffects.Length > 0)
                    {
                        StartCoroutine(HealHit());
                    }
                }

                SetTrail(true);
                break;
            case 1:
                // Uses the pooled path when a SKILL1 pool exists; otherwise it falls back to
                // EffectManager with the raw array.
                list = getEffect(Effect_Type.SKILL1);
                if (list != null)
                {
                    try
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            StartCoroutine(ShowEffect(list[i], skill1Effects[0].delayTime));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    SingletonBase<EffectManager>.Instance.PlayEffect(tr, skill1Effects);
                }

                PlaySFX(skill1Sounds);
                SetTrail(true);
                break;
            case 2:
                // Same flow as skill 1, using the skill 2 pools, data and sounds.
                list = getEffect(Effect_Type.SKILL2);
                if (list != null)
                {
                    try
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            StartCoroutine(ShowEffect(list[i], skill2Effects[0].delayTime));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    SingletonBase<EffectManager>.Instance.PlayEffect(tr, skill2Effects);
                }
                PlaySFX(skill2Sounds);
                SetTrail(true);
                break;
            default:
                SetTrail(false);
                break;
        }
    }

    /// <summary>
    /// Waits the scaled delay, then shows the object. For example, 0.5 s with fever 1.5 and
    /// AllUnitSpeed 1 waits about 0.33 s.
    /// </summary>
    IEnumerator ShowEffect(GameObject obj, float delaytime)
    {
        //피버타임
        delaytime = delaytime / (this._feverTime * CommanderManager.instance.AllUnitSpeed);

        yield return YieldInsturctionCache.WaitForSeconds(delaytime);

        obj.SetActive(true);
        usingEffects.Remove(obj);
    }

    /// <summary>
    /// Placement order: with useMuzzle, a named bone found anywhere under the unit is used first; a
    /// named bone that is not found falls back to the offset. Without a bone name, the target's
    /// position is used, or the offset when there is no target. Without useMuzzle, the offset is
    /// always used, relative to the Effect Group.
    /// </summary>
    IEnumerator ShowAttackEffect(GameObject effect, EffectData effectData, Transform trPosition)
    {
        float delaytime = effectData.delayTime / (this._feverTime * CommanderManager.instance.AllUnitSpeed);
        yield return YieldInsturctionCache.WaitForSeconds(delaytime);

        if (effectData.useMuzzle)
        {
            if (!string.IsNullOrEmpty(effectData.spawnBoneName))
            {
                Transform matrixMuzzleBone = GlobalFunction.RecursiveFindChildTransform(tr, effectData.spawnBoneName);
                if (matrixMuzzleBone != null)
                {
                    effect.transform.position = matrixMuzzleBone.position;
                }
                else
                {
                    effect.transform.localPosition = effectData.offset;
                }
            }
            else if (trPosition != null)
            {
                effect.transform.position = trPosition.position;
            }
            else
            {
                effect.transform.localPosition = effectData.offset;
            }
        }
        else
        {
            effect.transform.localPosition = effectData.offset;
        }

        effect.SetActive(true);
        usingEffects.Remove(effect);
    }

    /// <summary>
    /// Lets other code show an object on this unit's coroutine with the same fever scaling. It does
    /// nothing while the unit is inactive in the hierarchy.
    /// </summary>
    public void ShowEffect_Other(GameObject obj, float delay)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowEffect(obj, delay));
        }
    }

    public void EnablePointLight()
    {
        if (pointLight != null)
        {
            // Cancelling first restarts the 0.35 s timer, so repeated calls keep the light on 0.35
            // s past the last call.
            CancelInvoke("DisablePointLight");
            pointLight.gameObject.SetActive(true);
            Invoke("DisablePointLight", 0.35f);
        }
    }

    void DisablePointLight()
    {
        if (pointLight != null)
        {
            pointLight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places each pooled melee hit 3 units ahead along the unit's local forward, with jitter of
    /// ±0.3 on x and z and 0 to 0.3 upward. The waits run one after another, so with two entries of
    /// 0.2 s the second appears at 0.4 s. The position is fixed before the wait, so the effect
    /// appears where the unit was facing when the hit started.
    /// </summary>
    IEnumerator MeleeHit()
    {
        List<GameObject> meleehitList = null;
        meleehitList = getEffect(Effect_Type.MELEEHIT);

        if (meleehitList == null)
        {
            yield break;
        }

        Vector3 pos = Vector3.zero;
        for (int i = 0; i < meleehitList.Count; i++)
        {
            GameObject meleehit = meleehitList[i];

            Vector3 fwd = tr.TransformDirection(Vector3.forward);
            int targetLayer;
            if (gameObject.layer == LayerMask.NameToLayer("Offensive")) targetLayer = LayerMask.NameToLayer("Defensive"); else targetLayer = LayerMask.NameToLayer("Offensive");
            Vector3 _forwardpos = tr.position + tr.TransformDirection(0, 0, 3);

            float _ran = 0.3f;
            float _x;
            float _y;
            float _z;
            _x = Random.Range(-_ran, _ran);
            _y = Random.Range(0, _ran);
            _z = Random.Range(-_ran, _ran);

            meleehit.transform.position = _forwardpos + VVector3.GetVec3(_x, _y, _z);

            // Falls back to 0.4 s when meleeHitEffects is null or empty.
            float delaytime = 0.4f;
            if (meleeHitEffects != null)
            {
                delaytime = meleeHitEffects.Length <= 0 ? 0.4f : meleeHitEffects[0].delayTime;
            }

            yield return YieldInsturctionCache.WaitForSeconds(delaytime);
            meleehit.SetActive(true);

            // The melee hit sound plays once for each entry.
            PlaySFX(meleehitSounds);
        }

        yield return null;
    }
    /// <summary>
    /// Shows one footstep per call, using the first inactive object in the list getEffect returns.
    /// If the foot type has no pool, nothing happens.
    /// </summary>
    public void FoodStep(global::UnitFoot.FOOT_TYPE foodtype, Vector3 pos, Quaternion rot)
    {
        List<GameObject> foodStep = null;
        switch (foodtype)
        {
            case UnitFoot.FOOT_TYPE.LEFT:
                foodStep = getEffect(Effect_Type.LEFTFOOT);
                break;
            case UnitFoot.FOOT_TYPE.RIGHT:
                foodStep = getEffect(Effect_Type.RIGHTFOOT);
                break;
        }

        if (foodStep == null)
        {
            return;
        }

        for (int i = 0; i < foodStep.Count; i++)
        {
            if (!foodStep[i].activeInHierarchy)
            {
                GameObject _effect = foodStep[i];
                // Moving the footstep under the EffectManager makes it stay where it landed
                // instead of following the unit. The height is flattened to 0 in that parent's
                // local space.
                _effect.transform.parent = SingletonBase<EffectManager>.Instance.transform;
                _effect.transform.localPosition = VVector3.GetVec3(pos.x, 0, pos.z);
                _effect.transform.localRotation = rot;
                _effect.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// Reuses the shared arrow marker. Deactivating it before resetting and reactivating it
    /// restarts it from the new start point.
    /// </summary>
    public void RenderArrowPoint(Vector3 from, Transform to)
    {
        GameObject hitMarker = HitEffectManager.instance.Get_Effect(HitEffectManager.HIT_EFFECTTYPE.ARROWPOINT);
        if (hitMarker == null)
        {
            return;
        }
        hitMarker.gameObject.SetActive(false);
        hitMarker.transform.localPosition = from;
        hitMarker.transform.localRotation = Quaternion.identity;

        hitMarker.GetComponent<ArrowPoint>().PlayArrow(from, to);
        hitMarker.gameObject.SetActive(true);
    }

    /// <summary>
    /// Needs target to be set by OnAttackState. Each heal effect is placed on the target, then
    /// after its delay it is reparented to the target's Effect Group at the origin so it follows
    /// the target. The delays add up across entries, as in MeleeHit.
    /// </summary>
    IEnumerator HealHit()
    {
        List<GameObject> healList = null;
        healList = getEffect(Effect_Type.HEALHIT);

        if (healList == null)
        {
            yield break;
        }

        Vector3 pos = Vector3.zero;
        for (int i = 0; i < healList.Count; i++)
        {
            GameObject healhit = healList[i];

            healhit.transform.position = target.transform.position;

            float delaytime = 0.4f;
            if (healEffects != null)
            {
                delaytime = healEffects.Length <= 0 ? 0.4f : healEffects[0].delayTime;
            }

            yield return YieldInsturctionCache.WaitForSeconds(delaytime);

            healhit.transform.parent = target.transform.FindChild("Effect Group");
            healhit.transform.localPosition = Vector3.zero;
            healhit.SetActive(true);
        }

        yield return null;
    }

    /// <summary>
    /// Returns at once when hitEffects is null. Otherwise it shows any free minion-hit objects,
    /// plays the hit sound and, when a sprite exists and the unit is active, flashes the sprite.
    /// </summary>
    public void OnHit(int damage)
    {
        if (hitEffects == null)
        {
            return;
        }

        List<GameObject> minionHit = null;
        minionHit = getEffect(Effect_Type.MINIONHIT);

        if (minionHit != null)
        {
            for (int i = 0; i < minionHit.Count; i++)
            {
                minionHit[i].SetActive(true);
            }
        }

        PlaySFX(hitSounds);

        if (unitsprite != null && this.gameObject.activeInHierarchy)
        {
            StartCoroutine(UnitColorChange());
        }
    }

    /// <summary>
    /// Building hits use EffectManager with hitEffects, plus the hit sound; there is no pool and no
    /// flash.
    /// </summary>
    public void OnHitBuilding(int damage)
    {
        if (hitEffects == null)
        {
            return;
        }

        SingletonBase<EffectManager>.Instance.PlayEffect(tr, hitEffects, 1f, true);

        PlaySFX(hitSounds);
    }

    /// <summary>
    /// Only minions are tinted: green when the state is true, white when it is false.
    /// </summary>
    public void Set_UnitColor(bool state)
    {
        if (this.CompareTag("Minion"))
        {
            if (state)
            {
                unitsprite.color = Color.green;
            }
            else
            {
                unitsprite.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Minions flash red. Other units are skipped when already red (turrets) and flash gray
    /// otherwise (castle or king). The colour then moves toward white, each frame by the time
    /// elapsed so far, and is forced to white after about 0.2 s.
    /// </summary>
    IEnumerator UnitColorChange()
    {
        float timer = 0;
        if (this.CompareTag("Minion"))
        {
            unitsprite.color = Color.red;
        }
        else
        {
            if (unitsprite.color == Color.red) //빌딩 포탑류
            {
                yield break;
            }
            else //캐슬이나 왕
            {
                unitsprite.color = Color.gray;
            }
        }

        while (timer < 0.2f)
        {
            timer += Time.deltaTime;
            unitsprite.color = Color.Lerp(unitsprite.color, Color.white, timer);
            yield return null;
        }
        timer = 0;
        unitsprite.color = Color.white;
    }

    public void OnHP70Per()
    {
        // The 70% effect starts only once, until StopHPEffect or OnDie clears its IDs; an empty
        // list skips it.
        if (hp70EffectInstanceIDs != null)
        {
            return;
        }

        if (hp70Effects.Length <= 0)
        {
            return;
        }

        // Stops the death and 30% effects so that only one HP-state effect runs at a time. The 30%
        // IDs are cleared so that stage can play again.
        SingletonBase<EffectManager>.Instance.StopEffect(tr, deathEffectInstanceIDs);
        SingletonBase<EffectManager>.Instance.StopEffect(tr, hp30EffectInstanceIDs);
        hp30EffectInstanceIDs = null;
        hp70EffectInstanceIDs = SingletonBase<EffectManager>.Instance.PlayEffect(tr, hp70Effects, 1f, false);

        PlaySFX(hp70Sounds);
    }

    /// <summary>
    /// Mirror of OnHP70Per: starts once and replaces the 70% effect.
    /// </summary>
    public void OnHP30Per()
    {
        if (hp30EffectInstanceIDs != null)
        {
            return;
        }

        if (hp30Effects.Length <= 0)
        {
            return;
        }

        SingletonBase<EffectManager>.Instance.StopEffect(tr, deathEffectInstanceIDs);
        SingletonBase<EffectManager>.Instance.StopEffect(tr, hp70EffectInstanceIDs);
        hp70EffectInstanceIDs = null;
        hp30EffectInstanceIDs = SingletonBase<EffectManager>.Instance.PlayEffect(tr, hp30Effects, 1f, false);

        PlaySFX(hp30Sounds);
    }

    /// <summary>
    /// Stops both HP-state effects, then plays the death effect and its sound. Any exception is
    /// swallowed.
    /// </summary>
    public void OnDie()
    {
        try
        {
            SingletonBase<EffectManager>.Instance.StopEffect(tr, hp70EffectInstanceIDs);
            SingletonBase<EffectManager>.Instance.StopEffect(tr, hp30EffectInstanceIDs);
            hp70EffectInstanceIDs = null;
            hp30EffectInstanceIDs = null;

            if (deathEffects != null)
            {
                deathEffectInstanceIDs = SingletonBase<EffectManager>.Instance.PlayEffect(tr, deathEffects);
            }

            PlaySFX(deathSounds);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Does nothing when no HP or death effect is tracked. Otherwise it stops them all and clears
    /// their IDs, so the thresholds can fire again.
    /// </summary>
    public void StopHPEffect()
    {
        if (hp70EffectInstanceIDs == null && hp30EffectInstanceIDs == null && deathEffectInstanceIDs == null)
        {
            return;
        }

        SingletonBase<EffectManager>.Instance.StopEffect(tr, deathEffectInstanceIDs);
        SingletonBase<EffectManager>.Instance.StopEffect(tr, hp70EffectInstanceIDs);
        SingletonBase<EffectManager>.Instance.StopEffect(tr, hp30EffectInstanceIDs);

        deathEffectInstanceIDs = null;
        hp70EffectInstanceIDs = null;
        hp30EffectInstanceIDs = null;
    }

    /// <summary>
    /// true plays the stun effects and sound and keeps their IDs; false stops the effects with
    /// those IDs.
    /// </summary>
    public void OnStun(bool enable)
    {
        if (enable)
        {
            stunEffectInstanceIDs = SingletonBase<EffectManager>.Instance.PlayEffect(tr, stunEffects);
            PlaySFX(stunSounds);
        }
        else
        {
            SingletonBase<EffectManager>.Instance.StopEffect(tr, stunEffectInstanceIDs);
        }
    }

    public void OnSelect(bool isSelect)
    {
        // The select sound plays only in the NORMAL or RECON user state, and only on selection,
        // not deselection.
        if (GlobalBase<GameMain>.Instance.UserState == GameMain.USER_STATE.NORMAL || GlobalBase<GameMain>.Instance.UserState == GameMain.USER_STATE.RECON)
        {
            if (isSelect)
            {
                PlaySFX(selectSounds);
            }
        }
    }

    /// <summary>
    /// An entry with an empty cappedID plays normally; otherwise it plays through the capped path
    /// with that ID.
    /// </summary>
    void PlaySFX(SFXData[] arSFX)
    {
        for (int iCount = 0; iCount < arSFX.Length; iCount++)
        {
            if (string.IsNullOrEmpty(arSFX[iCount].cappedID))
            {
                SoundManager.PlaySFX(arSFX[iCount].audioClipName);               
            }
            else
            {
                SoundManager.PlayCappedSFX(arSFX[iCount].audioClipName, arSFX[iCount].cappedID);
            }
        }
    }

    void SetTrail(bool enable)
    {
        for (int i = 0; i < trailRenderers.Length; i++)
        {
            trailRenderers[i].enabled = enable;
        }
    }

    /// <summary>
    /// Returns one object for each configured entry of the type, or null when the type has no pool
    /// or no data. For entry k, it takes the first object in pool k that is inactive and not in
    /// usingEffects. If there is none, it grows pool k with a new clone that uses entry k's offset
    /// and scale.
    /// </summary>
    public List<GameObject> getEffect(Effect_Type _type, Transform trPosition = null)
    {
        if (!dicEffects.ContainsKey(_type))
        {
            return null;
        }

        EffectData[] tmp = null;
        switch (_type)
        {
            case Effect_Type.ATTACK:
                tmp = attackEffects;
                break;
            case Effect_Type.BULLETHIT:
                tmp = bulletHitEffects;
                break;
            case Effect_Type.MELEEHIT:
                tmp = meleeHitEffects;
                break;
            // MINIONHIT reads the melee hit data.
            case Effect_Type.MINIONHIT:
                tmp = meleeHitEffects;
                break;
            case Effect_Type.SKILL1:
                tmp = skill1Effects;
                break;
            case Effect_Type.SKILL2:
                tmp = skill2Effects;
                break;
            case Effect_Type.HEALHIT:
                tmp = healEffects;
                break;
            case Effect_Type.LEFTFOOT:
                tmp = LeftFootEffects;
                break;
            case Effect_Type.RIGHTFOOT:
                tmp = RightFoodEffects;
                break;
        }

        if (tmp == null)
        {
            return null;
        }

        if (tmp.Length <= 0)
        {
            return null;
        }

        List<GameObject> list = new List<GameObject>();
        // For example, attack data with 2 entries and pools of 2 normally gives [pool0[0],
        // pool1[0]]. If both pool0 objects are still active, a third clone is added to pool0.
        for (int i = dicEffects[_type].Count, k = 0; k < i; k++)
        {
            GameObject _obj = null;
            for (int j = dicEffects[_type][k].Count, l = 0; l < j; l++)
            {
                // The first check skips pool slots whose objects have been destroyed.
                if (dicEffects[_type][k][l].gameObject != null &&
                    !dicEffects[_type][k][l].activeSelf
                    && usingEffects.Contains(dicEffects[_type][k][l]) == false)
                {
                    _obj = dicEffects[_type][k][l];
                    list.Add(_obj);
                    break;
                }
            }

            // A failed clone is dropped from the result, so the list can be shorter than the
            // number of entries.
            if (_obj == null)
            {
                try
                {
                    _obj = AddPoolEffectObj(dicEffects[_type][k], tmp[k]);
                    if (_obj != null)
                    {
                        _obj.transform.localPosition = tmp[k].offset;
                        _obj.transform.localScale = tmp[k].scale;
                        list.Add(_obj);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Adds the new clone to the pool so that later calls can reuse it.
    /// </summary>
    private GameObject AddPoolEffectObj(List<GameObject> effectPool, EffectData effectData)
    {
        GameObject effect = CreateEffectObj(effectData);
        if (effect != null)
        {
            effectPool.Add(effect);
        }

        return effect;
    }

    /// <summary>
    /// Destroys every pooled clone, including footsteps and heal effects that were moved under
    /// other parents. It then drops the pools, the data arrays, the ID arrays and the trail
    /// references.
    /// </summary>
    public void OnRelease()
    {
        foreach(var iter in dicEffects)
        {
            for (int i = 0; i < iter.Value.Count; i++)
            {
                for (int j = 0; j < iter.Value[i].Count; j++)
                {
                    Destroy(iter.Value[i][j].gameObject);
                }
            }
        }

        dicEffects.Clear();
        dicEffects = null;
        tr = null;

        feverspeed = 1;

        spawnEffects = moveEffects = attackEffects = meleeHitEffects = skill1Effects = skill2Effects = hitEffects = hp70Effects = hp30Effects = deathEffects = stunEffects = null;
        spawnSounds = moveSounds = attackSounds = skill1Sounds = skill2Sounds = hitSounds = hp70Sounds = hp30Sounds = deathSounds = stunSounds = selectSounds = null;
        spawnEffectInstanceIDs = moveEffectInstanceIDs = attackEffectInstanceIDs = skill1EffectInstanceIDs = skill2EffectInstanceIDs = hitEffectInstanceIDs = deathEffectInstanceIDs = stunEffectInstanceIDs = null;
        trailRenderers = null;
    }

    /// <summary>
    /// Releases the pooled clones when the unit is destroyed.
    /// </summary>
    void OnDestroy()
    {
        OnRelease();
    }
}

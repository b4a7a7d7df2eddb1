/*
 * Handles death for the air-unit variant. A unit still eligible gets the same one-time phoenix
 * revive as in UnitMode_Die; otherwise it runs a death sequence. For minions, that sequence drops
 * the unit to ground height while the die animation plays, then fades and despawns it. For
 * avatars, it reports the death to the battle controller and UnitManager and clears RefCondition,
 * without waiting or despawning here. getSampleUnit is used directly throughout, so unitRoot and
 * its Sample_Unit must be set while the coroutines run.
 */
using System;
using UnityEngine;
using System.Collections;
using JalroRio;

public class UnitMode_SkyDie : UnitMode_Base, IUnitMode_Base
{

    private System.WeakReference unitRoot;

    private bool isProcessing;

    public PhoenixZone phoenixZone;

    private Renderer hitRenderer;

    private const float Godtime = 1f;


    private Sample_Unit getSampleUnit
    {
        // Reads unitRoot directly, so it must not be called after Release.
        get { return unitRoot.Target as Sample_Unit; }
    }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    public Global.Unit_Animation_State unitState { get; set; }

    public Global.UNIT_MODE mode { get; set; }

    //MonoBehaviour Method

    public UnitMode_SkyDie(Global.DEF_UNIT_TYPE _type, GameObject obj)
    {
        this.unitType = _type;
        obj.AddComponent<UnitMode_SkyDie>();
    }

    private void Awake()
    {
        unitRoot = new System.WeakReference(GetComponent<Sample_Unit>());
        unitState = Global.Unit_Animation_State.DIE;
        
        hitRenderer = getSampleUnit.transform.FindChild("shape/model").GetComponent<Renderer>();
    }


    private void OnEnable()
    {
        isProcessing = false;
    }

    private void OnDisable()
    {
        phoenixZone = null;

        if (hitRenderer != null)
        {
            hitRenderer.material.SetColor("_OutlineColor", Color.white);
            hitRenderer.material.SetFloat("_Transparency", 1f);
        }
    }

    public void ModeUpdate()
    {
        // Only the first call per enable starts a coroutine; the revive path leaves the flag set
        // as well.
        if (!isProcessing)
        {
            if (phoenixZone != null && !phoenixZone.Get_Revived() && phoenixZone.Get_PushCount() > 0)
            {
                StartCoroutine(Revived());
                isProcessing = true;
            }
            else
            {
                StartCoroutine(DieAnimation());
                isProcessing = true;
            }
        }
    }

    public IEnumerator Revived()
    {
        GameObject tmp = HitEffectManager.instance.Get_Effect(HitEffectManager.HIT_EFFECTTYPE.PHOENIX);
        tmp.transform.position = transform.position;
        tmp.SetActive(true);
        getSampleUnit.GetAttribute.Set_HP(0);
        getSampleUnit.GetStateEffect.OnSpawnState(true);
        getSampleUnit.GetAttribute.godMode = true;

        if (phoenixZone != null)
        {
            phoenixZone.Set_Revived(true);
            // Uses up the one revive and takes back this unit's zone count.
            phoenixZone.Pop();
        }


        yield return YieldInsturctionCache.WaitForSeconds(Godtime);
        // Five percent of max HP after truncation: a max of 2000 gives 100.
        int revivehp = Mathf.RoundToInt((int)getSampleUnit.GetAttribute.HP_MAX.NowValue * 0.05f);
        getSampleUnit.GetAttribute.OnHeal(revivehp);

        getSampleUnit.GetAttribute.godMode = false;
        getSampleUnit.TargetObject = null;
    }

    public IEnumerator DieAnimation()
    {
        getSampleUnit.GetAttribute.OnDie();

        getSampleUnit.firstArrowEffect = false;
        if (transform.CompareTag("Avatar"))
            CommanderManager.instance.Remove_AllPassiveSkill((int)getSampleUnit.keyLayer, (string)getSampleUnit.keyIdx);


        getSampleUnit.BulletConditionGroup.Remove_AllBulletCondition();
        getSampleUnit.SkillConditionGroup.Remove_AllSkilltCondition();

        yield return YieldInsturctionCache.WaitForEndOfFrame;

        // Avatars are passed to the battle controller when one exists; this branch does not
        // despawn the object.
        if (unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR)
        {
            getSampleUnit.UpdateAnimation(Global.Unit_Animation_State.DIE);

            var ctr = GameMain.Instance.GetBattleController();

            if(ctr != null)
                ctr.DieUnit(transform);

            SingletonBase<UnitManager>.Instance.OnAvatarDie(null);
            getSampleUnit.RefCondition = null;
        }
        else if (unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION)
        {
            getSampleUnit.RefCondition = null;

            if (transform.FindChild("Circle"))
            {
                UnitEventZone_Sacrifice t = transform.FindChild("Circle").GetComponent<UnitEventZone_Sacrifice>();

                if(t != null)
                    t.OnDie_Clear();

                Destroy(transform.FindChild("Circle").gameObject);
            }
            getSampleUnit.UpdateAnimation(Global.Unit_Animation_State.DIE);
            getSampleUnit.GetStateEffect.OnDie();

            // Starts the fall without waiting for it; the following wait for the full die time
            // outlasts the tween.
            FallDown();

            yield return YieldInsturctionCache.WaitForSeconds(getSampleUnit.UnitAnimation.Get_DieTime());

            yield return StartCoroutine(TransparencyUpdate());

            if (getSampleUnit != null)
            {
                CommanderManager.instance.Remove_Unit(getSampleUnit);
            }

            SingletonBase<UnitManager>.Instance.Despawn(transform);
        }

        yield return null;
    }

    

    IEnumerator TransparencyUpdate()
    {
        if (hitRenderer == null)
        {
            hitRenderer = getSampleUnit.transform.FindChild("shape/model").GetComponent<Renderer>();
        }

        if (hitRenderer != null)
        {
            hitRenderer.material.SetColor("_OutlineColor", Color.clear);
        }
        
        float _value = 1f;
        // Fades from 1 toward 0 by deltaTime per frame, about one second in total.
        while (_value > 0f)
        {
            if(hitRenderer != null)
            {
                hitRenderer.material.SetFloat("_Transparency", _value);
            }
            _value -= Time.deltaTime;
            yield return YieldInsturctionCache.WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Tweens the object's y position to 0 on an ease-in quart curve, so it starts slowly and then
    /// speeds up. A die time above 0.5 ends the fall 0.3 seconds early: 1.2 gives 0.9, while 0.5 or
    /// less is used as it is.
    /// </summary>
    private void FallDown()
    {
        float dieDelay = getSampleUnit.UnitAnimation.Get_DieTime();

        if (dieDelay > 0.5f)
        {
            dieDelay -= 0.3f;
        }
        LeanTween.moveY(gameObject, 0f, dieDelay).setEase(LeanTweenType.easeInQuart).setOnComplete(() => {});
    }


    public void Release()
    {
        // Stops a fall that is still running, so the tween does not keep moving the object after
        // this component is gone.
        LeanTween.cancel(gameObject);

        if (hitRenderer != null)
        {
            hitRenderer.material.SetColor("_OutlineColor", Color.white);
            hitRenderer.material.SetFloat("_Transparency", 1f);
        }

        phoenixZone = null;
        isProcessing = false;
        trs = null;
        unitRoot = null;

        Destroy(this);
    }
}

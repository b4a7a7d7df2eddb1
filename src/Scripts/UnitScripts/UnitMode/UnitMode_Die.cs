/*
 * Handles a unit's death: either a one-time phoenix revive, or the full death sequence that plays
 * the animation, tidies the unit's state and despawns it. PhoenixZone holds a per-unit count of
 * the revive zones covering the unit and a revived flag, which UnitEventZone_Revive fills in.
 * ModeUpdate picks the revive when the count is positive and the unit has not revived yet.
 * isProcessing lets only one of the two coroutines start per enable. OnDisable and Release reset
 * the zone and restore the renderer's outline and transparency defaults.
 */
using System;
using UnityEngine;
using System.Collections;
using JalroRio;

public class PhoenixZone{

    private int _pushCount;
    private bool   _isRevie;
    public PhoenixZone(int cnt, bool revied)
    {
        _pushCount = cnt;
        _isRevie = revied;
    }

    public void Push()
    {
        _pushCount++;
    }

    public void Pop()
    {
        _pushCount--;
        // Clamped at zero, so extra pops, for example from both the revive and a zone exit or
        // disable, never make the count negative.
        _pushCount = Mathf.Max(0, _pushCount);
    }

    public void Set_Revived(bool state)
    {
        _isRevie = state;
    }

    public bool Get_Revived()
    {
        return _isRevie;
    }

    public int Get_PushCount()
    {
        return _pushCount;
    }

}

public class UnitMode_Die : UnitMode_Base, IUnitMode_Base {

    /// <summary>
    /// The getter returns null when unitRoot is null or its target has been collected.
    /// </summary>
    private System.WeakReference unitRoot;
    private int idx;

    private bool isProcessing;

    public PhoenixZone phoenixZone;

    private Renderer hitRenderer;

    private const float Godtime = 1f;


    private Sample_Unit getSampleUnit { get
        {
            if (unitRoot == null)
                return null;

            return unitRoot.Target as Sample_Unit;
        } }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    public Global.Unit_Animation_State unitState { get; set; }

    public Global.UNIT_MODE mode { get; set; }

    //MonoBehaviour Method

    public UnitMode_Die(Global.DEF_UNIT_TYPE _type, GameObject obj)
    {
        this.unitType = _type;
        obj.AddComponent<UnitMode_Die>();
    }

    private void Awake()
    {
        unitRoot = new System.WeakReference( GetComponent<Sample_Unit>());
        unitState = Global.Unit_Animation_State.DIE;

        // Requires a child at shape/model with a Renderer; its material drives the outline and the
        // fade.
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
        // Once a coroutine has started, later calls do nothing until OnEnable resets the flag;
        // Revived does not clear it either.
        if(!isProcessing)
        {
            if(phoenixZone != null && !phoenixZone.Get_Revived() && phoenixZone.Get_PushCount() > 0)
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

        if(phoenixZone != null)
        {
            // Marking the unit revived before popping means it cannot take the revive branch
            // again, and revive zones no longer change its count on exit.
            phoenixZone.Set_Revived(true);
            phoenixZone.Pop();
        }
            

        yield return YieldInsturctionCache.WaitForSeconds(Godtime);
        // Five percent of max HP, with NowValue truncated first: a max of 1234.9 becomes 1234,
        // times 0.05 is 61.7, rounded to 62.
        int revivehp = Mathf.RoundToInt((int)getSampleUnit.GetAttribute.HP_MAX.NowValue * 0.05f);
        getSampleUnit.GetAttribute.OnHeal(revivehp);

        getSampleUnit.GetAttribute.godMode = false;
        getSampleUnit.TargetObject = null;
    }



    /// <summary>
    /// Avatars and minions branch after one frame. The avatar branch despawns and then stops;
    /// minions and any other unit type reach the final Despawn.
    /// </summary>
    public IEnumerator DieAnimation()
    {
        if (getSampleUnit != null)
        {
            getSampleUnit.GetAttribute.OnDie();
        }

        getSampleUnit.firstArrowEffect = false;
        idx = getSampleUnit.Get_Idx();

        // Only avatars' passive skills are removed, keyed by the unit's layer and idx.
        if (transform.CompareTag("Avatar"))
            CommanderManager.instance.Remove_AllPassiveSkill((int)getSampleUnit.keyLayer, (string)getSampleUnit.keyIdx);

        if (getSampleUnit != null)
        {
            getSampleUnit.BulletConditionGroup.Remove_AllBulletCondition();
        }
        if (getSampleUnit != null)
        {
            getSampleUnit.SkillConditionGroup.Remove_AllSkilltCondition();
        }
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        if (unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR)
        {
            if (getSampleUnit != null)
            {
                getSampleUnit.UpdateAnimation(Global.Unit_Animation_State.DIE);
            }

            SingletonBase<UnitManager>.Instance.OnAvatarDie(transform);

            if (getSampleUnit != null)
            {
                yield return YieldInsturctionCache.WaitForSeconds(getSampleUnit.UnitAnimation.Get_DieTime());
            }

            if (getSampleUnit != null)
            {
                CommanderManager.instance.Remove_Unit(getSampleUnit);
            }

            SingletonBase<UnitManager>.Instance.Despawn(transform);
            yield break;
        }
        else if (unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION) 
        {
            if (getSampleUnit != null)
            {
                getSampleUnit.RefCondition = null;
            }

            // The Circle child holds the sacrifice zone; its hooked minions are released before
            // the object is destroyed, so none keeps a handler that points at this dead unit.
            if (transform.FindChild("Circle"))
            {
                UnitEventZone_Sacrifice t = transform.FindChild("Circle").GetComponent<UnitEventZone_Sacrifice>();
                
                if(t != null)
                  t.OnDie_Clear();
            
                Destroy(transform.FindChild("Circle").gameObject);
            }
            if (getSampleUnit != null)
            {
                getSampleUnit.UpdateAnimation(Global.Unit_Animation_State.DIE);
            }
            if (getSampleUnit != null)
            {
                getSampleUnit.GetStateEffect.OnDie();
            }

    
            if (getSampleUnit != null)
            {
                yield return YieldInsturctionCache.WaitForSeconds(getSampleUnit.UnitAnimation.Get_DieTime());
            }

            // The fade finishes before the unit is removed from the commander and despawned.
            yield return StartCoroutine(TransparencyUpdate());

            if (getSampleUnit != null)
            {
                CommanderManager.instance.Remove_Unit(getSampleUnit);
            }
        }

        SingletonBase<UnitManager>.Instance.Despawn(transform);
        yield return null;
    }

    IEnumerator TransparencyUpdate()
    {
        
        if (getSampleUnit == null)
        {
            yield break;
        }

        if (hitRenderer == null)
        {
             hitRenderer = getSampleUnit.transform.FindChild("shape/model").GetComponent<Renderer>();
        }

        if (hitRenderer != null)
        {
            hitRenderer.material.SetColor("_OutlineColor", Color.clear);
        }

        float _value = 1f;
        // Opacity falls from 1 toward 0 by deltaTime each frame, so the fade takes about one
        // second at any frame rate; at 50 fps that is about 50 steps of 0.02.
        while (_value > 0f)
        {
            if (hitRenderer != null)
            {
                hitRenderer.material.SetFloat("_Transparency", _value);
            }
            _value -= Time.deltaTime;
            yield return YieldInsturctionCache.WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Restores the default outline and opacity before dropping references and destroying the
    /// component.
    /// </summary>
    public void Release()
    {
        if (hitRenderer != null)
        {
            hitRenderer.material.SetColor("_OutlineColor", Color.white);
            hitRenderer.material.SetFloat("_Transparency", 1f);
        }

        phoenixZone = null;
        isProcessing = false;
        trs = null;
        unitRoot = null;
        hitRenderer = null;

        Destroy(this);
    }
}

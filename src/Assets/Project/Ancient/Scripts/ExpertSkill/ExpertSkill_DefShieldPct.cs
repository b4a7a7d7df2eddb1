/*
 * Gives the unit a shield worth a fraction of its current HP that soaks damage before it reaches
 * health. Init sizes the shield and spawns an effect, Open hooks OnHit into the target's
 * DragHit_Event, and OnHit drains the shield and passes on any excess. Release removes the effect
 * and this component.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class ExpertSkill_DefShieldPct : MonoBehaviour, IExpertBase
{
    private IUnitTargetInfomation _target;

    private DragHit_Event hitevent;
    public delegateSacrificeOnHit SacrifaiceOnHit;
    ObscuredFloat value1;

    ObscuredInt obsHp;

    private GameObject effObject;
    public ExpertSkill_DefShieldPct()
    {
    }

    public void Init(params object[] args)
    {
        _target = this.GetComponent<IUnitTargetInfomation>();

        int idx = (int)args[0];
        value1 = (int)args[1] * 0.0001f;

        // The size comes from HP at Init time: 1000 HP with a table value of 3000 (rate 0.3) gives
        // 300.
        obsHp = Mathf.FloorToInt((int)_target.Attribute.HP.NowValue * value1);

        string str = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData(idx).Effect;
        effObject = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.EFFECT, str) as GameObject;
        if (effObject != null)
        {
            effObject = Instantiate(effObject, _target.trs);
            effObject.transform.localPosition = Vector3.zero;
        }

    }


    public void Open()
    {
        if (_target == null)
        {
            _target = this.GetComponent<IUnitTargetInfomation>();
        }

        // Open must run after Init, or the hit event never routes damage through OnHit.
        hitevent = _target.trs.GetComponent<DragHit_Event>();

        if (hitevent != null)
        {
            hitevent.defShieldOnHit = OnHit;
        }

    }

    public void Closed()
    {
        obsHp = 0;
    }


    public delegate void delegateSacrificeOnHit(int damage , Transform trBoom = null, bool isMultiBoom = false, bool isForce = false);


    public ObscuredInt OnHit(int damage)
    {
        Debug.Log("쉴드 발동");

        // With a shield of 300, damage 120 leaves 180 and returns 0. Damage 350 returns 50, and
        // damage of exactly 300 returns 0 but empties the shield.
        if (obsHp - damage > 0)
        {
            obsHp = obsHp - damage;
                return 0;
        }
        else
        {
            int overflow = Mathf.Abs( (int)(obsHp = obsHp - damage) );
            // Once emptied the shield stays at 0, so each later hit returns its full damage.
            Closed();

            return overflow;
        }
    }

    public void OnUpdate()
    {
       
    }

    public void Release()
    {
        _target = null;
        if (effObject != null)
        {
            Destroy(effObject);
        }
        effObject = null;

        Destroy(this);
    }
}

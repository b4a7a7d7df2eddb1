/*
 * Raises a unit's attack percentage by an amount taken from a table, and shows a matching effect
 * on the unit. Init must run first: it reads the TableUnitLabAttr row and the scaled value,
 * attaches the effect under the unit's "head" child when one exists, then calls Open. Closed
 * undoes Open, and Release destroys the effect and this component.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using JalroRio;


//상급 - 유닛 공격력 상승
public class ExpertSkill_AtkPct : MonoBehaviour,IExpertBase
{
    private IUnitTargetInfomation _target;
    private ObscuredInt idx;
    private ObscuredFloat value1;

    private GameObject effObject;

    


    public void Closed()
    {
        _target.Attribute.ATT.PctValue -= value1;
    }

    public void Init(params object[] args)
    {
        idx = (int)args[0];
        // The value is in ten-thousandths, so 600 becomes 0.06; both args must be boxed ints or
        // the unboxing casts throw.
        value1 = (int)args[1] * 0.0001f;

        _target = transform.GetComponent<IUnitTargetInfomation>();

        string effectValue = SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData(idx).Effect;

        effObject = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, effectValue) as GameObject;

        if (effObject != null)
        {
            effObject = Instantiate<GameObject>(effObject,_target.trs);
            effObject.transform.localPosition = Vector3.zero;
        }

        //자식타본다.
        Transform t = GlobalFunction.RecursiveFindChildTransform(_target.trs, "head");
        if(t != null && effObject != null)
        {
            // Setting parent keeps the world position, so the local position is zeroed again to
            // sit exactly on the head.
            effObject.transform.parent = t;
            effObject.transform.localPosition = Vector3.zero;
        }

        Open();
    }

    public void OnUpdate()
    {
    }

    public void Open()
    {
        _target.Attribute.ATT.PctValue += value1;
    }

    public void Release()
    {
        _target = null;
        if(effObject != null)
        {
            Destroy(effObject);
        }

        effObject = null;

        Destroy(this);
    }
}

/*
 * Raises the unit's max HP by a percentage while attached and refills HP to the new max. It also
 * shows an effect on the unit's head when a "head" child exists. Init applies the bonus itself by
 * calling Open.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExpertSkill_HPPct : MonoBehaviour , IExpertBase
{
    private IUnitTargetInfomation _target;

    ObscuredInt idx;

    ObscuredFloat value1;

    private GameObject effObject;

    public ExpertSkill_HPPct()
    {
    }

    public void Closed()
    {
        _target.Attribute.HP_MAX.PctValue -= value1;      
    }

    public void Init(params object[] args)
    {
        idx = (int)args[0];
        // A table value of 1500 becomes 0.15 added to HP_MAX.PctValue.
        value1 = (int)args[1] * 0.0001f;

        _target = this.transform.GetComponent<IUnitTargetInfomation>();

        string str = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData( idx).Effect;
        effObject = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.EFFECT, str) as GameObject;
        if (effObject != null)
        {
            effObject = Instantiate(effObject,  _target.trs);
            effObject.transform.localPosition = Vector3.zero;
        }


        // Searches the whole hierarchy under the target; if no "head" is found, the effect stays
        // at the target's root.
        Transform effpost = GlobalFunction.RecursiveFindChildTransform(_target.trs, "head");
        if (effpost != null && effObject != null)
        {
            effObject.transform.parent = effpost;
            effObject.transform.localPosition = Vector3.zero;
        }


        this.Open();
    }

    public void OnUpdate()
    {
        
    }

    public void Open()
    {
        _target.Attribute.HP_MAX.PctValue += value1 ;
        // Refill after raising the max so the unit starts at full health.
        _target.Attribute.HP.NowValue = _target.Attribute.HP_MAX.NowValue;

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

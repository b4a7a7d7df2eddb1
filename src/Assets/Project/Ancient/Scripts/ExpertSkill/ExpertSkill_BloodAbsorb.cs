/*
 * Heals the owning unit by a fixed fraction of each damage value passed to OnHitBlood and replays
 * an effect on it. Init reads the rate, finds the target on this GameObject and spawns the effect
 * under it; Release destroys the effect and this component.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExpertSkill_BloodAbsorb : MonoBehaviour, IExpertBase
{
    public IUnitTargetInfomation _target;
    private ObjectBase building;
    private Sample_Unit unit;
    ObscuredFloat pct;

    GameObject effObject;
    public ExpertSkill_BloodAbsorb()
    {
    }

    public void Init(params object[] args)
    {
        int idx = (int)args[0];
        // The table value is scaled by 0.0001, so 2000 becomes a rate of 0.2.
        pct = (int)args[1] * 0.0001f;

        _target = this.transform.GetComponent<IUnitTargetInfomation>();

        // Only a Sample_Unit target is healed in OnHitBlood; any other target leaves unit null.
        if (_target is Sample_Unit)
            unit = _target as Sample_Unit;
        else if (_target is ObjectBase)
            building = _target as ObjectBase;

        string str = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData( idx).Effect;
        effObject = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.EFFECT, str) as GameObject;
        if (effObject != null)
        {
            effObject = Instantiate(effObject,_target.trs);
            effObject.transform.localPosition = Vector3.zero;
        }
    }

    public void Open()
    {
      
    }

    public void Closed()
    {

    }

    public void OnHitBlood(int damage)
    {
        // Rounds down: damage 250 at rate 0.2 heals 50, damage 4 heals 0.
        int heal = Mathf.FloorToInt(damage * pct);

        if(unit!=null)
        {
            unit.GetDragHit().OnHeal(heal);

            if (effObject != null)
            {
                effObject.transform.localPosition = Vector3.zero;
                // Switching off then on re-enables the effect so it replays on each heal.
                effObject.SetActive(false);
                effObject.SetActive(true);
            }
        }
    }

    public void OnUpdate()
    {
     
    }

    public void Release()
    {
        _target = null;
        building = null;
        unit = null;

        if (effObject != null)
        {
            Destroy(effObject);
        }
        effObject = null;

        Destroy(this);
    }
}

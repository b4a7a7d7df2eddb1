/*
 * Strips the unit's skill conditions whenever it carries any bullet condition, and shows an effect
 * on it while attached. Init requires a Sample_Unit on the same GameObject and calls Open, which
 * does nothing; the work is in OnUpdate.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExpertSkill_Invincible : MonoBehaviour , IExpertBase
{
    private Sample_Unit _unit;

    private GameObject effObject;
    public ExpertSkill_Invincible()
    {
    }

    public void Init(params object[] args)
    {
        int idx = (int)args[0];
        _unit = this.transform.GetComponent<Sample_Unit>();

        string str = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData(idx).Effect;
        effObject = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.EFFECT, str) as GameObject;
        if (effObject != null)
        {
            effObject = Instantiate(effObject, _unit.trs);
            effObject.transform.localPosition = Vector3.zero;
        }

        this.Open();
    }

    public void Open()
    {

    }

    public void Closed()
    {

    }

    public void OnUpdate()
    {



        if (!ReferenceEquals(_unit, null))
        {
            // Checked on every OnUpdate call, so conditions are cleared again as soon as a new
            // bullet condition appears.
            if (!ReferenceEquals(_unit.DicBulletCondition, null) && _unit.DicBulletCondition.Count>0)
            {
                _unit.SkillConditionGroup.Remove_AllSkilltCondition();
            }
        }
    }

    public void Release()
    {
        // Clearing _unit makes the ReferenceEquals guard skip any OnUpdate call made before
        // Destroy takes effect.
        _unit = null;
        if (effObject != null)
        {
            Destroy(effObject);
        }
        effObject = null;
        Destroy(this);
    }
    
}

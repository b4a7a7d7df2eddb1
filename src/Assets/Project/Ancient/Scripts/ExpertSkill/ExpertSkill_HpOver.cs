/*
 * Adds flat attack and attack-speed bonuses while HP is at or below a threshold percentage of its
 * starting max, and removes them when HP rises above it. OnUpdate drives the check, and isChange
 * makes Open and Closed alternate so each crossing applies or removes the bonus once.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExpertSkill_HpOver : MonoBehaviour , IExpertBase {
    private IUnitTargetInfomation _target;

    ObscuredFloat standardpct;
    ObscuredInt idx;
    ObscuredInt value1;
    ObscuredFloat value2;

    int MAXHP;

    bool isChange;

    public ExpertSkill_HpOver()
    {
    }

    /// <summary>
    /// _target and MAXHP are set only here; until Start runs, checkHP does nothing.
    /// </summary>
    void Start()
    {
        _target = this.GetComponent<IUnitTargetInfomation>();

        MAXHP = _target.Attribute.HP_MAX.NowValue;
    }

    public void Init(params object[] args )
    {

        idx = (int)args[0];
        // args[1] and args[3] must be boxed floats and args[2] a boxed int, or the unboxing cast
        // throws.
        standardpct = (float)args[1];
        value1 = (int)args[2];
        value2 = (float)args[3];
    }

    public void Open()
    {
        _target.Attribute.ATT.FixValue += value1;
        _target.Attribute.ATT_SPEED.FixValue += value2;
    }

    public void Closed()
    {
        _target.Attribute.ATT.FixValue -= value1;
        _target.Attribute.ATT_SPEED.FixValue -= value2;
    }

    public void OnUpdate()
    {
        checkHP();
    }

    void checkHP()
    {
        if (!ReferenceEquals(_target, null))
        {
            // Current HP as 0 to 100 of MAXHP: 300 of 1000 gives 30.
            float _pct = (_target.Attribute.HP.NowValue / (float)MAXHP) * 100;

            if (_pct <= standardpct && isChange == false)
            {
                isChange = true;
                this.Open();
            }
            else if (_pct > standardpct && isChange == true)
            {
                isChange = false;
                this.Closed();
            }
        }
    }

    public void Release()
    {
        Destroy(this);
    }

}

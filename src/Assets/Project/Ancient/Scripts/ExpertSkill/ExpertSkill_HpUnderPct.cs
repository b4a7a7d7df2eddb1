/*
 * Adds percentage attack and attack-speed bonuses while HP is below a threshold, and removes them
 * once HP climbs back to or above it. Target and MAXHP come from Start, so checks begin only after
 * Unity has run it. isChange keeps the bonus applied at most once.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExpertSkill_HpUnderPct : MonoBehaviour , IExpertBase {

    private IUnitTargetInfomation _target;

    ObscuredFloat standardpct;

    ObscuredFloat value1;
    ObscuredFloat value2;

    int MAXHP;
  
    bool isChange;

    public ExpertSkill_HpUnderPct()
    {
    }

    void Start()
    {
        _target = this.GetComponent<IUnitTargetInfomation>();
        MAXHP = _target.Attribute.HP_MAX.NowValue;
    }

    public void Init(params object[] args )
    {
        // Table values are scaled by 0.0001 (3000 becomes 0.3); args[0] is skipped.
        standardpct =(int)args[1] * 0.0001f;
        value1 = (int)args[2] * 0.0001f;
        value2 =(int)args[3] * 0.0001f;
    }

    public void Open()
    {
        _target.Attribute.ATT.PctValue += value1;
        _target.Attribute.ATT_SPEED.PctValue += value2;
    }

    public void Closed()
    {
        _target.Attribute.ATT.PctValue -= value1;
        _target.Attribute.ATT_SPEED.PctValue -= value2;
    }


    public void OnUpdate()
    {
        checkHP();
    }

    void checkHP()
    {
        if (!ReferenceEquals(_target, null))
        {
            float _pct = (_target.Attribute.HP.NowValue / (float)MAXHP)*100;

            // Strictly below turns the bonus on; exactly at the threshold turns it off.
            if (_pct < standardpct && isChange == false)
            {
                isChange = true;
                this.Open();
            }
            else if(_pct >=standardpct && isChange==true)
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

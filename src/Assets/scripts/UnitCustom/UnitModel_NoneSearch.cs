/*
 * Makes the unit its own target. The first ModeUpdate after each enable sets the Sample_Unit's
 * TargetObject to this transform and TargetPoint to the current position, and later calls do
 * nothing.
 */
using UnityEngine;

public class UnitMode_NoneSearch : UnitMode_Base, IUnitMode_Base {

    Global.Unit_Animation_State _unitstate;

    public Global.Unit_Animation_State unitState
    {
        get
        {
            return _unitstate;
        }
        set
        {
            _unitstate = value;
            getSampleUnit.UpdateAnimation(_unitstate);
        }
    }

    public bool isProcess;

    #region
    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    #endregion
    private void OnEnable()
    {
        isProcess = false;
        
    }

    public void ModeUpdate()
    {
        if (!isProcess)
        {
            isProcess = true;

            getSampleUnit.TargetObject = transform;
            // The position is taken only once, so later movement does not update TargetPoint.
            getSampleUnit.TargetPoint = transform.position;
        }
    }

    public void Release()
    {
        Destroy(this);
    }
}

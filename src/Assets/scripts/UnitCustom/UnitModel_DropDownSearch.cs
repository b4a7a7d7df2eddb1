/*
 * Lifts the unit toward a height of 9 and then hands it to TARGETMOVE mode. While y is 8.5 or
 * less, each ModeUpdate lerps toward 9. Above 8.5 it calls SwitMode, unless isProcess has been set
 * from outside. tr is cached in OnEnable.
 */
using UnityEngine;

public class UnitMode_DropDownSearch : UnitMode_Base, IUnitMode_Base
{
    public Global.SearchType[] searchList;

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

    Transform tr;
    
    private void OnEnable()
    {
        tr = transform;
        isProcess = false;      
    }

    public void ModeUpdate()
    {

        Vector3 pos = tr.position;

        if (pos.y <= 8.5f)
        {
            // The lerp covers the fraction Time.deltaTime of the gap each frame. Example: from y 0
            // with a 0.02 s frame, the unit rises 0.18, and each step shrinks as the gap closes.
            tr.position = Vector3.Lerp(tr.position, VVector3.GetVec3(tr.position.x, 9f, tr.position.z), Time.deltaTime);
        }
        else
        {
            
            // isProcess is never set true in this class, so SwitMode is called on every frame once
            // y is above 8.5.
            if (!isProcess)
                getSampleUnit.SwitMode(Global.UNIT_MODE.TARGETMOVE);
        }


    }



    public void Release()
    {
        tr = null;
        trs = null;
        searchList = null;
        Destroy(this);
    }
}

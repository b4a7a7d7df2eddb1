/*
 * Keeps this object at ground height. Start turns on its MeshRenderer and RenderSort and caches
 * its transform, and each ModeUpdate call then sets y to 0 while keeping x and z. Release drops
 * references and destroys just this component.
 */
using UnityEngine;
using UnityEngine.UI;
public class UnitMode_AirShadow : UnitMode_Base, IUnitMode_Base {

    private Transform trsTransform;

    public new Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    public new Global.Unit_Animation_State unitState { get; set; }

    public Global.UNIT_MODE mode { get; set; }

    void Start()
    {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<RenderSort>().enabled = true;

        trsTransform = transform;
    }

    public void ModeUpdate()
    {
        Vector3 pos = trsTransform.position;
        trsTransform.position = VVector3.GetVec3(pos.x, 0, pos.z);
    }


    public void Release()
    {
        trs = null;
        trsTransform = null;
        Destroy(this);
    }
}

using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class UnitFoot : MonoBehaviour
{

    public StateEffect stateEffect;
    BoxCollider Boxcollider;

    public FOOT_TYPE FoodType;

    public enum FOOT_TYPE
    {
        LEFT = 0,
        RIGHT = 1
    }


    void Start()
    {
        Boxcollider = this.GetComponent<BoxCollider>();
        Boxcollider.size = VVector3.GetVec3(0.1f, 0.001f, 0.001f);
    }
    void OnEnable()
    {
        this.Invoke("ReSize", 0.1f);
    }

    void ReSize()
    {
        if( null != Boxcollider )
            Boxcollider.size = VVector3.GetVec3(0.1f, 0.001f, 0.001f);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            if(null == stateEffect)
                return;

            switch( FoodType )
            {
                case FOOT_TYPE.LEFT:
                    stateEffect.FoodStep(FOOT_TYPE.LEFT, this.transform.position, stateEffect.transform.rotation);
                    break;
                case FOOT_TYPE.RIGHT:
                    stateEffect.FoodStep(FOOT_TYPE.RIGHT, this.transform.position, stateEffect.transform.rotation);
                    break;
            }
        }
    }
}

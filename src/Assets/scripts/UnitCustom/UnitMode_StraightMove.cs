/*
 * Pushes a unit straight along its facing until a trigger contact. OnEnable plays OPENING and
 * enables the BoxCollider. The first ModeUpdate schedules Delay_Stright, and only the WALK state
 * translates the unit. Trigger enter, stay and exit all go to HitAction. A "Block" tag kills the
 * unit at once. An object on the target layer whose name lacks "deco" gets the collider disabled,
 * becomes TargetObject, receives an attack, and the unit dies 0.3 s later through Set_HP(-1).
 * OnDestroy puts the child "shape" and its "Bip01" bone back to their rest transforms.
 */
using UnityEngine;
using System;
public class UnitMode_StraightMove : UnitMode_Base, IUnitMode_Base {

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
    #region
    private bool isProcess;

    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    #endregion

    WeakReference unitRoot { get; set; }
    protected Sample_Unit getSampleUnit
    {
        get { return unitRoot.Target as Sample_Unit; }
    }

    public float speed
    {
        get { return (float)getSampleUnit.Attribute.MOVE_SPEED.NowValue; }
    }

    Transform tr;
    BoxCollider boxcollider;
    RaycastHit hit;

    private void Awake()
    {
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        tr = transform;
        
    }

    private void OnEnable()
    {
        isProcess = false;

        if (getSampleUnit != null)
        {
            unitState = Global.Unit_Animation_State.OPENING;
            boxcollider = gameObject.transform.GetComponent<BoxCollider>();
            boxcollider.enabled = true; 
        }
    }

    
    //Delay_Stright함수는 1초후에 OPENING 상태에서 벗어난 WALK상태로 바꾸기 위해 실행되는 함수
    void Delay_Stright()
    {
        unitState = Global.Unit_Animation_State.WALK;
    }

    public void ModeUpdate()
    {
        
            if (!isProcess)
            {
                isProcess = true;
                Invoke("Delay_Stright", 1f);
            }

            if (unitState == Global.Unit_Animation_State.WALK)
            {
                var fwd = tr.TransformDirection(Vector3.forward);
                // The step is fixed per call and is not multiplied by Time.deltaTime. Example:
                // MOVE_SPEED 5 and AllUnitSpeed 1 move the unit 0.5 units per call.
                tr.Translate(fwd * (speed * 0.1f) * CommanderManager.instance.AllUnitSpeed, Space.World);
            }
        
        
    }

    
    void OnTriggerEnter(Collider other)
    {
        HitAction(other);
    }

    void HitAction(Collider other)
    {
        //Building , Minion , Avatar
        //벽에 부딪힌 경우 공격을 처리하지 않고 자기스스로 삭제
        if(other.CompareTag("Block"))
        {
            delay_Die();
            return;
        }

            // Compares against TargetLayer, a layer index, not a mask.
            if (other.gameObject.layer == getSampleUnit.TargetLayer)
        {
            if(other.name.Contains("deco"))
            {
                return;
            }

            //타격 후에는 Collider를 닫아 문제를 방지한다.
            boxcollider.enabled = false;
            // Clearing isProcess makes the next ModeUpdate schedule Delay_Stright again. The death
            // at 0.3 s comes before that one-second switch to WALK.
            isProcess = false;
            unitState = Global.Unit_Animation_State.OPENING;

            getSampleUnit.TargetObject = other.transform;

            // The attack state is set before the skill fires, with TargetObject already pointing
            // at the hit collider.
            getSampleUnit.OnAttackState(0);
            getSampleUnit.GetSkill.OnAttack(0, 0, null, 0f);
            Invoke("delay_Die", 0.3f);
        }
    }


    /// <summary>
    /// Stay and Exit use the same handler, so any of the three trigger phases can set off a hit.
    /// Disabling the collider after a hit stops further calls.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        HitAction(other);
    }

    void OnTriggerExit(Collider other)
    {
        HitAction(other);
    }

    /// <summary>
    /// Setting HP to -1 ends the unit. It runs directly on a Block hit, and by name through Invoke
    /// after an attack.
    /// </summary>
    void delay_Die()
    {
        getSampleUnit.GetAttribute.Set_HP(-1);
    }

    public void Release()
    {
        tr = null;
        isProcess = false;
        Destroy(this);
    }

    void OnDestroy()
    {
        var childShape = transform.Find("shape");

        var animator = childShape.GetComponent<Animator>();
        animator.Stop();
        

        var shape = transform.Find("shape");
        shape.localPosition = Vector3.zero;
        
        var Bip01 = shape.Find("Bip01").transform;
        // Sets a world yaw of -90 degrees on the bone. Its position is then zeroed locally through
        // the path "shape/Bip01".
        Bip01.rotation = Quaternion.Euler(0f, -90.0f, 0f);

        transform.Find("shape/Bip01").localPosition = Vector3.zero;
    }
}

/*
 * Walks a unit along an A* path to its Sample_Unit's TargetPoint. Each time the component is
 * enabled it clears the reached flag, runs OnStart, holds movement off and starts MovePoint, which
 * asks the seeker for a path from the feet position. OnPathComplete then turns movement on and
 * plays WALK. ModeUpdate, called from outside each frame, advances AIPathUpdate only while
 * AvailableSkill is -1 and movement is on. CalculateVelocity stops the unit once its target
 * transform is within attack Range, and OnTargetReached then plays IDLE and sets onTargetReached
 * on the Sample_Unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System;

public class UnitMode_PositionMove : AIPath_Clone, IUnitMode_Base
{
    /// <summary>
    /// Backing field for unitState. The setter passes every assignment to
    /// Sample_Unit.UpdateAnimation, even when the value has not changed.
    /// </summary>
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

    /// <summary>
    /// Weak link to the sibling Sample_Unit. getSampleUnit rebuilds it whenever it is null (Release
    /// clears it) and returns null when the weak target is gone.
    /// </summary>
    WeakReference unitRoot;
    protected Sample_Unit getSampleUnit
    {
        get
        {
            if(unitRoot == null)
            {
                unitRoot = new WeakReference(GetComponent<Sample_Unit>());
            }
            
            return unitRoot.Target as Sample_Unit;
                
        }
         
    }

    public bool isProcess;
    public Path path;
    float timer;
    Transform tr;

    #region PROPERITES
    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }

    /// <summary>
    /// Wraps the base canMove flag, which gates the AIPathUpdate call in ModeUpdate.
    /// </summary>
    private bool canmove
    {
        get { return canMove; }
        set { canMove = value; }
    }
    #endregion

    /// <summary>
    /// Returns targetDirection, which CalculateVelocity points at the target when it stops in
    /// range.
    /// </summary>
    public Vector3 getDirection
    {
        get
        {
            return targetDirection;
        }
    }

    protected override void Awake()
    {
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        base.Awake();
        tr = transform;
    }

    private void OnEnable()
    {
        targetReached = false;
        OnStart();
        canmove = false;
        tr = transform;
        
        // MovePoint reads TargetPoint only once, so a later change to TargetPoint is not followed
        // until the component is enabled again.
        StartCoroutine("MovePoint");
    }

    public void ModeUpdate()
    {
        //유닛이 제자리에서 이동조건을 찾지 못하고 서있을때
        if(getSampleUnit.AvailableSkill == 0)
        {
            // The timer is reset only when it fires, so it keeps counting while canmove is false.
            // Example: with AvailableSkill at 0, 0.02 s frames and canmove true, the 16th frame
            // reaches 0.32 s and sets AvailableSkill to -1.
            timer += Time.deltaTime;
            if(timer > 0.3f && getSampleUnit.AvailableSkill > -1 && canmove)
            {
                timer = 0;
                getSampleUnit.AvailableSkill = -1;
                return;
            }
        }      

        //유닛 공격 스킬 조건을 확인하고 사용여부 입력
        if (getSampleUnit.AvailableSkill != -1)
        {
            return;
        }

        if (getSampleUnit.AvailableSkill == -1 && canmove)
            AIPathUpdate();
    }


    /// <summary>
    /// Compute the desired velocity, might be best to move this method into a seperate script.
    /// In that script you could do all kinds of things like animation blending, transitioning...
    /// </summary>
    /// <param name="currentPosition"></param>
    /// <returns></returns>
    protected override Vector3 CalculateVelocity(Vector3 currentPosition) {

        // Example: with Range 3 and the target 2.5 units away, the unit reports arrival once,
        // faces the target and returns zero velocity. At 3.5 units the base steering runs instead.
        if(getSampleUnit.AvailableSkill < 0)
        {
            //Target위치가 공격 범위 이내인 경우 멈춤
            if(target != null && Vector3.Distance(currentPosition,target.position) <= getSampleUnit.GetAttribute.Range)
            {
                if (!targetReached)
                {
                    targetReached = true;
                    OnTargetReached();
                }

                if(target == null)
                {
                    targetDirection = targetPoint - currentPosition;
                }
                else
                {
                    targetDirection = target.position - currentPosition;
                }
                return Vector3.zero;
            }

            return base.CalculateVelocity(currentPosition);
        }
        else
        {
            // While a skill is pending (AvailableSkill 0 or more), the unit stays in place.
            return Vector3.zero;
        }
    }
    



    public override Vector3 GetFeetPosition()
    {
        // tr is null after Release, so it is fetched again here before use.
        if(tr == null)
            tr = transform;
        
        return tr.position;
    }

    public override void OnPathComplete(Path _p)
    {
        // Movement is turned on before the base handles the path; the WALK animation is set after.
        canmove = true;
        base.OnPathComplete(_p);
        unitState = Global.Unit_Animation_State.WALK;
    }


    /// <summary>
    /// The path result arrives later through OnPathComplete. The coroutine only waits one frame and
    /// then ends.
    /// </summary>
    IEnumerator MovePoint()
    {
        targetPoint = getSampleUnit.TargetPoint;
        seeker.StartPath(GetFeetPosition(), targetPoint);
        yield return null;
    }

    public override void OnTargetReached()
    {
        canmove = false;
        unitState = Global.Unit_Animation_State.IDLE;
        getSampleUnit.onTargetReached = true;
    }


    /// <summary>
    /// Clears the cached references, runs the base OnDisable and destroys the component. Any
    /// exception from Destroy is swallowed.
    /// </summary>
    public void Release()
    {
        trs = null;
        tr = null;
        unitRoot = null;
        OnDisable();
        try
        {
            Destroy(this);
        }
        catch
        {
            //this instanceID가 있지 않기 때문에 에러.
        }
    }
}

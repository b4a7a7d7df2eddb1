/*
 * Paths a unit toward its Sample_Unit's TargetObject with the A* AIPath base and stops within
 * attack range. OnEnable resets the flags and caches the Sample_Unit. The first ModeUpdate calls
 * OnSearch, which sets target and targetPosition, works out extra reach for buildings and the end
 * distance, and requests a path. OnPathComplete then turns movement on. Each ModeUpdate drops the
 * target once its HP reaches 0 and advances the path only when AvailableSkill is -1. While a skill
 * is pending, a 0.2 s timer returns AvailableSkill 0 to -1. CalculateVelocity measures squared
 * distance against Range² plus the building length. OnTargetReached then stops the unit, unless
 * the air filter clears the target first.
 */
using UnityEngine;
using Pathfinding;
using System;

public class UnitMode_TargetMove : AIPath_Clone, IUnitMode_Base
{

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
    WeakReference unitRoot { get; set; }
    /// <summary>
    /// A plain field, filled in OnEnable or lazily by the ontargetReached setter. ModeUpdate relies
    /// on it already being set.
    /// </summary>
    protected Sample_Unit getSampleUnit;
    Transform tr;


    /// <summary>
    /// Wraps the base canMove flag. OnPathComplete sets it true, and OnSearch and OnTargetReached
    /// set it false.
    /// </summary>
    public bool isUnitMove
    {
        get { return canMove; }
        set { canMove = value; }
    }

    private bool isSearch;
    [SerializeField] private float exceptionTimer;

    /// <summary>
    /// The getter reads the base targetReached, but the setter writes only
    /// Sample_Unit.onTargetReached, so the two can differ.
    /// </summary>
    private bool ontargetReached
    {
        get { return targetReached; }
        set
        {
            if (getSampleUnit == null)
            {
                getSampleUnit = unitRoot.Target as Sample_Unit;
            }
            getSampleUnit.onTargetReached = value;
        }
    }

    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }


    bool isTargetUnit;

    #region PROPERITES
    protected override void Awake()
    {
        base.Awake();
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        tr = transform;
    }


    public void ModeUpdate()
    {
        // OnSearch runs once per enable, or again after ReSearch clears isSearch.
        if (!isSearch)
        {
            isSearch = true;
            OnSearch();
        }

        // A dead target is dropped at once, before any path step or timer runs.
        if(getSampleUnit.targetInfo != null && getSampleUnit.targetInfo.Get_TargetHP() <= 0)
        {
            exceptionTimer = 0f;
            getSampleUnit.TargetObject = null;
            return;
        }

        

        if (isUnitMove && getSampleUnit.AvailableSkill == -1)
        {
            AIPathUpdate();
            
        }
        
        else if (getSampleUnit.AvailableSkill > -1 && closestOnPathCheck && isSearch)
        {
            if (getSampleUnit.targetInfo != null && exceptionTimer > 0.2f && getSampleUnit.targetInfo.Get_TargetHP() <= 0)
            {
                exceptionTimer = 0f;
                getSampleUnit.TargetObject = null;
                return;
            }else if(getSampleUnit.targetInfo != null && exceptionTimer > 0.2f && getSampleUnit.targetInfo.Get_TargetHP() > 0 && getSampleUnit.AvailableSkill == 0)
            {
                exceptionTimer = 0f;
                getSampleUnit.AvailableSkill = -1;
                return;
            }
            exceptionTimer += Time.deltaTime;
        }
    }



    /// <summary>
    /// Compute the desired velocity, might be best to move this method into a seperate script.
    /// In that script you could do all kinds of things like animation blending, transitioning...
    /// </summary>
    /// <param name="currentPosition"></param>
    /// <returns></returns>
    /// 유닛이 적 오브젝트에 도착하면 어떻게 값을 리턴해줄지 판별하는 메서드
    protected override Vector3 CalculateVelocity(Vector3 currentPosition)
    {

        if(getSampleUnit.AvailableSkill < 0)
        {
            //<=(적 거리 + 공격 범위) 판단하여 실제로 유닛이 공격할 범위를 벗어나면 추적하여 공격할수있다.
            float range = target != null ? (currentPosition - target.position).sqrMagnitude : 0f;

            // targetBoundsSize is added to the squared range. Example: Range 3 and a bounds length
            // of 4 give a threshold of 13, so the unit stops at about 3.6 units.
            if (target != null && range <= getSampleUnit.GetAttribute.Range * getSampleUnit.GetAttribute.Range + targetBoundsSize)
            {
                if (!targetReached)
                {
                    targetReached = true;
                    OnTargetReached();
                }

                if (target == null)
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
            // A pending skill holds the unit still.
            return Vector3.zero;
        }
    }
    #endregion






    /// <summary>
    /// Reset on each enable. OnSearch sets it only for buildings attacked with a Range above 1.
    /// </summary>
    float targetBoundsSize;
    private void OnEnable()
    {
        targetBoundsSize = 0;
        isUnitMove = false;
        isSearch = false;
        //유닛의 상태가 IDLE로 남아있는 문제가 있어 초기화해준다.
        ontargetReached = false;
        exceptionTimer = 0f;

        if(unitRoot == null)
        {
            unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        }

        if(unitRoot.Target != null)
        {
            getSampleUnit = unitRoot.Target as Sample_Unit;
        }
    }

    public void OnSearch()
    {
        isUnitMove = false;
        target = getSampleUnit.TargetObject;
        targetPosition = getSampleUnit.TargetPoint;
        
       
        //타겟이 건물인 경우
        if (target.CompareTag("Building") && target.GetComponent<ObjectBuilding>() && getSampleUnit.GetAttribute.Range > 1)
        {
            targetBoundsSize = target.GetComponent<ObjectBuilding>().GetBoxColliderLength();
        }

        if(target != null)
        {
            // The non-short-circuit | evaluates both tag checks.
            isTargetUnit = target.CompareTag("Avatar") | target.CompareTag("Minion");   
        }
        
        if (getSampleUnit.targetInfo != null)
        {
            endReachedDistance = getSampleUnit.targetInfo.Get_EndReachedDistance();
        }
        else
        {
            // Used when the target has no targetInfo.
            endReachedDistance = 0.4f;
        }

        Enable();
        // The path arrives later. Until OnPathComplete runs, isUnitMove stays false and ModeUpdate
        // does not step the path.
        SearchPath();
        unitState = Global.Unit_Animation_State.WALK;
        
    }

    /// <summary>
    /// Resets the search state so the next ModeUpdate calls OnSearch again.
    /// </summary>
    private void ReSearch()
    {
        isUnitMove = false;
        isSearch = false;
        ontargetReached = false;        
        exceptionTimer = 0f;
    }



    public override Vector3 GetFeetPosition()
    {
        return tr.position;
    }

    public override void OnPathComplete(Path _p)
    {
        // WALK is set before the base handles the path; movement is enabled after it.
        unitState = Global.Unit_Animation_State.WALK;
        base.OnPathComplete(_p);
        isUnitMove = true;
    }

    public override void OnTargetReached()
    {
        unitState = Global.Unit_Animation_State.IDLE;

        UnitMode_TargetSearch t = getSampleUnit.getDicCondition[Global.UNIT_MODE.TARGETSEARCH] as UnitMode_TargetSearch;
        // A NullReferenceException inside the filter is swallowed, and control carries on to the
        // normal arrival steps below.
        try{
            if(t != null)
            {
                if (getSampleUnit.targetInfo.Get_Category() == (int)Global.UNIT_CATEGORY.Air)
                {
                    for (int i = 0; i < t.searchList.Length; i++)
                    {
                        //미션 전용 적 오브젝트는 타격하지 않기 위해 추가
                        if (t.searchList[i] == Global.SearchType.NEARBY_EM || t.searchList[i] == Global.SearchType.BATTLE_EM)
                        {
                            // The return skips stopping movement and setting the reached flag.
                            target = null;
                            getSampleUnit.TargetObject = null;
                            return;
                        }
                    }
                }
            }            
        }
        catch(NullReferenceException)//targetInfo가 없는 오브젝트가 들어옴
        {
                        
        }

        
        isUnitMove = false;
        ontargetReached = true;
    }

    /// <summary>
    /// Clears the references and the timer, runs the base OnDisable and destroys the component.
    /// </summary>
    public void Release()
    {
        trs = null;
        unitRoot = null;
        isUnitMove = false;
        exceptionTimer = 0f;
        OnDisable();
        Destroy(this);
    }

}

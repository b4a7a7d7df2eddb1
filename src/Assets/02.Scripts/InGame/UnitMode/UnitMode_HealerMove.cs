/*
 * Moves a healer unit toward its heal target along a path found by the AIPath_Clone base, and
 * stops it once a target Transform is within the unit's Range. OnEnable resets state and turns the
 * unit toward the target. The first ModeUpdate after that only starts a path search through
 * OnSearch. Later calls move the unit, drop targets that are dead or fully healed, and clear the
 * target when it is close or the unit stalls. OnPathComplete starts walking and OnTargetReached
 * stops it, and both report animation and reached state to the Sample_Unit held through a weak
 * reference.
 */
using UnityEngine;

public class UnitMode_HealerMove : AIPath_Clone, IUnitMode_Base {
    private Global.Unit_Animation_State _unitstate;
    private Sample_Unit targetData;
    public float TargetDistance;
    private bool isSearch;
    private Vector3 oriTargetPostion;
    [SerializeField]
    private float exceptionTimer;
    
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }

    public Global.Unit_Animation_State unitState {
        get { return _unitstate; }
        set { _unitstate = value;
            // Each assignment is also passed to the unit's UpdateAnimation.
            getSampleUnit.UpdateAnimation(_unitstate); }
    }

    public Global.UNIT_MODE mode { get; set; }
    
    private System.WeakReference unitRoot { get; set; }
    protected Sample_Unit getSampleUnit { get { return unitRoot.Target as Sample_Unit; } }

    private Transform tr;
    
    public bool isUnitMove {
        get { return canMove; }
        set { canMove = value; }
    }
    /// <summary>
    /// The getter reads the base targetReached flag, but the setter writes only the unit's
    /// onTargetReached, so assigning it leaves targetReached unchanged.
    /// </summary>
    private bool ontargetReached {
        get { return targetReached; }
        set { getSampleUnit.onTargetReached = value; }
    }
    
    protected override void Awake() {
        base.Awake();
        unitRoot = new System.WeakReference(GetComponent<Sample_Unit>());
        tr = transform;
    }
    
    private void OnEnable() {
        tr = transform;
        
        isUnitMove = false;
        isSearch = false;
        
        ontargetReached = false;
        oriTargetPostion = getSampleUnit.TargetPoint;
        currentWaypointIndex = 0;
        exceptionTimer = 0.0f;

        if (getSampleUnit.TargetObject != null) {
            targetData = getSampleUnit.TargetObject.GetComponent<Sample_Unit>();
            if (targetData != null) {
                tr.LookAt(targetData.transform);
                // Keeps only the yaw so the unit turns toward the target without tilting.
                tr.rotation = Quaternion.Euler(0, tr.rotation.eulerAngles.y, 0);
            }
        }
    }

    public void ModeUpdate() {
        // The first update after enabling only starts the search and returns; the unit moves only
        // after OnPathComplete sets isUnitMove.
        if (isSearch == false) {
            isSearch = true;
            OnSearch();
            return;
        }

        if (targetData != null) {
            // HP is truncated to int, so 99.6 of a 100 HP_MAX counts as 99 and still needs
            // healing; at 0 or below, or at max, the heal request is withdrawn.
            if ((int) targetData.GetAttribute.HP.NowValue <= 0 ||
                (int) targetData.GetAttribute.HP.NowValue >= (int) targetData.GetAttribute.HP_MAX.NowValue) {
                getSampleUnit.playerGroup.Remove_RequestHeal(targetData);
                targetData = null;
                getSampleUnit.TargetObject = null;
                return;
            }
        } 

        // The path is followed only while AvailableSkill is -1.
        if (isUnitMove && getSampleUnit.AvailableSkill == -1) {
            AIPathUpdate();
            
            if (getSampleUnit.targetInfo == null)
                return;
         
            if (this.targetReached)
                return;

            Vector3 t = CalculateTargetPoint(tr.position, axl.vectorPath[currentWaypointIndex-1], axl.vectorPath[currentWaypointIndex]);

            // On the final segment (waypoint index equal to Count-1, at least 1), a distance below
            // 0.5 rounds to 0 and the target object is cleared.
            if (currentWaypointIndex == Mathf.Max(1, axl.vectorPath.Count - 1)) {
                TargetDistance = Vector3.Distance(tr.position, t);
            
                if (Mathf.RoundToInt(TargetDistance) == 0) {
                    getSampleUnit.TargetObject = null;
                }
            }
        }
        
        // While a skill is available and closestOnPathCheck holds, frame time builds up; past 0.15
        // s the target is cleared and the timer resets.
        if (canSearch && getSampleUnit.AvailableSkill > -1 && this.closestOnPathCheck) {
            if (exceptionTimer > 0.15f) {
                getSampleUnit.TargetObject = null;
                exceptionTimer = 0;
                return;
            }

            exceptionTimer += Time.deltaTime;
        }
    }

    protected override Vector3 CalculateVelocity(Vector3 currentPosition) {
        // A non-negative AvailableSkill gives zero velocity, so the unit stands still.
        if (getSampleUnit.AvailableSkill < 0) {
            TargetDistance = Vector3.Distance(currentPosition, target != null ? target.position : targetPoint);

            bool isFuncWithinRange = TargetDistance <= getSampleUnit.GetAttribute.Range;

            // Within Range of a target Transform, the unit stops, calls OnTargetReached only once,
            // and keeps targetDirection aimed at the target; point targets fall through to base
            // movement.
            if (target != null && isFuncWithinRange) {
                if (targetReached == false) {
                    targetReached = true;
                    OnTargetReached();
                }

                targetDirection = (target == null) ? targetPoint - currentPosition : target.position - currentPosition;
                return Vector3.zero;
            }

            return base.CalculateVelocity(currentPosition);
        }
        
        return Vector3.zero;
    }

    public void OnSearch() {
        unitState = Global.Unit_Animation_State.IDLE;
        isUnitMove = false;
        
        target = getSampleUnit.TargetObject;
        targetPosition = getSampleUnit.TargetPoint;
        currentWaypointIndex = 0;
        if (getSampleUnit.targetInfo != null) {
            endReachedDistance = getSampleUnit.targetInfo.Get_EndReachedDistance();
        } else {
            // Without targetInfo, 0.4 is used as the stopping distance.
            endReachedDistance = 0.4f;
        }
        
        Enable();
        base.SearchPath();
    }

   
    public override Vector3 GetFeetPosition() {return tr.position; }
    
    public override void OnPathComplete(Pathfinding.Path _p) {
        unitState = Global.Unit_Animation_State.WALK;
        base.OnPathComplete(_p);
        isUnitMove = true;
    }

    public override void OnTargetReached() {
        unitState = Global.Unit_Animation_State.IDLE;
        isUnitMove = false;
        ontargetReached = true;
    }


    public void Release() {
        tr = null;
        trs = null;
        unitRoot = null;
        isUnitMove = false;
        exceptionTimer = 0.0f;

        // unitRoot is already null here, so getSampleUnit cannot be used from this point on.
        OnDisable();
        Destroy(this);
    }
}

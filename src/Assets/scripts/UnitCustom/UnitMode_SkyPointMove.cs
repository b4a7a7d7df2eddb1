/*
 * Moves a unit in a straight line to its Sample_Unit's TargetPoint, without pathfinding. OnEnable
 * reads TargetPoint once and turns movement on. Each ModeUpdate does nothing unless AvailableSkill
 * is -1. When the unit's flattened position is within 3.8 units of the point, it sets
 * onTargetReached. Otherwise it turns gradually toward the point and translates horizontally, at a
 * speed scaled by MOVE_SPEED, by how well the unit faces the point, and by CommanderManager's
 * AllUnitSpeed.
 */
using UnityEngine;
using System;
public class UnitMode_SkyPointMove : UnitMode_Base, IUnitMode_Base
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


    /// <summary>
    /// Weak link to the sibling Sample_Unit. Unlike the pathfinding modes, getSampleUnit does not
    /// rebuild it, so it relies on Awake having run.
    /// </summary>
    WeakReference unitRoot { get; set; }
    protected Sample_Unit getSampleUnit
    {
        get { return unitRoot.Target as Sample_Unit; }
    }

    private bool isProcess;

    #region PROPERTIES

    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }

    public float speed
    {
        get { return (float)getSampleUnit.GetAttribute.MOVE_SPEED.NowValue; }
    }
    #endregion

    bool isUnitMove;
    Vector3 targetPoint;
    float exceptionTimer;
    Transform tr;
    BoxCollider boxcollider;

    private void Awake()
    {
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        tr = transform;
    }

    private void OnEnable()
    {
        targetPoint = getSampleUnit.TargetPoint;
        isUnitMove = true;

    }
    public void ModeUpdate()
    {

        //유닛 공격 스킬 조건을 확인하고 사용여부 입력
        if (getSampleUnit.AvailableSkill != -1) { return; }

        if (isUnitMove)
        {
            Vector3 pos = new Vector3(tr.position.x, 0, tr.position.z);
            // Only the unit's height is set to 0. The target's own y stays in the distance.
            float range = Vector3.Distance(targetPoint, pos);
            if (range <= 3.8f)
            {
                getSampleUnit.onTargetReached = true;
                return;
            }

            var dir = targetPoint - tr.position;
            dir = dir.normalized;
            var forwardAmount = Vector3.Dot(dir, tr.forward);
            // The 0.05 floor keeps a unit that faces away still creeping forward. Example:
            // MOVE_SPEED 4, facing 90 degrees off (dot 0) and AllUnitSpeed 1 give a speed of 0.2.
            var speed = this.speed * Mathf.Max(forwardAmount, 0.05f) * CommanderManager.instance.AllUnitSpeed;
            
            RotateTowards(dir);
            
            // Removes the vertical part so the unit moves only horizontally. dir is not normalized
            // again, so its length drops when the target is above or below.
            dir -= new Vector3(0, dir.y, 0);

            float maxSpeed = (targetPoint - pos).sqrMagnitude;
            if (Time.fixedDeltaTime > 0.0f)
            {
                // The speed is capped at the squared flat distance divided by the fixed step.
                // Example: a squared distance of 16 and a step of 0.02 give a cap of 800.
                speed = Mathf.Clamp(speed, 0.0f, maxSpeed / Time.fixedDeltaTime);
            }

            dir *= speed;
            tr.Translate(dir * Time.deltaTime, Space.World);
        }
        else if (isUnitMove &&  getSampleUnit.AvailableSkill > -1)
        {
            if (exceptionTimer > 0.4f)
            {
                getSampleUnit.AvailableSkill = -1;
                exceptionTimer = 0f;
                return;
            }
            exceptionTimer += Time.deltaTime;
                
            
        }

    }

    /// <summary>
    /// Slerps a fraction 10 × fixedDeltaTime (0.2 at 0.02 s) of the way toward dir, then zeroes
    /// pitch and roll so only yaw changes. A zero vector is skipped because LookRotation has no
    /// direction for it.
    /// </summary>
    void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero) return;
        Quaternion rot = tr.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);
        rot = Quaternion.Slerp(rot, toTarget, 10 * Time.fixedDeltaTime);
        Vector3 euler = rot.eulerAngles;
        euler.z = 0;
        euler.x = 0;
        rot = Quaternion.Euler(euler);
        tr.rotation = rot;
    }


    /// <summary>
    /// Resets the movement flags and the timer, then destroys the component.
    /// </summary>
    public void Release()
    {
        tr = null;
        isProcess = false;
        exceptionTimer = 0f;
        isUnitMove = false;
        Destroy(this);
    }
}

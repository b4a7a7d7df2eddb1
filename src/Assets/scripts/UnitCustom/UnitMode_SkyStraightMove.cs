/*
 * Flies a unit toward a random point near its Sample_Unit's TargetObject. OnEnable seeds Random
 * with Game_Token when it is positive, so the same token gives the same offsets. It then picks an
 * offset of ±1 on x and z and ±0.5 on y. The first ModeUpdate schedules Delay_Stright one second
 * later, which turns movement on. Later frames steer toward the point as the sky point mode does,
 * until the flat distance is within attack Range. The unit then either drops an air target (when
 * the TARGETSEARCH mode lists mission enemy types) or sets onTargetReached.
 */
using UnityEngine;
using System;
public class UnitMode_SkyStraightMove : UnitMode_Base, IUnitMode_Base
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

    #region
    private bool isProcess;
    private bool isUnitMove;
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
        get { return (float)getSampleUnit.GetAttribute.MOVE_SPEED.NowValue; }
    }


    Transform tr;
    Vector3 rndPos;
    float exceptionTimer;
    BoxCollider boxcollider;
    RaycastHit hit;

    private void Awake()
    {
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());
        tr = transform;
        
    }


    private void OnEnable()
    {
        if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
            UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }
        isProcess = false;
        isUnitMove = false;
        exceptionTimer = 0f;
        float rndx = UnityEngine.Random.Range(-1f,1f);
        float rndy = UnityEngine.Random.Range(-0.5f, 0.5f);
        float rndz = UnityEngine.Random.Range(-1f, 1f);

        // Without a TargetObject, rndPos keeps the value it had before.
        if(getSampleUnit.TargetObject != null)
            rndPos = getSampleUnit.TargetObject.position + VVector3.GetVec3(rndx, rndy, rndz);
    }

    public void ModeUpdate()
    {
        // isProcess ensures the delayed start is scheduled only once per enable.
        if (!isProcess)
        {
            isProcess = true;
            Invoke("Delay_Stright", 1f);
        }
        else if (isUnitMove && getSampleUnit.TargetObject != null)
        {
            Vector3 dir = rndPos - tr.position;
            dir = dir.normalized;
            var forwardAmount = Vector3.Dot(dir, tr.forward);
            var speed = this.speed * Mathf.Max(forwardAmount, 0.05f) * CommanderManager.instance.AllUnitSpeed;

            RotateTowards(dir);

            Vector3 targetpos = VVector3.GetVec3(rndPos.x, 0, rndPos.z);
            Vector3 npos = VVector3.GetVec3(tr.position.x, 0, tr.position.z);
            Vector3 dts = targetpos - npos;
            // Compares squared distances. Example: with Range 5 the threshold is 25, so a flat
            // offset of (3, 4) counts as arrived.
            if (dts.sqrMagnitude <= getSampleUnit.GetAttribute.Range * getSampleUnit.GetAttribute.Range)
            {
                // The as-cast gives null when the TARGETSEARCH mode is not a UnitMode_SkySearch,
                // and the filter is then skipped.
                UnitMode_SkySearch t = getSampleUnit.getDicCondition[Global.UNIT_MODE.TARGETSEARCH] as UnitMode_SkySearch;
                if (t != null)
                {
                    if (getSampleUnit.targetInfo.Get_Category() == (int)Global.UNIT_CATEGORY.Air)
                    {
                        // One matching entry is enough. The return skips setting onTargetReached.
                        for (int i = 0; i < t.searchList.Length; i++)
                        {
                            //미션 전용 적 오브젝트는 타격하지 않기 위해 추가
                            if (t.searchList[i] == Global.SearchType.NEARBY_EM || t.searchList[i] == Global.SearchType.BATTLE_EM)
                            {
                                getSampleUnit.TargetObject = null;
                                return;
                            }
                        }
                    }
                }
                
                getSampleUnit.onTargetReached = true;
                return;
            }

            dir -= new Vector3(0, dir.y, 0);

            // Unlike the arrival test, this cap uses the 3D distance to TargetObject itself, not
            // to rndPos.
            float distance = Vector3.Distance(getSampleUnit.TargetObject.position, tr.position);
            if (Time.fixedDeltaTime > 0.0f)
            {
                speed = Mathf.Clamp(speed, 0.0f, distance / Time.fixedDeltaTime);
            }

            dir *= speed;
            tr.Translate(dir * Time.deltaTime, Space.World);

        }
        else if (isUnitMove && getSampleUnit.AvailableSkill > -1)
        {
            if (exceptionTimer > 0.2f)
            {
                getSampleUnit.TargetObject = null;
                exceptionTimer = 0f;
                return;
            }
            exceptionTimer += Time.deltaTime;           
        }

    }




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
    /// Called by name through Invoke, so renaming it breaks the one-second start.
    /// </summary>
    void Delay_Stright()
    {
        isUnitMove = true;
        exceptionTimer = 0f;
    }

    public void Release()
    {
        tr = null;
        isProcess = false;
        exceptionTimer = 0f;
        isUnitMove = false;
        Destroy(this);
    }
}

/*
 * Runs a unit's attack mode. It resolves the current target's IUnitTargetInfomation when the mode
 * is enabled. Then, on each ModeUpdate, it plays the air or ground attack animation and turns the
 * unit toward the target while both are alive and skill 0 is off cooldown. Setting unitState also
 * sends the animation to the Sample_Unit. When the target dies or is deactivated, the target is
 * cleared, and nothing more happens until the mode is enabled again.
 */
using UnityEngine;
using JalroRio;


public class UnitMode_SkyAttack : UnitMode_Base, IUnitMode_Base
{

    private Global.Unit_Animation_State _unitstate;

    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    public Global.Unit_Animation_State unitState
    {
        get { return _unitstate; }
        set
        {
            _unitstate = value;
            getSampleUnit.UpdateAnimation(_unitstate);
        }
    }

    public Global.UNIT_MODE mode { get; set; }

    private IUnitTargetInfomation targetinfo;


    private Transform tr;
    private void Awake()
    {
        tr = transform;
    }

    void OnEnable()
    {
        // Any exception while resolving, such as one from a missing TargetObject, is swallowed and
        // leaves targetinfo null, which makes ModeUpdate do nothing.
        try
        {
            targetinfo = null;
            if (getSampleUnit.TargetObject.CompareTag("Minion") ||
                getSampleUnit.TargetObject.CompareTag("Avatar"))
                targetinfo = getSampleUnit.TargetObject.GetComponent<IUnitTargetInfomation>();
            else
            {
                var tempobject = getSampleUnit.TargetObject.GetComponent<ObjectBase>();
                if (tempobject != null)
                    targetinfo = tempobject as IUnitTargetInfomation;
            }
        }
        catch
        { }
        if (tr == null)
            tr = this.transform;

    }

    public void ModeUpdate()
    {
        if (targetinfo != null)
        {
            if(SingletonBase<BulletManager>.Instance.isActionDragSkill)
            {
                return;
            }

            // An AvailableSkill above -1 holds the attack back.
            if(getSampleUnit.AvailableSkill > -1)
            {
                return;
            }

            // A live target whose skill is still cooling down falls through both branches, so the
            // unit neither attacks nor drops the target.
            if (targetinfo.Get_TargetHP() > 0 && (int)getSampleUnit.GetAttribute.HP.NowValue > 0 &&
                getSampleUnit.GetSkill.GetRemainCooltime(0) <= 0)
            {
                Vector3 getTargetPos = getSampleUnit.TargetObject.position;

                // Targets higher than 5 world units get the AIR_BATTLE animation.
                if (getTargetPos.y > 5f)
                {
                    unitState = Global.Unit_Animation_State.AIR_BATTLE;
                }
                else
                {
                    unitState = Global.Unit_Animation_State.ATTACK;
                }


                Vector3 lookvector = (getSampleUnit.TargetObject.position - tr.position).normalized;
                RotateTowards(lookvector);
            }
            else if (targetinfo.Get_TargetHP() <= 0 ||
                    !((Component)targetinfo.trs).gameObject.activeInHierarchy)
            {
                targetinfo = null;
                getSampleUnit.TargetObject = null;
            }
        }
    }

    private void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        Quaternion rot = tr.rotation;
        Quaternion to = Quaternion.LookRotation(dir);

        // Turns a fixed fraction of the way on each call: with a fixedDeltaTime of 0.02 that is
        // 0.1. The result is then reduced to yaw only, so the unit never tilts.
        rot = Quaternion.Slerp(rot, to, 5f * Time.fixedDeltaTime);
        Vector3 euler = rot.eulerAngles;
        euler.z = 0;
        euler.x = 0;
        rot = Quaternion.Euler(euler);

        tr.rotation = rot;
    }

    public void Release()
    {
        trs = null;

        targetinfo = null;
        tr = null;
        Destroy(this);
    }
}

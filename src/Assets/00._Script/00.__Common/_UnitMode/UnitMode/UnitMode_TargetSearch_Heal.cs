/*
 * Picks a heal target for the unit in getSampleUnit by trying three CommanderManager queries in
 * order, then stores the target's transform and its position with y set to 0 on that unit.
 * ModeUpdate drives the search: with no target it searches at most once per delayTime, and when
 * the current target's HP reaches zero it clears the target so later frames search again. OnEnable
 * resets the timers and the animation state.
 */
using UnityEngine;
using UnityEngine.UI;
public class UnitMode_TargetSearch_Heal : UnitMode_Base, IUnitMode_Base, ISearch_Base {

    private Global.Unit_Animation_State _unitstate = Global.Unit_Animation_State.IDLE;

    public bool isProcess = false;
    private float flowTime = 0.0f;
    private float delayTime = 0.0f;

    private Transform tr;

    public new Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }
    /// <summary>
    /// The setter passes every assignment to getSampleUnit.UpdateAnimation, so the reset in
    /// OnEnable also updates the animation.
    /// </summary>
    public new Global.Unit_Animation_State unitState { get { return _unitstate; } set { _unitstate = value; getSampleUnit.UpdateAnimation(_unitstate); } }
    public Global.UNIT_MODE mode { get; set; }

    void Awake()
    {
        tr = transform;
    }

    void OnEnable()
    {
        isProcess = false;
        unitState = Global.Unit_Animation_State.IDLE;
        flowTime = 0.0f;
        // With delayTime at 0, the first frame after enabling searches as soon as any frame time
        // has built up.
        delayTime = 0.0f;
    }

    public void ModeUpdate()
    {
        flowTime += Time.deltaTime;

        if (getSampleUnit.TargetObject == null && flowTime > delayTime)
        {
            flowTime = 0.0f;
            // Later retries wait 0.1 s, so at 60 fps a search runs about every six or seven
            // frames.
            delayTime = 0.1f;
            // SearchTarget writes any target it finds onto getSampleUnit itself.
            IUnitTargetInfomation target = SearchTarget();
        }
        else if (getSampleUnit.TargetObject != null && getSampleUnit.targetInfo.Get_TargetHP() <= 0)
        {
            flowTime = 0.0f;
            // flowTime is reset but delayTime is kept, so the next search waits the current delay.
            getSampleUnit.TargetObject = null;
        }
    }

    void RecordSearchTarget(IUnitTargetInfomation recordtarget)
    {
        if (recordtarget != null)
        {
            getSampleUnit.TargetObject = recordtarget.trs;
            getSampleUnit.TargetPoint = recordtarget.trs.position;
            // Setting y to 0 puts the target point on the ground plane.
            getSampleUnit.TargetPoint = VVector3.GetVec3(getSampleUnit.TargetPoint.x, 0, getSampleUnit.TargetPoint.z);
            isProcess = true;
        }
    }

    /// <summary>
    /// A given recordtarget is applied directly and null is returned. Otherwise the search falls
    /// through from the first query to the second to the third.
    /// </summary>
    public IUnitTargetInfomation SearchTarget(IUnitTargetInfomation recordtarget = null)
    {
        //target이 기록됐으면 그걸 가져감, 없으면 찾음
        if (recordtarget != null)
        {
            RecordSearchTarget(recordtarget);
            return null;
        }

        Sample_Unit target = CommanderManager.instance.Get_HealTarget_First((int)getSampleUnit.keyLayer, (string)getSampleUnit.keyIdx);

        //탱커에게 할당 된 애들을 제외한 가까운 딜러 회복 타겟 
        if (target == null)
        {
            target = CommanderManager.instance.Get_HealTarget_Second((int)getSampleUnit.keyLayer, (string)getSampleUnit.keyIdx, tr.position);

            if (target != null)
            {
                // Only a target from the second query increases HealerTargeting.
                target.HealerTargeting += 1;
            }
        }

        if (target == null)
        {
            target = CommanderManager.instance.Get_HealTarget_Third((int)getSampleUnit.keyLayer, (string)getSampleUnit.keyIdx, tr.position);
        }

        if (target != null)
        {
            getSampleUnit.TargetObject = target.trs;
            getSampleUnit.TargetPoint = target.trs.position;
            getSampleUnit.TargetPoint = VVector3.GetVec3(getSampleUnit.TargetPoint.x, 0, getSampleUnit.TargetPoint.z);
            isProcess = true;
        }
        else
        {
            // When all three queries find nothing, TargetObject and TargetPoint keep their old
            // values.
            isProcess = false;
        }

        return target;
    }

    void Save_SearchTarget(IUnitTargetInfomation target)
    {
        if (UIBattlePVEP_Manager.instance.isActiveAndEnabled)
        {
            if (UIBattlePVEP_Manager.instance.battleType == BattleType.PVP || UIBattlePVEP_Manager.instance.battleType == BattleType.REVENGE)
            {
                // A search is recorded only while the battle UI manager is active and the battle
                // is PVP or REVENGE.
                string unitName = transform.name;
                BattleModule_Timer battletimer = UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
                CommanderManager.instance.recordManager.Add_SearchTarget(new SEARCHTARGET(battletimer.GetFlowTime, unitName, (byte)gameObject.layer, (string)getSampleUnit.keyIdx, SEARCHTARGET.SEARCHMOUDLE.HEAL, (byte)target.trs.gameObject.layer, target.uIdx, CommanderManager.instance.Get_BldgType(target.Get_Category()), target.trs.name, getSampleUnit.TargetPoint.x, getSampleUnit.TargetPoint.y, getSampleUnit.TargetPoint.z));
            }
        }
    }

    public void Release()
    {
        trs = null;
        tr = null;
        // Only this component is destroyed. The GameObject stays.
        Destroy(this);
    }
}

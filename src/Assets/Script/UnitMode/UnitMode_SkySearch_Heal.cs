/*
 * Flying healer mode that climbs and then finds a friendly unit to heal. SearchTarget falls back
 * through three CommanderManager queries and aims at the chosen unit's position flattened to y 0.
 * A non-null argument bypasses the search and assigns that target directly. Save_SearchTarget
 * writes a search record to the record manager in PVP and REVENGE battles.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UnitMode_SkySearch_Heal : UnitMode_Base
{
	#region Override Property 
	public override Behaviour					trs { get; set; }

	public override Global.DEF_UNIT_TYPE		unitType { get; set; }

	public override Global.Unit_Animation_State unitState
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
	public override Global.UNIT_MODE			mode { get; set; }


	private Global.Unit_Animation_State _unitstate;
	#endregion

	/// <summary>
	/// True while a heal target is assigned by SearchTarget or RecordSearchTarget.
	/// </summary>
	public bool		isProcess;


	#region interface Method Override
	
	Transform tr;
    float flowTime = 0;
    float delayTime = 0;

	private void Awake()
	{
		tr = transform;
	}
	private void OnEnable()
	{
		isProcess		= false;
		unitState		= Global.Unit_Animation_State.IDLE;
        flowTime = 0;
        delayTime = 0;
    }
	public override void ModeUpdate()
	{
		// The climb stops being needed once y passes 1.5, although the lerp still aims at 9.0.
		if (tr.position.y > 1.5f)
		{
            flowTime += Time.deltaTime;

            if (getSampleUnit.TargetObject == null && flowTime > delayTime)
            {
                flowTime = 0;
                delayTime = 0.1f;

                // The result is not used here; SearchTarget itself writes the target onto the
                // shared unit.
                IUnitTargetInfomation Searchtarget = SearchTarget();
                
            }
            else if (getSampleUnit.TargetObject != null && getSampleUnit.targetInfo.Get_TargetHP() <= 0)
            {
                flowTime = 0;
                getSampleUnit.TargetObject = null;
            }
        }
		else
		{
			tr.position = Vector3.Lerp(tr.position, VVector3.GetVec3(tr.position.x, 9.0f, tr.position.z), Time.deltaTime);
		}
	}

    #region 예약타겟 갱신
    private void RecordSearchTarget(IUnitTargetInfomation recordtarget)
	{
		if (recordtarget != null)
		{
			getSampleUnit.TargetObject = recordtarget.trs;
			getSampleUnit.TargetPoint = recordtarget.trs.position;
			// TargetPoint is flattened to ground level so movement toward it stays on the y 0
			// plane.
			getSampleUnit.TargetPoint = VVector3.GetVec3(getSampleUnit.TargetPoint.x, 0, getSampleUnit.TargetPoint.z);
            isProcess = true;
            //유닛 추적, 타겟 부여 
        }
	}
	#endregion

    #region 타겟 찾기  + 예약타겟 필터
    public IUnitTargetInfomation SearchTarget(IUnitTargetInfomation recordtarget = null)
	{
		if (recordtarget != null)
		{
			RecordSearchTarget(recordtarget);
			return null;
		}

		// First-choice query; the second and third are tried only if the earlier one returned
		// null.
		Sample_Unit pObj = CommanderManager.instance.Get_HealTarget_First(getSampleUnit.keyLayer, getSampleUnit.keyIdx);

		if (pObj == null)
		{
			pObj = CommanderManager.instance.Get_HealTarget_Second(getSampleUnit.keyLayer, getSampleUnit.keyIdx, tr.position);
			// HealerTargeting is incremented only for targets from the second query.
			if (pObj != null) 
				pObj.HealerTargeting++;
		} 

		if (pObj == null)
		{
			pObj = CommanderManager.instance.Get_HealTarget_Third(getSampleUnit.keyLayer, getSampleUnit.keyIdx, tr.position);

		}

		if (pObj != null)
		{
			getSampleUnit.TargetObject = pObj.trs;
			getSampleUnit.TargetPoint = pObj.trs.position;
			getSampleUnit.TargetPoint = VVector3.GetVec3(getSampleUnit.TargetPoint.x, 0, getSampleUnit.TargetPoint.z);
            isProcess = true;
        }
		else
		{
            // With no candidate from any query the existing TargetObject is left as it was.
            isProcess = false;
        }

        return pObj;
	}
	#endregion

    #region PVP 예약타겟
    private void Save_SearchTarget(IUnitTargetInfomation target)
	{
		// Records only while the battle UI is active and the battle is PVP or REVENGE; the entry
		// carries the timer's flow time, both layers and indices, and the current TargetPoint.
		if (UIBattlePVEP_Manager.instance.isActiveAndEnabled)
		{
			if (UIBattlePVEP_Manager.instance.battleType == BattleType.PVP || UIBattlePVEP_Manager.instance.battleType == BattleType.REVENGE)
			{
				string name = transform.name;

				BattleModule_Timer obj = UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
				CommanderManager.instance.recordManager.Add_SearchTarget(new SEARCHTARGET(obj.GetFlowTime, name, (byte)gameObject.layer, getSampleUnit.keyIdx, SEARCHTARGET.SEARCHMOUDLE.HEAL, (byte)target.trs.gameObject.layer, target.uIdx, CommanderManager.instance.Get_BldgType(target.Get_Category()), target.trs.name, getSampleUnit.TargetPoint.x, getSampleUnit.TargetPoint.y, getSampleUnit.TargetPoint.z));
			}
		}
	}
	#endregion

	#region 리소스 제거, release
	/// <summary>
	/// Clears both transform references and destroys only this component.
	/// </summary>
	public void Release()
	{
		trs			= null;
		tr			= null;
		Destroy(this);
	}
	#endregion
	#endregion
}

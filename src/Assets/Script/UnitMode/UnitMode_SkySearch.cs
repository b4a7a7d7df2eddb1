/*
 * Flying unit mode that rises to cruising height and then picks attack targets by walking an
 * ordered list of search types and taking the first hit. ModeUpdate throttles lookups to one every
 * 0.1 s while the unit has no target, and drops a target once its HP reaches zero. SearchTarget
 * queries CommanderManager per type, routes buildings ("bd_" names) through Check_Approch to
 * choose an approach point, and aims at units ("unit_" names) directly. It also sets the shared
 * unit's damage bonus flag and percent from BonusDamageValue and the Search2Info pair.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UnitMode_SkySearch : UnitMode_Base
{
	#region interface Field
	/// <summary>
	/// Search types in priority order; SearchTarget tries them from index 0 and stops at the first
	/// one that yields a target.
	/// </summary>
	public Global.SearchType[]					searchList;
	/// <summary>
	/// Target index that earns the extra search2_bonuspercent when it matches the found target's
	/// Get_Idx().
	/// </summary>
	private	int									search2_idx;
	/// <summary>
	/// Scaled by 0.0001 like BonusDamageValue, so 500 adds 0.05 to BonusPercent.
	/// </summary>
	private int									search2_bonuspercent;
	public ObscuredInt							BonusDamageValue;
    #endregion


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

	private Global.Unit_Animation_State			_unitstate;
	#endregion

	public bool		isProcess;
	public bool		isSearching;
	public int Search_Count = 0;

    float delayTime = 0;
    float flowTime = 0;

	#region interface Method Override
	
	public void Order(Global.SearchType[] lists)
	{
		searchList = lists;
	}
	/// <summary>
	/// Copies both values into fields; the ref arguments are only read, never written back.
	/// </summary>
	public void Search2Info(ref int idx, ref int dmgvalue)
	{
		search2_idx				= idx;
		search2_bonuspercent	= dmgvalue;
	}
	public void Set_BonusDamageValue(ObscuredInt _value)
	{
		BonusDamageValue = _value;
	}


    Transform tr;
    private void Awake()
	{
		tr = transform;
	}
	private void OnEnable()
	{
        // Resets per-activation search state, so a reused component starts with delayTime 0 and
        // searches on its first airborne update.
        isProcess = false;
		isSearching = false;
		Search_Count = 0;
        delayTime = 0;
        flowTime = 0;
        tr = transform;
	}
	/// <summary>
	/// Below y 8.5 the unit only climbs, lerping y toward 9.0 by a deltaTime fraction each frame;
	/// searching begins once it passes 8.5.
	/// </summary>
	public override void ModeUpdate()
	{
		if (tr.position.y > 8.5f)
		{
		    flowTime += Time.deltaTime;

            if(getSampleUnit.TargetObject == null && flowTime > delayTime)
            {
                flowTime = 0;
                // After the first immediate search, further lookups wait at least 0.1 s of
                // accumulated flowTime.
                delayTime = 0.1f;

                IUnitTargetInfomation Searchtarget = SearchTarget();
                if(Searchtarget != null)
                {
                    Save_SearchTarget(Searchtarget);
                }
            }
            else if (getSampleUnit.TargetObject != null && getSampleUnit.targetInfo.Get_TargetHP()<= 0)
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

    /// <summary>
    /// Applies a given target instead of searching. The loop repeats the same checks once per
    /// searchList entry, so for a "bd_" target the bonus outcome is set by the last entry's type.
    /// </summary>
    private void RecordSearchTarget(IUnitTargetInfomation recordtarget)
    {
        for (int i = 0 ; i < searchList.Length ; i++)
        {
            if (recordtarget != null && recordtarget.trs.name.Contains("bd_"))
            {
                Check_Approch(recordtarget, recordtarget.trs);
                if (searchList[i] == Global.SearchType.BATTLE ||
                    searchList[i] == Global.SearchType.RESOURCE ||
                    searchList[i] == Global.SearchType.SUPPORT
                    )
                {
                    getSampleUnit.IsBonusDmg = true;
                    getSampleUnit.BonusPercent = (float)BonusDamageValue * 0.0001f;
                    if (search2_idx == recordtarget.Get_Idx())
                        getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                }
                else
                {
                    getSampleUnit.IsBonusDmg = false;
                    getSampleUnit.BonusPercent = 0.0f;
                }
            }
            if (recordtarget != null && recordtarget.trs.name.Contains("unit_"))
            {
                if (search2_idx == recordtarget.Get_Idx())
                {
                    getSampleUnit.IsBonusDmg = true;
                    getSampleUnit.BonusPercent = (float)search2_bonuspercent * 0.0001f;
                }
                else
                {
                    getSampleUnit.IsBonusDmg = false;
                    getSampleUnit.BonusPercent = 0.0f;
                }
                getSampleUnit.TargetPoint = recordtarget.GetPosition();
                getSampleUnit.TargetObject = recordtarget.trs;
            }
        }

        isSearching = false;
        isProcess = false;
    }
	/// <summary>
	/// Returns the first target found in searchList order, or null. A non-null recordtarget skips
	/// the search entirely and is applied through RecordSearchTarget.
	/// </summary>
	public IUnitTargetInfomation SearchTarget(IUnitTargetInfomation recordtarget = null)
	{
        isProcess = true;
        unitState = Global.Unit_Animation_State.IDLE;  // 스킬 씬 동작인 Wait를 적용 

        // Bonus is cleared on entry, so any path that finds nothing leaves the unit without a
        // damage bonus.
        getSampleUnit.IsBonusDmg = false;
        getSampleUnit.BonusPercent = 0.0f;

        if (recordtarget != null)
        {
            RecordSearchTarget(recordtarget);
            return null;
        }
        IUnitTargetInfomation target = null;

        if (searchList == null)
        {
            return null;
        }

        // A leading NONE disables searching and clears the current target.
        if (searchList[0] == Global.SearchType.NONE)
		{
            if(getSampleUnit!=null)
                getSampleUnit.TargetObject = null;

            isSearching = false;
            return null;
		}
        // isSearching blocks a nested call from starting a second pass; every exit path below
        // resets it.
        if (isSearching == false)
        {
            isSearching = true;

            for (int i = 0; i < searchList.Length; i++)
            {
                target = StepbyStepSearch(searchList[i]);

                if (target != null && target.trs.name.Contains("bd_"))
                {

                    Check_Approch(target, target.trs);

                    if (searchList[i] == Global.SearchType.BATTLE ||
                        searchList[i] == Global.SearchType.RESOURCE ||
                        searchList[i] == Global.SearchType.SUPPORT
                        )
                    {
                        getSampleUnit.IsBonusDmg = true;
                        // Example: BonusDamageValue 1500 gives 0.15; a matching search2 index with
                        // 500 raises it to 0.20.
                        getSampleUnit.BonusPercent = (float)BonusDamageValue * 0.0001f;
                        if (search2_idx == target.Get_Idx())
                            getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                    }
                    else
                    {
                        getSampleUnit.IsBonusDmg = false;
                        getSampleUnit.BonusPercent = 0.0f;
                    }

                    isSearching = false;
                    isProcess = false;
                    return target;
                }
                if (target != null && target.trs.name.Contains("unit_"))
                {
                    if (search2_idx == target.Get_Idx())
                    {
                        getSampleUnit.IsBonusDmg = true;
                        // BonusPercent is still the 0 set on entry here, so this ends as just the
                        // search2 bonus.
                        getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                    }
                    else
                    {
                        getSampleUnit.IsBonusDmg = false;
                        getSampleUnit.BonusPercent = 0.0f;
                    }
                    getSampleUnit.TargetPoint = target.GetPosition();
                    getSampleUnit.TargetObject = target.trs;
                    isSearching = false;
                    isProcess = false;
                    return target;
                }
            }
            isSearching = false;
            isProcess = false;
        }
        isSearching = false;
        isProcess = false;
        // If a lookup returned something whose name has neither prefix, the loop moves on and the
        // last lookup's result is returned.
        return target;
	}
	private void Save_SearchTarget(IUnitTargetInfomation obj)
	{
        if (obj == null)
        {
            return;
        }
	}
	/// <summary>
	/// Queries CommanderManager for the nearest target of one type from this transform, limited to
	/// the unit's TargetLayer.
	/// </summary>
	private IUnitTargetInfomation StepbyStepSearch(Global.SearchType _type)
	{
		return CommanderManager.instance.Get_SearchTarget(transform, _type, getSampleUnit.TargetLayer);
	}
    /// <summary>
    /// Sets TargetObject and TargetPoint for a building target; expects info to be an ObjectBase
    /// for its CellSizeX.
    /// </summary>
    private void Check_Approch(IUnitTargetInfomation info, Transform targetBuilding)
    {
        ObjectSurroundPositions approch = null;
        approch = targetBuilding.GetComponent<ObjectSurroundPositions>();
        // Minion and Avatar targets out of attack range on the ground plane get only TargetObject
        // and keep the old TargetPoint.
        if (targetBuilding.gameObject.CompareTag("Minion") || targetBuilding.gameObject.CompareTag("Avatar"))
        {
            Vector3 tragetBuildpos = VVector3.GetVec3(targetBuilding.position.x, 0, targetBuilding.position.z);
            Vector3 mydirection = tragetBuildpos - tr.position;

            if (mydirection.sqrMagnitude > getSampleUnit.GetAttribute.Range * getSampleUnit.GetAttribute.Range)
            {
                getSampleUnit.TargetObject = info.trs;
                return;
            }
        }
        //접근하지 않았다 라고 판단 !
        float reach = (info as ObjectBase).CellSizeX * 0.5f + getSampleUnit.GetAttribute.Range;
        if ((targetBuilding.position - tr.position).sqrMagnitude > reach * reach)
        {
            if (approch != null)
            {
                Vector3 betweenpoint = Vector3.zero;
                // When the target has surround positions, a point is assigned only if Approach_Out
                // finds one; otherwise both fields stay as they were.
                if (approch != null && approch.Approach_Out(tr, getSampleUnit.GetAttribute.Range, out betweenpoint))
                {
                    getSampleUnit.TargetPoint = betweenpoint;
                    getSampleUnit.TargetObject = info.trs;
                }
            }
            else
            {
                getSampleUnit.TargetPoint = info.GetPosition();
                getSampleUnit.TargetObject = info.trs;
            }
        }
        else
        {
            // Already in reach: the target's surround positions are notified and the unit aims at
            // the target's own position.
            if (approch != null)
                approch.Approach(targetBuilding);
            getSampleUnit.TargetPoint = info.GetPosition();
            getSampleUnit.TargetObject = info.trs;
        }
        
    }
	#endregion

	/// <summary>
	/// Clears references and destroys only this component, not the GameObject.
	/// </summary>
	public void Release()
	{
		tr = null;
		Search_Count = 0;
		trs = null;
		searchList = null;
		Destroy(this);
	}
}

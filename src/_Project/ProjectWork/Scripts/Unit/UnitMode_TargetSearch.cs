/*
 * Picks an attack target for one unit and pushes the result onto the unit reached through
 * getSampleUnit: TargetObject, TargetPoint, IsBonusDmg and BonusPercent. ModeUpdate runs every
 * frame and rate-limits SearchTarget, which tries each entry of searchList in order through
 * Get_SearchTarget. Get_SearchTarget turns the unit's layer into the opposing PlayerGroup and
 * sends the call to one of the Find_* scans, each returning the nearest live candidate of one
 * kind. The isProcess, isSearching and target fields carry state between frames, and the Find_*
 * methods share reusable scratch lists.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every search result lands on getSampleUnit, so any code reading TargetObject, TargetPoint or the
/// bonus fields sees whatever the latest SearchTarget or RecordSearchTarget call wrote.
/// </summary>
public class UnitMode_TargetSearch : UnitMode_Base, IUnitMode_Base, ISearch_Base
{
    /// <summary>
    /// Search kinds in priority order: SearchTarget stops at the first entry that yields a target,
    /// NONE in slot 0 turns searching off, and a null array makes SearchTarget return null.
    /// </summary>
    public Global.SearchType[] searchList;

    /// <summary>
    /// Compared against Get_Idx of a found target; on a match search2_bonuspercent is added to the
    /// unit's bonus.
    /// </summary>
    private int search2_idx;

    /// <summary>
    /// Scaled by 0.0001 when applied, so a stored 500 becomes a BonusPercent of 0.05.
    /// </summary>
    private int search2_bonuspercent;

    /// <summary>
    /// Set at the start of every SearchTarget call, and while it stays true ModeUpdate starts no
    /// new search; cleared when the target's HP reaches zero or when ReSearch times out.
    /// </summary>
    public bool isProcess;

    /// <summary>
    /// Counts SearchTarget calls that ended without a target; OnEnable and Release reset it to
    /// zero.
    /// </summary>
    public int Search_Count;

    /// <summary>
    /// Guards the search loop in SearchTarget; a call made while it is already true skips the loop,
    /// returns null and counts as a failed search.
    /// </summary>
    public bool isSearching;

    /// <summary>
    /// Scaled by 0.0001 for building targets found by BATTLE, RESOURCE or SUPPORT, so 2000 gives a
    /// BonusPercent of 0.2.
    /// </summary>
    public ObscuredInt BonusDamageValue;

    /// <summary>
    /// Scaled time since the last search started, compared against delayTime in ModeUpdate.
    /// </summary>
    private float flowTime;

    /// <summary>
    /// Minimum gap between searches: zero right after OnEnable, so the first frame searches at
    /// once, then 0.1 after every search.
    /// </summary>
    private float delayTime;

    /// <summary>
    /// Cached in Awake; its position is the point every Find_* call measures distance from.
    /// </summary>
    private Transform tr;

    /// <summary>
    /// Last result from ModeUpdate's search or from RecordSearchTarget; ModeUpdate checks it
    /// together with TargetObject before deciding to wait in ReSearch.
    /// </summary>
    private IUnitTargetInfomation target;

    /// <summary>
    /// Scaled time spent with no target while isProcess is set; ReSearch resets it once it passes
    /// about one second.
    /// </summary>
    private float waitTime;

    /// <summary>
    /// Scratch list for the air scans, cleared on each call, so its contents do not carry over
    /// between searches.
    /// </summary>
    private List<IUnitTargetInfomation> findAirUnit = new List<IUnitTargetInfomation>();

    /// <summary>
    /// Scratch list for the ground-unit scans, cleared on each call.
    /// </summary>
    private List<IUnitTargetInfomation> findtUnit = new List<IUnitTargetInfomation>();

    /// <summary>
    /// Scratch list shared by every building scan (near, center, building and battle variants);
    /// each scan clears it first.
    /// </summary>
    private List<IUnitTargetInfomation> findBuild = new List<IUnitTargetInfomation>();

    /// <summary>
    /// Backing field for unitState.
    /// </summary>
    private Global.Unit_Animation_State _unitstate;

    /// <summary>
    /// Holds the layer passed to the most recent Get_SearchTarget call.
    /// </summary>
    private int targetLayer;

    public Behaviour trs { get; set; }

    public Global.DEF_UNIT_TYPE unitType { get; set; }

    /// <summary>
    /// Setting the state also pushes it straight into the unit's animation, so every assignment,
    /// even of an unchanged value, triggers UpdateAnimation.
    /// </summary>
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

    public Global.UNIT_MODE mode { get; set; }

    /// <summary>
    /// Replaces the priority list by reference, so later changes to the caller's array are seen by
    /// the next search.
    /// </summary>
    public void Order(Global.SearchType[] lists)
    {
        searchList = lists;
    }

    /// <summary>
    /// Only copies the two values in; nothing is written back through the ref parameters.
    /// </summary>
    public void Search2Info(ref int idx, ref int dmgvalue)
    {
        search2_idx = idx;
        search2_bonuspercent = dmgvalue;
    }

    /// <summary>
    /// The value is read only when a bonus is computed, so a change takes effect at the next search
    /// or record replay.
    /// </summary>
    public void Set_BonusDamageValue(ObscuredInt _value)
    {
        BonusDamageValue = _value;
    }

    /// <summary>
    /// Caching the transform here lets Get_SearchTarget use tr on the first search, which OnEnable
    /// triggers with a zero delay.
    /// </summary>
    private void Awake()
    {
        tr = transform;
    }

    /// <summary>
    /// Resets the timers and flags so a re-enabled unit searches on its first update instead of
    /// waiting out a stale delay or a stuck isProcess.
    /// </summary>
    private void OnEnable()
    {
        delayTime = 0f;
        flowTime = 0f;
        isProcess = false;
        Search_Count = 0;
        if (getSampleUnit != null)
        {
            getSampleUnit.IsBonusDmg = false;
        }
    }

    /// <summary>
    /// Runs only after a search left no target: once waitTime passes 1 × timeScale it clears
    /// isProcess and isSearching, so ModeUpdate may search again. Time.deltaTime is already scaled,
    /// so at timeScale 2 the limit is 2 scaled seconds, which is still about one real second.
    /// </summary>
    private void ReSearch()
    {
        if (getSampleUnit.TargetObject == null)
        {
            waitTime += Time.deltaTime;
            if (waitTime > 1f * Time.timeScale)
            {
                isProcess = false;
                isSearching = false;
                waitTime = 0f;
            }
        }
    }

    /// <summary>
    /// Three exclusive branches, checked in order: start a search when idle with no target, drop a
    /// target whose HP has reached zero, or count down toward a retry when a search came back
    /// empty.
    /// </summary>
    public void ModeUpdate()
    {
        flowTime += Time.deltaTime;
        // The threshold is scaled by timeScale like deltaTime, so the 0.1 gap stays about 0.1 real
        // seconds at any speed; with timeScale 2 the limit becomes 0.2 scaled seconds.
        if (!isProcess && getSampleUnit.TargetObject == null && flowTime > delayTime * Time.timeScale)
        {
            flowTime = 0f;
            delayTime = 0.1f;
            target = SearchTarget();
        }
        else if (getSampleUnit.TargetObject != null && getSampleUnit.targetInfo.Get_TargetHP() <= 0)
        {
            // Clearing isProcess and TargetObject here lets the first branch start a new search on
            // a later frame, once flowTime again passes delayTime.
            isProcess = false;
            target = null;
            flowTime = 0f;
            getSampleUnit.TargetObject = null;
        }
        else if (isProcess)
        {
            if (getSampleUnit.TargetObject == null && target == null)
            {
                ReSearch();
            }
        }
    }

    /// <summary>
    /// Builds one SEARCHTARGET entry from the battle timer's elapsed time, this object's name,
    /// layer and keyIdx, the target's layer, uIdx, category, name and the chosen TargetPoint, and
    /// adds it to the record manager; a null target records nothing.
    /// </summary>
    private void Save_SearchTarget(IUnitTargetInfomation target)
    {
        if (target != null)
        {
            string name = base.transform.name;
            BattleModule_Timer battleTimer = CommanderManager.instance.BattleTimer;
            SEARCHTARGET data = new SEARCHTARGET(battleTimer.GetFlowTime, name, (byte)base.gameObject.layer, (string)getSampleUnit.keyIdx, SEARCHTARGET.SEARCHMOUDLE.NORMAL, (byte)target.trs.gameObject.layer, target.uIdx, (Global.BldgType)target.Get_Category(), target.trs.name, getSampleUnit.TargetPoint.x, getSampleUnit.TargetPoint.y, getSampleUnit.TargetPoint.z);
            CommanderManager.instance.recordManager.Add_SearchTarget(data);
        }
    }

    /// <summary>
    /// Replays a recorded target. It sets target and recomputes the bonus fields but does not set
    /// TargetObject or TargetPoint.
    /// </summary>
    private void RecordSearchTarget(IUnitTargetInfomation recordtarget)
    {
        target = recordtarget;
        // Each pass overwrites IsBonusDmg and BonusPercent, so for a category above -1 the last
        // entry in searchList decides the result; for example with [BATTLE, NEARBY] the NEARBY
        // pass clears the bonus again. An empty list leaves the reset values from SearchTarget.
        for (int i = 0; i < searchList.Length; i++)
        {
            if (target != null && target.Get_Category() > -1)
            {
                if (searchList[i] == Global.SearchType.BATTLE || searchList[i] == Global.SearchType.RESOURCE || searchList[i] == Global.SearchType.SUPPORT)
                {
                    getSampleUnit.IsBonusDmg = true;
                    // Example: BonusDamageValue 2000 gives 0.2; if search2_idx matches and
                    // search2_bonuspercent is 500, the total becomes 0.25.
                    getSampleUnit.BonusPercent = (int)BonusDamageValue * 0.0001f;
                    if (search2_idx == target.Get_Idx())
                    {
                        getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                    }
                }
                else
                {
                    getSampleUnit.IsBonusDmg = false;
                    getSampleUnit.BonusPercent = 0f;
                }
            }
            // Category -1 targets take only the search2 bonus, and only when their index matches;
            // otherwise the bonus is cleared.
            if (target != null && target.Get_Category() == -1)
            {
                if (search2_idx == target.Get_Idx())
                {
                    getSampleUnit.IsBonusDmg = true;
                    getSampleUnit.BonusPercent = (float)search2_bonuspercent * 0.0001f;
                }
                else
                {
                    getSampleUnit.IsBonusDmg = false;
                    getSampleUnit.BonusPercent = 0f;
                }
            }
        }
    }

    /// <summary>
    /// The trs parameter hides the trs property inside this method, yet the scans measure from the
    /// cached tr, not from trs. Only the scan chosen by _stype runs, so a building result and a
    /// unit result never appear in the same call.
    /// </summary>
    public IUnitTargetInfomation Get_SearchTarget(Transform trs, Global.SearchType _stype, int _layer)
    {
        IUnitTargetInfomation iUnitTargetInfomation = null;
        IUnitTargetInfomation iUnitTargetInfomation2 = null;
        IUnitTargetInfomation iUnitTargetInfomation3 = null;

        targetLayer = _layer;
        PlayerGroup playerGroup = null;
        // Any layer other than these two leaves playerGroup null, and every PlayerGroup overload
        // used below then returns null, so the whole call returns null.
        if (_layer == LayerMask.NameToLayer("Offensive"))
        {
            playerGroup = CommanderManager.instance.OffensivePlayer;
        }
        else if (_layer == LayerMask.NameToLayer("Defensive"))
        {
            playerGroup = CommanderManager.instance.DefensivePlayer;
        }

        // GROUNDnAIR is the only case that fills both the air and the ground slots; search types
        // not listed fall through with no result.
        switch (_stype)
        {
            case Global.SearchType.NEARBY:
                iUnitTargetInfomation = Find_NearTarget(tr.position, ref playerGroup);
                break;
            case Global.SearchType.NEARBY_EM:
                iUnitTargetInfomation = Find_NearEMTarget(tr.position, ref playerGroup);
                break;
            case Global.SearchType.CENTER:
                iUnitTargetInfomation = Find_CenterTarget(tr.position, ref playerGroup);
                break;
            case Global.SearchType.UNIT:
                iUnitTargetInfomation2 = Find_Unit(tr.position, ref playerGroup);
                break;
            case Global.SearchType.AIR:
                iUnitTargetInfomation3 = Find_AirUnit(tr.position, ref playerGroup);
                break;
            case Global.SearchType.GROUNDnAIR:
                iUnitTargetInfomation3 = Find_AirUnit(tr.position, ref playerGroup);
                iUnitTargetInfomation2 = Find_Unit(tr.position, ref playerGroup);
                break;
            case Global.SearchType.RESOURCE:
            case Global.SearchType.BATTLE:
            case Global.SearchType.SUPPORT:
            case Global.SearchType.MINE:
                iUnitTargetInfomation = Find_BuildingTarget(tr.position, ref playerGroup, _stype);
                break;
            case Global.SearchType.BATTLE_EM:
                iUnitTargetInfomation = Find_BattleEMTarget(tr.position, ref playerGroup);
                break;
        }

        // With both an air and a ground candidate, the air unit wins when its real position is
        // farther from trs than its ground projection (x, 0, z); the ground candidate's own
        // distance is not compared. After that the order is air, then ground, then building.
        if (iUnitTargetInfomation3 != null && iUnitTargetInfomation2 != null)
        {
            Vector3 airGroundPos = VVector3.GetVec3(iUnitTargetInfomation3.GetPosition().x, 0f, iUnitTargetInfomation3.GetPosition().z);
            if ((trs.position - iUnitTargetInfomation3.GetPosition()).sqrMagnitude > (trs.position - airGroundPos).sqrMagnitude)
            {
                return iUnitTargetInfomation3;
            }
            return iUnitTargetInfomation2;
        }
        if (iUnitTargetInfomation3 != null)
        {
            return iUnitTargetInfomation3;
        }
        if (iUnitTargetInfomation2 != null)
        {
            return iUnitTargetInfomation2;
        }
        if (iUnitTargetInfomation != null)
        {
            return iUnitTargetInfomation;
        }
        return null;
    }

    /// <summary>
    /// Returns the first target that any entry of searchList yields, in list order, and leaves the
    /// bonus and target fields on the unit. It always sets isProcess and resets the animation state
    /// to IDLE and the bonus fields before any early return.
    /// </summary>
    public IUnitTargetInfomation SearchTarget(IUnitTargetInfomation recordtarget = null)
    {
        isProcess = true;
        unitState = Global.Unit_Animation_State.IDLE;
        getSampleUnit.IsBonusDmg = false;
        getSampleUnit.BonusPercent = 0f;
        if (searchList == null)
        {
            return null;
        }
        // With a recorded target the live search is skipped and null is returned;
        // RecordSearchTarget has already stored the target in the field.
        if (recordtarget != null)
        {
            RecordSearchTarget(recordtarget);
            return null;
        }
        // Only the first entry is checked for NONE; a NONE further down the list goes through
        // Get_SearchTarget like any other type.
        if (searchList[0] == Global.SearchType.NONE)
        {
            if (getSampleUnit != null)
            {
                getSampleUnit.TargetObject = null;
            }
            isSearching = false;
            return null;
        }
        IUnitTargetInfomation iUnitTargetInfomation = null;
        // If a search is already under way the loop is skipped, and the call falls through to
        // count a failure and return null.
        if (!isSearching)
        {
            isSearching = true;
            // A null from one search type moves on to the next, so list order is the fallback
            // order between target kinds.
            for (int i = 0; i < searchList.Length; i++)
            {
                iUnitTargetInfomation = Get_SearchTarget(tr, searchList[i], getSampleUnit.TargetLayer);
                if (iUnitTargetInfomation == null)
                {
                    continue;
                }
                if (iUnitTargetInfomation != null && iUnitTargetInfomation.Get_Category() > -1)
                {
                    // Check_Approch also writes TargetPoint and TargetObject; the bonus applies
                    // only when the winning entry is BATTLE, RESOURCE or SUPPORT.
                    if (Check_Approch(iUnitTargetInfomation, iUnitTargetInfomation.trs))
                    {
                        if (searchList[i] == Global.SearchType.BATTLE || searchList[i] == Global.SearchType.RESOURCE || searchList[i] == Global.SearchType.SUPPORT)
                        {
                            getSampleUnit.IsBonusDmg = true;
                            getSampleUnit.BonusPercent = (int)BonusDamageValue * 0.0001f;
                            if (search2_idx == iUnitTargetInfomation.Get_Idx())
                            {
                                getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                            }
                        }
                        else
                        {
                            getSampleUnit.IsBonusDmg = false;
                            getSampleUnit.BonusPercent = 0f;
                        }
                        isSearching = false;
                        return iUnitTargetInfomation;
                    }
                    // Reached only when Check_Approch returns false; the loop goes on with the
                    // next search type.
                    getSampleUnit.IsBonusDmg = false;
                }
                else if (iUnitTargetInfomation != null && iUnitTargetInfomation.Get_Category() == -1)
                {
                    // The target is returned even when its index does not match; only the bonus
                    // depends on the match.
                    if (search2_idx == iUnitTargetInfomation.Get_Idx())
                    {
                        getSampleUnit.IsBonusDmg = true;
                        // BonusPercent was set to zero at the top of this method, so the += leaves
                        // exactly the search2 bonus, for example 500 × 0.0001 = 0.05.
                        getSampleUnit.BonusPercent += (float)search2_bonuspercent * 0.0001f;
                    }
                    else
                    {
                        getSampleUnit.IsBonusDmg = false;
                        getSampleUnit.BonusPercent = 0f;
                    }
                    isSearching = false;
                    return iUnitTargetInfomation;
                }
            }
            isSearching = false;
        }
        // Counts a failed search: every entry returned null, or the isSearching guard skipped the
        // loop.
        if (iUnitTargetInfomation == null)
        {
            Search_Count++;
        }
        isSearching = false;
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Delegates the search to CommanderManager's Get_SearchTarget, passing this object's transform
    /// and the unit's target layer.
    /// </summary>
    private IUnitTargetInfomation StepbyStepSearch(Global.SearchType _type)
    {
        IUnitTargetInfomation iUnitTargetInfomation = CommanderManager.instance.Get_SearchTarget(base.transform, _type, getSampleUnit.TargetLayer);
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Picks the point to walk to for a target: its own position by default, or a surround point
    /// from ObjectSurroundPositions when the building is out of attack range. It returns false only
    /// when the component is missing and the transform compares equal to null.
    /// </summary>
    private bool Check_Approch(IUnitTargetInfomation info, Transform targetBuilding)
    {
        var ObjectSurroundPositions = targetBuilding.GetComponent<ObjectSurroundPositions>();
        // A target without ObjectSurroundPositions is approached at its reported position.
        if (ObjectSurroundPositions == null && !(targetBuilding == null))
        {
            getSampleUnit.TargetPoint = info.GetPosition();
            getSampleUnit.TargetObject = info.trs;
            return true;
        }
        if (ObjectSurroundPositions == null)
        {
            return false;
        }
        Vector3 vector = targetBuilding.position - tr.position;
        // Squared distances are compared, so with Range 5 a building 6 units away (36 > 25) counts
        // as out of range and asks for an approach point.
        if (vector.sqrMagnitude > getSampleUnit.GetAttribute.Range * getSampleUnit.GetAttribute.Range && ObjectSurroundPositions != null)
        {
            Vector3 v;
            // If Approach_Out finds no point, control falls through and the target's own position
            // is used instead.
            if (ObjectSurroundPositions.Approach_Out(tr, getSampleUnit.GetAttribute.Range, out v))
            {
                getSampleUnit.TargetPoint = v;
                getSampleUnit.TargetObject = info.trs;
                return true;
            }
        }
        // Within range, or when no approach point was found, the target's position becomes
        // TargetPoint.
        getSampleUnit.TargetPoint = info.GetPosition();
        getSampleUnit.TargetObject = info.trs;
        return true;
    }

    /// <summary>
    /// Scans every group in the dictionary for live units with move type 2, measuring distance in
    /// the horizontal plane from pos flattened to y = 0.
    /// </summary>
    public IUnitTargetInfomation Find_AirUnit(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        Vector3 vector = VVector3.GetVec3(pos.x, 0f, pos.z);
        float num = float.MaxValue;
        if (findAirUnit == null)
        {
            findAirUnit = new List<IUnitTargetInfomation>();
        }
        findAirUnit.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        if (currentGroup == null)
        {
            return null;
        }
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            // A null group or unit list ends the whole scan with null, even if other groups hold
            // candidates.
            if (item.Value == null || item.Value.Units == null)
            {
                return null;
            }
            for (int i = 0; i < item.Value.Units.Count; i++)
            {
                if (!(item.Value.Units[i] == null))
                {
                    if (item.Value.Units[i].Get_MoveType() == 2)
                    {
                        Vector3 vec = VVector3.GetVec3(item.Value.Units[i].GetPosition().x, 0f, item.Value.Units[i].GetPosition().z);
                        float sqrMagnitude = (vector - vec).sqrMagnitude;
                        // num only shrinks, so the list collects a run of ever-closer units; with
                        // distances 9, 4, 16, 1 it holds the units at 9, 4 and 1.
                        if (num > sqrMagnitude && item.Value.Units[i].Get_TargetHP() > 0)
                        {
                            num = sqrMagnitude;
                            findAirUnit.Add(item.Value.Units[i]);
                        }
                    }
                }
            }
        }
        // Only the single-candidate branch raises attakerCount; the multi-candidate branch below
        // returns without changing it.
        if (findAirUnit.Count == 1)
        {
            findAirUnit[0].attakerCount++;
            return findAirUnit[0];
        }
        // This second pass measures against each unit's full 3D position, not the flattened one,
        // so height can change the winner chosen by the first pass.
        if (findAirUnit.Count > 1)
        {
            iUnitTargetInfomation = findAirUnit[0];
            for (int j = 1; j < findAirUnit.Count; j++)
            {
                if (!(findAirUnit[j] == null))
                {
                    Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                    if (vector2.sqrMagnitude > (vector - findAirUnit[j].GetPosition()).sqrMagnitude)
                    {
                        iUnitTargetInfomation = findAirUnit[j];
                    }
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Same scan as the dictionary overload over one group's Units, returning null for a null group
    /// or list; this overload skips the per-unit null check.
    /// </summary>
    public IUnitTargetInfomation Find_AirUnit(Vector3 pos, ref PlayerGroup currentGroup)
    {
        if (currentGroup == null || currentGroup.Units == null)
        {
            return null;
        }
        Vector3 vector = VVector3.GetVec3(pos.x, 0f, pos.z);
        float num = float.MaxValue;
        if (findAirUnit == null)
        {
            findAirUnit = new List<IUnitTargetInfomation>();
        }
        findAirUnit.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        if (currentGroup == null)
        {
            return null;
        }
        List<Sample_Unit> units = currentGroup.Units;
        for (int count = (units == null) ? 0 : units.Count, i = 0; i < count; i++)
        {
            if (units[i].Get_MoveType() == 2)
            {
                Vector3 vec = VVector3.GetVec3(units[i].GetPosition().x, 0f, units[i].GetPosition().z);
                float sqrMagnitude = (vector - vec).sqrMagnitude;
                if (num > sqrMagnitude && units[i].Get_TargetHP() > 0)
                {
                    num = sqrMagnitude;
                    findAirUnit.Add(units[i]);
                }
            }
        }
        if (findAirUnit.Count == 1)
        {
            findAirUnit[0].attakerCount++;
            return findAirUnit[0];
        }
        if (findAirUnit.Count > 1)
        {
            iUnitTargetInfomation = findAirUnit[0];
            for (int j = 1; j < findAirUnit.Count; j++)
            {
                if (!(findAirUnit[j] == null))
                {
                    Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                    if (vector2.sqrMagnitude > (vector - findAirUnit[j].GetPosition()).sqrMagnitude)
                    {
                        iUnitTargetInfomation = findAirUnit[j];
                    }
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Nearest live ground-unit scan in full 3D distance over every group, building the same list
    /// of ever-closer candidates as the air scan.
    /// </summary>
    public IUnitTargetInfomation Find_Unit(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findtUnit == null)
        {
            findtUnit = new List<IUnitTargetInfomation>();
        }
        findtUnit.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        if (currentGroup == null)
        {
            return null;
        }
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            if (item.Value == null || item.Value.Units == null)
            {
                return null;
            }
            for (int i = 0; i < item.Value.Units.Count; i++)
            {
                if (!(item.Value.Units[i] == null))
                {
                    // Units whose Get_Idx is one of these five values are never chosen by this
                    // scan.
                    if (item.Value.Units[i].Get_Idx() == 10004 || item.Value.Units[i].Get_Idx() == 20010 || item.Value.Units[i].Get_Idx() == 30008 || item.Value.Units[i].Get_Idx() == 40010 || item.Value.Units[i].Get_Idx() == 40011)
                    {
                        continue;
                    }
                    float sqrMagnitude = (vector - item.Value.Units[i].GetPosition()).sqrMagnitude;
                    if (num > sqrMagnitude && item.Value.Units[i].Get_TargetHP() > 0)
                    {
                        num = sqrMagnitude;
                        findtUnit.Add(item.Value.Units[i]);
                    }
                }
            }
        }
        if (findtUnit.Count == 1)
        {
            findtUnit[0].attakerCount++;
            return findtUnit[0];
        }
        if (findtUnit.Count > 1)
        {
            iUnitTargetInfomation = findtUnit[0];
            for (int j = 1; j < findtUnit.Count; j++)
            {
                if (!(findtUnit[j] == null))
                {
                    Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                    if (vector2.sqrMagnitude > (vector - findtUnit[j].GetPosition()).sqrMagnitude)
                    {
                        iUnitTargetInfomation = findtUnit[j];
                    }
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group form of the ground-unit scan with the same excluded indices; a null group or
    /// unit list gives null.
    /// </summary>
    public IUnitTargetInfomation Find_Unit(Vector3 pos, ref PlayerGroup currentGroup)
    {
        if (currentGroup == null || currentGroup.Units == null)
        {
            return null;
        }
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findtUnit == null)
        {
            findtUnit = new List<IUnitTargetInfomation>();
        }
        findtUnit.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        if (currentGroup == null)
        {
            return null;
        }
        List<Sample_Unit> units = currentGroup.Units;
        if (!object.ReferenceEquals(units, null))
        {
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].Get_Idx() == 10004 || units[i].Get_Idx() == 20010 || units[i].Get_Idx() == 30008 || units[i].Get_Idx() == 40010 || units[i].Get_Idx() == 40011)
                {
                    continue;
                }
                float sqrMagnitude = (vector - units[i].GetPosition()).sqrMagnitude;
                if (num > sqrMagnitude && units[i].Get_TargetHP() > 0)
                {
                    num = sqrMagnitude;
                    findtUnit.Add(units[i]);
                }
            }
        }
        if (findtUnit.Count == 1)
        {
            findtUnit[0].attakerCount++;
            return findtUnit[0];
        }
        if (findtUnit.Count > 1)
        {
            iUnitTargetInfomation = findtUnit[0];
            for (int j = 1; j < findtUnit.Count; j++)
            {
                if (!(findtUnit[j] == null))
                {
                    Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                    if (vector2.sqrMagnitude > (vector - findtUnit[j].GetPosition()).sqrMagnitude)
                    {
                        iUnitTargetInfomation = findtUnit[j];
                    }
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Nearest building of any category except MINE that has HP above zero and reports
    /// IsTargetable, across all groups; the winner's attakerCount is raised.
    /// </summary>
    public IUnitTargetInfomation Find_NearEMTarget(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        // num and the running best are not reset between groups, so each group appends the overall
        // best found so far, and the same entry can be added more than once.
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            if (item.Value == null || item.Value.DicSearchInfomations == null)
            {
                return null;
            }
            foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> item2 in item.Value.DicSearchInfomations)
            {
                if (item2.Value == null)
                {
                    continue;
                }
                // MINE entries are left out here, which is the only difference from
                // Find_NearTarget.
                if (item2.Key == Global.BldgType.MINE)
                {
                    continue;
                }
                for (int i = 0; i < item2.Value.Count; i++)
                {
                    if (item2.Value[i] == null)
                    {
                        continue;
                    }
                    if (item2.Value[i].Get_TargetHP() <= 0 || !item2.Value[i].IsTargetable())
                    {
                        continue;
                    }
                    float sqrMagnitude = (vector - item2.Value[i].GetPosition()).sqrMagnitude;
                    // Candidates with 20 or more attackers are passed over unless Get_Category is
                    // 0; the second branch takes a closer category-0 entry even with 25 attackers.
                    if (num > sqrMagnitude && item2.Value[i].attakerCount < 20 && item2.Value[i].Get_TargetHP() > 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = item2.Value[i];
                    }
                    else if (num > sqrMagnitude && item2.Value[i].Get_Category() == 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = item2.Value[i];
                    }
                }
            }
            // A group that adds no new best still appends the carried-over best from earlier
            // groups.
            if (iUnitTargetInfomation != null)
            {
                findBuild.Add(iUnitTargetInfomation);
            }
        }
        // The single-candidate return skips the attakerCount increment at the end, so only results
        // from two or more candidates raise the count in this overload.
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        // Raised for every category, unlike the PlayerGroup overload, which leaves category 0
        // unchanged.
        if (iUnitTargetInfomation != null)
        {
            iUnitTargetInfomation.attakerCount++;
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group form of the near scan without MINE; the best carries across categories, and
    /// attakerCount is raised only for results whose category is not 0.
    /// </summary>
    public IUnitTargetInfomation Find_NearEMTarget(Vector3 pos, ref PlayerGroup currentGroup)
    {
        if (currentGroup == null || currentGroup.DicSearchInfomations == null)
        {
            return null;
        }
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator enumerator = currentGroup.DicSearchInfomations.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> current = enumerator.Current;
            if (current.Value == null)
            {
            }
            else
            {
                KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> current2 = enumerator.Current;
                if (current2.Key == Global.BldgType.MINE)
                {
                    continue;
                }
                List<IUnitTargetInfomation> value = enumerator.Current.Value;
                for (int count = (value == null) ? 0 : value.Count, i = 0; i < count; i++)
                {
                    if (value[i] == null)
                    {
                        continue;
                    }
                    if (value[i].Get_TargetHP() <= 0 || !value[i].IsTargetable())
                    {
                        continue;
                    }
                    float sqrMagnitude = (vector - value[i].GetPosition()).sqrMagnitude;
                    if (num > sqrMagnitude && value[i].attakerCount < 20 && value[i].Get_TargetHP() > 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = value[i];
                    }
                    else if (num > sqrMagnitude && value[i].Get_Category() == 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = value[i];
                    }
                }
                if (iUnitTargetInfomation != null)
                {
                    findBuild.Add(iUnitTargetInfomation);
                }
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            // Category-0 targets never have their attacker count raised here, which keeps them
            // selectable past the cap of 20 in later scans.
            if (findBuild[0].Get_Category() != 0)
            {
                findBuild[0].attakerCount++;
            }
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            if (iUnitTargetInfomation.Get_Category() != 0)
            {
                iUnitTargetInfomation.attakerCount++;
            }
            return iUnitTargetInfomation;
        }
        return null;
    }

    /// <summary>
    /// Like Find_NearEMTarget but MINE buildings count too: nearest targetable building with HP
    /// above zero, the cap of 20 waived for category 0, and the result's attakerCount raised except
    /// on the single-candidate path.
    /// </summary>
    public IUnitTargetInfomation Find_NearTarget(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            if (item.Value == null || item.Value.DicSearchInfomations == null)
            {
                return null;
            }
            foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> item2 in item.Value.DicSearchInfomations)
            {
                if (item2.Value == null)
                {
                    continue;
                }
                for (int i = 0; i < item2.Value.Count; i++)
                {
                    if (item2.Value[i] == null)
                    {
                        continue;
                    }
                    if (item2.Value[i].Get_TargetHP() <= 0 || !item2.Value[i].IsTargetable())
                    {
                        continue;
                    }
                    float num2 = (vector - item2.Value[i].GetPosition()).sqrMagnitude;
                    if (num > num2 && item2.Value[i].attakerCount < 20 && item2.Value[i].Get_TargetHP() > 0)
                    {
                        num = num2;
                        iUnitTargetInfomation = item2.Value[i];
                    }
                    else if (num > num2 && item2.Value[i].Get_Category() == 0)
                    {
                        num = num2;
                        iUnitTargetInfomation = item2.Value[i];
                    }
                }
            }
            if (iUnitTargetInfomation != null)
            {
                findBuild.Add(iUnitTargetInfomation);
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            iUnitTargetInfomation.attakerCount++;
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group form of the near scan, MINE included; attakerCount is raised only for results
    /// whose category is not 0.
    /// </summary>
    public IUnitTargetInfomation Find_NearTarget(Vector3 pos, ref PlayerGroup currentGroup)
    {
        if (currentGroup == null || currentGroup.DicSearchInfomations == null)
        {
            return null;
        }
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator enumerator = currentGroup.DicSearchInfomations.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> current = enumerator.Current;
            if (current.Value == null)
            {
            }
            else
            {
                List<IUnitTargetInfomation> value = enumerator.Current.Value;
                for (int count = (value == null) ? 0 : value.Count, i = 0; i < count; i++)
                {
                    if (value[i] == null)
                    {
                        continue;
                    }
                    if (value[i].Get_TargetHP() <= 0 || !value[i].IsTargetable())
                    {
                        continue;
                    }
                    float sqrMagnitude = (vector - value[i].GetPosition()).sqrMagnitude;
                    if (num > sqrMagnitude && value[i].attakerCount < 20 && value[i].Get_TargetHP() > 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = value[i];
                    }
                    else if (num > sqrMagnitude && value[i].Get_Category() == 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = value[i];
                    }
                }
                if (iUnitTargetInfomation != null)
                {
                    findBuild.Add(iUnitTargetInfomation);
                }
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            if (findBuild[0].Get_Category() != 0)
            {
                findBuild[0].attakerCount++;
            }
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            if (iUnitTargetInfomation.Get_Category() != 0)
            {
                iUnitTargetInfomation.attakerCount++;
            }
            return iUnitTargetInfomation;
        }
        return null;
    }

    /// <summary>
    /// Collects every non-null CENTER entry from all groups and returns the nearest to trUnit's
    /// position, with no HP, targetable or attacker-count test and no change to attakerCount.
    /// </summary>
    public IUnitTargetInfomation Find_CenterTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        if (currentGroup == null)
        {
            return null;
        }
        Vector3 position = trUnit.position;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            if (item.Value == null || item.Value.DicSearchInfomations == null)
            {
                return null;
            }
            // The CENTER key is read directly, so every group's dictionary is expected to hold
            // that key.
            foreach (IUnitTargetInfomation item2 in item.Value.DicSearchInfomations[Global.BldgType.CENTER])
            {
                if (item2 != null)
                {
                    findBuild.Add(item2);
                }
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int i = 1; i < findBuild.Count; i++)
            {
                Vector3 vector = position - iUnitTargetInfomation.GetPosition();
                if (vector.sqrMagnitude > (position - findBuild[i].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[i];
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group CENTER scan used by the CENTER search type; like the dictionary form it ignores
    /// HP and attacker counts and adds entries without a null check.
    /// </summary>
    public IUnitTargetInfomation Find_CenterTarget(Vector3 pos, ref PlayerGroup currentGroup)
    {
        if (currentGroup == null)
        {
            return null;
        }
        if (currentGroup.DicSearchInfomations == null)
        {
            return null;
        }
        Vector3 position = pos;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;

        // The CENTER key is read directly, so the dictionary must hold it; a null list simply
        // yields no candidates.
        List<IUnitTargetInfomation> list = currentGroup.DicSearchInfomations[Global.BldgType.CENTER];
        for (int count = (list == null) ? 0 : list.Count, i = 0; i < count; i++)
        {
            findBuild.Add(list[i]);
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                Vector3 vector = position - iUnitTargetInfomation.GetPosition();
                if (vector.sqrMagnitude > (position - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Nearest building of the type that _stype maps to, across all groups, keeping only entries
    /// with HP above zero and fewer than 20 attackers; the winner's attakerCount is raised except
    /// on the single-candidate path.
    /// </summary>
    public IUnitTargetInfomation Find_BuildingTarget(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup, Global.SearchType _stype)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        // The enum's integer value goes through Get_BldgType, so the numbering of SearchType
        // decides which building list is scanned; values not mapped there scan NONE.
        Global.BldgType bldgType = Get_BldgType((int)_stype);
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            // Unlike the near and center scans, a missing group here is skipped instead of ending
            // the search.
            if (item.Value == null || item.Value.DicSearchInfomations == null)
            {
                continue;
            }
            if (item.Value.DicSearchInfomations.ContainsKey(bldgType))
            {
                foreach (IUnitTargetInfomation item2 in item.Value.DicSearchInfomations[bldgType])
                {
                    if (item2 == null)
                    {
                        continue;
                    }
                    float sqrMagnitude = (vector - item2.GetPosition()).sqrMagnitude;
                    // num and the best carry across groups, so later groups add an entry only if
                    // something closer turns up; otherwise the same best is appended again.
                    if (num > sqrMagnitude && item2.attakerCount < 20 && item2.Get_TargetHP() > 0)
                    {
                        num = sqrMagnitude;
                        iUnitTargetInfomation = item2;
                    }
                }
                if (iUnitTargetInfomation != null)
                {
                    findBuild.Add(iUnitTargetInfomation);
                }
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int i = 1; i < findBuild.Count; i++)
            {
                if (findBuild[i] == null)
                {
                    continue;
                }
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[i].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[i];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            iUnitTargetInfomation.attakerCount++;
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group form: looks up the mapped building list, returns null when the group, its
    /// dictionary or the key is missing, and picks the nearest entry with HP above zero and fewer
    /// than 20 attackers; with one list, findBuild holds at most one entry.
    /// </summary>
    public IUnitTargetInfomation Find_BuildingTarget(Vector3 pos, ref PlayerGroup currentGroup, Global.SearchType _stype)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        Global.BldgType bldgType = Get_BldgType((int)_stype);
        if (currentGroup == null || currentGroup.DicSearchInfomations == null)
        {
            return null;
        }
        List<IUnitTargetInfomation> list = null;
        if (!currentGroup.DicSearchInfomations.ContainsKey(bldgType))
        {
            return null;
        }
        list = currentGroup.DicSearchInfomations[bldgType];
        for (int count = (list == null) ? 0 : list.Count, i = 0; i < count; i++)
        {
            float sqrMagnitude = (vector - list[i].GetPosition()).sqrMagnitude;
            if (num > sqrMagnitude && list[i].attakerCount < 20 && list[i].Get_TargetHP() > 0)
            {
                num = sqrMagnitude;
                iUnitTargetInfomation = list[i];
            }
        }
        if (iUnitTargetInfomation != null)
        {
            findBuild.Add(iUnitTargetInfomation);
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            // As in the other single-group scans, category-0 targets are returned without raising
            // their attacker count.
            if (findBuild[0].Get_Category() != 0)
            {
                findBuild[0].attakerCount++;
            }
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                if (findBuild[j] == null)
                {
                    continue;
                }
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            if (iUnitTargetInfomation.Get_Category() != 0)
            {
                iUnitTargetInfomation.attakerCount++;
            }
            return iUnitTargetInfomation;
        }
        return null;
    }

    /// <summary>
    /// Nearest building from every category not listed in the skip cases (for example BATTLE), with
    /// HP above zero and fewer than 20 attackers, across all groups; missing groups are skipped.
    /// </summary>
    public IUnitTargetInfomation Find_BattleEMTarget(Vector3 pos, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        foreach (KeyValuePair<string, PlayerGroup> item in currentGroup)
        {
            if (item.Value == null || item.Value.DicSearchInfomations == null)
            {
                continue;
            }
            foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> item2 in item.Value.DicSearchInfomations)
            {
                if (item2.Value == null)
                {
                    continue;
                }
                // Every category runs the default branch, which scans its entries, unless it is
                // one of the five skipped types below.
                switch (item2.Key)
                {
                    default:
                        {
                            for (int i = 0; i < item2.Value.Count; i++)
                            {
                                IUnitTargetInfomation iUnitTargetInfomation2 = item2.Value[i];
                                if (iUnitTargetInfomation2 == null)
                                {
                                    continue;
                                }
                                float sqrMagnitude = (vector - iUnitTargetInfomation2.GetPosition()).sqrMagnitude;
                                if (num > sqrMagnitude && iUnitTargetInfomation2.attakerCount < 20 && iUnitTargetInfomation2.Get_TargetHP() > 0)
                                {
                                    num = sqrMagnitude;
                                    iUnitTargetInfomation = iUnitTargetInfomation2;
                                }
                            }
                            if (iUnitTargetInfomation != null)
                            {
                                findBuild.Add(iUnitTargetInfomation);
                            }
                            break;
                        }
                    // These categories are never chosen by the BATTLE_EM search.
                    case Global.BldgType.NONE:
                    case Global.BldgType.CENTER:
                    case Global.BldgType.RESOURCE:
                    case Global.BldgType.SUPPORT:
                    case Global.BldgType.MINE:
                        break;
                }
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                if (findBuild[j] == null)
                {
                    continue;
                }
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            iUnitTargetInfomation.attakerCount++;
        }
        return iUnitTargetInfomation;
    }

    /// <summary>
    /// Single-group BATTLE_EM scan; a null group or dictionary gives null, and the winner's
    /// attakerCount is raised except on the single-candidate path.
    /// </summary>
    public IUnitTargetInfomation Find_BattleEMTarget(Vector3 pos, ref PlayerGroup currentGroup)
    {
        Vector3 vector = pos;
        float num = float.MaxValue;
        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        findBuild.Clear();
        IUnitTargetInfomation iUnitTargetInfomation = null;
        if (currentGroup == null || currentGroup.DicSearchInfomations == null)
        {
            return null;
        }
        Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator enumerator = currentGroup.DicSearchInfomations.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> current = enumerator.Current;
            Global.BldgType bldgType = current.Key;
            switch (bldgType)
            {
                default:
                    {
                        List<IUnitTargetInfomation> value = enumerator.Current.Value;
                        for (int count = (value == null) ? 0 : value.Count, i = 0; i < count; i++)
                        {
                            float sqrMagnitude = (vector - value[i].GetPosition()).sqrMagnitude;
                            if (num > sqrMagnitude && value[i].attakerCount < 20 && value[i].Get_TargetHP() > 0)
                            {
                                num = sqrMagnitude;
                                iUnitTargetInfomation = value[i];
                            }
                        }
                        if (iUnitTargetInfomation != null)
                        {
                            findBuild.Add(iUnitTargetInfomation);
                        }
                        break;
                    }
                case Global.BldgType.NONE:
                case Global.BldgType.CENTER:
                case Global.BldgType.RESOURCE:
                case Global.BldgType.SUPPORT:
                case Global.BldgType.MINE:
                    break;
            }
        }
        if (findBuild != null && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        if (findBuild != null && findBuild.Count > 0)
        {
            iUnitTargetInfomation = findBuild[0];
            for (int j = 1; j < findBuild.Count; j++)
            {
                if (findBuild[j] == null)
                {
                    continue;
                }
                Vector3 vector2 = vector - iUnitTargetInfomation.GetPosition();
                if (vector2.sqrMagnitude > (vector - findBuild[j].GetPosition()).sqrMagnitude)
                {
                    iUnitTargetInfomation = findBuild[j];
                }
            }
        }
        if (iUnitTargetInfomation != null)
        {
            iUnitTargetInfomation.attakerCount++;
            return iUnitTargetInfomation;
        }
        return null;
    }

    /// <summary>
    /// Maps the integer value of a search type to a building category: 0 gives CENTER, 1 RESOURCE,
    /// 2 BATTLE, 3 SUPPORT and 7 MINE; every other value, including 4 to 6, gives NONE.
    /// </summary>
    public Global.BldgType Get_BldgType(int category)
    {
        switch (category)
        {
            case 0:
                return Global.BldgType.CENTER;
            case 1:
                return Global.BldgType.RESOURCE;
            case 2:
                return Global.BldgType.BATTLE;
            case 3:
                return Global.BldgType.SUPPORT;
            case 7:
                return Global.BldgType.MINE;
            default:
                return Global.BldgType.NONE;
        }
    }

    /// <summary>
    /// Clearing searchList first means any later SearchTarget call before destruction returns null;
    /// Destroy removes only this component, not the unit's GameObject.
    /// </summary>
    public void Release()
    {
        Search_Count = 0;
        trs = null;
        searchList = null;
        UnityEngine.Object.Destroy(this);
    }
}

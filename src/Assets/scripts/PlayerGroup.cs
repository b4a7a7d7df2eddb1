/*
 * Tracks one side's units in battle, along with the lookup tables built around them. These are the
 * live unit list, units grouped by deck index through weak references, buildings grouped by
 * building type, heal requests grouped by rating, passive and buff condition data, and, in replay
 * scenes, units keyed by transform name. Add_Unit fills most of these and raises a per-index
 * summon count kept in UnitManager; Remove_Unit takes one unit out of the list, heal, record and
 * count entries and then releases it. Add_RequestHeal files a unit under a rating, and the
 * Get_HealTarget methods pick from those lists. Several collections are built lazily by their
 * getters or on first add, so the release methods can null them and later calls rebuild them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerGroup
{
    /// <summary>
    /// 전체 유닛이 다 뛰어 들었는지 체크
    /// </summary>
    public bool IsOver;

    /// <summary>
    /// 인덱스 저장 해보자.. [[[[[[[모든 훈련병]]]]]]]]
    /// </summary>
    public ObscuredString Idx;

    /// <summary>
    /// Set true by MoveAll when there is at least one unit, and back to false by MoveAll_TimeOver
    /// and RemoveAll.
    /// </summary>
    public bool IsTargetingMode;
    /// <summary>
    /// Keyed by each unit's Get_Idx; Add_Unit appends one WeakReference per call, so the references
    /// do not keep units alive, and the lists are cleared only in Release_Unit.
    /// </summary>
    public Dictionary<int, List<WeakReference>> MinionWeakReferences { get; set; }
    /// <summary>
    /// Backing field for DicRecordUnits; Add_Unit and Remove_Unit touch it only while the current
    /// scene is RECORD_PLAY.
    /// </summary>
    private IDictionary<string, Sample_Unit> _dicRecordUnits;
    public IDictionary<string, Sample_Unit> DicRecordUnits {
        get {
            // A null backing field is replaced with an empty dictionary, so this getter never
            // returns null, even right after RemoveDic or Release_Unit has nulled it.
            if (_dicRecordUnits == null)
            {
                _dicRecordUnits = new Dictionary<string, Sample_Unit>();
            }
            return _dicRecordUnits;
        } set {
            _dicRecordUnits = value;
        }
    }

    private List<Sample_Unit> _units;
    /// <summary>
    /// The getter never returns null: after Units = null (RemoveAll, Release_All), the next read
    /// creates a new empty list, so the null checks on Units in this class always pass.
    /// </summary>
    public List<Sample_Unit> Units {
        get
        {
            if(_units == null)
            {
                _units = new List<Sample_Unit>();
            }
            return _units;
        } set
        {
            _units = value;
        }
    }

    /// <summary>
    /// Maximum number of healers Get_HealTarget_First lets target one unit of rating A, B or C; the
    /// count lives in the unit's HealerTargeting.
    /// </summary>
    private const int MAX_HEALER_A = 3;
    private const int MAX_HEALER_B = 2;
    private const int MAX_HEALER_C = 1;

    #region BUILDING 타입에 따른 List

    /// <summary>
    /// 건물 타입 정보 List
    /// </summary>
    public Dictionary<Global.BldgType, List<IUnitTargetInfomation>> DicSearchInfomations;


    #endregion

    #region 유닛이 타게팅하고 있는 힐러  List

    /// <summary>
    /// Tier에 따른 유닛 타입 정보 List
    /// </summary>
    public Dictionary<Global.HealTargetRating, List<Sample_Unit>> DicHealTargetInfomations { get; set; }


    #endregion

    /// <summary>
    /// Backing field for DicPassiveDatas; the getter recreates an empty dictionary whenever it is
    /// null, so setting it to null only resets it.
    /// </summary>
    private Dictionary<int, SkillConditionBase.ConditionData> dicpassivedata;

    /// <summary>
    /// 기존에 가지고 있는 패시브의 정보 패시브는 Skill condition을 저장
    /// </summary>
    public Dictionary<int, SkillConditionBase.ConditionData> DicPassiveDatas
    {
        get
        {
            if (dicpassivedata == null)
            {
                dicpassivedata = new Dictionary<int, SkillConditionBase.ConditionData>();
            }
            return dicpassivedata;
        }
        set
        {
            dicpassivedata = value;
        }
    }

    /// <summary>
    /// 기존에 가지고 있는 패시브의 정보 버프는 Skill condition을 저장
    /// </summary>
    public Dictionary<int, SkillConditionBase.ConditionData> DicBuffDatas { get; set; }


    /// <summary>
    /// Runs each unit's Unit_Update once with the same timer value.
    /// </summary>
    public void Group_Update(float timer = 0)
    {
        if (Units.Count > 0)
        {
            // Walking from the end means an entry at or after the current index can be removed
            // during the loop without skipping a unit that has not been updated yet.
            for (int i = Units.Count - 1; i >= 0; --i)
            {
                // Any exception from one unit is swallowed, so the remaining units still update
                // this frame.
                try
                {
                    if (Units[i] != null)
                        Units[i].Unit_Update(timer);
                }
                catch { }
            }
        }
    }

    #region Building 보관 함수들
    /// <summary>
    /// Building 데이터 추가
    /// </summary>
    /// <param name="building"></param>
    public void Add_Building(ref IUnitTargetInfomation building)
    {
        // Created on the first building, so Remove_Building and Release_Building must tolerate a
        // null dictionary.
        if (DicSearchInfomations == null)
        {
            DicSearchInfomations = new Dictionary<Global.BldgType, List<IUnitTargetInfomation>>(default(FastEnumIntEqualityComparer<Global.BldgType>));
        }

        // The building's category is mapped to a type through CommanderManager; NONE is not
        // stored. There is no duplicate check, so adding the same building twice lists it twice.
        Global.BldgType _type = CommanderManager.instance.Get_BldgType(building.Get_Category());
        if (_type != Global.BldgType.NONE)
        {
            if (!DicSearchInfomations.ContainsKey(_type))
            {
                DicSearchInfomations.Add(_type, new List<IUnitTargetInfomation>());
                DicSearchInfomations[_type].Add(building);
            }
            else
            {
                DicSearchInfomations[_type].Add(building);
            }
        }

    }

    /// <summary>
    /// 패시브 스킬 제거
    /// </summary>
    public void Remove_AllPassiveSkill()
    {
        // The getter never yields null, so this block always runs. For every stored passive, its
        // condition type is removed from every unit, and then the store is emptied.
        if (DicPassiveDatas != null)
        {
            foreach (var data in DicPassiveDatas)
            {
                // 기존에 모든 유닛에 걸려 있는 패시브를 감소
                if (Units.Count > 0)
                {
                    foreach (var unit in Units)
                    {
                        unit.SkillConditionGroup.Remove_SkillCondition(data.Value.conditionType);
                    }
                }
            }

            DicPassiveDatas.Clear();
        }

        // Leaves the field null; the next read of DicPassiveDatas yields a new empty dictionary.
        DicPassiveDatas = null;
    }

    /// <summary>
    /// 패시브 추가 (유닛 소환 중 패시브 스킬
    /// </summary>
    public void Add_AllPassiveSkill()
    {
        // 기존에 가지고 있는 패시브의 정보
        if (DicPassiveDatas != null)
        {
            // Every stored passive is applied to every living unit, with the condition data looked
            // up in TableConditionList by passive key and level.
            if (Units.Count > 0)
            {
                TableConditionList tSkillCondition = TableManager.Instance.Get<TableConditionList>();

                for (var cnt = Units.Count - 1; cnt > -1; cnt--)
                {
                    // HP is truncated to int before the check, so a unit at 0.5 HP counts as dead
                    // and gets no passives.
                    if ((int)Units[cnt].GetAttribute.HP.NowValue > 0)
                    {
                        foreach (var data in DicPassiveDatas)
                        {
                            SkillConditionManager.instance.Add_BuffCondition(tSkillCondition.GetSkillConditionData(data.Key, data.Value.Lv), Units[cnt]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Heal 받아야할 Unit들 정보 보관 함수
    /// </summary>
    /// <param name="data"></param>
    public void Add_RequestHeal(Sample_Unit data)
    {
        Global.HealTargetRating _type;

        // The rating depends on the unit's first skill: healers go to D; the others go by recall
        // cost, with cost 5 giving C, 6 to 12 giving B, and 13 or more giving A.
        int ncost = data.GetAttribute.RecallCost;
        Global.AttackType eType = (Global.AttackType)(byte)data.GetSkill.datas[0].attackType;

        if (eType == Global.AttackType.HEAL)
        {
            _type = Global.HealTargetRating.D;

        }
        else 
        {
            if (ncost < 6)
            {
                _type = Global.HealTargetRating.C;
            }
            else if (6 <= ncost && ncost <= 12)
            {
                _type = Global.HealTargetRating.B;
            }
            else
            {
                _type = Global.HealTargetRating.A;
            }
        }

        if (DicHealTargetInfomations == null)
        {
            DicHealTargetInfomations = new Dictionary<Global.HealTargetRating, List<Sample_Unit>>(default(FastEnumIntEqualityComparer<Global.HealTargetRating>));
        }

        // A unit is stored at most once per rating; the list for a rating is created on its first
        // request.
        if (!DicHealTargetInfomations.ContainsKey(_type))
        {
            DicHealTargetInfomations.Add(_type, new List<Sample_Unit>());
            DicHealTargetInfomations[_type].Add(data);
        }
        else
        {
            if(!DicHealTargetInfomations[_type].Contains(data))
                DicHealTargetInfomations[_type].Add(data);
        }
    }

    /// <summary>
    /// Removes the unit from the first rating list that holds it and lowers its HealerTargeting by
    /// one, undoing the increment made by Get_HealTarget_First.
    /// </summary>
    public void Remove_RequestHeal(Sample_Unit data)
    { 
        if (DicHealTargetInfomations == null)
        {
            return;
        }

        foreach (var unit in DicHealTargetInfomations)
        {
            if (unit.Value.Contains(data))
            {
                data.HealerTargeting--;
                unit.Value.Remove(data);
                return;
            }
        }
    }

    /// <summary>
    /// 힐 타겟이 필요할때 (세번째1~3)
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_Third(Vector3 vec)
    {
        if (DicHealTargetInfomations == null) return null;
        // Only the first list the dictionary enumerates is checked; within it, the last-added unit
        // with target HP above zero is returned, otherwise null.
        foreach (var unit in DicHealTargetInfomations)
        {
            var list = unit.Value;
            for (int i = list.Count - 1; i > -1; i--)
            {
                if (list[i].Get_TargetHP() > 0)
                {
                    return list[i];
                }
            }
            break; //3등급 힐러는 한번만 체크해도 되니까!락!
        }
        return null;
    }

    /// <summary>
    /// 힐 타겟이 필요할때 (거리순, 두번째1~3)
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_Second(Vector3 vec)
    {
        if (DicHealTargetInfomations == null) return null;
        Sample_Unit A_Now = null;
        Sample_Unit B_Now = null;
        Sample_Unit C_Now = null;

        A_Now = null;
        B_Now = null;
        C_Now = null;


        // One running minimum is shared across the A, B and C loops, so a B unit is kept only if
        // it is closer than the nearest A, and a C unit only if it is closer than both.
        float distSqr = float.MaxValue; // 초기화 //
        float distSqr1 = 0;
        float distSqr2 = 0;
        float distSqr3 = 0;

        //Order 높은 1~3거리에 선택해야 하기 때문에 3등급은 언제나 우선
        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.A))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.A])
            {
                if (unit == null)
                {
                    continue;
                }
                {
                    distSqr1 = (unit.TargetPoint - vec).sqrMagnitude;
                    if (distSqr > distSqr1)
                    {
                        distSqr = distSqr1;
                        A_Now = unit;
                    }
                }
            }
        }

        // Example: if the nearest A is at squared distance 4, a B unit at 9 fails 4 > 9 and B_Now
        // stays null.
        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.B))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.B])
            {
                if (unit == null)
                {
                    continue;
                }

                {
                    distSqr2 = (unit.TargetPoint - vec).sqrMagnitude;

                    if (distSqr > distSqr2)
                    {
                        distSqr = distSqr2;
                        B_Now = unit;
                    }
                }
            }
        }

        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.C))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.C])
            {
                if (unit == null)
                {
                    continue;
                }

                {
                    distSqr3 = (unit.TargetPoint - vec).sqrMagnitude;

                    if (distSqr > distSqr3)
                    {
                        distSqr = distSqr3;
                        C_Now = unit;
                    }
                }
            }
        }

        // Each candidate's squared distance is recomputed, and a missing candidate counts as
        // float.MaxValue, so a lone A beats two MaxValues.
        float ABC_Range = float.MaxValue;

        {
            ABC_Range = float.MaxValue;
            distSqr2 = float.MaxValue;
            distSqr3 = float.MaxValue;

            if (A_Now != null)
            {
                ABC_Range = (A_Now.TargetPoint - vec).sqrMagnitude;
            }
            if (B_Now != null)
            {
                distSqr2 = (B_Now.TargetPoint - vec).sqrMagnitude;
            }

            if (C_Now != null)
            {
                distSqr3 = (C_Now.TargetPoint - vec).sqrMagnitude;
            }

            // 3개 다 있는 경우
            if (ABC_Range < distSqr2 && ABC_Range < distSqr3)
            {
                return A_Now;
            }
            else if (distSqr2 < ABC_Range && distSqr2 < distSqr3)
            {
                return B_Now;
            }
            else if (distSqr3 < ABC_Range && distSqr3 < distSqr2)
            {
                return C_Now;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 힐 타겟이 필요할때 (첫번째1~3)
    /// </summary>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_First()
    {
        // Ratings are tried in the order A, B, C; the first non-null unit whose HealerTargeting is
        // below its rating's cap is claimed, its count is raised by one, and it is returned. HP
        // and distance are not considered.
        if (DicHealTargetInfomations == null) return null;
        Sample_Unit Target = null;

        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.A))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.A])
            {
                if(unit == null)
                {
                    continue;
                }

                // Example: an A unit with HealerTargeting 2 is returned and becomes 3, so the next
                // call skips it until Remove_RequestHeal lowers the count.
                if (unit.HealerTargeting < MAX_HEALER_A)
                {
                    Target = unit;
                    Target.HealerTargeting += 1;
                    return Target;
                }
            }
        }

        Target = null;

        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.B))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.B])
            {
                if (unit == null)
                {
                    continue;
                }

                if (unit.HealerTargeting < MAX_HEALER_B)
                {
                    Target = unit;
                    Target.HealerTargeting += 1;
                    return Target;
                }
            }
        }

        Target = null;

        if (DicHealTargetInfomations.ContainsKey(Global.HealTargetRating.C))
        {
            foreach (var unit in DicHealTargetInfomations[Global.HealTargetRating.C])
            {
                if (unit == null)
                {
                    continue;
                }

                if (unit.HealerTargeting < MAX_HEALER_C)
                {
                    Target = unit;
                    Target.HealerTargeting += 1;
                    return Target;
                }
            }
        }

        return null;
    }
    #endregion

    #region 유닛들 부대 정보
    /// <summary>
    /// Forwards a move order to every unit registered under this deck index. pos and targetTrs are
    /// passed by ref, so all units in the loop share the same two variables.
    /// </summary>
    public void MoveSquad(int minionidx, Vector3 pos, Transform targetTrs = null)
    {
        if(MinionWeakReferences != null)
        {
            if (!MinionWeakReferences.ContainsKey(minionidx))
            {
                return;
            }
            for (var i = MinionWeakReferences[minionidx].Count - 1; i >= 0; --i)
            {
                (MinionWeakReferences[minionidx][i].Target as Sample_Unit).OnTargetClick(ref pos, ref targetTrs);
            }
        }
        
    }
    /// <summary>
    /// The deck index whose units currently draw an outline; 0 means none.
    /// </summary>
    private int _enableOutLineMinionIdx = 0;
    public void OutLine_Rendering(int minionidx, bool value)
    {
        // Whatever index was outlined before is always switched off first, so at most one index is
        // outlined after the call.
        if(MinionWeakReferences != null && _enableOutLineMinionIdx > 0)
        {
            if (!MinionWeakReferences.ContainsKey(_enableOutLineMinionIdx))
            {
                return;
            }
            for (var i = MinionWeakReferences[_enableOutLineMinionIdx].Count - 1; i >= 0; --i)
            {
                (MinionWeakReferences[_enableOutLineMinionIdx][i].Target as Sample_Unit).OutLine_Rendering(false);
            }
        }

        // Passing 0 with false clears the selection. Passing another index with false only
        // switches the old outline off, and _enableOutLineMinionIdx keeps the old index.
        if(minionidx == 0 && value == false)
        {
            _enableOutLineMinionIdx = 0;
            return;
        }
        else if (value && MinionWeakReferences != null)
        {
            // The index is recorded before the ContainsKey check, so an index with no units is
            // still remembered and switched off on the next call.
            _enableOutLineMinionIdx = minionidx;
            if (!MinionWeakReferences.ContainsKey(minionidx))
            {
                return;
            }
            for (var i = MinionWeakReferences[minionidx].Count - 1; i >= 0; --i)
            {
                (MinionWeakReferences[minionidx][i].Target as Sample_Unit).OutLine_Rendering(value);
            }
        }
    }

    /// <summary>
    /// Sends every unit toward the target and enters targeting mode.
    /// </summary>
    public void MoveAll(Vector3 targetPosition, Transform targetTrs = null)
    {
        if (Units.Count > 0)
        {
            IsTargetingMode = true;
            for (int i = Units.Count - 1; i >= 0; --i)
            {
                // There is no null check here; any exception, including one for a null slot, is
                // swallowed per unit so the rest still receive the order.
                try
                {
                    Units[i].OnTargetClick(ref targetPosition, ref targetTrs);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// 타겟팅 모드일때 작동 Timer Over시
    /// </summary>
    public void MoveAll_TimeOver()
    {
        // Ends targeting mode and clears each non-null unit's StackMode.
        IsTargetingMode = false;

        if (Units.Count > 0)
        {
            for (int i = Units.Count - 1; i >= 0; --i)
            {
                if (Units[i] != null)
                    Units[i].StackMode.Clear();

                if (Units[i] != null && Units[i].TargetObject == null)
                    Units[i].TargetObject = null;
            }
        }
    }
    #endregion

    /// <summary>
    /// Unit 데이터 제거
    /// </summary>
    public void Release_Unit()
    {
        // Releases each unit, nulls its slot and empties the list, then releases the avatar and
        // drops the weak-reference and record tables.
        if (Units != null)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (Units[i] != null)
                    Units[i].Release();
                Units[i] = null;
            }
            Units.Clear();
        }



        if (avatarUnit != null)
        {
            avatarUnit.Release();
        }
        avatarUnit = null;


        // Each inner list is emptied before the outer dictionary is cleared and nulled; Add_Unit
        // rebuilds it on the next unit.
        if(MinionWeakReferences != null)
        {
            foreach (var kv in MinionWeakReferences)
            {
                kv.Value.Clear();
            }        
            MinionWeakReferences.Clear();
        }
        MinionWeakReferences = null;

        if(_dicRecordUnits != null)
        {
            _dicRecordUnits.Clear();
        }
        _dicRecordUnits = null;
    }

    /// <summary>
    /// Unlike RemoveDic, this keeps the dictionary instance and its comparer, so Add_Building
    /// reuses it.
    /// </summary>
    public void Release_Building()
    {
        if (DicSearchInfomations != null)
        {
            DicSearchInfomations.Clear();
        }
    }

    /// <summary>
    /// Empties and nulls every lookup table except MinionWeakReferences; the units themselves are
    /// not released.
    /// </summary>
    public void RemoveDic()
    {
        if (DicSearchInfomations != null)
            DicSearchInfomations.Clear();
        DicSearchInfomations = null;

        if (DicHealTargetInfomations != null)
            DicHealTargetInfomations.Clear();
        DicHealTargetInfomations = null;
        // dictionary도 전체파괴
        if (DicPassiveDatas != null)
            DicPassiveDatas.Clear();
        DicPassiveDatas = null;

        if (DicBuffDatas != null)
            DicBuffDatas.Clear();
        DicBuffDatas = null;

        if(DicRecordUnits != null)
        {
            DicRecordUnits.Clear();
        }
        _dicRecordUnits = null;

        // Forgetting the cached battle controller makes the next Add_Unit or Remove_Unit fetch it
        // again from GameMain.
        summonEvent = null;
    }

    /// <summary>
    /// 01 유닛 추가
    /// </summary>
    /// <param name="data"></param>
    public void Add_Unit(ref Sample_Unit data)
    {
        if(Units == null)
        {
            Units = new List<Sample_Unit>();
        }

        // A unit tagged "Avatar" is remembered for AvatarMotion and the release methods, and is
        // also added to Units like any other unit.
        if (data.CompareTag("Avatar"))
        {
            avatarUnit = data;
        }

        // A repeated call for the same unit skips this add, but it still raises the summon count,
        // updates the record table and appends another weak reference.
        if (!Units.Contains(data))
        {
            Units.Add(data);
        }

        // The battle controller is fetched once and cached in summonEvent until RemoveDic clears
        // it.
        if(summonEvent == null)
        {
            summonEvent = GlobalBase<GameMain>.Instance.GetBattleController();
        }
        // Only units on the "Offensive" layer are counted, per deck index. For example, the first
        // unit with index 5 creates count 1 and a second one raises it to 2.
        if (summonEvent != null && data.keyLayer == LayerMask.NameToLayer("Offensive"))
        {
            int nIdx = data.Get_Idx();
            if (SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt == null)
            {
                SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt = new Dictionary<int, int>();
            }
            if (!SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt.ContainsKey(nIdx))
            {
                SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt.Add(nIdx, 1);
            }
            else
            {
                SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt[nIdx] += 1;
            }
        }

        // In replay playback, units are keyed by transform name, and a later unit with the same
        // name replaces the earlier entry.
        if(GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
        {
            if (!DicRecordUnits.ContainsKey(data.transform.name))
            {
                DicRecordUnits.Add(data.transform.name, data);
            }
            else
            {
                DicRecordUnits[data.transform.name] = data;
            }
        }
        if (MinionWeakReferences == null)
        {
            MinionWeakReferences = new Dictionary<int, List<WeakReference>>();
        }
        if (!MinionWeakReferences.ContainsKey(data.Get_Idx()))
        {
            MinionWeakReferences.Add(data.Get_Idx(), new List<WeakReference>());
        }

        MinionWeakReferences[data.Get_Idx()].Add(new WeakReference(data));
    }

    IBattleController summonEvent;
    /// <summary>
    /// Mirrors Add_Unit for a single unit, except that its weak reference stays in
    /// MinionWeakReferences.
    /// </summary>
    public void Remove_Unit(Sample_Unit data)
    {
        if(summonEvent == null)
        {
            summonEvent = GlobalBase<GameMain>.Instance.GetBattleController();
        }
        if (summonEvent != null && data.keyLayer == LayerMask.NameToLayer("Offensive"))
        {
            int nIdx = data.Get_Idx();
            // The count entry for this index is expected to exist from Add_Unit; the indexer
            // throws KeyNotFoundException otherwise. Example: a count of 2 drops to 1.
            SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt[nIdx] -= 1;
        }

        if(GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
        {
            if(DicRecordUnits.ContainsKey(data.transform.name))
            {
                DicRecordUnits.Remove(data.transform.name);
            }
        }
        // The unit leaves the heal lists and Units before Release is called on it.
        Remove_RequestHeal(data);
        Units.Remove(data);
        data.Release();
    }


    /// <summary>
    /// Releases all units and the avatar, and clears the heal, passive and buff tables and
    /// targeting mode. Buildings, weak references and record units are left in place.
    /// </summary>
    public void RemoveAll()
    {
        for(int i = 0; i < Units.Count; i ++)
        {
            if(Units[i] != null)
            {
                Units[i].Release();
                Units[i] = null;
            }
        }

        if(Units != null)
        {
            Units.Clear();
        }
        Units = null;

        if (DicHealTargetInfomations != null)
            DicHealTargetInfomations.Clear();
        DicHealTargetInfomations = null;
        // dictionary도 전체파괴
        if (DicPassiveDatas != null)
            DicPassiveDatas.Clear();
        DicPassiveDatas = null;

        if (DicBuffDatas != null)
            DicBuffDatas.Clear();
        DicBuffDatas = null;

        IsTargetingMode = false;


        if (avatarUnit != null)
        {
            avatarUnit.Release();
        }
        avatarUnit = null;
    }

    /// <summary>
    /// The type is recomputed with the same lookup Add_Building used; List.Remove drops only one
    /// occurrence of the building.
    /// </summary>
    public void Remove_Building(IUnitTargetInfomation building)
    {
        if (DicSearchInfomations == null || building == null)
        {
            return;
        }

        Global.BldgType _type = CommanderManager.instance.Get_BldgType(building.Get_Category());
        if (DicSearchInfomations.ContainsKey(_type))
        {
            DicSearchInfomations[_type].Remove(building);
        }
    }

    /// <summary>
    /// Full teardown: units, avatar, weak references and every lookup table.
    /// </summary>
    public void Release_All()
    {
        Release_Unit();
        Units = null;

        RemoveDic();
    }

    /// <summary>
    /// True as soon as any unit reports target HP above zero; an empty list gives false.
    /// </summary>
    public bool StillAlive()
    {
        if (Units != null)
        {
            for (var cnt = 0; cnt < Units.Count; cnt++)
            {
                if (Units[cnt].Get_TargetHP() > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region 리뉴얼 아바타 및 리더
    // 리뉴얼 아바타 변경
    private Sample_Unit avatarUnit = null;

    /// <summary>
    /// 아바타 모션 정보 실시간 적용
    /// </summary>
    public void AvatarMotion(Global.Unit_Animation_State state)
    {
        // The avatar is first set to a fixed rotation around the Y axis, then switched to the
        // given animation state.
        if (avatarUnit != null)
        {
            avatarUnit.transform.rotation = Quaternion.Euler(0.0f, 140.0f, 0.0f);
            avatarUnit.UpdateAnimation(state);
        }
    }
    #endregion
}

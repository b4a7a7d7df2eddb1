/*
 * Keeps one PlayerGroup for the "Offensive" layer and one for "Defensive", and routes unit
 * spawning, building registration, target search, heal queries, movement and per-frame updates to
 * them. Spawn methods attach or reuse a Sample_Unit, set its layer and owner key, configure and
 * spawn it, then call Add_Unit, which points it at the opposite layer and files it into a group.
 * Get_SearchTarget picks a group by layer and dispatches on SearchType to Find_* methods that
 * share scratch lists and may raise the chosen target's attakerCount. Both group properties
 * rebuild an empty group when read while null.
 */
using UnityEngine;
using System;
using JalroRio;
using System.Collections.Generic;

public class CommanderManager : MonoBehaviour
{
    /// <summary>
    /// Cached by the instance getter and filled on first access, either by a scene search or by a
    /// newly created GameObject.
    /// </summary>
    private static CommanderManager s_Instance = null;

    /// <summary>
    /// Backing fields for OffensivePlayer and DefensivePlayer. They stay null until the property is
    /// first read, and RemoveAll sets them back to null.
    /// </summary>
    private PlayerGroup offensiveplayer;
    private PlayerGroup defensiveplayer;

    public int sampleUnits_Count = 0;

    public bool isTargetingMode;

    /// <summary>
    /// Created in Awake and used by both battle spawn methods to apply the AI table row and the
    /// search order, so those methods depend on Awake having run first.
    /// </summary>
    UnitCreate unitCreate;

    /// <summary>
    /// Global speed multiplier, 1 by default. The clear methods and RemoveAll reset it to 1 through
    /// the property, so offensive unit animations are reset as well.
    /// </summary>
    private float _allUnitSpeed = 1;

    /// <summary>
    /// Allocated in Awake and emptied in RemoveAll, so the list exists after Awake unless something
    /// else reassigns it.
    /// </summary>
    public List<int> clanBuffs;

    /// <summary>
    /// Created lazily by the recordManager property. Both spawn paths read the recorded Defensive
    /// or Offensive header uidx from it to set owner keys during replay.
    /// </summary>
    private RecordManager _recordmanager;  // 리플레이
    public float recordflowTimer = 0;      // 리플레이 전투시간

    /// <summary>
    /// Its signature matches Get_SearchTarget, so that method can be bound to eventSearchTarget.
    /// </summary>
    public delegate IUnitTargetInfomation delegateSearchTarget(Transform trs, Global.SearchType _stype, int _layer);
    public delegateSearchTarget eventSearchTarget;                        // 타겟 전 역참조 받아오기

    /// <summary>
    /// Overwritten on every Get_SearchTarget call, so it holds only the layer of the most recent
    /// search.
    /// </summary>
    private int targetLayer;

    private const int MAX_HEALER_A = 3;
    private const int MAX_HEALER_B = 2;
    private const int MAX_HEALER_C = 1;

    public BattleModule_Timer BattleTimer;

#region Property
    public static CommanderManager instance
    {
        get
        {
            // Lookup order is the cached field, then the first CommanderManager found in the
            // scene, then a new GameObject named CommanderManager with the component added. Unity
            // runs Awake during AddComponent on an active object, so a newly created instance
            // already has unitCreate and clanBuffs set.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(CommanderManager)) as CommanderManager;
            }
            if (s_Instance == null)
            {
                GameObject go = new GameObject("CommanderManager");
                s_Instance = go.AddComponent(typeof(CommanderManager)) as CommanderManager;
            }
            return s_Instance;
        }
    }

    public PlayerGroup OffensivePlayer
    {
        get
        {
            // Reading the property never yields null, because a missing group is replaced by a new
            // empty one. This means the ReferenceEquals null checks elsewhere in this class always
            // pass, and they may create the group as a side effect.
            if (offensiveplayer == null)
            {
                offensiveplayer = new PlayerGroup();
            }
            return offensiveplayer;
        }
        set { offensiveplayer = value; }
    }

    public PlayerGroup DefensivePlayer
    {
        get
        {
            // Uses the same lazy creation as OffensivePlayer.
            if (defensiveplayer == null)
            {
                defensiveplayer = new PlayerGroup();
            }
            return defensiveplayer;
        }
        set { defensiveplayer = value; }
    }

    /// <summary>
    /// 모든 유닛 공격속도, 이동속도 증가
    /// </summary>
    public float AllUnitSpeed
    {
        set
        {
            // Stores the multiplier, then pushes it to the animation of every offensive unit
            // present now. Defensive units, and units spawned later, are not touched by this
            // setter. Example: setting 2 while three offensive units exist calls SpeedUp(2) on
            // each of the three.
            _allUnitSpeed = value;

            if (!object.ReferenceEquals(OffensivePlayer, null) && !object.ReferenceEquals(OffensivePlayer.Units, null))
            {
                // Walks the list from the end. Each element must be non-null and have a
                // UnitAnimation, because no per-unit check is made.
                for (int i = OffensivePlayer.Units.Count - 1; i >= 0; --i)
                {
                    OffensivePlayer.Units[i].UnitAnimation.SpeedUp(_allUnitSpeed);
                }
            }
        }
        get { return _allUnitSpeed; }
    }

    /// <summary>
    /// 리플레이데이터 불러오기
    /// </summary>
    public RecordManager recordManager
    {
        get
        {
            // Created on first read so replay spawns can reach recordGroup through it. Assigning
            // null makes the next read construct a new RecordManager.
            if (_recordmanager == null) _recordmanager = new RecordManager();
            return _recordmanager; 
        }
        set { _recordmanager = value; }
    }
#endregion

    void Awake()
    {
        // Both collections are built here rather than in field initialisers, so they exist only
        // once Awake has run.
        unitCreate = new UnitCreate();
        clanBuffs = new List<int>();

        // Reads SkillConditionManager.instance only for the side effect of its getter, and
        // discards the result.
        if (SkillConditionManager.instance) { }
    }

    /// <summary>
    /// 유닛 생성전 세팅
    /// </summary>
    /// <param name="idx">유닛 ID</param>
    /// <param name="trs">genobject</param>
    /// <param name="attribute">유닛옵션(등급,레벨,스킬)</param>
    /// <param name="aiidx">ai ID</param>
    /// <param name="searchList">검색방법 우선순위</param>
    public void Set_BattleUnitAI(int idx, Transform trs, UnitAttribute attribute, int aiidx,int layer,Global.SearchType[] searchList,bool showSpawnEffect = true)
    {
        // The AI row for aiidx is passed by reference to UnitCreate.Set_Mode together with the
        // search order.
        TableAI.Data tbAI             = SingletonBase<TableManager>.Instance.Get<TableAI>().GetData(aiidx);
        Global.DEF_UNIT_TYPE unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_NONE;

        // A Transform name that contains "avatar" (case-sensitive) makes the unit an avatar. Every
        // other name makes a minion, and only minions get the spawn scale tween later on.
        if (trs.name.Contains("avatar"))
            unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR;
        else
            unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION;
        //AddComponent : 새로운 컴포넌트 추가
        //GetComponent : 가지고 있는 컴포넌트를 참조(스크립트의 인스턴스 정보를 얻어옴.)

        Sample_Unit dataUnit = trs.GetComponent<Sample_Unit>();
        // Reuses a Sample_Unit that is already on the object, so a respawned object does not get a
        // second one.
        if (dataUnit == null)
        {
            dataUnit = trs.gameObject.AddComponent<Sample_Unit>();
        }

        // The layer is applied to the whole hierarchy before filing, because Add_Unit later reads
        // the object's own layer to decide which group receives the unit.
        GlobalFunction.RecursiveSetLayer(dataUnit.transform, layer);

        // Owner key rules. Offensive gets the local user's id, or "npc" in the BATTLE_DEFENCE
        // scene. Defensive gets the recorded defender's uidx in RECORD_PLAY, the local user in
        // BATTLE_DEFENCE, "npc" when there is no current target, and the target's id otherwise.
        // Any other layer leaves keyIdx as the component already had it.
        if (layer == LayerMask.NameToLayer("Offensive"))
            dataUnit.keyIdx = GlobalBase<UserDataManager>.Instance.User_IDX;

        if (layer == LayerMask.NameToLayer("Offensive"))
        {
            if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
            {
                dataUnit.keyIdx = "npc";
            }
        }
        else if (layer == LayerMask.NameToLayer("Defensive"))
        {
            if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
            {
                dataUnit.keyIdx = instance.recordManager.recordGroup.Header.Defensive.uidx;
                dataUnit.uIdx = dataUnit.keyIdx;
            }
            else if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
            {
                dataUnit.keyIdx = GlobalBase<UserDataManager>.Instance.User_IDX;
            }
            else if(GlobalBase<UserDataManager>.Instance.target == null)
            {
                dataUnit.keyIdx = "npc";
            }
            else
            {
                dataUnit.keyIdx = GlobalBase<UserDataManager>.Instance.target.Target_IDX;
            }
        }

        // Attribute data is applied to the unit before UnitCreate configures its modes. Set_Mode
        // also receives the same attribute by reference.
        dataUnit.Set_Infomation(ref attribute);

        GameObject go = dataUnit.gameObject;

        // idx is cast straight to the UnitName enum. An id with no matching member still casts,
        // and such a unit falls to the default TARGETSEARCH spawn below.
        Global.UnitName name = (Global.UnitName)idx;

        unitCreate.Set_Mode(ref name, ref dataUnit, ref attribute, ref tbAI, ref unittype, ref searchList);
        unitCreate.Set_ExpertMode(ref dataUnit);

        switch (name)
        {
            case Global.UnitName.MinionNemesis:
                dataUnit.Spawn(Global.UNIT_MODE.TARGETMOVE);
                break;
            default:
                dataUnit.Spawn(Global.UNIT_MODE.TARGETSEARCH);
                break;
        }

        // showSpawnEffect is passed through so callers can spawn a unit without the visual effect.
        dataUnit.GetStateEffect.OnSpawnState(showSpawnEffect);

        if (Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION == unittype)
        {
            // Minions grow from zero to their prefab scale over 0.3 s with LeanTween's bounce
            // ease. The original scale must be read first because the next line zeroes it. Avatars
            // appear at full size.
            Vector3 original_scale = dataUnit.transform.localScale;
            dataUnit.transform.localScale = Vector3.zero;
            LeanTween.scale(dataUnit.transform.gameObject, original_scale, 0.3f).setEase(LeanTweenType.easeOutBounce);
        }
        // Registration runs last, after the spawn, and goes through the singleton. Add_Unit
        // assigns the target layer and files the unit into the group that matches its layer.
        instance.Add_Unit(ref dataUnit);
    }

    /// <summary>
    /// 리플레이 유닛 생성
    /// </summary>
    public void Set_RecordBattleUnitAI(int idx, Transform trs, UnitAttribute attribute, int aiidx, Global.SearchType[] searchList, int layer, string uidx, bool showSpawnEffect = true)
    {
        // Replay counterpart of Set_BattleUnitAI. It takes the same inputs plus uidx, but
        // searchList comes before layer, so callers must keep the two argument orders apart. Owner
        // keys come from the recorded header instead of the current user or scene.
        TableAI.Data tbAI = SingletonBase<TableManager>.Instance.Get<TableAI>().GetData(aiidx);
        Global.DEF_UNIT_TYPE unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_NONE;

        if (trs.name.ToString().Contains("avatar"))
            unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR;
        else
            unittype = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION;
        //AddComponent : 새로운 컴포넌트 추가
        //GetComponent : 가지고 있는 컴포넌트를 참조(스크립트의 인스턴스 정보를 얻어옴.)

        Sample_Unit dataUnit = trs.GetComponent<Sample_Unit>();
        if (dataUnit == null)
        {
            dataUnit = trs.gameObject.AddComponent<Sample_Unit>();
        }

        GlobalFunction.RecursiveSetLayer(dataUnit.transform, layer);
        // Only Defensive reads the defender's header entry; any other layer, not just Offensive,
        // takes the attacker's uidx. The uidx argument is stored as uIdx on both branches, but for
        // objects on the Offensive layer Add_Unit then replaces uIdx with keyIdx when it files
        // them.
        if (layer == LayerMask.NameToLayer("Defensive"))
        {
            dataUnit.keyIdx = instance.recordManager.recordGroup.Header.Defensive.uidx;
            dataUnit.uIdx = uidx;
        }
        else
        {
            dataUnit.keyIdx = instance.recordManager.recordGroup.Header.Offensive.uidx;
            dataUnit.uIdx = uidx;
        }        

        dataUnit.Set_Infomation(ref attribute);

        GameObject go = dataUnit.gameObject;
        Global.UnitName name = (Global.UnitName)idx;

        unitCreate.Set_Mode(ref name, ref dataUnit, ref attribute, ref tbAI, ref unittype, ref searchList);
        unitCreate.Set_ExpertMode(ref dataUnit);

        switch (name)
        {
            case Global.UnitName.MinionNemesis:
                dataUnit.Spawn(Global.UNIT_MODE.TARGETMOVE);
                break;
            default:
                dataUnit.Spawn(Global.UNIT_MODE.TARGETSEARCH);
                break;
        }

        dataUnit.GetStateEffect.OnSpawnState(showSpawnEffect);

        // Uses the same minion scale-in as battle spawns.
        if (Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION == unittype)
        {
            Vector3 original_scale = dataUnit.transform.localScale;
            dataUnit.transform.localScale = Vector3.zero;
            LeanTween.scale(dataUnit.transform.gameObject, original_scale, 0.3f).setEase(LeanTweenType.easeOutBounce);
        }
        instance.Add_Unit(ref dataUnit);
    }

    /// <summary>
    /// 검색 분류를 건물 분류로 변환
    /// </summary>
    public Global.BldgType Get_BldgType(int category)
    {
        // Converts a search category number to a building type. Only 0, 1, 2, 3 and 7 map to real
        // types; every other value, including 4 to 6, yields NONE. Find_BuildingTarget passes
        // (int)SearchType here, so the lookup depends on the numeric SearchType values lining up
        // with these cases.
        switch (category)
        {
            case 0: return Global.BldgType.CENTER;
            case 1: return Global.BldgType.RESOURCE;
            case 2: return Global.BldgType.BATTLE;
            case 3: return Global.BldgType.SUPPORT;
            case 7: return Global.BldgType.MINE;
            default: return Global.BldgType.NONE;
        }
    }

    public void Set_TownUnitAI(int idx, int level, Transform trs)
    {
        // Town units are always Offensive and owned by the local user. They use the TOWN roam mode
        // instead of battle AI and do not go through UnitCreate.
        Sample_Unit dataUnit      = trs.GetComponent<Sample_Unit>();

        if (dataUnit == null)
        {
            dataUnit = trs.gameObject.AddComponent<Sample_Unit>();
        }
        // The object must already carry a UnitAttribute, because it is fetched, not added. The
        // value returned by Set_UnitAttribute replaces the local reference.
        UnitAttribute attribute = trs.GetComponent<UnitAttribute>();
        attribute = attribute.Set_UnitAttribute(idx, level);

        GlobalFunction.RecursiveSetLayer(dataUnit.transform, LayerMask.NameToLayer("Offensive"));

        dataUnit.keyIdx = GlobalBase<UserDataManager>.Instance.User_IDX;
        dataUnit.Set_Infomation(ref attribute);

        GameObject go = dataUnit.gameObject;
        Global.UnitName name = (Global.UnitName)idx;

        UnitMode_TownRoam roam = trs.GetComponent<UnitMode_TownRoam>();
        if (roam == null)
        {
            roam = go.AddComponent<UnitMode_TownRoam>();
        }

        // The roam mode is registered with the avatar unit type for every town unit, whatever its
        // name says.
        dataUnit.Add_Condition(Global.UNIT_MODE.TOWN, roam, Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);
        dataUnit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);

        // The listed flying units also get a SHADOW condition, and here the unit type does come
        // from the name. The shadow component is looked for on the unit first and then on the
        // child "shape/Quad". That child must exist, otherwise FindChild returns null and the
        // gameObject access throws.
        switch (name)
        {
            case Global.UnitName.MinionRunedragon:
            case Global.UnitName.MinionRunedragon2:
            case Global.UnitName.MinionLilly:
            case Global.UnitName.MinionRaycannon:
            case Global.UnitName.MinionHummingbird:
            case Global.UnitName.MinionHommingbird:
            case Global.UnitName.MinionDenemesis:
                Global.DEF_UNIT_TYPE unituwTYpe = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_NONE;
                if (trs.name.ToString().Contains("avatar")) unituwTYpe = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR;
                else unituwTYpe = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION;

                UnitMode_AirShadow shadow = dataUnit.GetComponent<UnitMode_AirShadow>();
                if(shadow == null)
                {
                    GameObject goShadow = dataUnit.transform.FindChild("shape/Quad").gameObject;
                    shadow = goShadow.GetComponent<UnitMode_AirShadow>();
                    if (shadow == null)
                        shadow = goShadow.AddComponent<UnitMode_AirShadow>();
                }
                shadow.gameObject.SetActive(true);
                dataUnit.Add_Condition(Global.UNIT_MODE.SHADOW, shadow, unituwTYpe);
                // Points the shadow's trs field at the component itself and enables it through
                // that field, so the condition and the field refer to the same object.
                shadow.trs = shadow;
                shadow.trs.enabled = true;
                break;
        }
        // TOWN is spawned only after both conditions are registered; the unit is then filed the
        // same way as battle units.
        dataUnit.Spawn(Global.UNIT_MODE.TOWN);

        instance.Add_Unit(ref dataUnit);
    }

    /// <summary>
    /// 건물 추가 관리
    /// </summary>
    public void Add_Building(string uidx, IUnitTargetInfomation building)
    {
        // Null buildings are ignored. The GameObject's layer picks the group, and uIdx is stamped
        // only when a group accepts the building, so a building on any other layer is neither
        // stamped nor registered.
        if (building == null) { return; }

        if (building.trs.gameObject.layer == LayerMask.NameToLayer("Offensive"))
        {
            building.uIdx = uidx;
            OffensivePlayer.Add_Building(ref building);
        }
        if (building.trs.gameObject.layer == LayerMask.NameToLayer("Defensive"))
        {
            building.uIdx = uidx;
            DefensivePlayer.Add_Building(ref building);
        }
    }

    /// <summary>
    /// 건물 제거 관리
    /// </summary>
    public void Remove_Building(string idx, IUnitTargetInfomation building)
    {
        // Removal uses the layer at the time of the call. A building whose layer changed since
        // Add_Building is therefore looked for in the other group, or in none.
        if (building == null) { return; }

        if (building.trs.gameObject.layer == LayerMask.NameToLayer("Offensive"))
        {
            OffensivePlayer.Remove_Building(building);
        }
        if (building.trs.gameObject.layer == LayerMask.NameToLayer("Defensive"))
        {
            DefensivePlayer.Remove_Building(building);
        }
    }

    /// <summary>
    /// 건물 분류
    /// </summary>
    public void Sort_Category()
    {
    }

    #region find target

    /// <summary>
    /// 타겟 탐색
    /// </summary>
    /// <param name="trs"></param>
    /// <param name="_stype"></param>
    /// <param name="_layer"></param>
    /// <returns></returns>
    public IUnitTargetInfomation Get_SearchTarget(Transform trs,Global.SearchType _stype,int _layer)
    {
        // _layer names the side to search in, which is the opposite of the caller's own side. It
        // is also kept in targetLayer.
        targetLayer        = _layer;
        PlayerGroup _group = null;
        IUnitTargetInfomation target        = null;
        IUnitTargetInfomation unit_target   = null;
        IUnitTargetInfomation air_target    = null;

        // Layers other than Offensive and Defensive leave _group null. Every PlayerGroup overload
        // of the Find_* methods returns null for a null group, so the search then yields null.
        if(_layer == LayerMask.NameToLayer("Offensive"))
            _group = OffensivePlayer;
        else if(_layer == LayerMask.NameToLayer("Defensive"))
            _group = DefensivePlayer;

        // _group is typed PlayerGroup, so these calls bind to the PlayerGroup overloads, not the
        // Dictionary ones. Only GROUNDnAIR fills both unit_target and air_target. The building
        // types share Find_BuildingTarget, and any SearchType without a case leaves all three
        // results null.
        switch (_stype)
        {
            case Global.SearchType.NEARBY:                                                                              target = Find_NearTarget(ref trs, ref _group);                  break;
            case Global.SearchType.NEARBY_EM:                                                                           target = Find_NearEMTarget(ref trs, ref _group);                break;
            case Global.SearchType.CENTER:                                                                              target = Find_CenterTarget(ref trs, ref _group);                break;
            case Global.SearchType.UNIT:                                                                                unit_target = Find_Unit(ref trs, ref _group);                   break;
            case Global.SearchType.AIR:                                                                                 air_target = Find_AirUnit(ref trs, ref _group);                 break;
            case Global.SearchType.GROUNDnAIR: unit_target = Find_Unit(ref trs, ref _group); air_target = Find_AirUnit(ref trs, ref _group);    break;
            case Global.SearchType.RESOURCE:  
            case Global.SearchType.BATTLE: 
            case Global.SearchType.SUPPORT: 
            case Global.SearchType.MINE:                                                                                target = Find_BuildingTarget(ref trs, ref _group, _stype);      break;
            case Global.SearchType.BATTLE_EM:                                                                           target = Find_BattleEMTarget(ref trs, ref _group);              break;
        }

        // 네메시스전용. 날으는 유닛 우선타겟
        if(!ReferenceEquals(air_target,null) && !ReferenceEquals(unit_target,null))
        {
            Vector3 AirUnitPosition_Predict_1;
            AirUnitPosition_Predict_1 = VVector3.GetVec3(air_target.GetPosition().x, 0, air_target.GetPosition().z);

            float air_distance      = Vector3.SqrMagnitude(trs.position - air_target.GetPosition());
            float air_distance_next = Vector3.SqrMagnitude(trs.position - AirUnitPosition_Predict_1);

            if (air_distance > air_distance_next)
            {
                return air_target;
            }
            else
            {
                return unit_target;
            }
        }
        else if(air_target != null)
        {
            return air_target;
        }
        else if(unit_target != null)
        {
            return unit_target;
        }
        else if(target != null)
        {
            return target;
        }
        else
        {
            // Reached when the search found nothing, when the layer matched no group, or when the
            // SearchType has no case above.
            return null;
        }
    }

    /// <summary>
    /// 공중 유닛 검색
    /// </summary>
    /// <param name="trUnit">기준 위치</param>
    public IUnitTargetInfomation Find_AirUnit(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // The searcher's position is flattened to y = 0 and so are the candidates, so the scan
        // compares horizontal distance only. The later tie-break, however, compares this flattened
        // point with the targets' unflattened positions.
        Vector3 unitPosition_nextTime = VVector3.GetVec3(trUnit.position.x, 0, trUnit.position.z);

        float maxDistance = float.MaxValue;

        // The shared list is cleared on every call, so candidates from a previous air search are
        // discarded.
        if (findAirUnit == null)
        {
            findAirUnit     = new List<IUnitTargetInfomation>();
        }
        else
        {
            findAirUnit.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        if (currentGroup == null) { return null; }

        // A null group, or a group with null Units, ends the whole search with null, even if
        // earlier groups already produced candidates.
        foreach (KeyValuePair<string, PlayerGroup> kv in currentGroup)
        {
            if (kv.Value == null || kv.Value.Units == null) { return null; }

            int unitCount = kv.Value.Units.Count;
            for (int i = 0; i < unitCount; ++i)
            {
                if(kv.Value.Units[i] == null) { continue; }
                // Only units whose Get_MoveType() returns 2 are considered here.
                if(kv.Value.Units[i].Get_MoveType() != 2) { continue; }

                Vector3 vec = VVector3.GetVec3(kv.Value.Units[i].GetPosition().x, 0, kv.Value.Units[i].GetPosition().z);
                float distance = Vector3.SqrMagnitude(unitPosition_nextTime - vec);

                // A unit is appended only when it is strictly closer than every unit appended
                // before it, so the list holds decreasing distances and its last entry is the
                // nearest. Example: squared distances 9, 16, 4 append the first and third, giving
                // [9, 4]. A dead unit inside the bound is skipped without tightening the bound.
                if (maxDistance > distance)
                {
                    if (kv.Value.Units[i].Get_TargetHP() <= 0) { continue; }
                    maxDistance = distance;
                    findAirUnit.Add(kv.Value.Units[i]);
                }
            }
        }

        // A single candidate has its attakerCount raised and is returned at once. With several
        // candidates, the nearest is picked below and returned without touching attakerCount.
        if (findAirUnit.Count == 1)
        {
            findAirUnit[0].attakerCount += 1;
            return findAirUnit[0];
        }
        else if (findAirUnit.Count > 1)
        {
            nearTarget = findAirUnit[0];
            int foundTargetCount = findAirUnit.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                if (findAirUnit[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(unitPosition_nextTime - nearTarget.GetPosition()) > Vector3.SqrMagnitude(unitPosition_nextTime - findAirUnit[i].GetPosition()))
                {
                    nearTarget = findAirUnit[i];
                }
            }
        }
        return nearTarget;
    }
    /// <summary>
    /// 공중 유닛 검색
    /// </summary>
    /// <param name="trUnit">기준 위치</param>
    public IUnitTargetInfomation Find_AirUnit(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Same search over a single group. Units must not contain null elements, because each one
        // is dereferenced without a check.
        if(currentGroup == null || currentGroup.Units == null) { return null; }
        Vector3 unitPosition_nextTime = VVector3.GetVec3(trUnit.position.x, 0, trUnit.position.z);

        float maxDistance = float.MaxValue;

        if (findAirUnit == null)
        {
            findAirUnit = new List<IUnitTargetInfomation>();
        }
        else
        {
            findAirUnit.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        if (currentGroup == null) { return null; }

        List<Sample_Unit> units = currentGroup.Units;
        int count = units != null ? units.Count : 0;

        for (int i = 0; i < count; ++i)
        {
            if (units[i].Get_MoveType() != 2) { continue; }

            Vector3 vec = VVector3.GetVec3(units[i].GetPosition().x, 0, units[i].GetPosition().z);
            float distance = Vector3.SqrMagnitude(unitPosition_nextTime - vec);

            if (maxDistance > distance)
            {
                if (units[i].Get_TargetHP() <= 0) { continue; }
                maxDistance = distance;
                findAirUnit.Add(units[i]);
            }
        }

        // As in the other overload, only a single candidate has its attakerCount raised.
        if (findAirUnit.Count == 1)
        {
            findAirUnit[0].attakerCount += 1;
            return findAirUnit[0];
        }
        else if (findAirUnit.Count > 1)
        {
            nearTarget = findAirUnit[0];
            int foundTargetCount = findAirUnit.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                if (findAirUnit[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(unitPosition_nextTime - nearTarget.GetPosition()) > Vector3.SqrMagnitude(unitPosition_nextTime - findAirUnit[i].GetPosition()))
                {
                    nearTarget = findAirUnit[i];
                }
            }
        }
        return nearTarget;
    }

    /// <summary>
    /// Scratch list shared by both Find_AirUnit overloads. Its contents are valid only until the
    /// next air search.
    /// </summary>
    List<IUnitTargetInfomation> findAirUnit = new List<IUnitTargetInfomation>();

    /// <summary>
    /// 유닛 검색
    /// </summary>
    /// <param name="trUnit">기준 위치</param>
    public IUnitTargetInfomation Find_Unit(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // Unlike the air search, distances here are full 3D and units are not filtered by move
        // type, so air units can be returned too.
        float maxDistance = float.MaxValue;

        if (findtUnit == null)
        {
            findtUnit = new List<IUnitTargetInfomation>();
        }
        else
        {
            findtUnit.Clear();
        }
        IUnitTargetInfomation nearTarget = null;

        if (currentGroup == null) { return null; }

        foreach (KeyValuePair<string, PlayerGroup> kv in currentGroup)
        {
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.Units, null))
            {
                return null;
            }

            int unitCount = kv.Value.Units.Count;
            for (int i = 0; i < unitCount; ++i)
            {
                if(kv.Value.Units[i] == null) { continue; }

                // These five unit ids are never chosen by this search.
                if (kv.Value.Units[i].Get_Idx() == 10004 || // spider
                    kv.Value.Units[i].Get_Idx() == 20010 || // ghoul
                    kv.Value.Units[i].Get_Idx() == 30008 || // medimech
                    kv.Value.Units[i].Get_Idx() == 40010 || // mutant
                    kv.Value.Units[i].Get_Idx() == 40011) // mutant1
                { continue; }

                float distance = Vector3.SqrMagnitude(trUnit.position - kv.Value.Units[i].GetPosition());
                if (maxDistance > distance)
                {
                    if (kv.Value.Units[i].Get_TargetHP() <= 0) { continue; }
                    maxDistance = distance;
                    findtUnit.Add(kv.Value.Units[i]);
                }
            }
        }

        // attakerCount is raised only in the single-candidate case, matching Find_AirUnit.
        if (findtUnit.Count == 1)
        {
            findtUnit[0].attakerCount += 1;
            return findtUnit[0];
        }
        else if (findtUnit.Count > 1)
        {
            nearTarget = findtUnit[0];
            int foundTargetCount = findtUnit.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                if (findtUnit[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(trUnit.position - nearTarget.GetPosition()) > Vector3.SqrMagnitude(trUnit.position - findtUnit[i].GetPosition()))
                {
                    nearTarget = findtUnit[i];
                }
            }
        }

        return nearTarget;
    }
    /// <summary>
    /// 유닛 검색
    /// </summary>
    /// <param name="trUnit">기준 위치</param>
    public IUnitTargetInfomation Find_Unit(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Single-group version. Elements of Units are dereferenced without a null check, so the
        // list must contain no null entries.
        if (currentGroup == null || currentGroup.Units == null) { return null; }

        float maxDistance = float.MaxValue;

        if (findtUnit == null)
        {
            findtUnit = new List<IUnitTargetInfomation>();
        }
        else
        {
            findtUnit.Clear();
        }
        IUnitTargetInfomation nearTarget = null;

        if (currentGroup == null) { return null; }

        List<Sample_Unit> units = currentGroup.Units;
        if (!ReferenceEquals(units, null))
        {
            int unitCount = units.Count;
            for (int i = 0; i < unitCount; ++i)
            {
                if (units[i].Get_Idx() == 10004 || // spider
                    units[i].Get_Idx() == 20010 || // ghoul
                    units[i].Get_Idx() == 30008 || // medimech
                    units[i].Get_Idx() == 40010 || // mutant
                    units[i].Get_Idx() == 40011) // mutant1
                { continue; }
                float distance = Vector3.SqrMagnitude(trUnit.position - units[i].GetPosition());
                if (maxDistance > distance)
                {
                    if (units[i].Get_TargetHP() <= 0) { continue; }
                    maxDistance = distance;
                    findtUnit.Add(units[i]);
                }
            }
        }

        if (findtUnit.Count == 1)
        {
            findtUnit[0].attakerCount += 1;
            return findtUnit[0];
        }
        else if (findtUnit.Count > 1)
        {
            nearTarget = findtUnit[0];
            int foundTargetCount = findtUnit.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                if (findtUnit[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(trUnit.position - nearTarget.GetPosition()) > Vector3.SqrMagnitude(trUnit.position - findtUnit[i].GetPosition()))
                {
                    nearTarget = findtUnit[i];
                }
            }
        }

        return nearTarget;
    }

    /// <summary>
    /// Scratch list shared by both ground unit searches.
    /// </summary>
    List<IUnitTargetInfomation> findtUnit = new List<IUnitTargetInfomation>();

    /// <summary>
    /// Scratch list shared by every building search (NearEM, Near, Center, Building and BattleEM).
    /// Each call clears it before use.
    /// </summary>
    List<IUnitTargetInfomation> findBuild = new List<IUnitTargetInfomation>();

    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_NearEMTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // currentGroup is enumerated without a null check, so it must be non-null. minDistance and
        // nearTarget are not reset between groups, so the best building found so far carries into
        // the next group.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        foreach (KeyValuePair<string, PlayerGroup> kv in currentGroup)
        {
            // A null group, or a null building dictionary, ends the search with null.
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.DicSearchInfomations, null))
            {
                return null;
            }
            else
            {
                foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> kvE in kv.Value.DicSearchInfomations)
                {
                    if (ReferenceEquals(kvE.Value, null))
                    {
                        continue;
                    }

                    // MINE buildings are never chosen here; this is what sets the method apart
                    // from Find_NearTarget.
                    if (kvE.Key == Global.BldgType.MINE) { continue; }

                    int buildCount = kvE.Value.Count;
                    for (int i = 0; i < buildCount; ++i)
                    {
                        if (ReferenceEquals(kvE.Value[i], null)) { continue; }
                        // Dead or untargetable buildings are skipped before any distance test.
                        if (kvE.Value[i].Get_TargetHP() <= 0 || !kvE.Value[i].IsTargetable()) { continue; }
                        float distance = Vector3.SqrMagnitude(vec_1 - kvE.Value[i].GetPosition());
                        // A building is taken when it is the closest so far and has fewer than 20
                        // attackers. A building with 20 or more attackers can still be taken if it
                        // is closer and has category 0. Example: A at squared distance 25 with 5
                        // attackers, then B at 9 with 20 attackers; B replaces A only if B's
                        // category is 0.
                        if (minDistance > distance && kvE.Value[i].attakerCount < 20 && kvE.Value[i].Get_TargetHP() > 0)
                        {
                            minDistance = distance;
                            nearTarget  = kvE.Value[i];
                        }
                        // 우선순위에 걸리는 타겟이 없을경우 입구로 간다.
                        else if (minDistance > distance && kvE.Value[i].Get_Category() == 0)
                        {
                            minDistance = distance;
                            nearTarget = kvE.Value[i];
                        }
                    }
                }
                // The running best is appended once per group, so a group with nothing closer
                // appends the previous best again. Such duplicates do not change the final pick.
                if (nearTarget != null)
                {
                    findBuild.Add(nearTarget);
                }
            }
        }

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_NearEMTarget(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Applies the same rules to a single group, appending the running best once per building
        // type rather than once per group. A null group returns null before the scratch list is
        // touched.
        if(currentGroup == null || currentGroup.DicSearchInfomations == null) { return null; }
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> kvE in currentGroup.DicSearchInfomations)
        {
            if (kvE.Value == null)
            {
                continue;
            }

            if (kvE.Key == Global.BldgType.MINE) { continue; }

            List<IUnitTargetInfomation> _infos = kvE.Value;
            int _infosCount = _infos != null ? _infos.Count : 0;
            for (int i = 0; i < _infosCount; ++i)
            {
                if (_infos[i] == null) { continue; }
                if (_infos[i].Get_TargetHP() <= 0 || !_infos[i].IsTargetable()) { continue; }
                float distance = Vector3.SqrMagnitude(vec_1 - _infos[i].GetPosition());
                if (minDistance > distance && _infos[i].attakerCount < 20 && _infos[i].Get_TargetHP() > 0)
                {
                    minDistance = distance;
                    nearTarget = _infos[i];
                }
                // 우선순위에 걸리는 타겟이 없을경우 입구로 간다.
                else if (minDistance > distance && _infos[i].Get_Category() == 0)
                {
                    minDistance = distance;
                    nearTarget = _infos[i];
                }
            }
            if (nearTarget != null)
            {
                findBuild.Add(nearTarget);
            }
        }

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }

    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_NearTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // Same as Find_NearEMTarget across several groups, except that MINE buildings are
        // included.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        foreach(KeyValuePair<string,PlayerGroup> kv in currentGroup)
        {
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.DicSearchInfomations, null))
            {
                return null;
            }

            foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> kvE in kv.Value.DicSearchInfomations)
            {
                if (kvE.Value == null)
                {
                    continue;
                }

                int buildCount = kvE.Value.Count;
                for (int i = 0; i < buildCount; ++i)
                {
                    if (kvE.Value[i] == null) { continue; }
                    if (kvE.Value[i].Get_TargetHP() <= 0 || !kvE.Value[i].IsTargetable()) { continue; }

                    float distance = Vector3.SqrMagnitude(vec_1 - kvE.Value[i].GetPosition());
                    if (minDistance > distance && kvE.Value[i].attakerCount < 20 && kvE.Value[i].Get_TargetHP() > 0)
                    {
                        minDistance = distance;
                        nearTarget = kvE.Value[i];
                    }
                    // 우선순위에 걸리는 타겟이 없을경우 입구로 간다.
                    else if (minDistance > distance && kvE.Value[i].Get_Category() == 0)
                    {
                        minDistance = distance;
                        nearTarget = kvE.Value[i];
                    }
                }
            }
            if (nearTarget != null)
            {
                findBuild.Add(nearTarget);
            }
        }

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_NearTarget(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Single-group nearest-building search over every type, MINE included. Each type's list
        // must be non-null, because its Count is read without a check.
        if (currentGroup == null || currentGroup.DicSearchInfomations == null) { return null; }

        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        if (!object.ReferenceEquals(currentGroup, null) &&
            !object.ReferenceEquals(currentGroup.DicSearchInfomations, null))
        {
            Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator it = currentGroup.DicSearchInfomations.GetEnumerator();
            for (; it.MoveNext(); )
            {
                List<IUnitTargetInfomation> _infos = it.Current.Value;
                int _infosCount = _infos.Count;
                for (int i = 0; i < _infosCount; ++i)
                {
                    if (_infos[i] == null) { continue; }
                    if (_infos[i].Get_TargetHP() <= 0 || !_infos[i].IsTargetable()) { continue; }

                    float distance = Vector3.SqrMagnitude(vec_1 - _infos[i].GetPosition());
                    if (minDistance > distance && _infos[i].attakerCount < 20 && _infos[i].Get_TargetHP() > 0)
                    {
                        minDistance = distance;
                        nearTarget = _infos[i];
                    }
                    // 우선순위에 걸리는 타겟이 없을경우 입구로 간다.
                    else if (minDistance > distance && _infos[i].Get_Category() == 0)
                    {
                        minDistance = distance;
                        nearTarget = _infos[i];
                    }
                }
                // The running best is appended once per building type, so duplicates can
                // accumulate.
                if (nearTarget != null)
                {
                    findBuild.Add(nearTarget);
                }
            }



            // 목표가 하나일 때
            if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
            {
                return findBuild[0];
            }
            // 목표가 있을 때
            else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
            {
                nearTarget = findBuild[0];
                int foundTargetCount = findBuild.Count;
                for (int i = 1; i < foundTargetCount; ++i)
                {
                    //거리비교 절대값 사용
                    if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                    {
                        nearTarget = findBuild[i];
                    }
                }
            }
        }

        // Only the path that compared several entries arrives here with a target. A single entry
        // was already returned above without raising attakerCount.
        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }


    /// <summary>
    /// 센터건물 탐색
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_CenterTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // Collects every non-null CENTER building from all groups and returns the nearest by 3D
        // distance. There is no HP, targetable or attacker-count filter, and attakerCount is not
        // changed.
        if (currentGroup == null) { return null; }

        Vector3 vec_1 = trUnit.position;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation centerTarget = null;

        foreach(KeyValuePair<string,PlayerGroup> kv in currentGroup)
        {
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.DicSearchInfomations, null))
            {
                return null;
            }

            // The CENTER key is read with the dictionary indexer, which throws if a group's
            // dictionary lacks that key.
            foreach (IUnitTargetInfomation centerInfo in kv.Value.DicSearchInfomations[Global.BldgType.CENTER])
            {
                if(centerInfo != null)
                    findBuild.Add(centerInfo);
            }
        }
        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            centerTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - centerTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    centerTarget = findBuild[i];
                }
            }
        }

        return centerTarget;
    }
    /// <summary>
    /// 센터건물 탐색
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_CenterTarget(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Single-group version. The CENTER key must exist and its list must hold no null entries,
        // because both are used without checks.
        if (currentGroup == null) { return null; }
        if (currentGroup.DicSearchInfomations == null) { return null; }

        Vector3 vec_1 = trUnit.position;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation centerTarget = null;

        List<IUnitTargetInfomation> buildings = currentGroup.DicSearchInfomations[Global.BldgType.CENTER];
        int buildingCount = buildings != null ? buildings.Count : 0;
        for(int i=0;i<buildingCount;++i)
        {
            findBuild.Add(buildings[i]); 
        }
        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            centerTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - centerTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    centerTarget = findBuild[i];
                }
            }
        }

        return centerTarget;
    }

    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_BuildingTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup, Global.SearchType _stype)
    {
        // The building type comes from the SearchType number through Get_BldgType. currentGroup
        // must be non-null. Null groups inside it are skipped, and groups without that type are
        // passed over by ContainsKey. Candidates need fewer than 20 attackers and HP above zero;
        // IsTargetable is not consulted.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        Global.BldgType _bldgType = Global.BldgType.NONE;
        _bldgType = Get_BldgType((int)_stype);


        foreach (KeyValuePair<string, PlayerGroup> kv in currentGroup)
        {
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.DicSearchInfomations, null))
            {
                continue;
            }
            else
            {
                if(kv.Value.DicSearchInfomations.ContainsKey(_bldgType))
                {
                    foreach(IUnitTargetInfomation info in kv.Value.DicSearchInfomations[_bldgType])
                    {
                        if (info == null) { continue; }
                        float distance = Vector3.SqrMagnitude(vec_1- info.GetPosition());
                        if (minDistance > distance && info.attakerCount < 20 && info.Get_TargetHP() > 0)
                        {
                            minDistance = distance;
                            nearTarget = info;
                        }
                    }
                    // The running best is appended once per group, as in the near searches.
                    if (nearTarget != null)
                    {
                        findBuild.Add(nearTarget);
                    }
                }
            }
        } //targetning

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int buildCount = findBuild.Count;
            for (int i = 1; i < buildCount; ++i)
            {
                if (findBuild[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        // As elsewhere, attakerCount is raised only when several entries were compared.
        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_BuildingTarget(ref Transform trUnit, ref PlayerGroup currentGroup, Global.SearchType _stype)
    {
        // Single-group version. The indexer requires the type key to exist, and list entries must
        // be non-null. At most one entry reaches findBuild, so the method returns through the
        // single-entry branch without raising attakerCount, or returns null.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        Global.BldgType _bldgType = Global.BldgType.NONE;
        _bldgType = Get_BldgType((int)_stype);

        if (currentGroup == null || currentGroup.DicSearchInfomations == null) { return null; }

        List<IUnitTargetInfomation> infos = currentGroup.DicSearchInfomations[_bldgType];
        int infoCount = infos != null ? infos.Count : 0;
        for (int i = 0; i < infoCount; ++i)
        {
            float distance = Vector3.SqrMagnitude(vec_1 - infos[i].GetPosition());
            if (minDistance > distance && infos[i].attakerCount < 20 && infos[i].Get_TargetHP() > 0)
            {
                minDistance = distance;
                nearTarget = infos[i];
            }
        }
        if (nearTarget != null)
        {
            findBuild.Add(nearTarget);
        }

        //targetning

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int buildCount = findBuild.Count;
            for (int i = 1; i < buildCount; ++i)
            {
                if (findBuild[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_BattleEMTarget(ref Transform trUnit, ref Dictionary<string, PlayerGroup> currentGroup)
    {
        // Considers only building types outside NONE, CENTER, RESOURCE, SUPPORT and MINE, such as
        // BATTLE, using the same rule: nearest, fewer than 20 attackers, still alive. Null groups
        // are skipped rather than ending the search.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        foreach(KeyValuePair<string,PlayerGroup> kv in currentGroup)
        {
            if (ReferenceEquals(kv.Value, null) || ReferenceEquals(kv.Value.DicSearchInfomations, null))
            {
                continue;
            }
            else
            {
                foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> kvE in kv.Value.DicSearchInfomations)
                {
                    if (ReferenceEquals(kvE.Value, null))
                    {
                        continue;
                    }

                    switch (kvE.Key)
                    {
                        case Global.BldgType.NONE:
                        case Global.BldgType.CENTER:
                        case Global.BldgType.RESOURCE:
                        case Global.BldgType.SUPPORT:
                        case Global.BldgType.MINE:
                            break;

                        default:
                            int buildCount = kvE.Value.Count;
                            for (int i = 0; i < buildCount; ++i)
                            {
                                IUnitTargetInfomation bldg = kvE.Value[i];
                                if (ReferenceEquals(bldg, null)) { continue; }
                                float distance = Vector3.SqrMagnitude(vec_1 - bldg.GetPosition());
                                if (minDistance > distance && bldg.attakerCount < 20 && bldg.Get_TargetHP() > 0)
                                {
                                    minDistance = distance;
                                    nearTarget = bldg;
                                }
                            }
                            // The running best is appended once per qualifying type, so duplicates
                            // of it can accumulate.
                            if (nearTarget != null)
                            {
                                findBuild.Add(nearTarget);
                            }
                            break;
                    }
                }
            }
        } //targetning

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int buildCount = findBuild.Count;
            for (int i = 1; i < buildCount; ++i)
            {
                if (findBuild[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
    /// <summary>
    /// 적 건물 탐색(근접)
    /// </summary>
    /// <param name="trUnit">Game_Object</param>
    public IUnitTargetInfomation Find_BattleEMTarget(ref Transform trUnit, ref PlayerGroup currentGroup)
    {
        // Single-group version. The scratch list is cleared even when the group is null, and
        // entries in each list must be non-null.
        Vector3 vec_1 = trUnit.position;

        float minDistance = float.MaxValue;

        if (findBuild == null)
        {
            findBuild = new List<IUnitTargetInfomation>();
        }
        else
        {
            findBuild.Clear();
        }

        IUnitTargetInfomation nearTarget = null;

        if (currentGroup == null || currentGroup.DicSearchInfomations == null) { return null; }

        Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator it = currentGroup.DicSearchInfomations.GetEnumerator();
        for (; it.MoveNext(); )
        {
            switch (it.Current.Key)
            {
                case Global.BldgType.NONE:
                case Global.BldgType.CENTER:
                case Global.BldgType.RESOURCE:
                case Global.BldgType.SUPPORT:
                case Global.BldgType.MINE:
                    break;

                default:
                    List<IUnitTargetInfomation> bldgs = it.Current.Value;
                    int buildCount = bldgs != null ? bldgs.Count : 0;
                    for (int i = 0; i < buildCount; ++i)
                    {
                        float distance = Vector3.SqrMagnitude(vec_1 - bldgs[i].GetPosition());
                        if (minDistance > distance && bldgs[i].attakerCount < 20 && bldgs[i].Get_TargetHP() > 0)
                        {
                            minDistance = distance;
                            nearTarget = bldgs[i];
                        }
                    }
                    if (nearTarget != null)
                    {
                        findBuild.Add(nearTarget);
                    }
                    break;
            }
        }
            

        //targetning

        // 목표가 하나일 때
        if (ReferenceEquals(findBuild, null) == false && findBuild.Count == 1)
        {
            return findBuild[0];
        }
        // 목표가 있을 때
        else if (ReferenceEquals(findBuild, null) == false && findBuild.Count > 0)
        {
            nearTarget = findBuild[0];
            int foundTargetCount = findBuild.Count;
            for (int i = 1; i < foundTargetCount; ++i)
            {
                if (findBuild[i] == null) { continue; }
                //거리비교 절대값 사용
                if (Vector3.SqrMagnitude(vec_1 - nearTarget.GetPosition()) > Vector3.SqrMagnitude(vec_1 - findBuild[i].GetPosition()))
                {
                    nearTarget = findBuild[i];
                }
            }
        }

        if (nearTarget != null)
        {
            nearTarget.attakerCount += 1;
        }

        return nearTarget;
    }
#endregion

    /// <summary>
    /// 유닛 추가 관리
    /// </summary>
    public void Add_Unit(ref Sample_Unit data)
    {
        // The target layer is the opposite of keyLayer: a unit whose keyLayer is named Offensive
        // targets Defensive, and every other keyLayer targets Offensive. The unit and its skill
        // both get the same layer.
        if (LayerMask.LayerToName(data.keyLayer).Equals("Offensive"))
        {
            data.TargetLayer = LayerMask.NameToLayer("Defensive");
            data.GetSkill.TargetLayer = LayerMask.NameToLayer("Defensive");
        }                                         
        else                                      
        {                                         
            data.TargetLayer = LayerMask.NameToLayer("Offensive");
            data.GetSkill.TargetLayer = LayerMask.NameToLayer("Offensive");
        }

        // Filing uses two different tests: the GameObject's layer for Offensive, and keyLayer's
        // name for Defensive. A unit that matches neither keeps its target layer but joins no
        // group. Units that are filed get uIdx set to keyIdx.
        if (data.gameObject.layer == LayerMask.NameToLayer("Offensive"))
        {
            data.uIdx = data.keyIdx;
            OffensivePlayer.Add_Unit(ref data);
        }

        else if (LayerMask.LayerToName(data.keyLayer).Equals("Defensive"))
        {
            data.uIdx = data.keyIdx;
            DefensivePlayer.Add_Unit(ref data);
        }
    }

    /// <summary>
    /// 유닛 제거 관리
    /// </summary>
    public void Remove_Unit(Sample_Unit data)
    {
        // Removal goes through the group reference stored on the unit, not through a layer lookup,
        // so a unit without a playerGroup is ignored.
        if (data == null)
        {
            return;
        }
        if (ReferenceEquals(data.playerGroup, null))
        {
            return;
        }
        data.playerGroup.Remove_Unit(data);
    }

    public void BattleReady_ClearUnit(int layer)
    {

        // Units of both groups are released and the speed multiplier is reset. The null checks
        // always pass, because the properties create groups when read.
        if (!object.ReferenceEquals(OffensivePlayer, null))
        {
            OffensivePlayer.Release_Unit();
        }

        if (!object.ReferenceEquals(DefensivePlayer, null))
        {
            DefensivePlayer.Release_Unit();
        }

        AllUnitSpeed = 1f;

    }
    /// <summary>
    /// Only offensive buildings are released; defensive buildings stay registered.
    /// </summary>
    public void BattleReady_ClearBuilding(int layer)
    {
        if (!object.ReferenceEquals(OffensivePlayer, null))
        {
            OffensivePlayer.Release_Building();
        }

        AllUnitSpeed = 1f;
    }
    /// <summary>
    /// 유닛들과 건물 List 제거
    /// </summary>
    public void RemoveAll()
    {
        // Each group releases everything and is then dropped. Setting AllUnitSpeed afterwards
        // reads OffensivePlayer, so a fresh empty offensive group already exists when this method
        // returns.
        if (OffensivePlayer != null)
        {
            OffensivePlayer.Release_All();
            OffensivePlayer = null;
        }
        if (DefensivePlayer != null)
        {
            DefensivePlayer.Release_All();
            DefensivePlayer = null;
        }

        AllUnitSpeed = 1f;

        clanBuffs.Clear();
    }

    /// <summary>
    /// 3순위, 거리우선 탐색
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="uidx"></param>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_Third(int layer, string uidx, Vector3 vec)
    {
        // Heal searches delegate to the group for the given layer. A layer other than Offensive or
        // Defensive gives a null group, and the call then throws.
        return instance.Get_FindPlayerGroup(layer, uidx).Get_HealTarget_Third(vec);
    }

    /// <summary>
    /// 2순위, 거리우선 탐색
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="uidx"></param>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_Second(int layer, string uidx, Vector3 vec)
    {
        return instance.Get_FindPlayerGroup(layer, uidx).Get_HealTarget_Second(vec);
    }

    /// <summary>
    /// 1순위, 안가진 체력 많은 순 탐색
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="uidx"></param>
    /// <returns></returns>
    public Sample_Unit Get_HealTarget_First(int layer, string uidx)
    {
        return instance.Get_FindPlayerGroup(layer, uidx).Get_HealTarget_First();
    }

    public void MoveSquad(int minionidx,Vector3 targetPosition,Transform targetTrs = null)
    {
        // Movement and outline commands reach only the offensive group.
        OffensivePlayer.MoveSquad(minionidx, targetPosition, targetTrs);
    }
    public void OutLine_Minion(int minionIdx = 0, bool value = true)
    {
        OffensivePlayer.OutLine_Rendering(minionIdx, value);
    }
    public void MoveAll(Vector3 targetPosition, Transform targetTrs = null)
    {
        OffensivePlayer.MoveAll(targetPosition, targetTrs);
    }
    public void MoveAll_TimeOver()
    {
        OffensivePlayer.MoveAll_TimeOver();
    }

    void Update()
    {
        // Both groups are ticked every frame with argument 0. Reading the properties creates empty
        // groups if none exist yet.
        if (!object.ReferenceEquals(OffensivePlayer, null))
        {
            OffensivePlayer.Group_Update(0);
        }
        if (!object.ReferenceEquals(DefensivePlayer, null))
        {
            DefensivePlayer.Group_Update(0);
        }
    }

    /// <summary>
    /// 패시브 스킬 차감
    /// </summary>
    /// <param name="layer"></param>
    public void Remove_AllPassiveSkill(int layer, string uidx)
    {
        if (layer == LayerMask.NameToLayer("Offensive"))
        {
            OffensivePlayer.Remove_AllPassiveSkill();
        }
        else if (layer == LayerMask.NameToLayer("Defensive"))
        {
            DefensivePlayer.Remove_AllPassiveSkill();
        }
    }
    private void CreatePlayerGroup(int layer, string uidx)
    {
    }

    /// <summary>
    /// 패시브 스킬 적용
    /// </summary>
    /// <param name="layer"></param>     
    public void Add_AllPassiveSkill(int layer, string uidx)
    {
        // Two independent checks are used here, but a layer can match at most one of them.
        if (layer == LayerMask.NameToLayer("Offensive"))
        {
            OffensivePlayer.Add_AllPassiveSkill();
        }
        if (layer == LayerMask.NameToLayer("Defensive"))
        {
            DefensivePlayer.Add_AllPassiveSkill();
        }
    }

    public int GetRemainAvatarHp()
    {
        // Returns missing HP as the maximum minus current HP, with current HP clamped to [1, max].
        // Example: max 1000 with current 0 gives 999, and current 1200 gives 0. Live HP comes from
        // the spawned avatar's UnitAttribute, truncated to int. When the avatar is spawned but its
        // object is missing, current HP stays 0 and the result is max minus 1.
        UserDataManager.Users_Avatar _avatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
        TableUnit tbAvatar = SingletonBase<TableManager>.Instance.Get<TableUnit>();

        int maxHp = _avatar.MaxHP;
        int nowHp = 0;

        if (SingletonBase<UnitManager>.Instance.avatarSpawned)
        {
            Transform trs = SingletonBase<UnitManager>.Instance.getAvatarObject();

            if (trs != null)
            {
                nowHp = (int)trs.GetComponent<UnitAttribute>().HP.RealHP;
            }
        }
        else
        {
            nowHp = _avatar.NowHP;
        }

        // The clamp keeps the result within [0, max − 1].
        nowHp = Mathf.Clamp(nowHp, 1, maxHp);

        return maxHp - nowHp;
    }

    public bool StillAlive()
    {
        // Reports only the offensive side. The null branch does not trigger, because the property
        // creates a group when read.
        if (object.ReferenceEquals(OffensivePlayer, null))
        {
            return false;
        }

        return OffensivePlayer.StillAlive();
    }

    /// <summary>
    /// 레이어 체크
    /// </summary>
    /// <param name="layer"></param>
    public PlayerGroup Get_FindPlayerGroup(int layer, string uidx)
    {
        // Only Offensive and Defensive map to groups. Any other layer returns null, and the heal
        // wrappers and replay lookups dereference that result directly.
        if (layer == LayerMask.NameToLayer("Offensive"))
        {
            return OffensivePlayer;
        }
        else if (layer == LayerMask.NameToLayer("Defensive"))
        {
            return DefensivePlayer;
        }

        return null;
    }

    public PlayerGroup Get_DefenceGroup()
    {
        return DefensivePlayer;
    }

    /// <summary>
    /// 리플레이 건물 찾기
    /// </summary>
    public IUnitTargetInfomation Get_FindBldg(PlayerGroup currentGroup, Global.BldgType bldgtype, string objname)
    {
        // Searches one building type's list linearly for the first entry whose GameObject name
        // equals objname. The type key must exist, because the indexer is used, and entries must
        // be non-null.
        if (currentGroup == null) { return null; }

        if (currentGroup.DicSearchInfomations == null) { return null; }

        int bldgCount = currentGroup.DicSearchInfomations[bldgtype].Count;
        for (int i = 0; i < bldgCount; ++i)
        {
            if (currentGroup.DicSearchInfomations[bldgtype][i].trs.name == objname)
            {
                return currentGroup.DicSearchInfomations[bldgtype][i];
            }
        }
        return null;
    }
    public IUnitTargetInfomation Set_ReplayUnitSearchTarget(string targetuidx,int targetlayer, Global.BldgType bldgtype,string targetname)
    {
        // Names that contain "unit_" are looked up as recorded units by exact name in
        // DicRecordUnits, whose indexer throws when the name is missing. Every other name is
        // treated as a building of type bldgtype.
        if (targetname.Contains("unit_"))
        {
            return Get_FindPlayerGroup(targetlayer, targetuidx).DicRecordUnits[targetname];
        }

        IUnitTargetInfomation Target;
        Target = Get_FindBldg(Get_FindPlayerGroup(targetlayer, targetuidx), bldgtype, targetname);
        return Target;
    }
};

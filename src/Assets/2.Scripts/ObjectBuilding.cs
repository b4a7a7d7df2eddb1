/*
 * Represents a building on the cell grid in both the lobby and battles. In the lobby it handles
 * selection, dragging, moving and gathering, and sends those actions to the server. In battle it
 * takes hits, faints and revives or is destroyed, and shakes. Init reads the table rows and the
 * stored target building data to size the colliders and fill Attr, then hands Attr to the defence
 * controller and applies the stored status through SetState. SetState is the hub that Init, OnHit
 * and Revive all call: it switches both colliders, moves the defence controller's state and
 * reports destruction to the battle controller. Server requests post the user index and token, and
 * on success pass the response to UserDataManager.UpdateData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using TestClient;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// RequireComponent guarantees the collider that Awake fetches with GetComponent before it adds a
/// second BoxCollider for touch.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ObjectBuilding : ObjectBase, IUnitTargetInfomation, IDrag_Hit {

    public enum STATE
    {
        CONSTRUCT,
        IDLE,
        UPGRADE,
        RESEARCH,
        DESTROY
    }

    /// <summary>
    /// When true, OnHit returns before any damage, effect, HUD update or score.
    /// </summary>
    public bool godMode = false;

    //boxcollider
    private BoxCollider boxCollider = null;
    /// <summary>
    /// Added in Awake as a second collider. It covers the cell footprint in the lobby, widens to 10
    /// by 10 while selected, and is shrunk to zero in other scenes.
    /// </summary>
    private BoxCollider touchBoxCollider = null;

    /// <summary>
    /// Created by UpdateUserState when the user state becomes BATTLE and destroyed when it leaves
    /// BATTLE.
    /// </summary>
    private ObjectSurroundPositions objectSurroundPositions = null;
    private bool canAttack        = false;
    /// <summary>
    /// Copied from the building table in Init. IsTargetable returns it, so a false value makes
    /// OnHit ignore every hit.
    /// </summary>
    private bool canDestroy       = false;
    /// <summary>
    /// Taken from the level table in milliseconds; OnHit multiplies it by 0.001, so 5000 gives a 5
    /// second revive. Above zero, a building at zero HP faints and revives instead of being
    /// destroyed.
    /// </summary>
    private int cooldown          = 0;
    /// <summary>
    /// A category of 0 takes the townhall path in SetState's destroy case: all units stop,
    /// DestroyTownhall is reported and the camera shake is larger.
    /// </summary>
    private int category          = 0;
    /// <summary>
    /// Added to the "hud" child in Awake when unset. OnEnable shows it only in the lobby scene, and
    /// ComputeRenderQ gives it users_bldg_idx.
    /// </summary>
    [HideInInspector] public GoldLime_Direction resDirection;



    /// <summary>
    /// Default shake used by PlayShake() and OnShoot. When shakeTime is left at zero, Awake
    /// replaces all three values with 0.2, 0.05 and 50.
    /// </summary>
    [HeaderAttribute("------------ 공격 건물의 공격시 쉐이크  데이터 수치임 ---------------")]
    [HeaderAttribute("[ 타임 ]")]
    [Range(0,2)]
    public float shakeTime;
    [HeaderAttribute("[ 움직임 폭 ]")]
    [Range(0,5)]
    public float shakeAmount;
    [HeaderAttribute("[ 스피드 ]")]
    [Range(10,100)]
    public float shakeSpeed;

    /// <summary>
    /// These are the values the running Shake coroutine reads each frame. PlayShake overwrites them
    /// before every start, so a new shake also changes the values an already running shake reads.
    /// </summary>
    private float    playShakeTime;
    private float    playShakeAmount;
    private float    playShakeSpeed;
    /// <summary>
    /// Captured at the end of Init. Every Shake ends by snapping the view back to this position.
    /// </summary>
    private Vector3  shakeObjectOrgPos;
    public  Transform trs { get; set; }

    /// <summary>
    /// Negative assignments are clamped to zero, so extra decrements stay at 0. OnDestroy resets
    /// the count.
    /// </summary>
    public int attakerCount
    {
        get => _attackercount;
        set
        {
            _attackercount = (value >= 0) ? value : 0;
        }
    }

    /// <summary>
    /// The child named "CustomEffect", hidden in Awake and toggled by SetCustomEffect.
    /// </summary>
    private GameObject customEffect  = null;
    private int        _attackercount = 0;

    public AttributeBase Attribute
    {
        get { return Attr; }
    }

    /// <summary>
    /// Condition information is served by the defence controller, not by this component.
    /// </summary>
    public IConditionInfomation conditionInfo
    {
        get { return DefenceController; }
    }

    private DefenceController _defenceController = null;
    /// <summary>
    /// Lazy getter. It reuses an existing DefenceController component; otherwise it adds one and
    /// registers the new one with DefenceManager.
    /// </summary>
    public DefenceController DefenceController
    {
        get
        {
            if (_defenceController == null)
            {
                _defenceController = GetComponent<DefenceController>();

                if (_defenceController == null)
                {
                    _defenceController = gameObject.AddComponent<DefenceController>();
                    DefenceManager.Instance.AddController(_defenceController);
                }
            }
            return _defenceController;
        }
    }

    /// <summary>
    /// Both condition dictionaries live on the defence controller; the setters write straight
    /// through to it.
    /// </summary>
    public Dictionary<Global.BulletCondition_Type, BulletConditionBase> DicBulletCondition
    {
        get { return DefenceController.DicBulletCondition; }
        set { DefenceController.DicBulletCondition = value; }
    }

    public Dictionary<Global.SkillCondition_BuffType, SkillConditionBase> DicSkillCondition
    {
        get { return DefenceController.DicSkillCondition; }
        set { DefenceController.DicSkillCondition = value; }
    }

    public bool IsAction
    {
        get { return DefenceController.IsAction; }
        set { DefenceController.IsAction = value; }
    }

    /// <summary>
    /// Passed into the destroy report that OnHit records in PVP and revenge battles.
    /// </summary>
    public string uIdx { get; set; }

    public IUnitTargetInfomation UnitTargetInfo { get { return this; } }

    /// <summary>
    /// base.Awake runs first. objectView is created here, before SetTag and before any later use in
    /// Init, SetState or the shake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // A zero shakeTime is treated as "not set in the inspector", and amount and speed are
        // overwritten along with it.
        if(shakeTime == 0.0f)
        {
            shakeTime = 0.2f;
            shakeAmount = 0.05f;
            shakeSpeed = 50;
        }
        
        playShakeTime   = shakeTime;
        playShakeAmount = shakeAmount;
        playShakeSpeed  = shakeSpeed;

        // Runs before the AddComponent on the next line, so boxCollider is the required collider,
        // not the touch one.
        boxCollider = GetComponent<BoxCollider>();
        touchBoxCollider = gameObject.AddComponent<BoxCollider>();
        objectSurroundPositions = GetComponent<ObjectSurroundPositions>();
        objectView = new ObjectView(transform);

        // The direction component is only added when none is assigned and a child named "hud"
        // exists.
        if(resDirection == null && transform.FindChild("hud"))
        {
            resDirection = transform.FindChild("hud").gameObject.AddComponent<GoldLime_Direction>();
        }

        trs = transform;
        tag = "Building";

        objectView.SetTag(tag);

		// The custom effect starts hidden until SetCustomEffect turns it on.
		if(trs.FindChild("CustomEffect") != null)
        {
            customEffect = trs.FindChild("CustomEffect").gameObject;
            customEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Adds a kinematic, gravity-free Rigidbody when none exists, so physics never moves the
    /// building.
    /// </summary>
    private void Start()
    {
        if(GetComponent<Rigidbody>() == null)
        {
            Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();

            rigidbody.useGravity   = false;
            rigidbody.isKinematic  = true;
        }
    }

    /// <summary>
    /// Resets any drag-skill tint to white each time the object is enabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        DragSkill_OutBounds();
        if (resDirection != null)
        {
            resDirection.gameObject.SetActive(GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY);
        }
    }

    /// <summary>
    /// Half the world-space x extent: a collider 3 units wide returns 1.5. Returns 0 when there is
    /// no collider.
    /// </summary>
    public float GetBoxColliderLength()
    {
        if(boxCollider != null)
        {
            return boxCollider.bounds.size.x * 0.5f;
        }
        return 0.0f;
    }

    /// <summary>
    /// Sets the x/z footprint, keeps the height, and lifts the center to half the height so the box
    /// bottom sits at local y 0. A height of 2 gives center y 1.
    /// </summary>
    protected void SetBoxCollider(int sizeX, int sizeZ)
    {
        if(boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        boxCollider.size   = VVector3.GetVec3(sizeX, boxCollider.size.y, sizeZ);
        boxCollider.center = VVector3.GetVec3(0, boxCollider.size.y / 2.0f, 0);
    }

    public void Init(ref TableBuilding.Data dataBuilding, ref TableBuildingLevel.Data dataBuildingLevel, int user_bldg_idx, ref UserDataManager.Target_Bldg targetBldg)
    {
        // The table size divided by 100 gives the cell span, so 300 gives 3. The linear position
        // splits into x = Pos % CellSizeX and z = Pos / CellSizeX: with CellSizeX 40, Pos 85 gives
        // x 5, z 2. This is the inverse of what RequestPosition sends.
        InitBase(dataBuilding.size / 100, dataBuilding.size / 100, targetBldg.Pos % CellManager.Instance.CellSizeX, targetBldg.Pos / CellManager.Instance.CellSizeX, dataBuilding.walkable_yn);
        boxCollider.center      = VVector3.GetVec3(0, 0.5f, 0);
        touchBoxCollider.center = VVector3.GetVec3(0, -0.4f, 0);
        touchBoxCollider.size   = VVector3.GetVec3(CellSizeX, boxCollider.size.y, CellSizeZ);

        // In the lobby the body collider covers the full footprint, and a zero size becomes a unit
        // cube.
        if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            if (CellSizeX == 0)
            {
                boxCollider.size = Vector3.one;
            }
            else
            {
                boxCollider.size = VVector3.GetVec3(CellSizeX, boxCollider.size.y, CellSizeZ);
            }
        }
        else
        {
            // In other scenes a zero size gets no extent and is moved 10 units down. Size 1 keeps
            // the full cell. Larger buildings lose one cell per axis, so 3 by 3 becomes 2 by 2.
            // The touch collider is zeroed.
            if (CellSizeX == 0)
            {
                boxCollider.size = Vector3.zero;
                boxCollider.center = VVector3.GetVec3(0.0f, -10.0f, 0.0f);
            }
            else if (CellSizeX == 1)
            {
                boxCollider.size = VVector3.GetVec3(CellSizeX, boxCollider.size.y, CellSizeZ);
            }
            else
            {
                boxCollider.size = VVector3.GetVec3(CellSizeX, boxCollider.size.y, CellSizeZ) - VVector3.GetVec3(1.0f, 0.0f, 1.0f);
            }

            touchBoxCollider.size = Vector3.zero;
        }

        this.users_bldg_idx = user_bldg_idx;
        this.bldg_idx       = dataBuilding.idx;
        this.bldg_type      = dataBuilding.bldg_type;
        this.bldg_name      = dataBuilding.name;
        this.level          = targetBldg.Bldg_Level;
        this.state          = targetBldg.Status;
        this.canDestroy     = dataBuilding.canDestroy;

        // Scale is reset to one before multiplying, so calling Init again does not compound the
        // stored scale; orgScale keeps the result.
        this.transform.localScale = Vector3.one;
        this.orgScale     = this.transform.localScale = this.transform.localScale * targetBldg.Scale;
        category          = dataBuilding.category;
        cooldown          = dataBuildingLevel.cooldown;
        // HP and HP_MAX both start at the level's hp. Attack values are neutralised so buildings
        // without an attack type keep them.
        Attr.HP.Init(dataBuildingLevel.hp);
        Attr.HP_MAX.Init(dataBuildingLevel.hp);
        Attr.REDUCE_DAMAGE.Init(0);
        Attr.ATT.Init(0);
        Attr.ATT_SPEED.Init(1);
        Attr.ATT_DISTANCE.Init(0.0f);

        // Combat attributes are only filled for buildings whose table row has a non-zero
        // attack_type.
        if (dataBuilding.attack_type != 0)
        {
            Attr.level                          = targetBldg.Bldg_Level;                   // 레벨
            Attr.module_search_type             = dataBuilding.module_search_type;         // 서치 타입
            Attr.module_attack_type             = dataBuilding.module_attack_type;         // 공격모듈 타입
            Attr.attack_type                    = dataBuilding.attack_type;                // 공격타입
            Attr.target_type                    = dataBuilding.attack_target_type;         // 타겟 조건
            Attr.category                       = dataBuilding.category;                   // 0:주방무기 1:공성무기 2:트랩
            Attr.resourceKeep                   = dataBuildingLevel.resource_keep;         // 골드보관소(골드)
            Attr.bulletIdx                      = dataBuildingLevel.bullet_idx;            // 총알
            Attr.buffIdx                        = dataBuildingLevel.buff_idx;              // 버프

            Attr.attackRadius                   = dataBuildingLevel.attack_damage_range;   // 공격 범위
            Attr.attackRandomRadius             = dataBuildingLevel.attack_random_radius;  // 공격 위치 랜덤 범위
            Attr.reloadDelay                    = dataBuildingLevel.attack_speed;          // 공격 딜레이
            Attr.shootDelay                     = dataBuildingLevel.bullet_delay;          // 총알 발사 딜레이
            Attr.shootCount                     = dataBuildingLevel.bullet_cnt;            // 총알 발사 개수
            Attr.ATT_DISTANCE.Init(dataBuildingLevel.attack_distance         );
            Attr.attackDistanceNon              = dataBuildingLevel.attack_distance_non;   // 최소 공격 거리
            Attr.ATT.Init(dataBuildingLevel.damage);                                       // 공격력
            Attr.trapReactionType               = (Global.DEF_TRAP_REACTION_TYPE)dataBuildingLevel.trap_reaction_type;
            Attr.trapDamageType                 = (Global.DEF_TRAP_DAMAGE_TYPE)dataBuildingLevel.trap_damage_type;
            Attr.trapDelay                      = dataBuildingLevel.trap_delay;

            // Barracks data is keyed by the same linear position. Recall time is the recall cost
            // halved and rounded up, so a cost of 5 gives 3. If the unit row is missing, the cost
            // keeps whatever Attr already held.
            if (UserDataManager.Instance.targetBarracks.ContainsKey(targetBldg.Pos))
            {
                Attr.summonMana = dataBuildingLevel.resource_output; // 조건 맞을경우 유닛 생산

                UserDataManager.Target_Barrack targetBarrack = UserDataManager.Instance.targetBarracks[targetBldg.Pos];
                Attr.targetUnitIdx  = targetBarrack.UnitIndex;
                Attr.targetUnitLevel= targetBarrack.UnitLevel;

                // AttrIdx is read as three entries: index, value 1 and value 2.
                if (targetBarrack.AttrIdx != null)
                {
                    Attr.attrIdx    = (int)targetBarrack.AttrIdx[0];
                    Attr.attrValue1 = (int)targetBarrack.AttrIdx[1];
                    Attr.attrValue2 = (int)targetBarrack.AttrIdx[2];
                }


                TableUnit.Data dataUnit = TableManager.Instance.Get<TableUnit>().GetData(targetBarrack.UnitIndex);
                if (dataUnit != null)
                {
                    Attr.targetUnitRecallCost = dataUnit.recall_cost;
                }
                Attr.targetUnitRecallTime = Mathf.CeilToInt(Attr.targetUnitRecallCost / 2.0f);
            }
            else
            {
                Attr.summonMana           = 0; // 조건 맞을경우 유닛 생산
                Attr.targetUnitIdx        = 0;
                Attr.targetUnitLevel      = 0;
                Attr.targetUnitRecallCost = 0;
                Attr.targetUnitRecallTime = 0;
            }

            // conditionIdx is only written when the bullet row exists.
            if (dataBuildingLevel.bullet_idx > 0)
            {
                TableBullet sTableBullet = TableManager.Instance.Get<TableBullet>();
                TableBullet.Data sDataBullet = sTableBullet.GetData(dataBuildingLevel.bullet_idx);
                if(sDataBullet != null)
                {
                    Attr.conditionIdx = sDataBullet.condition_idx;
                }
            }
        }

        // Attr must be completely filled before the controller is initialised with it.
        DefenceController.Init(tr, Attr);
        DefenceManager.Instance.AddController(DefenceController);

        objectView.SetUpgradeFlag(false);

        // isInit is true, so the guide end check in SetState is skipped during setup.
        SetState(state, true);

        shakeObjectOrgPos = objectView.BaseLocalPosition;
        ComputeRenderQ(false);
    }

    /// <summary>
    /// Minimal setup for a preview viewer. It sets id, level and state only; colliders and Attr are
    /// untouched, and the guide check runs.
    /// </summary>
    public void InitUI3DViewer(Global.DEF_BLDG_STATUS state, int bldg_idx, int level)
    {
        this.bldg_idx = bldg_idx;
        this.level = level;
        SetState(state, false);
    }

    /// <summary>
    /// Offensive buildings target the Defensive layer and use the player's own index as keyIdx. Any
    /// other layer targets Offensive and uses the opponent's id, or "npc" when there is no target.
    /// SetState later casts keyIdx to string.
    /// </summary>
    public void SetLayer(string layer)
    {
        this.gameObject.layer = LayerMask.NameToLayer(layer);
        GlobalFunction.RecursiveSetLayer(trs, this.gameObject.layer);

        if (layer.Equals("Offensive"))
        {
            TargetLayer = LayerMask.NameToLayer("Defensive");
            keyIdx = UserDataManager.Instance.User_IDX;
        }
        else
        {
            TargetLayer = LayerMask.NameToLayer("Offensive");

            if (UserDataManager.Instance.target != null)
            {
                keyIdx = UserDataManager.Instance.target.Target_IDX;
            }
            else
            {
                keyIdx = "npc";
            }
        }

        if (DefenceController != null)
        {
            // The range trigger objects get the "Range" layer instead of the building's layer.
            if (DefenceController.inbound != null) DefenceController.inbound.gameObject.layer = LayerMask.NameToLayer("Range");
            if (DefenceController.outbound != null) DefenceController.outbound.gameObject.layer = LayerMask.NameToLayer("Range");
        }
    }

    /// <summary>
    /// Refreshes the direction component's index before sorting the view by SortLayer.
    /// </summary>
    public override void ComputeRenderQ(bool forceTop = false)
    {
        if (resDirection != null)
        {
            resDirection.Idx = users_bldg_idx;
        }

        objectView.ComputeRenderQ(SortLayer(), forceTop);
    }

    /// <summary>
    /// Nothing happens while selection is disabled or ObjectManager has building selection locked.
    /// </summary>
    public override void OnSelect(bool isSelect)
    {
        if (!this.canSelect)
        {
            return;
        }

        if (ObjectManager.Instance.IsRockSelectBuilding)
        {
            return;
        }

        if (DefenceController != null)
        {
            if (isSelect)
            {
                // On select, a DefenceRange prefab is parented at the building origin and given a
                // 32-segment mesh between the inbound and outbound radii. Deselect destroys every
                // DefenceRange child, inactive ones included.
                GameObject sGameObject = ResourceLoader.GetInstance(ResourceLoader.DATA.PREFAB, "DefenceRange");
                DefenceRange sDefenceRange = sGameObject.GetComponent<DefenceRange>();
                sGameObject.transform.parent = this.transform;
                sGameObject.transform.localPosition = Vector3.zero;
                sGameObject.transform.localRotation = Quaternion.identity;
                sGameObject.transform.localScale = Vector3.one;

                sDefenceRange.GenerateMesh(32, DefenceController.GetInboundRadius(), DefenceController.GetOutboundRadius());
            }
            else
            {
                DefenceRange[] sDefenceRangeArray = this.transform.GetComponentsInChildren<DefenceRange>(true);
                foreach (DefenceRange sDefenceRange in sDefenceRangeArray)
                {
                    GameObject.Destroy(sDefenceRange.gameObject);
                }
            }
        }

        // While a lobby building is selected, the touch collider grows to 10 by 10 at height 1 so
        // drags are easier to catch. Deselect restores the footprint at 0.4.
        if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            if (isSelect)
            {
                touchBoxCollider.size = VVector3.GetVec3(10, boxCollider.size.y, 10);
                touchBoxCollider.center = VVector3.GetVec3(0, 1f, 0);
            }
            else
            {
                touchBoxCollider.size = VVector3.GetVec3(CellSizeX, boxCollider.size.y, CellSizeZ);
                touchBoxCollider.center = VVector3.GetVec3(0, 0.4f, 0);
            }
        }

        if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
            if (uiHUD != null)
            {
                if (UserDataManager.Instance.users_bldgs.ContainsKey(users_bldg_idx))
                {
                    // For the two building ids checked here, with UILobby.isBuildName on, the name
                    // stays shown and only the last flag follows deselection. All other buildings
                    // pass isSelect and its negation.
                    if (UserDataManager.Instance.users_bldgs[users_bldg_idx].Bldg_IDX == 1000 ||
                        UserDataManager.Instance.users_bldgs[users_bldg_idx].Bldg_IDX == 1005)
                    {
                        if (UIManager.Instance.Get<UILobby>().isBuildName)
                        {
                            if (isSelect)
                            {
                                uiHUD.ShowLobbyBuildingName(users_bldg_idx, true, false);
                            }
                            else
                            {
                                uiHUD.ShowLobbyBuildingName(users_bldg_idx, true, true);
                            }
                        }
                        else
                        {
                            uiHUD.ShowLobbyBuildingName(users_bldg_idx, isSelect, !isSelect);
                        }
                    }
                    else
                    {
                        uiHUD.ShowLobbyBuildingName(users_bldg_idx, isSelect, !isSelect);
                    }
                }

                // The arrow group follows this transform only while the building is selected.
                uiHUD.SetArrowGroup(isSelect ? this.trs : null);
            }

            SetSelectAnim(isSelect);

            UILobby uiLobby = UIManager.Instance.Get<UILobby>();
            if (uiLobby != null)
            {
                if (isSelect)
                {
                    uiLobby.SetSelectBuilding(users_bldg_idx, this);

                }
                else
                {
                    uiLobby.SetSelectBuilding(-99, null);
                }
            }
        }
        else if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE_SEARCH ||
                 GameMain.Instance.CurrentScene == GameMain.SCENE.RECON ||
                 GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE_REVENGE ||
                 GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE_CLAN_RECON ||
                 GameMain.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_RECON)
        {
            // Recon-type scenes show the recon info panel for this building's id and level
            // instead.
            UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
            if (uiHUD != null)
            {
                uiHUD.ShowReconBuildingInfo(this.tr, this.bldg_idx, this.level, isSelect);
            }
        }
        else if (GameMain.Instance.CurrentScene == GameMain.SCENE.OTHER_USER)
        {
            if (MiniGameManager.Instance.enabled)
            {
                UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
                UIHUDOtherLobby uiOtherLobby = uiHUD.GetOtherLobby(users_bldg_idx);
                if (uiOtherLobby != null)
                {
                    uiOtherLobby.OnRelease();
                }
            }
            return;
        }

        // On deselect, the lobby selection is cleared whenever the lobby UI is active.
        if (!isSelect && UIManager.Instance.Get<UILobby>().IsActivate)
        {
            UIManager.Instance.Get<UILobby>().SetSelectBuilding(-99, null);
        }

        base.OnSelect(isSelect);
    }

    private void SetSelectAnim(bool flag)
    {
        objectView.SetSelectAnim(flag);
    }
    public override void SetDragAnim(bool flag)
    {
        objectView.SetDragAnim(flag);
    }

    /// <summary>
    /// Presses are forwarded only to the mini-game HUD, and only while the mini game is enabled.
    /// </summary>
    protected override void OnPress(bool isPress)
    {
        if (!this.canSelect)
        {
            return;
        }

        if (MiniGameManager.Instance.enabled)
        {
            UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
            UIHUDOtherLobby uiOtherLobby = uiHUD.GetOtherLobby(users_bldg_idx);
            if (uiOtherLobby != null)
            {
                uiOtherLobby.OnPress(true);
            }
        }
    }

    /// <summary>
    /// The base class handles the grid move first; then the new cell is sent to the server.
    /// </summary>
    protected override void Moved(int lastPosX, int lastPosZ, int newPosX, int newPosZ)
    {
        base.Moved(lastPosX, lastPosZ, newPosX, newPosZ);
        RequestPosition();
    }

    #region REQUEST
    private void RequestPosition()
    {
        Dictionary<string, object> send = new Dictionary<string, object>();
        send.Add("u_idx", UserDataManager.Instance.User_IDX);
        send.Add("user_token", UserDataManager.Instance.users.User_Token);
        send.Add("users_bldg_idx", users_bldg_idx);
        // Linear cell index z * CellSizeX + x: with CellSizeX 40, x 5, z 2 it sends 85, matching
        // what Init decodes.
        send.Add("pos", CellManager.Instance.CellSizeX * cellPosZ + cellPosX);

        RequestHandler.Instance.Request("/bldg/position", send, OnResponsePosition);
    }

    /// <summary>
    /// On success the stored data is updated and the render order recomputed, because the position
    /// affects sorting.
    /// </summary>
    private void OnResponsePosition(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            ComputeRenderQ(false);
        }
    }
    #endregion

    /// <summary>
    /// Stores the status, updates the view, then applies per-status colliders and controller state.
    /// UPGRADE leaves the controller unchanged.
    /// </summary>
    public void SetState(Global.DEF_BLDG_STATUS changeState, bool isInit = false)
    {
        this.state = changeState;
        objectView.SetState(changeState);

        switch (changeState)
        {
            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE:
                {
                    if (DefenceController != null)
                    {
                        // The controller joins battle only when DefenceManager is already in
                        // battle; otherwise it idles in the lobby.
                        if (DefenceManager.Instance.state == DEFENCE_STATE.BATTLE)
                        {
                            DefenceController.state = DEFENCE_STATE.BATTLE;
                        }
                        else
                        {
                            DefenceController.state = DEFENCE_STATE.LOBBY_IDLE;
                        }
                    }

                    boxCollider.enabled = true;
                    touchBoxCollider.enabled = true;
                }
                break;

            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT:
                {
                    if (DefenceController != null)
                    {
                        DefenceController.state = DEFENCE_STATE.LOBBY_IDLE;
                    }

                    boxCollider.enabled = true;
                    touchBoxCollider.enabled = true;
                }
                break;

            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE:
                {
                    boxCollider.enabled = true;
                    touchBoxCollider.enabled = true;
                }
                break;

            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY:
                {
                    if (DefenceController != null)
                    {
                        DefenceController.state = DEFENCE_STATE.DESTROY;
                    }

                    // The building is removed from the commander's list under keyIdx, which
                    // SetLayer set.
                    CommanderManager.instance.Remove_Building((string)keyIdx, this);
                    boxCollider.enabled = false;
                    touchBoxCollider.enabled = false;

                    IBattleController battleController = GameMain.Instance.GetBattleController();

                    // Category 0 stops all units and reports a townhall loss. Other buildings
                    // report their table id.
                    if (category == 0)
                    {
                        UnitManager.Instance.StopAll();
                        if (battleController != null)
                        {
                            battleController.DestroyTownhall((int)keyLayer, (string)keyIdx);
                        }
                    }
                    else
                    {
                        if (battleController != null)
                        {
                            battleController.DestroyBuilding((int)keyLayer, bldg_idx);

                        }
                    }

                    //bdg destroy effect
                    SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);

                    if (category == 0)
                    {
                        CameraMove.Instance.OnShake(VVector3.GetVec3(0.6f, 0.7f, 0.0f));
                    }
                    else
                    {
                        CameraMove.Instance.OnShake(VVector3.GetVec3(0.3f, 0.2f, 0.0f));
                    }
                }
                break;

            // Faint drops the current target, shows the stun effect and disables both colliders.
            // It also sends OnDie, so destroy effects play, but the building is not removed.
            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_FAINT:
                {
                    if (DefenceController != null)
                    {
                        DefenceController.ForceTarget(null);
                    }

                    if (stateEffect != null)
                    {
                        stateEffect.OnStun(true);
                    }
                    boxCollider.enabled = false;
                    touchBoxCollider.enabled = false;

                    //bdg destroy effect
                    SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);

                    CameraMove.Instance.OnShake(VVector3.GetVec3(0.3f, 0.2f, 0.0f));
                }
                break;

            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY_TOWNHALL:
                {
                    boxCollider.enabled = false;
                    touchBoxCollider.enabled = false;
                    BattleManager.Instance.IsTownHallDestroy = true;
                }
                break;

            case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_BUILD_CONSTRUCT:
                {
                    boxCollider.enabled = false;
                    touchBoxCollider.enabled = false;

                    // A building being placed is deselected. OnSelect still respects canSelect.
                    OnSelect(false);
                }
                break;
        }

        // The tutorial is notified on every change. The guide end check is skipped only during
        // Init.
        UITutorialManager.ChangeBLDGState(this);

        if(isInit == false)
        {
            GuideManager.Instance.EndCheck();
        }
    }

    /// <summary>
    /// A non-null target plays attack state 0 on this building's own state effect, then the
    /// building shakes with the inspector values.
    /// </summary>
    private void OnShoot(Transform target)
    {
        //target shake
        if (target != null)
        {
            stateEffect.OnAttackState(0);
        }

        //me shake
        PlayShake(shakeTime, shakeAmount, shakeSpeed);

    }

    /// <summary>
    /// Works only in the lobby. Returns true when this building's HUD lobby widget reports a
    /// successful gather click.
    /// </summary>
    public bool OnGather()
    {
        if(GameMain.Instance.CurrentScene != GameMain.SCENE.LOBBY)
        {
            return false;
        }

        bool flag = false;

        UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
        if (uiHUD != null)
        {
            UIHUDLobby uiLobby = uiHUD.GetLobby(users_bldg_idx);
            if (uiLobby != null)
            {
                uiLobby.Set_Target(base.transform);

                if (uiLobby.OnClickGather() == true)
                {
                    flag = true;
                }
            }
        }
        return flag;
    }

    #region REQUEST
    /// <summary>
    /// Posts a gather request. The response refreshes user data, upgrade flags, guide and quests.
    /// </summary>
    private void RequestGather()
    {
        Dictionary<string, object> send = new Dictionary<string, object>();
        send.Add("u_idx",           UserDataManager.Instance.User_IDX);
        send.Add("user_token",      UserDataManager.Instance.users.User_Token);
        send.Add("users_bldg_idx",  users_bldg_idx);

        RequestHandler.Instance.Request("/bldg/gather", send, OnResponseGather);
    }

    private void OnResponseGather(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
            UIHUDLobby uiLobby = uiHUD.GetLobby(users_bldg_idx);
            if (uiLobby != null)
            {
                uiLobby.Set_Target(base.transform);
            }
            UserDataManager.Instance.UpdateData(jsonData);
            ObjectManager.Instance.ShowUpgradeFlag(true);
            GuideManager.Instance.GatherEnd(bldg_idx);
			QuestManager.Instance.Request_QuestCompleteCheck();
        }
    }

    private void RequestComplete(bool cash_yn)
    {
        Dictionary<string, object> send = new Dictionary<string, object>();
        send.Add("u_idx",           UserDataManager.Instance.User_IDX);
        send.Add("user_token",      UserDataManager.Instance.users.User_Token);
        send.Add("users_bldg_idx",  users_bldg_idx);
        // The server expects the cash flag as the strings "Y" or "N".
        send.Add("cash_yn", (cash_yn == false) ? "N" : "Y");

        RequestHandler.Instance.Request("/bldg/complete", send, OnResponseComplete);
    }

    /// <summary>
    /// Data is updated before the level is read for the achievement, so it uses the level from the
    /// response.
    /// </summary>
    private void OnResponseComplete(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            ObjectManager.Instance.ShowUpgradeFlag(true);

            TableBuilding.Data dataBuilding = TableManager.Instance.Get<TableBuilding>().GetData(bldg_idx);
            if(dataBuilding.category == 0)
            {
                UI_Lobby.LobbyPopup.UILobbyPopupManager.Instance.AddCompleteList(users_bldg_idx);
                UI_Lobby.LobbyPopup.UILobbyPopupManager.Instance.CheckStart();
                AchievementManager.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.TOWN_HALL_UPGRADE, UserDataManager.Instance.users_bldgs[users_bldg_idx].Bldg_Level);
            }

            StartCoroutine(Particle_BuildDone());
        }
    }

    #endregion

    /// <summary>
    /// Loads the effect prefab on every call and parents it at the building's origin.
    /// </summary>
    public void SetParticle_BuildDone()
    {
        ParticleSystem psPrefab = Resources.Load<ParticleSystem>("Effect/FX_BuildDone");
        ParticleSystem psSprite = GameObject.Instantiate(psPrefab, Vector3.zero, psPrefab.transform.rotation) as ParticleSystem;
        psSprite.transform.parent = this.transform;
        psSprite.transform.localPosition = Vector3.zero;
        psSprite.Play();
    }

    /// <summary>
    /// Waits one frame after spawning the effect before asking for the quest check.
    /// </summary>
    private IEnumerator Particle_BuildDone()
    {
        SetParticle_BuildDone();
        yield return null;
		QuestManager.Instance.Request_QuestCompleteCheck();
    }

    #region EVENTS

    /// <summary>
    /// Ignored when frozen or indestructible, in god mode, or already at zero HP, so a destroyed
    /// building is not destroyed twice.
    /// </summary>
    public override void OnHit(int damage, Transform trBoomPos = null, bool isMultiBoom = false,bool isForce=false)
    {
        if (IsTargetable() == false)
        {
            return;
        }

        if (godMode)
        {
            return;
        }

        if(Attr.HP.NowValue <= 0)
        {
            return;
        }

        // The damage is written into REDUCE_DAMAGE and read back, so any adjustment that attribute
        // makes on assignment becomes the damage applied.
        Attr.REDUCE_DAMAGE.NowValue = damage;
        damage = Attr.REDUCE_DAMAGE.NowValue;

        Attr.HP.NowValue -= damage;

        IBattleController battleController = GameMain.Instance.GetBattleController();

        UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
        if (uiHUD != null)
        {
            uiHUD.SetHpBuilding(tr, Attr.HP.NowValue, Attr.HP_MAX.NowValue, !isForce);
        }

        //EFFECT : HIT
        if(!isForce) 
        {
            stateEffect.OnHitBuilding(damage);
            // The HP ratio picks the effect: above 0.7 stops it, above 0.3 plays the 70% effect,
            // above 0 plays the 30% effect. For 40 of 100, 0.4 gives OnHP70Per.
            float sHP_Per = (((int)Attr.HP.NowValue) / ((float)((int)Attr.HP_MAX.NowValue)));
            if (sHP_Per > 0.7f)
            {
                stateEffect.StopHPEffect();
            }
            else if (sHP_Per > 0.3f)
            {
                stateEffect.OnHP70Per();
            }
            else if (sHP_Per > 0.0f)
            {
                stateEffect.OnHP30Per();
            }
            
            PlayShake(0.1f, 0.05f, 50f);
            DamageHUD.instance.call_HUDLabel(DamageHUD.HUDTYPE.ENEMY_SUFFER, damage, tr);
            

            if (battleController != null) battleController.AddScore(damage);
        }

        // A building with a cooldown faints and revives after it. Otherwise PVP and revenge
        // battles record a destroy report whose cost is the cell span (3 for a 3-wide building).
        // Replays skip the destroy state.
        if (Attr.HP.NowValue <= 0)
        {
            if (cooldown > 0)
            {
                SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_FAINT);
                StartCoroutine(Revive(cooldown * 0.001f));
            }
            else
            {
                if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVP || BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.REVENGE)
                {
                    BattleModule_Timer timer = CommanderManager.instance.BattleTimer;

                    UnitorBuild_Destroy report = new UnitorBuild_Destroy(timer.GetFlowTime, gameObject.name, (byte)gameObject.layer, this.uIdx, (Global.BldgType)Get_Category());
                    report.idx = bldg_idx;
                    report.cost = (byte)(this.cellSizeX * 1.0f);

                    CommanderManager.instance.recordManager.Add_UnitorBuildDestroy(report);
                    UnitManager.Instance.rMemo.Add_Destroy(report.cost);
                    report.rCost = UnitManager.Instance.rMemo.Get_Remain();
                }
                if (GameMain.Instance.CurrentScene != GameMain.SCENE.RECORD_PLAY)
                {
                    SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY);
                }
            }

            // Marks the footprint walkable for both faint and destroy; Revive marks it unwalkable
            // again.
            PathNodeManager.Instance.UpdateWalkableAreaAroundObject(this,
                cellPosX, cellPosZ, cellSizeX, cellSizeZ, true);

            // Unforced kills charge MP by the cell span, except in the defence battle scene.
            if (!isForce)
            {
                if(battleController != null)
                {
                    if(GameMain.Instance.CurrentScene != GameMain.SCENE.BATTLE_DEFENCE)
                    {
                        battleController.ChargeMPFromBuilding(base.transform, (int)(this.cellSizeX * 1.0f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops cached references and empties the condition dictionaries.
    /// </summary>
    public void Release()
    {
        boxCollider = null;
        touchBoxCollider = null;
        objectSurroundPositions = null;
        trs = null;
        resDirection = null;
        customEffect = null;
        _defenceController = null;
        if(DicBulletCondition != null) DicBulletCondition.Clear();
        DicBulletCondition = null;
        if(DicSkillCondition != null) DicSkillCondition.Clear();
        DicSkillCondition = null;
        _trHeadEffectPos = null;
        _trBodyEffectPos = null;
    }

    /// <summary>
    /// Each frame until elapsed time reaches the cooldown, it feeds the HUD an HP lerp from 0 to
    /// max; for a 5 second cooldown at 2.5 seconds, that is half of max. Then it restores full HP,
    /// returns to IDLE and blocks the footprint again.
    /// </summary>
    public IEnumerator Revive(float cooldown)
    {
        UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
        float t = 0.0f;
        while (t < cooldown)
        {
            t += Time.deltaTime;
            if (uiHUD != null)
            {
                uiHUD.SetFaintCooldownBuilding(tr, (int)Mathf.Lerp(0, Attr.HP_MAX.NowValue, t / cooldown), Attr.HP_MAX.NowValue);
            }
            yield return YieldInsturctionCache.WaitForEndOfFrame;
        }

        if(stateEffect != null)
        {
            stateEffect.OnSpawnState(true);
        }

        Attr.HP.Init(Attr.HP_MAX.NowValue);
        SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE);

        PathNodeManager.Instance.UpdateWalkableAreaAroundObject(this,
            cellPosX, cellPosZ, cellSizeX, cellSizeZ, false);

        yield return null;
    }

    /// <summary>
    /// Dragging is allowed only in the lobby user state; selection in the lobby or recon states.
    /// </summary>
    public override void UpdateUserState()
    {
        if (GameMain.Instance.UserState == GameMain.USER_STATE.LOBBY)
        {
            canDrag = true;
        }
        else
        {
            canDrag = false;
        }

        if (GameMain.Instance.UserState == GameMain.USER_STATE.LOBBY || GameMain.Instance.UserState == GameMain.USER_STATE.RECON)
        {
            canSelect = true;
        }
        else
        {
            canSelect = false;
        }

        if (GameMain.Instance.UserState == GameMain.USER_STATE.BATTLE)
        {
            if (objectSurroundPositions == null)
            {
                objectSurroundPositions = gameObject.AddComponent<ObjectSurroundPositions>();
                objectSurroundPositions.SendMessage("CalculateSurroundPositions", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if (objectSurroundPositions != null)
            {
                GameObject.Destroy(objectSurroundPositions);
                objectSurroundPositions = null;
            }
        }

        // canSelect is enabled temporarily so OnSelect(false) passes its guard and clears any
        // selection, then the real value is restored.
        bool bckCanSelect = this.canSelect;
        this.canSelect = true;
        OnSelect(false);
        this.canSelect = bckCanSelect;
    }

    #endregion

    /// <summary>
    /// A freezing condition makes the building untargetable; otherwise canDestroy decides.
    /// </summary>
    public bool IsTargetable()
    {
        if(DicBulletCondition != null)
        {
            if(DicBulletCondition.ContainsKey(Global.BulletCondition_Type.FREEZING) == true)
            {
                return false;
            }
        }

        return canDestroy;
    }

    /// <summary>
    /// Outside the lobby, or without the HUD widget, it reports false.
    /// </summary>
    public bool IsShowGather()
    {
        if(GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
            if (uiHUD != null)
            {
                UIHUDLobby uiLobby = uiHUD.GetLobby(users_bldg_idx);
                if (uiLobby != null)
                {
                    uiLobby.Set_Target(base.transform);
                    return uiLobby.ShowGather;
                }
            }
        }
        return false;
    }

    public void SetUpgradeFlag(bool flag, ref TableBuildingLevel tableBuildingLevel)
    {
        objectView.SetUpgradeFlag(flag, ref tableBuildingLevel);
    }

    public void SetCustomEffect(bool flag)
    {
        if(customEffect != null)
        {
            customEffect.SetActive(flag);
        }
    }

    #region Shake

    /// <summary>
    /// Each frame it picks a random point within playShakeAmount of the current base position and
    /// lerps toward it by deltaTime times speed (0.016 * 50 = 0.8). Offsets accumulate until the
    /// loop ends and the position snaps back to shakeObjectOrgPos.
    /// </summary>
    private IEnumerator Shake()
    {
        float elaspedTime = 0.0f;

        while (elaspedTime < playShakeTime)
        {
            Vector3 randomPoint = objectView.BaseLocalPosition + Random.insideUnitSphere * playShakeAmount;
            randomPoint = VVector3.GetVec3(randomPoint.x, randomPoint.y, randomPoint.z);

            objectView.BaseLocalPosition = Vector3.Lerp(objectView.BaseLocalPosition, randomPoint, Time.deltaTime * playShakeSpeed);
            elaspedTime += Time.deltaTime;

            yield return null;
        }

        objectView.BaseLocalPosition = shakeObjectOrgPos;

        yield return null;
    }

    public override void PlayShake()
    {
        PlayShake(this.shakeTime, this.shakeAmount, this.shakeSpeed);
    }

    /// <summary>
    /// Each call starts a new coroutine. Overlapping shakes all read the same play* fields.
    /// </summary>
    public void PlayShake(float time, float amount, float speed)
    {
        playShakeTime = time;
        playShakeAmount = amount;
        playShakeSpeed = speed;

        StartCoroutine(Shake());
    }

    #endregion



    /// <summary>
    /// Drag-skill tint. OnEnable and DragSkill_OutBounds reset it to white.
    /// </summary>
    public override void DragSkill_InBounds(Color _color)
    {
        objectView.ChangeColor(_color);
    }
    public override void DragSkill_OutBounds()
    {
        objectView.ChangeColor(Color.white);
    }

    public void SetSpriteAnim(string animName)
    {
        objectView.SetSpriteAnim(animName);
    }

    /// <summary>
    /// Sets the level, then hands the view a format pattern. The view decides how the placeholder
    /// is filled.
    /// </summary>
    public void SetLevelMapEditor(int level)
    {
        this.level = level;
        objectView.ChangeSpriteAnim("idle_lv{0}");
    }

    public int Get_TargetHP() { return (int)Attr.HP.NowValue; }
    public int Get_Category() { return category; }
    /// <summary>
    /// Buildings report 0 for unit and move type, and the animation speed and pause calls do
    /// nothing.
    /// </summary>
    public byte Get_UnitType() { return 0; }
    public byte Get_MoveType() { return 0; }
    /// <summary>
    /// Stopping distance for units approaching this building. RAID_MAIN uses 7. RAID_SUB averages
    /// the half-extents: 4 by 6 gives (4+6)/4 = 2.5. Everything else, including no collider, uses
    /// 0.4.
    /// </summary>
    public float Get_EndReachedDistance()
    {
        if(boxCollider == null)
        {
            return 0.4f;
        }

        if (this.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_RAID_MAIN)
        {
            return 7.0f;
        }
        else if (this.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_RAID_SUB)
        {
            float sER;
            float sSizeX = boxCollider.bounds.size.x;
            float sSizeZ = boxCollider.bounds.size.z;
            sER = (sSizeX + sSizeZ) / 4.0f;

            return (sER);
        }
        return 0.4f;
    }
    public void SetMoveAnimationSpeed(float speed) { }
    public void AnimationPause(bool state) { }
    public int Get_Idx() { return bldg_idx; }

    private void OnDestroy()
    {
        _attackercount = 0;
    }

    #region IDrag_Hit
    private DragHit_Event hitEvent = null;
    /// <summary>
    /// Cached on first success. While no DragHit_Event exists, every call queries again.
    /// </summary>
    public DragHit_Event GetDragHit()
    {
        if (hitEvent == null)
        {
            hitEvent = GetComponent<DragHit_Event>();
        }
        return hitEvent;
    }
    #endregion


    private Transform _trHeadEffectPos = null;
    private Transform _trBodyEffectPos = null;

    /// <summary>
    /// Head and body effect anchors are found by recursive name search under trs and cached until
    /// Release clears them.
    /// </summary>
    public Transform trHeadEffectPos
    {
        get
        {
            if(_trHeadEffectPos == null)
            {
                _trHeadEffectPos = GlobalFunction.RecursiveFindChildTransform(trs, "head");
            }
            return _trHeadEffectPos;
        }
    }

    public Transform trBodyEffectPos
    {
        get
        {
            if(_trBodyEffectPos == null)
            {
                _trBodyEffectPos = GlobalFunction.RecursiveFindChildTransform(trs, "body");
            }
            return _trBodyEffectPos;
        }
    }

    /// <summary>
    /// Without a state effect, the condition effect scale falls back to 1.
    /// </summary>
    public float conditionEffectScale
    {
        get
        {
            if (stateEffect == null)
            {
                return 1.0f;
            }
            else
            {
                return stateEffect.conditinoEffectScale;
            }
        }
    }
}

/*
 * Runs the battle screen for PVE, PVP and REVENGE fights. Activate records the battle type and
 * builds a dictionary of thirteen battle modules, each initialised with that type, then enters the
 * CUTIN state. The PlayingState setter is the hub: it merges the assigned flag into the current
 * state, opens or closes modules for it, and picks the one module that receives screen taps.
 * Update works only while the PAUSE or PLAYING flag is set. Unit deaths, townhall destruction and
 * mana changes feed back into the state as GAME_OVER_LOSE or GAME_OVER_WIN, and Deactivate
 * releases every module and drops the shared references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

#region done
public class UIBattlePVEP_Manager : JalroRio.UIBase, IBattleController
{
    /// <summary>
    /// Static pointer to the active battle screen; Activate sets it and OnDisable sets it back to
    /// null.
    /// </summary>
    public static UIBattlePVEP_Manager instance;

    /// <summary>
    /// 팝업 열린 상태에서 터치 제어 될 모듈
    /// </summary>
    [SerializeField]
    public IBattle_Module eventTouchModule;
    /// <summary>
    /// Used as a set of flags: it is combined with |, &amp; and ~, so several states can hold at
    /// once.
    /// </summary>
    [SerializeField]
    public PlayingStateList _playingstate;
    public PlayingStateList PlayingState
    {
        get
        {
            return _playingstate;
        }
        set
        {
            // The current touch module is reset and dropped on every assignment, so only the
            // states below that assign eventTouchModule keep tap input; after PAUSE, for example,
            // no module receives taps.
            if (eventTouchModule != null)
            {
                eventTouchModule.Reset();
            }

            eventTouchModule = null;

            // NONE replaces the whole set, while any other value is ORed in, so earlier flags stay
            // until Remove_State clears them; PLAYING followed by SKILL_STANDBY gives
            // PLAYING|SKILL_STANDBY.
            if (value == PlayingStateList.NONE)
                _playingstate = value;
            else
                _playingstate |= value;

            // The switch looks only at the value just assigned, not at the combined set, so each
            // case runs once per assignment.
            switch (value)
            {
                case PlayingStateList.NONE:
                    {
                        _playingstate = PlayingStateList.NONE;
                    }
                    break;
                case PlayingStateList.CUTIN:
                    {
                        // Activate sets the panel alpha to 0, so the screen stays hidden until the
                        // cut-in state makes it visible.
                        GetComponent<UIPanel>().alpha = 1f;
                        dicMoudle[BattleModule_Type.CUTIN].Open();
                    }
                    break;
                case PlayingStateList.PASSIVEDINFO:
                    {
                        dicMoudle[BattleModule_Type.PASSIVEDINFO].Open();
                    }
                    break;
                case PlayingStateList.PLAYING:
                    {
                        // Entering PLAYING shows the HUD and opens the gameplay modules, and
                        // closes the skill-cancel and passive-info modules that earlier states
                        // left open.
                        UITutorialManager.EndLoadPage();

                        /// HUD 활성화
                        UIHUD uiHud = UIManager.Instance.Get<UIHUD>();
                        if (uiHud != null)
                        {
                            uiHud.SetActive(true);
                        }

                        dicMoudle[BattleModule_Type.AVATAR].Open();
                        dicMoudle[BattleModule_Type.MINION].Open();
                        dicMoudle[BattleModule_Type.BACKBUTTON].Open();
                        dicMoudle[BattleModule_Type.SUMMONGAUGE].Open();
                        dicMoudle[BattleModule_Type.MOVEUNIT].Open();
                        dicMoudle[BattleModule_Type.AVATARSKILL].Open();
                        dicMoudle[BattleModule_Type.TIMER].Open();

                        dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
                        dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();

                        // The stage guide is checked at most once per activation and only in PVE;
                        // showedPopupGuide is reset in Activate, Deactivate and OnDisable. When
                        // Check returns true, game time is frozen by setting timeScale to 0.
                        if (showedPopupGuide == false)
                        {
                            if (battleType == BattleType.PVE)
                            {
                                showedPopupGuide = true;
                                if (UIPopupGuideManager.Check(UIPopupGuide.EPopupGuide_Type.StageBattle, GlobalBase<BattleManager>.Instance.stageIdx) == true)
                                {
                                    Time.timeScale = 0f;
                                }
                            }
                        }
                    }
                    break;
                case PlayingStateList.AVATAR_STANDBY:
                    {
                        // Standby states send taps to the module that is choosing a target and
                        // reset the move-unit module.
                        eventTouchModule = dicMoudle[BattleModule_Type.AVATAR];
                        dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
                    }
                    break;
                case PlayingStateList.MINION_STANDBY:
                case PlayingStateList.MINIONMOVE_STANDBY:
                    {
                        eventTouchModule = dicMoudle[BattleModule_Type.MINION];
                        dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
                    }
                    break;
                case PlayingStateList.SKILL_STANDBY:
                    {
                        // Taps go to the avatar skill module while every gameplay panel except
                        // skill cancel is closed, including the avatar skill module's own.
                        eventTouchModule = dicMoudle[BattleModule_Type.AVATARSKILL];
                        dicMoudle[BattleModule_Type.SKILL_CANCEL].Open();
                        dicMoudle[BattleModule_Type.AVATAR].Closed();
                        dicMoudle[BattleModule_Type.MINION].Closed();
                        dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
                        dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
                        dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
                    }
                    break;
                case PlayingStateList.MOVEALL_STANDBY:
                    {
                        // While this flag is set, Update also ticks the move-unit module.
                        eventTouchModule = dicMoudle[BattleModule_Type.MOVEUNIT];
                        dicMoudle[BattleModule_Type.AVATAR].Reset();
                        dicMoudle[BattleModule_Type.MINION].Reset();
                    }
                    break;
                case PlayingStateList.PAUSE:
                    {
                        // While PAUSE is set, Update runs only the pause module and returns early.
                        dicMoudle[BattleModule_Type.PAUSE].Open();
                    }
                    break;
                case PlayingStateList.BACKBUTTON:
                    {
                        dicMoudle[BattleModule_Type.BACKBUTTON].Open();
                    }
                    break;
                case PlayingStateList.GAME_OVER_WIN:
                    {
                        // Win and lose cases match except for the result module: taps go to that
                        // module and all eight gameplay modules are closed.
                        eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_WIN];
                        dicMoudle[BattleModule_Type.GAMEOVER_WIN].Open();
                        dicMoudle[BattleModule_Type.AVATAR].Closed();
                        dicMoudle[BattleModule_Type.MINION].Closed();
                        dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
                        dicMoudle[BattleModule_Type.TIMER].Closed();
                        dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
                        dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
                        dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
                        dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
                    }
                    break;
                case PlayingStateList.GAME_OVER_LOSE:
                    {
                        eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_LOSE];
                        dicMoudle[BattleModule_Type.GAMEOVER_LOSE].Open();
                        dicMoudle[BattleModule_Type.AVATAR].Closed();
                        dicMoudle[BattleModule_Type.MINION].Closed();
                        dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
                        dicMoudle[BattleModule_Type.TIMER].Closed();
                        dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
                        dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
                        dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
                        dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Clears flags without running any switch case and without touching eventTouchModule;
    /// PLAYING|PAUSE minus PAUSE leaves PLAYING.
    /// </summary>
    public void Remove_State(PlayingStateList state)
    {
        _playingstate &= ~state;
    }

    public BattleType battleType;
    /// <summary>
    /// Filled by Add_Module and set to null in Deactivate. Lookups index it directly, so a key
    /// missing at that point throws KeyNotFoundException.
    /// </summary>
    public System.Collections.Generic.IDictionary<BattleModule_Type, IBattle_Module> dicMoudle;
    /// <summary>
    /// The dictionary is created with an enum comparer that compares the keys as ints. Because
    /// Clear runs first, every ContainsKey check below finds nothing, so each call loads or fetches
    /// all thirteen modules again.
    /// </summary>
    private void Add_Module()
    {
        if (dicMoudle == null)
        {
            dicMoudle = new Dictionary<BattleModule_Type, IBattle_Module>(new FastEnumIntEqualityComparer<BattleModule_Type>());
        }
        dicMoudle.Clear();

        if (!dicMoudle.ContainsKey(BattleModule_Type.PAUSE))
        {
            // Prefab modules are placed under the "Bottom Anchor" child; the timer and back-button
            // modules go directly under this transform.
            IBattle_Module module = BattleModule_Pause.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.PAUSE, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.SUMMONGAUGE))
        {
            IBattle_Module module = BattleModule_Summon.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.SUMMONGAUGE, module);
        }
        if (!dicMoudle.ContainsKey(BattleModule_Type.AVATAR))
        {
            IBattle_Module module = BattleModule_Avatar.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.AVATAR, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.MINION))
        {
            IBattle_Module module = BattleModule_Minion.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.MINION, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
        {
            IBattle_Module module = BattleModule_MoveUnit.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.MOVEUNIT, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.AVATARSKILL))
        {
            IBattle_Module module = BattleModule_AvataSkill.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.AVATARSKILL, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.SKILL_CANCEL))
        {
            IBattle_Module module = BattleModule_SkillCancel.LoadPrefab(transform.FindChild("Bottom Anchor"));
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.SKILL_CANCEL, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.TIMER))
        {
            IBattle_Module module = BattleModule_Timer.LoadPrefab(transform);
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.TIMER, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.CUTIN))
        {
            // Cut-in and passive info reuse the component already on a fixed child object and add
            // one only if it is absent.
            string path = "CenterAnchor/BattleStart";
            IBattle_Module module = transform.FindChild(path).GetComponent<BattleModule_ClanCutIn>();
            if (module == null)
            {
                module = transform.FindChild(path).gameObject.AddComponent<BattleModule_ClanCutIn>();
            }
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.CUTIN, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.PASSIVEDINFO))
        {
            string path = "CenterAnchor/Passive Buff_Infomation";
            IBattle_Module module = transform.FindChild(path).GetComponent<BattleModule_PassivedInfo>();
            if (module == null)
            {
                module = transform.FindChild(path).gameObject.AddComponent<BattleModule_PassivedInfo>();
            }
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.PASSIVEDINFO, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
        {
            IBattle_Module module = BattleModule_BackButton.LoadPrefab(transform);
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.BACKBUTTON, module);
        }
        // 게임 오버 윈
        if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_WIN))
        {
            // Both game-over modules are components on this same GameObject, fetched or added
            // here.
            BattleModule_GameOver_WIN module = transform.GetComponent<BattleModule_GameOver_WIN>();
            if (module == null)
            {
                module = gameObject.AddComponent<BattleModule_GameOver_WIN>();
            }
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.GAMEOVER_WIN, module);
        }
        // 게임 오버 로스
        if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_LOSE))
        {
            BattleModule_GameOver_LOSE module = transform.GetComponent<BattleModule_GameOver_LOSE>();
            if (module == null)
            {
                module = gameObject.AddComponent<BattleModule_GameOver_LOSE>();
            }
            module.Initalize(battleType);
            dicMoudle.Add(BattleModule_Type.GAMEOVER_LOSE, module);
        }
    }

    private bool _destroyTownhallMdoe = false;
    /// <summary>
    /// Holds deferred game-over checks: DieUnit enqueues them and Update runs at most one per
    /// frame.
    /// </summary>
    private Queue<delegateEndChecking> queueEndCheck;

    /// <summary>
    /// Order matters here. battleType has to be set before Add_Module, because each module's
    /// Initalize receives it. The cached minion, avatar and summon references can only be taken
    /// once the modules exist.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        // Tweens are reset and the LeanTween pool is set up with a capacity of 800, then a
        // collection runs before the battle objects load.
        LeanTween.reset();
        LeanTween.init(800); // save memory
        System.GC.Collect();

        instance = this;

        UnitManager.Instance.rMemo.Clear();
        GetComponent<UIPanel>().alpha = 0f; // for activateError
        // args[0] must be a BattleType; an empty args array throws IndexOutOfRangeException.
        battleType = (BattleType)args[0];
        // Any other battle type leaves BattleManager.battleMode as it was.
        switch (battleType)
        {
            case BattleType.PVE:
                {
                    BattleManager.Instance.battleMode = UIResult_Manager.BattleMode.PVE;
                }
                break;
            case BattleType.PVP:
                {
                    BattleManager.Instance.battleMode = UIResult_Manager.BattleMode.PVP;
                }
                break;
            case BattleType.REVENGE:
                {
                    BattleManager.Instance.battleMode = UIResult_Manager.BattleMode.REVENGE;
                }
                break;
        }

        Add_Module();
        // Units and buildings left on the Offensive layer are cleared before the fight starts.
        CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
        CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));

        // The battle's melee-hit and bullet counters start again from zero.
        BattleManager.Instance.meleehitCnt = 0;
        BattleManager.Instance.bulletCnt = 0;

        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE);

        base.Activate(args);

        // A DamageHUD is added only when no instance exists yet.
        if (DamageHUD.instance == null)
        {
            gameObject.AddComponent<DamageHUD>();
        }


        // 포탈무늬 active
        GameMain.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);

        // CUTIN runs before queueEndCheck and the cached modules are set, so the CUTIN branch of
        // the setter must not rely on them.
        PlayingState = PlayingStateList.CUTIN;
        queueEndCheck = new Queue<delegateEndChecking>();
        minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
        avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
        summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

        showedPopupGuide = false;
    }

    /// <summary>
    /// Coroutine that unloads bullets, waits for the end of the frame, reloads them, then shows the
    /// cut-in and switches to passive info half a second later.
    /// </summary>
    IEnumerator Bullet_Init()
    {
        BulletManager.Instance.Unload();
        yield return YieldInsturctionCache.WaitForEndOfFrame;
        yield return StartCoroutine(BulletManager.Instance.Load());

        PlayingState = PlayingStateList.CUTIN;
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        PlayingState = PlayingStateList.PASSIVEDINFO;
    }

    /// <summary>
    /// Calls OnRelease on every module, then drops the dictionary, the queue and the cached
    /// modules; after this, any setter case or Update branch that indexes dicMoudle would fail.
    /// </summary>
    internal override void Deactivate()
    {
        base.Deactivate();

        // 메모리 해제
        using (IEnumerator<KeyValuePair<BattleModule_Type, IBattle_Module>> enumerator = dicMoudle.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                enumerator.Current.Value.OnRelease();
            }
        }
        dicMoudle.Clear();
        dicMoudle = null;
        queueEndCheck.Clear();
        queueEndCheck = null;
        minion = null;
        avatar = null;
        summon = null;
        showedPopupGuide = false;
    }

    void OnDisable()
    {
        instance = null;
        // Clearing the state to NONE means Update's PAUSE and PLAYING checks fail while the
        // modules are gone.
        _playingstate = PlayingStateList.NONE;
        showedPopupGuide = false;
    }

    /// <summary>
    /// PAUSE takes priority over everything. Otherwise, while PLAYING is set and no game-over flag
    /// is, the timer and avatar skill modules tick every frame.
    /// </summary>
    void Update()
    {
        if ((PlayingState & PlayingStateList.PAUSE) == PlayingStateList.PAUSE)
        {
            dicMoudle[BattleModule_Type.PAUSE].OnUpdate();
            return;
        }

        if ((PlayingState & PlayingStateList.PLAYING) == PlayingStateList.PLAYING)
        {
            if ((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 && (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0)
            {
                if (ReferenceEquals(queueEndCheck, null) == false)
                {
                    if (queueEndCheck.Count > 0)
                    {
                        // Only one queued check runs per frame, so three deaths in one frame are
                        // checked over the next three frames.
                        queueEndCheck.Dequeue()();
                    }
                }
                dicMoudle[BattleModule_Type.TIMER].OnUpdate();
                dicMoudle[BattleModule_Type.AVATARSKILL].OnUpdate();
                if ((PlayingState & PlayingStateList.MOVEALL_STANDBY) == PlayingStateList.MOVEALL_STANDBY)
                {
                    dicMoudle[BattleModule_Type.MOVEUNIT].OnUpdate();
                }
            }
        }
    }

    public override void OnClickBack()
    {
        base.OnClickBack();

        // The cast assumes the BACKBUTTON entry is a BattleModule_BackButton.
        if (dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON) == true)
        {
            ((BattleModule_BackButton)dicMoudle[BattleModule_Type.BACKBUTTON]).OnClickBack();
        }
    }

    internal override void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        // Taps are dropped when no module is selected and once the townhall is destroyed.
        if (eventTouchModule != null && !BattleManager.Instance.IsTownHallDestroy)
        {
            eventTouchModule.OnTabScreen(trSelect, worldPosition);
        }
    }

    public Global.BattleState GetBattleState()
    {
        // Returns the default BattleState value without reading any battle data.
        return default(Global.BattleState);
    }

    public ObjectBase[] GetAllObjectBase()
    {
        // This and the following lookups pass straight through to ObjectManager, which satisfies
        // IBattleController.
        return ObjectManager.Instance.ObjectBaseArray;
    }

    public List<IUnitTargetInfomation> GetUnitTargetInfomation()
    {
        return ObjectManager.Instance.GetUnitTargetInfomation();
    }

    public ObjectBase GetBuildingObjectFromTransform(Transform tr)
    {
        return ObjectManager.Instance.GetBuildingObjectFromTransform(tr);
    }


    public ObjectBase GetNearestObjectBuilding(Transform tr)
    {
        return ObjectManager.Instance.GetNearestObjectBuilding(tr);
    }

    public List<int> GetSpawnedBuildingIndexList()
    {
        return ObjectManager.Instance.GetSpawnedBuildingIndexList();
    }

    public void DieUnit(Transform trUnit)
    {
        // Units on the Defensive layer are skipped entirely: no count change, no DefenceManager
        // call and no game-over check.
        if (trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive"))
            return;

        // These locals hide the cached fields of the same name.
        BattleModule_Minion minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
        BattleModule_Avatar avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

        UnitAttribute ut = trUnit.GetComponent<UnitAttribute>();
        if (ut != null)
        {
            // A dead minion lowers the summon count for its unit ID, and a dead avatar notifies
            // the avatar module; a unit without UnitAttribute skips both.
            if (trUnit.CompareTag("Minion"))
            {
                // 죽은 유닛의 개체수 수정
                if (minion != null)
                    minion.MinusSummonCount(ut.ID);
            }
            else if (trUnit.CompareTag("Avatar"))
            {
                if (avatar != null)
                    avatar.OnDie();
            }
        }

        GlobalBase<DefenceManager>.Instance.DieUnit(trUnit);
        // The game-over check is queued rather than run now, so Update performs it later and only
        // while PLAYING is set without a game-over flag.
        queueEndCheck.Enqueue(CheckGameOver);
    }

    /// <summary>
    /// Declares a loss when no minion can still count as alive for the current energy and the
    /// avatar is dead. Energy is cut to an int first, so 4.7 becomes 4. Nothing happens if the
    /// summon module is missing.
    /// </summary>
    public void CheckGameOver()
    {
        // Re-reads the summon module into the cached field before use.
        summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
        if (summon != null)
        {
            int energy = (int)summon.summonCurEnergy;

            bool isMinionAlive = (minion != null) && minion.CheckGameOver((int)energy);
            bool isAvatarAlive = (avatar != null) && avatar.IsAlive();

            if (isMinionAlive == false && isAvatarAlive == false)
            {
                // The first game-over state wins; once WIN or LOSE is set, a later check cannot
                // switch it.
                if ((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 && (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0)
                {
                    PlayingState = PlayingStateList.GAME_OVER_LOSE;
                }
            }
        }
    }

    public void DestroyBuilding(int layer, int bldg_idx)
    {

    }

    /// <summary>
    /// 공성전 승리 체크용 
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="uidx">플레이어 유저의 IDX가 온다</param>
    public void DestroyTownhall(int layer, string uidx)
    {
        // Marks the player group found for this layer and user as over, then declares victory
        // unless the game has already ended.
        CommanderManager.instance.Get_FindPlayerGroup(layer, uidx).IsOver = true;

        if ((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 && (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0)
        {
            PlayingState = PlayingStateList.GAME_OVER_WIN;
        }
    }

    /// <summary>
    /// Spawns the mana effect at the building under the building's parent. When it carries
    /// ManaPoint, the effect travels to the summon gauge's finish point and calls SetPlusMP with
    /// chargeValue.
    /// </summary>
    public void ChargeMPFromBuilding(Transform trBuilding, int chargeValue)
    {
        // 채굴기에서 파티클 생성
        GameObject ObjParticle = Resources.Load("Effect/FX_Mana_Get") as GameObject;
        ObjParticle = GameObject.Instantiate(ObjParticle) as GameObject;
        ObjParticle.transform.parent = trBuilding.transform.parent;
        ObjParticle.transform.position = trBuilding.transform.position;
        ObjParticle.transform.localScale = Vector3.one;

        if (ObjParticle.GetComponent<ManaPoint>() != null)
        {
            BattleModule_Summon _summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
            if (_summon != null)
            {
                ObjParticle.GetComponent<ManaPoint>().Spawn(_summon.getFinishPoint, 1f, 1.2f, chargeValue, SetPlusMP);
            }
        }
    }


    /// <summary>
    /// 전장에서 얻어지는 마나가 추가된다.
    /// </summary>
    /// <param name="_value"></param>
    public void SetPlusMP(int _value)
    {
        // Zero is ignored, and so is any change after the game ends.
        if (_value == 0)
            return;

        if ((PlayingState & PlayingStateList.GAME_OVER_WIN) != 0 || (PlayingState & PlayingStateList.GAME_OVER_LOSE) != 0)
            return;

        if (summon != null)
        {
            // The sign chooses the call and the absolute value is passed, so -3 calls
            // Minus_SummonGage(3).
            if (_value > 0)
            {
                summon.Plus_SummonGage(Mathf.Abs(_value));
            }
            else
            {
                summon.Minus_SummonGage(Mathf.Abs(_value));
            }
        }
        // Runs after every change, so spending mana can make the player lose at once.
        CheckGameOver();
    }

    /// <summary>
    /// 아바타 장비 구매 등을 위해서 스코어가 필요할 때
    /// </summary>
    /// <param name="value"></param>
    public void AddScore(int value)
    {
    }

    public void SendBroadcastMessage(string methodName, SendMessageOptions options)
    {
        // Forwards the message to ObjectManager's BroadcastMessage with the given options.
        SingletonBase<ObjectManager>.Instance.BroadcastMessage(methodName, options);
    }
    /// <summary>
    /// Cached modules: set in Activate, refreshed in CheckGameOver for summon, and cleared in
    /// Deactivate.
    /// </summary>
    BattleModule_Minion minion;
    BattleModule_Avatar avatar;
    BattleModule_Summon summon;
    bool showedPopupGuide;

    delegate void delegateEndChecking();
}
#endregion

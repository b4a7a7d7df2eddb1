/*
 * Runs the battle screen for the daily battle mode. Activate resets tweens and battle counters,
 * builds a dictionary of UI modules keyed by BattleModule_Type, and enters the CUTIN state.
 * PlayingState is a set of bit flags: each assignment adds a flag, or clears them all for NONE,
 * and then opens, closes or resets modules and picks which one receives screen taps. Update drives
 * the timer, avatar-skill and move-unit modules only while PLAYING is set and no game-over flag
 * is. Unit deaths, mana charges and town-hall destruction arrive through the IBattleController
 * methods and can switch the state to GAME_OVER_LOSE or GAME_OVER_WIN. Deactivate releases every
 * module and drops the dictionary, so Activate must run before any member that indexes dicMoudle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JalroRio;

public class UIBattleDaily_Manager : UIBase,IBattleController
{
    /// <summary>
    /// Set in Activate and cleared in OnDisable, so it is non-null only while this screen is
    /// active.
    /// </summary>
    public static UIBattleDaily_Manager instance = null;

    /// <summary>
    /// The module that OnTabScreen forwards taps to. Only the standby and game-over cases of the
    /// PlayingState setter assign it, and every assignment to PlayingState resets and clears it
    /// first.
    /// </summary>
    [SerializeField] public IBattle_Module eventTouchModule;

    /// <summary>
    /// Holds a combination of flags, not a single state; tests elsewhere use bitwise AND.
    /// </summary>
    [SerializeField] public PlayingStateList _playingstate;
    public PlayingStateList PlayingState
    {
        get { return _playingstate; }
        // Flags accumulate: assigning PLAYING and then AVATAR_STANDBY leaves
        // PLAYING|AVATAR_STANDBY set, and the standby flag stays until Remove_State or NONE clears
        // it. The switch compares the assigned value exactly, so only the flag passed in decides
        // which modules change.
        set
        {
            #region 이벤트 전달 갱신
            // The previous touch target is reset and dropped before anything else, so states with
            // no case that assigns a new target leave taps ignored in OnTabScreen.
            if(eventTouchModule != null)
                eventTouchModule.Reset();
            eventTouchModule = null;
            #endregion

            if(value == PlayingStateList.NONE )
                _playingstate = value;
            else
                _playingstate |= value;

            switch (value)
            {
                case PlayingStateList.NONE:
                    _playingstate = PlayingStateList.NONE;
                    break;

                case PlayingStateList.CUTIN:
                    // Activate hid the panel with alpha 0; the cut-in is the first point where it
                    // becomes visible.
                    this.GetComponent<UIPanel>().alpha = 1;	    
                    dicMoudle[BattleModule_Type.CUTIN].Open();
                    break;
                case PlayingStateList.PASSIVEDINFO:
                    dicMoudle[BattleModule_Type.PASSIVEDINFO].Open();

                    break;

                // Opens the in-play modules and closes skill cancel and passive info, which belong
                // to the skill and intro phases.
                case PlayingStateList.PLAYING:
                    UIHUD hud = UIManager.Instance.Get<UIHUD>();
                    if (hud != null)
                        hud.SetActive(true);
                    dicMoudle[BattleModule_Type.AVATAR].Open();
                    dicMoudle[BattleModule_Type.MINION].Open();
                    dicMoudle[BattleModule_Type.BACKBUTTON].Open();
                    dicMoudle[BattleModule_Type.SUMMONGAUGE].Open();
                    dicMoudle[BattleModule_Type.MOVEUNIT].Open();
                    dicMoudle[BattleModule_Type.AVATARSKILL].Open();
                    dicMoudle[BattleModule_Type.TIMER].Open();

                    dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
                    dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
                    break;



                case PlayingStateList.AVATAR_STANDBY:
                    // Picking an avatar or minion target resets the move-unit module, so any
                    // move-all selection is dropped.
                    eventTouchModule = dicMoudle[BattleModule_Type.AVATAR];
                    dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
                    break;

                case PlayingStateList.MINION_STANDBY:
                case PlayingStateList.MINIONMOVE_STANDBY:
                    eventTouchModule = dicMoudle[BattleModule_Type.MINION];
                    dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
                    break;

                case PlayingStateList.SKILL_STANDBY:
                    // Taps go to the avatar-skill module even though it is closed below; only the
                    // skill-cancel control stays open alongside it.
                    eventTouchModule = dicMoudle[BattleModule_Type.AVATARSKILL];

                    dicMoudle[BattleModule_Type.SKILL_CANCEL].Open();
                    dicMoudle[BattleModule_Type.AVATAR].Closed();
                    dicMoudle[BattleModule_Type.MINION].Closed();

                    dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
                    dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
                    dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
                    break;

                case PlayingStateList.MOVEALL_STANDBY:
                    // Move-all gives taps to the move-unit module and resets avatar and minion
                    // selection; Update runs the move-unit module's OnUpdate only while this flag
                    // is set.
                    eventTouchModule = dicMoudle[BattleModule_Type.MOVEUNIT];
                    dicMoudle[BattleModule_Type.AVATAR].Reset();
                    dicMoudle[BattleModule_Type.MINION].Reset();
                    break;

                case PlayingStateList.PAUSE:
                    dicMoudle[BattleModule_Type.PAUSE].Open();
                    break;


                case PlayingStateList.BACKBUTTON:
                    dicMoudle[BattleModule_Type.BACKBUTTON].Open();
                    break;

                case PlayingStateList.GAME_OVER_WIN:
                    // On a win or loss, the matching game-over module becomes the tap target and
                    // every in-play control is closed.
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
                    break;

                case PlayingStateList.GAME_OVER_LOSE:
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
                    break;
            }

            

        }
    }

    /// <summary>
    /// Clears flags without going through the setter, so no module is opened or closed and
    /// eventTouchModule is kept. For example, PLAYING|SKILL_STANDBY with state SKILL_STANDBY leaves
    /// PLAYING.
    /// </summary>
    public void Remove_State(PlayingStateList state)
    {
        _playingstate = _playingstate & ~state;
    }

    BattleType battleType;
    /// <summary>
    /// Created by Add_Module with an enum comparer, and nulled by Deactivate.
    /// </summary>
    public IDictionary<BattleModule_Type, IBattle_Module> dicMoudle;
    /// <summary>
    /// Game-over checks deferred by DieUnit. Update runs at most one per frame.
    /// </summary>
    Queue<delegateEndChecking> queueEndCheck;

    /// <summary>
    /// Typed references to three dictionary entries, filled at the end of Activate and read by
    /// CheckGameOver.
    /// </summary>
    BattleModule_Minion minion;
    BattleModule_Avatar avatar;
    BattleModule_Summon summon;

    /// <summary>
    /// Builds one module per type and calls Initalize(battleType) on each, so battleType must be
    /// set first. Most modules load as prefabs under "Bottom Anchor"; the timer and back button go
    /// directly under this transform. Cut-in and passive info reuse a component on an existing
    /// CenterAnchor child, adding one if it is absent. The two game-over modules live on this
    /// GameObject.
    /// </summary>
    private void Add_Module()
    {
        if(dicMoudle == null)
            dicMoudle = new Dictionary<BattleModule_Type , IBattle_Module>(new FastEnumIntEqualityComparer<BattleModule_Type>());
        
        // The dictionary is emptied on every call, so each activation rebuilds every module from
        // scratch.
        dicMoudle.Clear();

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
            string objBattleStart = "CenterAnchor/BattleStart";
            // FindChild must find this path; the component is then reused or added on that child.
            IBattle_Module module = transform.FindChild(objBattleStart).
                                    GetComponent<BattleModule_ClanCutIn>();
            if (module == null)
                module = transform.FindChild(objBattleStart).
                  gameObject.AddComponent<BattleModule_ClanCutIn>();

            module.Initalize(battleType);

            dicMoudle.Add(BattleModule_Type.CUTIN, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.PASSIVEDINFO))
        {
            string passivedInfo = "CenterAnchor/Passive Buff_Infomation";
            IBattle_Module module = transform.FindChild(passivedInfo).
                                  GetComponent<BattleModule_PassivedInfo>();
            if (module == null)
                module = transform.FindChild(passivedInfo).
                                  gameObject.AddComponent<BattleModule_PassivedInfo>();

            module.Initalize(battleType);

            dicMoudle.Add(BattleModule_Type.PASSIVEDINFO, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
        {
            IBattle_Module module = BattleModule_BackButton.LoadPrefab(transform);
            module.Initalize(battleType);

            dicMoudle.Add(BattleModule_Type.BACKBUTTON, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_WIN))
        {
            IBattle_Module module = transform.GetComponent<BattleModule_GameOver_WIN>();
            if (module == null) module = this.gameObject.AddComponent<BattleModule_GameOver_WIN>();

            module.Initalize(battleType);

            dicMoudle.Add(BattleModule_Type.GAMEOVER_WIN, module);
        }

        if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_LOSE))
        {
            IBattle_Module module = transform.GetComponent<BattleModule_GameOver_LOSE>();
            if (module == null) module = this.gameObject.AddComponent<BattleModule_GameOver_LOSE>();

            module.Initalize(battleType);

            dicMoudle.Add(BattleModule_Type.GAMEOVER_LOSE, module);
        }
    }

    /// <summary>
    /// Order matters: battleType is set before Add_Module because each module's Initalize receives
    /// it, and Add_Module runs before the first PlayingState assignment because the setter indexes
    /// dicMoudle.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        LeanTween.reset();
        // Re-initialises LeanTween with capacity for 800 simultaneous tweens after clearing any
        // running ones.
        LeanTween.init(800);

        System.GC.Collect();

        instance = this;
        // Keeps the panel invisible until the CUTIN state sets alpha back to 1.
        GetComponent<UIPanel>().alpha = 0;
        battleType = BattleType.DAILY;
        Add_Module();

        // Clears units and buildings on the "Offensive" layer and zeroes the hit and bullet
        // counters before the new battle.
        CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
        CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));
        GlobalBase<BattleManager>.Instance.meleehitCnt = 0;
        GlobalBase<BattleManager>.Instance.bulletCnt = 0;

        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_dungeon_daily_battle);

        CommanderManager.instance.Sort_Category();

        base.Activate(args);
        // Adds a DamageHUD only when no instance exists, so repeated activations do not stack
        // components.
        if (DamageHUD.instance == null)
        {
            this.gameObject.AddComponent<DamageHUD>();
        }


        GlobalBase<GameMain>.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);
        PlayingState = PlayingStateList.CUTIN;
        // The end-check queue is created only after the CUTIN state is set; DieUnit enqueues into
        // it.
        queueEndCheck = new Queue<delegateEndChecking>();

        // The as-casts give null if an entry has a different type; CheckGameOver tests these
        // fields for null.
        minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
        avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
        summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
    }

    /// <summary>
    /// Unloads bullets, waits one frame, and loads them again. It then shows the cut-in and, half a
    /// second later, the passive-info state.
    /// </summary>
    IEnumerator Bullet_Init()
    {
        SingletonBase<BulletManager>.Instance.Unload();

        yield return YieldInsturctionCache.WaitForEndOfFrame;

        yield return StartCoroutine(SingletonBase<BulletManager>.Instance.Load());
        PlayingState = PlayingStateList.CUTIN;
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        PlayingState = PlayingStateList.PASSIVEDINFO;
    }

    /// <summary>
    /// Calls OnRelease on each module before clearing the dictionary. After this, members that
    /// index dicMoudle need Activate to run again.
    /// </summary>
    internal override void Deactivate()
    {
        base.Deactivate();

        using (var itr = dicMoudle.GetEnumerator())
            while (itr.MoveNext())
            {
                itr.Current.Value.OnRelease();
            }
        dicMoudle.Clear();
        dicMoudle = null;

        queueEndCheck.Clear();
        queueEndCheck = null;

        minion = null;
        avatar = null;
        summon = null;
    }

  
	private void OnDisable()
	{
        instance = null; //내려갈 경우
        // Writes the flags directly instead of using the setter, so disabling touches no modules.
        _playingstate = PlayingStateList.NONE;
	}

    /// <summary>
    /// Pause is checked first and needs the exact PAUSE flag. Otherwise play updates run when any
    /// PLAYING bit is set.
    /// </summary>
    void Update()
    {
        if((PlayingState & PlayingStateList.PAUSE) == PlayingStateList.PAUSE)
        {
            dicMoudle[BattleModule_Type.PAUSE].OnUpdate();
        }
        else if((PlayingState & PlayingStateList.PLAYING) != 0)
        {

            // Once either game-over flag is set, queued checks and the module updates stop.
            if(((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 &&
            (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0))
            {

                // Only one queued check is dequeued each frame, so two deaths in the same frame
                // are checked on two successive frames.
                if(!ReferenceEquals(queueEndCheck, null) && queueEndCheck.Count > 0)
                    queueEndCheck.Dequeue()();

                dicMoudle[BattleModule_Type.TIMER].OnUpdate();
                dicMoudle[BattleModule_Type.AVATARSKILL].OnUpdate();

                if((PlayingState & PlayingStateList.MOVEALL_STANDBY) != 0)
                {
                    dicMoudle[BattleModule_Type.MOVEUNIT].OnUpdate();
                }
            }
        }
    }


    public override void OnClickBack()
    {
        base.OnClickBack();
        if(dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
            (dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton).OnClickBack();
    }

    /// <summary>
    /// Taps are forwarded only when a touch target exists and the town hall is not yet destroyed.
    /// </summary>
    internal override void OnTabScreen(UnityEngine.Transform trSelect, Vector3 worldPosition)
	{
		if(eventTouchModule != null && !GlobalBase<BattleManager>.Instance.IsTownHallDestroy)
		{
			eventTouchModule.OnTabScreen(trSelect,worldPosition);
		}
	}

    public Global.BattleState GetBattleState()
    {
        return default(Global.BattleState);
    }

    public ObjectBase[] GetAllObjectBase()
    {
        return SingletonBase<ObjectManager>.Instance.ObjectBaseArray;
    }

    public System.Collections.Generic.List<IUnitTargetInfomation> GetUnitTargetInfomation()
    {
        return SingletonBase<ObjectManager>.Instance.GetUnitTargetInfomation();
    }

    public ObjectBase GetBuildingObjectFromTransform(UnityEngine.Transform tr)
    {
        return SingletonBase<ObjectManager>.Instance.GetBuildingObjectFromTransform(tr);
    }

    public ObjectBase GetNearestObjectBuilding(UnityEngine.Transform tr)
    {
        return SingletonBase<ObjectManager>.Instance.GetNearestObjectBuilding(tr);
    }

    public System.Collections.Generic.List<int> GetSpawnedBuildingIndexList()
    {
        return SingletonBase<ObjectManager>.Instance.GetSpawnedBuildingIndexList();
    }
    delegate void delegateEndChecking();
    /// <summary>
    /// Units on the "Defensive" layer return early. For others, a tagged minion lowers the summon
    /// count for its UnitAttribute ID and an avatar triggers OnDie; both need the UnitAttribute
    /// component. DefenceManager is then told of the death, and the game-over check is queued for
    /// Update instead of running now.
    /// </summary>
    public void DieUnit(UnityEngine.Transform trUnit)
    {
        if (trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive"))
            return;

        // Looked up from the dictionary here rather than taken from the cached fields of the same
        // names.
        var minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
        var avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

        UnitAttribute unitAttr = trUnit.GetComponent<UnitAttribute>();
        if (unitAttr != null)
        {
            if (trUnit.CompareTag("Minion"))
            {
                if (minion != null)
                    minion.MinusSummonCount(unitAttr.ID);
            }
            else //이제 남은 건, 아바타 하나명 
            {
                if (trUnit.CompareTag("Avatar"))
                {
                    if (avatar != null)
                        avatar.OnDie();
                }
            }
        }

        GlobalBase<DefenceManager>.Instance.DieUnit(trUnit);

        queueEndCheck.Enqueue(new delegateEndChecking(CheckGameOver));
    }

    /// <summary>
    /// Declares a loss when the minion module reports no play left for the current energy and the
    /// avatar is not alive. A missing module counts as not alive. Energy is truncated to int, so
    /// 12.7 becomes 12. Nothing happens if the summon module is null.
    /// </summary>
    public void CheckGameOver()
    {
        if (summon != null)
        {
            int energy = (int)summon.summonCurEnergy;

            bool IsMinionAti = minion != null && minion.CheckGameOver(energy);
            bool IsAvatarAti = avatar != null && avatar.IsAlive();

            if (!IsMinionAti && !IsAvatarAti)
            {
                //게임오버 패배 셋팅 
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
    /// Marks the player group found by layer and uidx as over, then sets the win state without
    /// checking for an earlier loss.
    /// </summary>
    public void DestroyTownhall(int layer, string uidx)
    {
        CommanderManager.instance.Get_FindPlayerGroup(layer, uidx).IsOver = true;

        PlayingState = PlayingStateList.GAME_OVER_WIN;
    }

    /// <summary>
    /// Spawns the mana pickup effect at the building's position under the building's parent. When
    /// the effect has a ManaPoint, it is sent toward the summon gauge's finish point with
    /// chargeValue, and SetPlusMP is the callback that applies the amount.
    /// </summary>
    public void ChargeMPFromBuilding(Transform trBuilding, int chargeValue)
    {
        GameObject originObject = Resources.Load("Effect/FX_Mana_Get") as GameObject;

        var effect = GameObject.Instantiate(originObject) as GameObject;
        effect.transform.parent = trBuilding.transform.parent;
        effect.transform.position = trBuilding.transform.position;
        effect.transform.localScale = Vector3.one;



        if (effect.GetComponent<ManaPoint>() != null)
        {
            var summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
            if (summon != null)
            {
                effect.GetComponent<ManaPoint>().Spawn(summon.getFinishPoint, 1.0f, 1.2f, chargeValue, SetPlusMP);
            }
        }
    }

    /// <summary>
    /// The sign picks the gauge operation: -30 calls Minus_SummonGage(30), and 30 calls
    /// Plus_SummonGage(30). Zero or an ended battle changes nothing. CheckGameOver then runs
    /// immediately, not queued, so spending energy can end the battle as a loss.
    /// </summary>
    public void SetPlusMP(int _value)
    {
        if (_value == 0)
            return;

        if ((PlayingState & PlayingStateList.GAME_OVER_WIN) != 0 || (PlayingState & PlayingStateList.GAME_OVER_LOSE) != 0)
            return;

        var summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
        if (summon != null)
        {
            if (_value > 0)
            {
                summon.Plus_SummonGage(Mathf.Abs(_value));
            }
            else
            {
                summon.Minus_SummonGage(Mathf.Abs(_value));
            }
        }

        CheckGameOver();
    }

    public void AddScore(int value)
    {
    }

    /// <summary>
    /// Forwards the broadcast to ObjectManager rather than sending it from this object.
    /// </summary>
    public void SendBroadcastMessage(string methodName, SendMessageOptions options)
    {
        SingletonBase<ObjectManager>.Instance.BroadcastMessage(methodName, options);
    }
}

/*
 * Runs the minion bar of the battle screen. The bar has one summon toggle and one squad-move
 * toggle per slot, with slot 5 used for the commander or avatar. Initalize builds both toggle
 * arrays from the NguiAnim children, and the slot and move-mode clicks put the battle manager into
 * MINION_STANDBY or MINIONMOVE_STANDBY. OnTabScreen then reads that state to either spawn the
 * chosen unit or move its squad, spending summon energy. In PVP and REVENGE battles, OnTabScreen
 * also writes each action to the record manager. The summon and move counts feed back into which
 * buttons are enabled and into CheckGameOver.
 */
using JalroRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleModule_Minion : BattleModule_Base, IBattle_Module
{
    /// <summary>
    /// Local Y offset of the bar when it is hidden: OnEnable places it there, Closed and OnRelease
    /// tween back to it, and Open tweens to 0.
    /// </summary>
    public float movement;

    /// <summary>
    /// Summon toggles indexed by button slot; index 5 is the commander or avatar slot, as
    /// PlusSummonCount and the RECORD branch of Initalize assume.
    /// </summary>
    private ToggleMinion[] toggleMinions;

    /// <summary>
    /// Last slot the player picked for summoning; Open re-clicks it so the spawn state is restored
    /// when the bar reopens.
    /// </summary>
    private ToggleMinion selectMinion;

    /// <summary>
    /// Move toggle chosen in OnClicked_MoveMode; its idx goes into the PVP and REVENGE move
    /// records.
    /// </summary>
    private ToggleMoveSquad selectSquad;
    
    /// <summary>
    /// Unit table index currently acted on. OnClicked_Slot and OnClicked_MoveMode set it, and
    /// OnTabScreen spawns or moves that unit.
    /// </summary>
    private int unitIndex;

    /// <summary>
    /// Move-mode toggles that run in parallel with toggleMinions, one per slot, each built from its
    /// slot's "moveToggle" child.
    /// </summary>
    private ToggleMoveSquad[] toggleMoveSquads;

    private const int Avalue = 0;
    private const int AddUnit = 1;

    /// <summary>
    /// Number of squad moves made through this module in the current battle; OnRelease resets it to
    /// 0.
    /// </summary>
    public int movingCount;

    /// <summary>
    /// Buffer of unit indexes for MinusSummonCount. Each call enqueues one index and drains the
    /// queue before returning.
    /// </summary>
    private Queue<int> queueMin;

    public ToggleMinion[] GetToggleMinions { get { return toggleMinions; } }

    private TableUnit tableUnit
    {
        get
        {
            return SingletonBase<TableManager>.Instance.Get<TableUnit>();
        }
    }

    /// <summary>
    /// Energy cost of one squad move, shared by every move toggle, Check_MovIng and the energy
    /// gates below.
    /// </summary>
    public ObscuredInt targetMoveCost
    {
        get
        {
            int tempCount = 0;

            switch (Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    if (UIBattlePVEP_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
                    {
                        tempCount = ((BattleModule_MoveUnit)UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT]).movingCount + movingCount;
                    }
                    else
                    {
                        tempCount = movingCount;
                    }
                    break;

                case BattleType.CLAN:
                    if (UIBattleClan_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
                    {
                        tempCount = ((BattleModule_MoveUnit)UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT]).movingCount + movingCount;
                    }
                    else
                    {
                        tempCount = movingCount;
                    }
                    break;

                case BattleType.RECORD:
                    if (UIBattleRecordPlay2_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
                    {
                        tempCount = ((BattleModule_MoveUnit)UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT]).movingCount + movingCount;
                    }
                    else
                    {
                        tempCount = movingCount;
                    }
                    break;
                case BattleType.DAILY:
                    if (UIBattleDaily_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
                    {
                        tempCount = ((BattleModule_MoveUnit)UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT]).movingCount + movingCount;
                    }
                    else
                    {
                        tempCount = movingCount;
                    }
                    break;
            }
            // The returned cost comes from dnum alone: Convert.ToInt32(3.0) gives 3, so with this
            // code every squad move is priced at 3 energy.
            double dnum = 3;

            return (ObscuredInt)Convert.ToInt32(dnum);
        }
    }

    /// <summary>
    /// Returns the BattleModule_Minion already under parent if a direct child has one. Otherwise it
    /// instantiates the "Battle/BattleMinionGroup" UI prefab under parent. Returns null when parent
    /// is null.
    /// </summary>
    public static BattleModule_Minion LoadPrefab(Transform parent)
    {
        if (parent == null)
        {
            return null;
        }

        BattleModule_Minion resultScript = null;

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform childnode = parent.GetChild(i);
            resultScript = childnode.GetComponent<BattleModule_Minion>();

            if (resultScript != null)
            {
                return resultScript;
            }
        }

        if (resultScript != null)
        {
            return resultScript;
        }

        var go = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleMinionGroup");

        // After reparenting, local position, rotation and scale are reset so the prefab sits
        // exactly at the parent's origin.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        resultScript = go.GetComponent<BattleModule_Minion>();

        return resultScript;
    }

    /// <summary>
    /// Each time the object is enabled it starts at the hidden offset, so Open always tweens in
    /// from the same place.
    /// </summary>
    private void OnEnable()
    {
        SetPosY(movement);
    }

    /// <summary>
    /// Builds the toggles for a battle type and stores that type in Battletype, which every later
    /// switch in this class reads. Live battle types get clickable toggles. RECORD gets toggles
    /// bound to the recorded offensive deck with colliders off, so a replay cannot be driven by
    /// clicks.
    /// </summary>
    public void Initalize(BattleType btype)
    {
        Battletype = btype;

        switch (btype)   
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                // One NguiAnim child per slot; its position in the returned array becomes the slot
                // number passed back in OnClicked_Slot.
                NguiAnim[] info = UITool.GetComponentsInChildren<NguiAnim>(Trans, subAnims, false);
                if (info != null)
                {
                    toggleMinions = new ToggleMinion[info.Length];
                    for (int i = 0; i < info.Length; i++)
                    {
                        if (toggleMinions != null)
                        {
                            toggleMinions[i] = new ToggleMinion(info[i].transform, i, OnClicked_Slot);
                            toggleMinions[i].SetColiderEnable(true);
                        }
                    }
                }

                // The move array is created only when it is still null, so it keeps the length
                // from the first Initalize until OnRelease clears it. Each entry is still rebuilt
                // from toggleMinions on every call.
                if (toggleMoveSquads == null)
                {
                    toggleMoveSquads = new ToggleMoveSquad[info.Length];
                }

                for (int j = 0; j < toggleMoveSquads.Length; j++)
                {
                    // Each move toggle is found under its summon slot's transform and carries that
                    // slot's unitIdx. toggleMinions must therefore be filled at least up to
                    // toggleMoveSquads.Length first.
                    toggleMoveSquads[j] = new ToggleMoveSquad(toggleMinions[j].trs.FindChild("moveToggle"), j, toggleMinions[j].unitIdx, OnClicked_MoveMode);
                    toggleMoveSquads[j].Set_Cost((int)targetMoveCost);
                    toggleMoveSquads[j].SetColiderEnable(true);
                }
                break;

            case BattleType.RECORD:
                NguiAnim[] info2 = UITool.GetComponentsInChildren<NguiAnim>(Trans, subAnims, false);
                // In a replay the units come from the recorded offensive header rather than the
                // player's current deck.
                RecordHeader.UnitBuilding.MinionInfo[] TempInfo = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions;

                toggleMinions = new ToggleMinion[info2.Length];
                // Only the first TempInfo.Length slots get a recorded minion. Slot 5 is then
                // overwritten with the recorded avatar.
                for (int i = 0; i < TempInfo.Length; i++)
                {
                    if (toggleMinions != null)
                    {
                        toggleMinions[i] = new ToggleMinion(info2[i].transform, i, OnClicked_Slot, TempInfo[i].idx );
                        toggleMinions[i].SetColiderEnable(false);
                    }

                    
                }
                toggleMinions[5] = new ToggleMinion(info2[5].transform, 5, OnClicked_Slot, CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx);

                if (toggleMoveSquads == null)
                {
                    toggleMoveSquads = new ToggleMoveSquad[info2.Length];
                }

                for (int j = 0; j < toggleMoveSquads.Length; j++)
                {
                    toggleMoveSquads[j] = new ToggleMoveSquad(toggleMinions[j].trs.FindChild("moveToggle"), j, toggleMinions[j].unitIdx, OnClicked_MoveMode);
                    toggleMoveSquads[j].Set_Cost((int)targetMoveCost);
                    toggleMoveSquads[j].SetColiderEnable(false);
                }
                toggleMinions[toggleMinions.Length - 1].SetColiderEnable(false); //防衛자리 꺼버리기..
                break;
        }
        // Runs last so that button enabled states match the energy available right after the
        // toggles are built.
        SetEnableSummonMinionButtons();
    }

    /// <summary>
    /// Opens every summon toggle and slides the bar to Y 0 over 0.5 seconds.
    /// </summary>
    public void Open()
    {
        if (toggleMinions != null)
        {
            for (int j = 0; j < toggleMinions.Length; j++)
            {
                toggleMinions[j].Open();
            }
        }

        LeanTweenY(0.0f, 0.5f, LeanTweenType.easeOutCubic);

        // Reselecting the remembered slot puts the manager back into MINION_STANDBY and shows the
        // spawn area again, but only if that toggle is still on.
        if (selectMinion != null)
        {
            OnClicked_Slot(selectMinion.arraynum, selectMinion.unitIdx);
        }
    }

    /// <summary>
    /// Closes the toggles and slides the bar back to the hidden offset; selectMinion is kept so
    /// that Open can restore it.
    /// </summary>
    public void Closed()
    {
        if (toggleMinions != null)
        {
            for (int j = 0; j < toggleMinions.Length; j++)
            {
                toggleMinions[j].Closed();
            }
        }

        LeanTweenY(movement, 0.5f, LeanTweenType.easeOutCubic);
    }

    public void OnUpdate()
    {
    }

    /// <summary>
    /// Click handler for a move toggle. If the click left the toggle off, the move and summon
    /// states are cleared. Otherwise every summon toggle is reset, energy is checked against
    /// targetMoveCost, and the manager enters MINIONMOVE_STANDBY with the squad outlined and the
    /// path border shown. RECORD is not in these switches, so there the playing state is not
    /// changed.
    /// </summary>
    private void OnClicked_MoveMode(int arraynum, int unitidx)
    {
        if (toggleMoveSquads == null)
        {
            return;
        }

        // 토글을 껐을 경우 - 체크된걸 끔
        if (toggleMinions != null)
        {
            if (toggleMoveSquads[arraynum].GetToggle.value == false)
            {
                // Calling OutLine_Minion with no argument clears the unit outline; later it is
                // called with unitIndex to outline the chosen squad.
                CommanderManager.instance.OutLine_Minion();
                toggleMoveSquads[arraynum].GetToggle.Set(false, true);
                GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);

                switch (Battletype)
                {
                    case BattleType.PVE:
                    case BattleType.PVP:
                    case BattleType.REVENGE:
                        UIBattlePVEP_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                        UIBattlePVEP_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                        break;
                    case BattleType.CLAN:
                        UIBattleClan_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                        UIBattleClan_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                        break;
                    case BattleType.DAILY:
                        UIBattleDaily_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                        UIBattleDaily_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                        break;
                }
                return;
            }
            
            // 미니언 소환 모드 비활성화
            for (int i = 0; i < toggleMinions.Length; i++)
            {
                // Move mode and summon mode exclude each other, so every summon toggle is turned
                // off before a squad can be chosen.
                toggleMinions[i].Reset(false);
            }
        }

        ObscuredInt energy = GetSummon.summonCurEnergy;

        // Without enough energy the click is ignored. The toggle stays as the UI left it, and only
        // the border line is hidden.
        if (energy < targetMoveCost)
        {
            GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
            return;
        }
        CommanderManager.instance.OutLine_Minion();
        selectSquad = toggleMoveSquads[arraynum];

        SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);

        unitIndex = unitidx;
        switch (Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.REVENGE:
                UIBattlePVEP_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                // The manager's PlayingState holds flags, since OnTabScreen tests it with &.
                // MINION_STANDBY is removed first so that only the move flag is left.
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.MINIONMOVE_STANDBY;
                break;
            case BattleType.CLAN:
                UIBattleClan_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.MINIONMOVE_STANDBY;
                break;
            case BattleType.DAILY:
                UIBattleDaily_Manager.instance.Remove_State(PlayingStateList.MINION_STANDBY);
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.MINIONMOVE_STANDBY;
                break;
        }
        CommanderManager.instance.OutLine_Minion(unitIndex);

        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(true);
    }

    /// <summary>
    /// Click handler for a summon slot. It always hides the spawn area and border first, then
    /// returns unless this slot's toggle is on. When the toggle is on, it selects the slot, plays
    /// its click animation, switches the manager to MINION_STANDBY and shows the spawn area.
    /// </summary>
    public void OnClicked_Slot(int arraynum, int unitidx)
    {
        SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);
        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);

        if (toggleMinions == null)
        {
            return;
        }

        if (!toggleMinions[arraynum].GetToggle.value)
        {
            return;
        }


        selectMinion = toggleMinions[arraynum];

        if (selectMinion != null && selectMinion.GetClickAnim != null)
        {
            selectMinion.GetClickAnim.Play();
        }

        CommanderManager.instance.OutLine_Minion();
        switch (Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.REVENGE:
                UIBattlePVEP_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.MINION_STANDBY;
                break;
            case BattleType.CLAN:
                UIBattleClan_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.MINION_STANDBY;
                break;
            case BattleType.DAILY:
                UIBattleDaily_Manager.instance.Remove_State(PlayingStateList.MINIONMOVE_STANDBY);
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.MINION_STANDBY;
                break;
        }
        SingletonBase<UnitManager>.Instance.ShowSpawnArea(true);

        // The unit to spawn is taken from the selected deck by slot. The unitidx argument is not
        // read here, unlike in OnClicked_MoveMode.
        unitIndex = GlobalBase<UserDataManager>.Instance.GetUnitIdxInSelectedDeck(arraynum);

        // A 0 index means the deck slot holds no unit. A system message is shown, but the standby
        // state stays set.
        if (unitIndex == 0)
        {
            UISystemMessage sys_msg = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
            if (sys_msg != null)
            {
                sys_msg.PrintText(ResourceLoader.GetString("170258"));
            }

        }
    }

    /// <summary>
    /// Pushes the current targetMoveCost to every move toggle; this is called after each move
    /// because the cost is read again from the getter.
    /// </summary>
    public void Set_MoveSquadCost()
    {
        ObscuredInt energy = GetSummon.summonCurEnergy;

        if (toggleMoveSquads != null)
        {
            for (int j = 0; j < toggleMoveSquads.Length; j++)
            {

                toggleMoveSquads[j].Set_Cost((int)targetMoveCost);
            }

        }
    }

    /// <summary>
    /// Validates a move tap and, if it is valid, orders the move. It returns false when the point
    /// has no cell or the summon module reports too little energy for targetMoveCost. A tapped
    /// building that is targetable and not destroyed becomes the move target. Otherwise the squad
    /// moves to the bare point, and trSelect is set to null through ref so the caller knows which
    /// kind of move was made.
    /// </summary>
    private bool Check_MovIng(Vector3 worldPosition, ref Transform trSelect)
    {
        if (!SingletonBase<CellManager>.Instance.IsExistCell(worldPosition))
        {
            return false;
        }
        // When GetSummon is null the energy check is skipped and the move is allowed.
        if (GetSummon != null && !GetSummon.CheckEnergy((int)targetMoveCost))
        {
            return false;
        }

        ObjectBuilding select = null;
        if (trSelect != null)
        {
            select = trSelect.GetComponent<ObjectBuilding>();
        }

        if (select != null && select.IsTargetable() && select.State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY)
        {
            CommanderManager.instance.MoveSquad(unitIndex, worldPosition, trSelect);
            SingletonBase<UnitManager>.Instance.ShowGuidEffect(trSelect.position, UnitManager.GuidEffect.MOVE_TEAM_TARGET);
        }
        else
        {
            CommanderManager.instance.MoveSquad(unitIndex, worldPosition, null);
            SingletonBase<UnitManager>.Instance.ShowGuidEffect(worldPosition, UnitManager.GuidEffect.MOVE_TEAM);
            trSelect = null;
        }

        return true;
    }

    /// <summary>
    /// Replay path for a recorded squad move. It skips the tap, tutorial and state checks of
    /// OnTabScreen and writes no new record, but it spends energy and updates costs the same way a
    /// live move does.
    /// </summary>
    public void Record_OnTabScreen(int unitidx, Transform trSelect, Vector3 worldPosition)
    {
        #region 미니언 이동
        unitIndex = unitidx;

        if (Check_MovIng(worldPosition, ref trSelect))
        {
            if (GetSummon != null)
            {
                GetSummon.Minus_SummonGage((int)targetMoveCost);
            }

            movingCount++;
            Set_MoveSquadCost();
            if (GetMoveUnit != null)
            {
                GetMoveUnit.Set_Cost((int)GetMoveUnit.targetMoveCost);
            }
        }
        #endregion
    }

    /// <summary>
    /// Handles a tap on the battlefield while this module owns touch input. It does nothing on the
    /// result scene, for an unknown unitIndex, or when the tutorial blocks that unit type.
    /// Otherwise the move flag is checked before the summon flag, so a squad move wins if both are
    /// set.
    /// </summary>
    public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_RESULT)
        {
            return;
        }

        

        TableUnit.Data data = tableUnit.GetData(this.unitIndex);

        if (data == null)
        {
            return;
        }

        // The tutorial gate is keyed by the unit's table type, so whole unit kinds can be locked
        // while a tutorial step is running.
        if ( !UITutorialManager.UnitSpwan( (Global.DEF_UNIT_TYPE)data.unit_type ) )
        {
            return;
        }


        switch (Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.REVENGE:
                if ((UIBattlePVEP_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0)
                {
                    #region 미니언 이동
                    if (Check_MovIng(worldPosition, ref trSelect))
                    {
                        if (GetSummon != null)
                        {
                            GetSummon.Minus_SummonGage((int)targetMoveCost);
                        }

                        // Order matters here. The energy is spent first, then the counter is
                        // raised, then the cost labels of both this module and the MoveUnit module
                        // are refreshed from their own targetMoveCost getters.
                        movingCount++;
                        Set_MoveSquadCost();
                        if (GetMoveUnit != null)
                        {
                            GetMoveUnit.Set_Cost((int)GetMoveUnit.targetMoveCost);
                        }


                        // Only PVP and REVENGE battles are recorded for replay. The trSelect value
                        // left by Check_MovIng picks between a point record and a target record,
                        // and a target record stores the building by its transform name.
                        if (( Battletype == BattleType.PVP)|| (Battletype == BattleType.REVENGE))
                        {
                            if (trSelect == null)
                            {
                                //녹화

                                RecordMoveSquadPoint record = new RecordMoveSquadPoint(GetTimer.GetFlowTime, (ushort)selectSquad.idx, worldPosition.x, worldPosition.y, worldPosition.z);
                                record.cost = (byte)(int)targetMoveCost;

                                CommanderManager.instance.recordManager.Add_MoveSquadPoint(record);
                                // Add_Use has to come before Get_Remain so that rCost stores the
                                // energy left after this move. For example, with 10 left and a
                                // cost of 3, rCost is 7.
                                SingletonBase<UnitManager>.Instance.rMemo.Add_Use(record.cost);
                                record.rCost = SingletonBase<UnitManager>.Instance.rMemo.Get_Remain();

                            }
                            else
                            {
                                //녹화

                                RecordMoveSquadTarget record = new RecordMoveSquadTarget(GetTimer.GetFlowTime, (ushort)selectSquad.idx, trSelect.name);
                                record.cost = (byte)(int)targetMoveCost;

                                CommanderManager.instance.recordManager.Add_MoveSquadTarget(record);
                                SingletonBase<UnitManager>.Instance.rMemo.Add_Use(record.cost);
                                record.rCost = SingletonBase<UnitManager>.Instance.rMemo.Get_Remain();

                            }
                        }
                    }
                    else
                    {
                        // A failed move ends move mode. The manager drops this module as the touch
                        // receiver, the border and outline are hidden, and every move toggle is
                        // switched off.
                        UIBattlePVEP_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);

                        CommanderManager.instance.OutLine_Minion();

                        if (toggleMoveSquads != null)
                        {
                            for (int j = 0; j < toggleMoveSquads.Length; j++)
                            {
                                toggleMoveSquads[j].GetToggle.Set(false, true);
                            }
                        }
                    }
                    #endregion
                }
                else
                if ((UIBattlePVEP_Manager.instance.PlayingState & PlayingStateList.MINION_STANDBY) != 0)
                {
                    if (GetSummon != null && GetSummon.CheckEnergy(data.recall_cost))
                    {
                        // The tap is ignored unless the spawn area effect is visible, which
                        // OnClicked_Slot turns on. Taps outside a summon selection therefore spawn
                        // nothing.
                        if (!SingletonBase<UnitManager>.Instance.spawnAreaEffect.activeInHierarchy)
                        {
                            return;
                        }

                        int result = 0;
                        Global.SearchType[] searchList = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex).SearchList;
                        Transform t = null;
                        if (SingletonBase<UnitManager>.Instance.Spawn(unitIndex, worldPosition, LayerMask.NameToLayer("Offensive"), GlobalBase<UserDataManager>.Instance.User_IDX, searchList, out t) )
                        {
                            // The summon count and the energy charge are only applied when the
                            // spawned transform is on the Offensive layer. The replay record below
                            // is written whenever Spawn reports success.
                            if (t != null && t.gameObject.layer == LayerMask.NameToLayer("Offensive"))
                            {
                                PlusSummonCount(unitIndex);
                                GetSummon.Minus_SummonGage(data.recall_cost);
                            }

                            if ((Battletype == BattleType.PVP)|| (Battletype == BattleType.REVENGE))
                            {
                                // The spawned object's name is stored in the record, and slot
                                // number and level come from selectMinion, so replays can find the
                                // unit and button.
                                string usr_idx = t.name;
                                int unitLevel = 0;
                                int menuNum = -1;
                                int squadLayer = -1;
                                string userIdx = GlobalBase<UserDataManager>.Instance.User_IDX;

                                unitLevel = selectMinion.unitlevel;
                                menuNum = selectMinion.arraynum;

                                squadLayer = LayerMask.NameToLayer("Offensive");

                                //리스폰
                                UNITSPAWN record = new UNITSPAWN(GetTimer.GetFlowTime,  (ushort)unitIndex, (byte)unitLevel, (sbyte)menuNum, worldPosition.x, worldPosition.y, worldPosition.z,  (byte)squadLayer, userIdx, usr_idx, RecordBody.TYPES.MINIONSPAWN);
                                record.cost = (byte)data.recall_cost;

                                CommanderManager.instance.recordManager.Add_Spawn(record);
                                SingletonBase<UnitManager>.Instance.rMemo.Add_Use(record.cost);
                                record.rCost = SingletonBase<UnitManager>.Instance.rMemo.Get_Remain();
                            }

                        }
                    }
                }
                break;
            case BattleType.CLAN:
                // The CLAN branch runs the same move and summon steps as PVE, but it has no
                // spawn-area check, no layer check on the spawned unit and no recording.
                if ((UIBattleClan_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0)
                {
                    #region 미니언 이동
                    if (Check_MovIng(worldPosition, ref trSelect))
                    {
                        if (GetSummon != null)
                        {
                            GetSummon.Minus_SummonGage((int)targetMoveCost);
                        }

                        movingCount++;
                        Set_MoveSquadCost();
                        if (GetMoveUnit != null)
                        {
                            GetMoveUnit.Set_Cost((int)GetMoveUnit.targetMoveCost);
                        }
                    }
                    else
                    {
                        UIBattleClan_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);

                        CommanderManager.instance.OutLine_Minion();

                        if (toggleMoveSquads != null)
                        {
                            for (int j = 0; j < toggleMoveSquads.Length; j++)
                            {
                                toggleMoveSquads[j].GetToggle.Set(false, true);
                            }
                        }
                    }
                    #endregion
                }
                else
                if ((UIBattleClan_Manager.instance.PlayingState & PlayingStateList.MINION_STANDBY) != 0)
                {
                    if (GetSummon != null && GetSummon.CheckEnergy(data.recall_cost))
                    {
                        Global.SearchType[] searchList = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex).SearchList;
                        if (SingletonBase<UnitManager>.Instance.Spawn(unitIndex, worldPosition, LayerMask.NameToLayer("Offensive"), GlobalBase<UserDataManager>.Instance.User_IDX, searchList))
                        {
                            PlusSummonCount(unitIndex);
                            GetSummon.Minus_SummonGage(data.recall_cost);

                        }
                    }
                }
                break;
            case BattleType.DAILY:
                // The DAILY branch works the same way as CLAN: it moves or summons without the
                // spawn-area gate and writes nothing to the record manager.
                if ((UIBattleDaily_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0)
                {
                    #region 미니언 이동
                    if (Check_MovIng(worldPosition, ref trSelect))
                    {
                        if (GetSummon != null)
                        {
                            GetSummon.Minus_SummonGage((int)targetMoveCost);
                        }

                        movingCount++;
                        Set_MoveSquadCost();
                        if (GetMoveUnit != null)
                        {
                            GetMoveUnit.Set_Cost((int)GetMoveUnit.targetMoveCost);
                        }
                    }
                    else
                    {
                        UIBattleDaily_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);

                        CommanderManager.instance.OutLine_Minion();

                        if (toggleMoveSquads != null)
                        {
                            for (int j = 0; j < toggleMoveSquads.Length; j++)
                            {
                                toggleMoveSquads[j].GetToggle.Set(false, true);
                            }
                        }
                    }
                    #endregion
                }
                else
                if ((UIBattleDaily_Manager.instance.PlayingState & PlayingStateList.MINION_STANDBY) != 0)
                {
                    if (GetSummon != null && GetSummon.CheckEnergy(data.recall_cost))
                    {
                        int result = 0;
                        Global.SearchType[] searchList = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex).SearchList;
                        if (SingletonBase<UnitManager>.Instance.Spawn(unitIndex, worldPosition, LayerMask.NameToLayer("Offensive"), GlobalBase<UserDataManager>.Instance.User_IDX, searchList))
                        {
                            PlusSummonCount(unitIndex);
                            GetSummon.Minus_SummonGage(data.recall_cost);

                        }
                    }
                }
                break;
        }


    }

    /// <summary>
    /// Tears down the module at the end of a battle. Every toggle is released and both arrays are
    /// set to null, so Initalize must run again before the toggles are used. The move counter and
    /// both selections are cleared, and the bar snaps to the hidden offset with a zero-length
    /// tween.
    /// </summary>
    public void OnRelease()
    {
        if (toggleMinions != null)
        {
            for (int i = 0; i < toggleMinions.Length; i++)
            {
                toggleMinions[i].OnRelease();
                toggleMinions[i] = null;
            }
            toggleMinions = null;
        }

        if (toggleMoveSquads != null)
        {
            for (int j = 0; j < toggleMoveSquads.Length; j++)
            {
                toggleMoveSquads[j].OnRelease();
                toggleMoveSquads[j] = null;
            }
            toggleMoveSquads = null;
        }
        movingCount = 0;
        selectMinion = null;
        selectSquad = null;
        LeanTweenY(movement, 0, LeanTweenType.easeOutCubic);
        if(queueMin!= null)
        {
            queueMin.Clear();
        }
    }

    /// <summary>
    /// Hides the spawn area; the toggle loop above it does no work.
    /// </summary>
    public void Reset()
    {
        if (toggleMinions != null)
        {
            for (int i = 0; i < toggleMinions.Length; i++)
            {
            }
        }

        SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);
    }

    /// <summary>
    /// Called after a unit is summoned. A commander unit refreshes slot 5 and enables its move
    /// toggle. A squad unit is mapped back to its deck slot and refreshes that slot, and units that
    /// are in neither case or not in the deck change nothing.
    /// </summary>
    public void PlusSummonCount(int unitIdx)
    {
        TableUnit.Data unitData = tableUnit.GetData(unitIdx);

        if (unitData != null)
        {
            if (unitData.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_COMMANDER)
            {
                if (toggleMinions != null)
                {
                    toggleMinions[5].RefreshCount();
                }

                if (toggleMoveSquads != null)
                {
                    toggleMoveSquads[5].SetMoveEnable(true);
                }
            }
            else if (unitData.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_SQUAD)
            {
                // Returns -1 when the unit is not in the selected deck, and that case is skipped
                // so no array is indexed with -1.
                int btnMinionIdx = ConvertUnitIdxToBtnMinionIdx(unitIdx);

                if (btnMinionIdx != -1)
                {
                    if (toggleMinions != null)
                    {
                        toggleMinions[btnMinionIdx].RefreshCount();
                    }

                    if (toggleMoveSquads != null)
                    {
                        toggleMoveSquads[btnMinionIdx].SetMoveEnable(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when a summoned unit is removed. Units are buffered in queueMin and handled one at a
    /// time until the queue is empty. The commander's move toggle is disabled outright. A squad's
    /// move toggle stays enabled only while UnitManager still counts more than zero of that unit
    /// summoned.
    /// </summary>
    public void MinusSummonCount(int unitIdx)
    {
        if(queueMin == null)
        {
            queueMin = new Queue<int>();
        }

        queueMin.Enqueue(unitIdx);
        while(queueMin.Count > 0)
        {
            int deqUnitIdx = queueMin.Dequeue();
            TableUnit.Data unitData = tableUnit.GetData(deqUnitIdx);

            if (unitData != null)
            {
                if (unitData.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_COMMANDER)
                {
                    if (toggleMoveSquads != null)
                    {
                        toggleMoveSquads[5].SetMoveEnable(false);
                    }
                }
                else if (unitData.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_SQUAD)
                {
                    int btnMinionIdx = ConvertUnitIdxToBtnMinionIdx(deqUnitIdx);

                    if (btnMinionIdx != -1)
                    {
                        if (toggleMinions != null)
                        {
                            toggleMinions[btnMinionIdx].RefreshCount();
                        }

                        if (toggleMoveSquads != null)
                        {
                            // DicBattleDeckSlotSummonCnt must already hold an entry for the unit,
                            // because the dictionary indexer is used without a ContainsKey check.
                            toggleMoveSquads[btnMinionIdx].SetMoveEnable(SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt[deqUnitIdx] > 0);
                        }
                    }
                }
            }
        }   
    }

    /// <summary>
    /// Enables each move toggle only if its slot maps to a known unit and current energy covers
    /// targetMoveCost. A toggle that is on but no longer allowed is switched off first. When no
    /// slot can move and the manager is waiting for a move target without enough energy, move mode
    /// is cancelled.
    /// </summary>
    public void SetEnableSummonMoveButton()
    {
        bool minionExist = false;

        for (int i = 0; i < toggleMoveSquads.Length; i++)
        {
            bool curCanMove = CheckEnableMinionMove(i);

            if (curCanMove)
            {
                minionExist = true;
            }

            // 선택되어 있었는데 더이상 불가능할 경우 - 선택 취소
            if (!curCanMove && toggleMoveSquads[i].GetToggle.value == true)
            {
                toggleMoveSquads[i].GetToggle.Set(false, true);
            }

            toggleMoveSquads[i].GetToggle.enabled = curCanMove;
        }

        ObscuredInt energy = GetSummon.summonCurEnergy;

        if (toggleMoveSquads != null)
        {
            for (int j = 0; j < toggleMoveSquads.Length; j++)
            {
                
                // Each move toggle also compares the raw energy value with its own cost to update
                // how it looks.
                toggleMoveSquads[j].SetToggleEnable((int)energy);
            }
        }

        if (minionExist == false)
        {
            switch (Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    if ((UIBattlePVEP_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        UIBattlePVEP_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                        CommanderManager.instance.OutLine_Minion();
                    }
                    break;

                case BattleType.CLAN:
                    if ((UIBattleClan_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        UIBattleClan_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                        CommanderManager.instance.OutLine_Minion();
                    }
                    break;
                case BattleType.DAILY:
                    if ((UIBattleDaily_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        UIBattleDaily_Manager.instance.eventTouchModule = null;
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                        CommanderManager.instance.OutLine_Minion();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Enables each summon toggle only for squad units whose recall_cost the current energy covers.
    /// The commander slot therefore never counts as summonable. When no slot qualifies, this module
    /// stops receiving taps, and the border line is hidden as well if the game is waiting on a move
    /// it can no longer pay for.
    /// </summary>
    public void SetEnableSummonMinionButtons()
    {
        bool minionExist = false;

        for (int i = 0; i < toggleMinions.Length; i++)
        {
            bool curCanMove = CheckEnableSummonMinion(i);

            if (curCanMove)
            {
                minionExist = true;
            }

            // Turning off a toggle that can no longer be afforded keeps the summon selection from
            // outlasting a drop in energy.
            if (!curCanMove && toggleMinions[i].GetToggle.value == true)
            {
                toggleMinions[i].Reset(false);
            }

            toggleMinions[i].GetToggle.enabled = curCanMove;
            toggleMinions[i].SetTweenWidgetValue(curCanMove);
        }

        ObscuredInt energy = GetSummon.summonCurEnergy;

        if (minionExist == false)
        {
            switch (Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    UIBattlePVEP_Manager.instance.eventTouchModule = null;
                    if ((UIBattlePVEP_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                    }
                    break;

                case BattleType.CLAN:
                    UIBattleClan_Manager.instance.eventTouchModule = null;
                    if ((UIBattleClan_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                    }
                    break;
                case BattleType.DAILY:
                    UIBattleDaily_Manager.instance.eventTouchModule = null;
                    if ((UIBattleDaily_Manager.instance.PlayingState & PlayingStateList.MINIONMOVE_STANDBY) != 0 && energy < targetMoveCost)
                    {
                        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reports whether the slot can be given a move order: the slot's unit must be in the unit
    /// table and energy must be at least targetMoveCost, which is 3. In RECORD, slots below 5 read
    /// the recorded minion at that index and slot 5 or higher reads the recorded avatar.
    /// </summary>
    private bool CheckEnableMinionMove(int btnIdx)
    {
        int unitIdx = 0;

        switch (Battletype)
        {
            case BattleType.RECORD:
                if (btnIdx < 5)
                {
                    unitIdx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions[btnIdx].idx;
                }
                else
                {
                    unitIdx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx;
                }

                break;
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                unitIdx = ConvertBtnMinionIdxToUnitIdx(btnIdx);

                break;
        }

        TableUnit.Data data = tableUnit.GetData(unitIdx);

        ObscuredInt summonCurEnergy = GetSummon.summonCurEnergy;

        if (data != null && summonCurEnergy >= targetMoveCost)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same unit lookup as CheckEnableMinionMove, but the check is against the unit's own
    /// recall_cost and the unit must be a squad. For example, a squad that costs 4 is enabled at
    /// energy 4 and disabled at energy 3.
    /// </summary>
    private bool CheckEnableSummonMinion(int btnIdx)
    {
        int unitIdx = 0;

        switch (Battletype)
        {
            case BattleType.RECORD:
                if (btnIdx < 5)
                {
                    unitIdx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions[btnIdx].idx;
                }
                else
                {
                    unitIdx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx;
                }

                break;
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                unitIdx = ConvertBtnMinionIdxToUnitIdx(btnIdx);

                break;
        }

        TableUnit.Data data = tableUnit.GetData(unitIdx);

        ObscuredInt summonCurEnergy = GetSummon.summonCurEnergy;

        if (data != null && data.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_SQUAD && summonCurEnergy >= data.recall_cost)
        {
            return true;
        }

        return false;
    }

    // 현재 버튼 미니언 인덱스로 컴퓨터에 저장 되어 있는 선택한 유닛의 인덱스를 가져옴
    private int ConvertBtnMinionIdxToUnitIdx(int btnMinionIdx)
    {
        // Returns 0 when the selected deck number has no deck. In that case tableUnit.GetData(0)
        // decides what the callers see.
        int resultInt = 0;

        if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
        {
            if (GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num].ContainsKey(btnMinionIdx))
            {
                resultInt = GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num][btnMinionIdx].Unit_IDX;
            }
            else
            {
                // A slot with no deck entry falls back to the selected avatar, which is how slot 5
                // resolves to the commander.
                resultInt = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_IDX;
            }
        }

        return resultInt;
    }

    // 컴퓨터에 저장 되어 있는 유닛 인덱스를 화면에 보이는 버튼의 미니언 인덱스로 가져옴
    public int ConvertUnitIdxToBtnMinionIdx(int unitIdx)
    {
        // Linear search over the selected deck's entries. It returns the first slot key that holds
        // the unit, or -1 if no slot holds it.
        int resultInt = -1;

        if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
        {
            var temp = GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num];

            foreach (var item in temp)
            {
                if (item.Value.Unit_IDX == unitIdx)
                {
                    resultInt = item.Key;
                    break;
                }
            }
        }

        return resultInt;
    }

    /// <summary>
    /// Returns true while the battle can go on: either the commander is still alive, or the given
    /// energy can pay for the cheapest squad that can still be summoned. In PVP and REVENGE,
    /// minions with no stamina left are left out. For example, with squad costs 5 and 7 and energy
    /// 6, the minimum is 5 and the result is true; with energy 4 it is false unless the commander
    /// lives.
    /// </summary>
    public bool CheckGameOver( int summonCurEnergy )
    {
        int minMinionCost = int.MaxValue;

        for (int i = 0, max = toggleMinions.Length; i < max; i++)
        {
            int unitIdx = ConvertBtnMinionIdxToUnitIdx(i);
            
            if ( Battletype == BattleType.PVP || Battletype ==  BattleType.REVENGE)
            {
                UserDataManager.Users_Minion unit_cur = GlobalBase<UserDataManager>.Instance.GetMinion(unitIdx);

                if ( unit_cur != null && unit_cur.Stemina_Current_Count <= 0 )
                {
                    continue;
                }
            }

            TableUnit.Data data = tableUnit.GetData(unitIdx);

            if (object.ReferenceEquals(data, null) == false && data.unit_type == (int)Global.DEF_UNIT_TYPE.KIND_OF_SQUAD && minMinionCost > data.recall_cost)
            {
                minMinionCost = Convert.ToInt32(data.recall_cost);
            }
        }

        // If no slot gave a usable squad, the minimum is set to 0. The "minMinionCost > 0" test
        // below then fails, so only the commander check can keep the battle going.
        if(minMinionCost == int.MaxValue)
        {
            minMinionCost = 0;
        }

        if (CommanderManager.instance.StillAlive() || ((summonCurEnergy >= minMinionCost) && minMinionCost > 0))
        {
            return true;
        }

        return false;
    }
}

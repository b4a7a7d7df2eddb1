/*
 * Runs the avatar summon toggle in the battle HUD. Initalize shows the avatar's unit icon on the
 * toggle: the selected avatar in live battles, where the toggle can be tapped, and the recorded
 * offensive avatar in replays, where its collider is off. Checking the toggle puts the battle UI
 * into AVATAR_STANDBY and shows the spawn area. OnTabScreen then spawns the selected avatar at the
 * touched world position. A successful avatar spawn disables the toggle, clears the standby bit,
 * records the spawn for PVP and REVENGE replays, and raises the summon count that OnDie lowers
 * again.
 */
using JalroRio;
using UnityEngine;

public class BattleModule_Avatar : BattleModule_Base, IBattle_Module
{
    //돌아갈 위치.
    public float movement;

    //소환 토글
    private UIToggle toggleAvatar;

    //아바타 생존 여부
    private bool isAlive;


    /// <summary>
    /// Both table accessors fetch the table from TableManager on every use; nothing is cached.
    /// </summary>
    private TableUnit tableUnit { get { return SingletonBase<TableManager>.Instance.Get<TableUnit>(); } }
    private TableUnitSkill tableUnitSkill { get { return SingletonBase<TableManager>.Instance.Get<TableUnitSkill>(); } }

    /// <summary>
    /// Uses the same find-or-instantiate pattern as the skill group, with the
    /// "Battle/BattleAvatarGroup" prefab.
    /// </summary>
    public static BattleModule_Avatar LoadPrefab(Transform parent)
    {
        if (parent == null) { return null; }

        BattleModule_Avatar _bat = null;
        for (int _index = 0; _index < parent.childCount; _index++)
        {
            Transform _tr = parent.GetChild(_index);
            _bat = _tr.GetComponent<BattleModule_Avatar>();
            if (_bat != null) { return _bat; }
        }
        if (_bat != null) { return _bat; }

        GameObject _go = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleAvatarGroup");
        _go.transform.parent = parent;
        _go.transform.localPosition = Vector3.zero;
        _go.transform.localRotation = Quaternion.identity;
        _go.transform.localScale = Vector3.one;

        _bat = _go.GetComponent<BattleModule_Avatar>();
        return _bat;
    }

    private void OnEnable()
    {
        SetPosY(movement);
    }


    public void Initalize(BattleType btype)
    {
        Battletype = btype;
        // The avatar counts as alive from Initalize onward, even before it has been spawned.
        isAlive = true;
        switch (btype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                UserDataManager.Users_Avatar _avatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
                TableUnit.Data _data = tableUnit.GetData(_avatar.Unit_IDX);

                // Clearing onChange before adding makes OnToggleAvatar the only listener on the
                // toggle.
                if (toggleAvatar == null)
                {
                    toggleAvatar = Trans.FindChild("ToggleAvatar").GetComponent<UIToggle>();
                    toggleAvatar.onChange.Clear();
                    toggleAvatar.onChange.Add(new EventDelegate(OnToggleAvatar));
                }
                UISprite sprite0 = toggleAvatar.transform.FindChild("Sprite").GetComponent<UISprite>();
                UISprite sprite1 = toggleAvatar.transform.FindChild("SelectedSprite").GetComponent<UISprite>();

                // The unselected and selected sprites both show the same icon, taken from the unit
                // row's atlas and sprite name.
                sprite0.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(_data.atlas);
                sprite0.spriteName = _data.sprite_name;
                sprite1.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(_data.atlas);
                sprite1.spriteName = _data.sprite_name;

                // The toggle is unchecked and fully enabled, and its collider, if present, is
                // turned on so the player can tap it.
                toggleAvatar.Set(false, true);
                toggleAvatar.enabled = true;
                toggleAvatar.GetComponent<UICustomActivate>().SetActivate(true);
                if (toggleAvatar.GetComponent<Collider>()) { toggleAvatar.GetComponent<Collider>().enabled = true; }
                break;
            case BattleType.RECORD:
                // A replay takes the unit index from the recorded offensive avatar instead of the
                // user's selection.
                int unit_idx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx;

                TableUnit.Data _data2 = tableUnit.GetData(unit_idx);

                if (toggleAvatar == null)
                {
                    toggleAvatar = Trans.FindChild("ToggleAvatar").GetComponent<UIToggle>();
                    toggleAvatar.onChange.Clear();
                    toggleAvatar.onChange.Add(new EventDelegate(OnToggleAvatar));
                }
                UISprite sprite2 = toggleAvatar.transform.FindChild("Sprite").GetComponent<UISprite>();
                UISprite sprite3 = toggleAvatar.transform.FindChild("SelectedSprite").GetComponent<UISprite>();

                sprite2.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(_data2.atlas);
                sprite2.spriteName = _data2.sprite_name;
                sprite3.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(_data2.atlas);
                sprite3.spriteName = _data2.sprite_name;

                toggleAvatar.Set(false, true);
                toggleAvatar.enabled = true;
                // UICustomActivate is added and activated only when it is missing. The collider is
                // disabled so the toggle cannot be tapped during playback.
                if (toggleAvatar.GetComponent<UICustomActivate>() == null) { toggleAvatar.gameObject.AddComponent<UICustomActivate>().SetActivate(true); }
                if (toggleAvatar.GetComponent<Collider>()) { toggleAvatar.GetComponent<Collider>().enabled = false; }

                break;
            case BattleType.DEFENCE:
                break;
        }
    }

    public void OnToggleAvatar()
    {
        // If UITutorialManager.ClickUIButton returns false, the change is ignored.
        if (!UITutorialManager.ClickUIButton()) { return; }

        int avatar_unit_idx = 0;

        // The border line is hidden for every accepted change, whether the toggle was checked or
        // unchecked.
        GlobalBase<PathNodeManager>.Instance.ShowBorderLine(false);
        if (toggleAvatar.value)
        {
            switch(Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    // RECORD and DEFENCE have no case, so no state is set in those modes.
                    UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.AVATAR_STANDBY;
                    break;
                case BattleType.CLAN:
                    UIBattleClan_Manager.instance.PlayingState = PlayingStateList.AVATAR_STANDBY;
                    break;
                case BattleType.DAILY:
                    UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.AVATAR_STANDBY;
                    break;
            }
            
            CommanderManager.instance.OutLine_Minion(0, false);
            SingletonBase<UnitManager>.Instance.ShowSpawnArea(true);
            avatar_unit_idx = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
            // With a selected avatar index of 0, a system message (string "170258") is printed;
            // the standby state set above stays as it is.
            if (avatar_unit_idx == 0)
            {
                UISystemMessage message = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();

                if (message != null) { message.PrintText(ResourceLoader.GetString("170258")); }
            }
        }
        else
        {
            SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);
        }
    }


    //오픈
    public void Open()
    {
        LeanTweenY(0f, 0.5f, LeanTweenType.easeOutCubic);
    }

    //끄기
    public void Closed()
    {
        LeanTweenY(movement, 0.5f, LeanTweenType.easeOutCubic);
    }

    //업데이트
    public void OnUpdate()
    {
    }


    //화면터치.
    //worldPosition = 화면을 터치했을때의 월드좌표
    public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        // The spawn uses the selected avatar index and ignores trSelect. It returns early when
        // there is no table row or when the tutorial check rejects this unit type.
        int selectUnitIdx = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
        TableUnit.Data unit_data = tableUnit.GetData(selectUnitIdx);
        if(unit_data == null){ return; }
        if (!UITutorialManager.UnitSpwan((Global.DEF_UNIT_TYPE)unit_data.unit_type)) { return;  }
        Global.SearchType[] _searchype = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().SearchList;
        // The unit spawns on the "Offensive" layer with the user's id and the avatar's search
        // list; nothing below runs unless Spawn returns true.
        if (SingletonBase<UnitManager>.Instance.Spawn(selectUnitIdx, worldPosition, LayerMask.NameToLayer("Offensive"), GlobalBase<UserDataManager>.Instance.User_IDX, _searchype))
        {
            // Only a unit of type AVATAR updates the toggle, the battle state and the summon
            // count.
            if (unit_data.unit_type == (int)Global.DEF_UNIT_TYPE.AVATAR)
            {
                isAlive = true;
                // The toggle is unchecked, disabled and deactivated, so it cannot be used again
                // until Initalize re-enables it.
                toggleAvatar.Set(false, true);
                toggleAvatar.enabled = false;
                toggleAvatar.GetComponent<UICustomActivate>().SetActivate(false);
                SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);

                switch (Battletype)
                {
                    case BattleType.PVE:
                    case BattleType.PVP:
                    case BattleType.REVENGE:
                        UIBattlePVEP_Manager.instance.eventTouchModule = null;
                        // Only the ATAB1_STANDBY bit is cleared, so any other state bits stay set.
                        UIBattlePVEP_Manager.instance.PlayingState &= ~PlayingStateList.ATAB1_STANDBY;

                        // Only PVP and REVENGE record the spawn. The record stores the flow time,
                        // the avatar index narrowed to ushort, a skill step of 0, the layer
                        // narrowed to byte, the user id and the name of the spawned transform.
                        if (Battletype == BattleType.PVP || Battletype == BattleType.REVENGE)
                        {
                            //리플레이 기록.
                            string user_idx = GlobalBase<UserDataManager>.Instance.User_IDX;
                            int avatar_unit_idx = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
                            int avatar_layer = LayerMask.NameToLayer("Offensive");
                            string transform_name = SingletonBase<UnitManager>.Instance.spawnedUnitTransform.name;
                            int avatar_skill_step = 0;
                            int avatar_summon_step = -1;

                            CommanderManager.instance.recordManager.Add_Spawn(new UNITSPAWN(GetTimer.GetFlowTime, (ushort)avatar_unit_idx, (byte)avatar_skill_step, -1, worldPosition.x, worldPosition.y, worldPosition.z, (byte)avatar_layer, user_idx, transform_name
                                                                                             ,RecordBody.TYPES.AVATARSPAWN));
                        }
                        break;
                    case BattleType.CLAN:
                        UIBattleClan_Manager.instance.eventTouchModule = null;
                        UIBattleClan_Manager.instance.PlayingState &= ~PlayingStateList.ATAB1_STANDBY;
                        break;
                    case BattleType.DAILY:
                        UIBattleDaily_Manager.instance.eventTouchModule = null;
                        UIBattleDaily_Manager.instance.PlayingState &= ~PlayingStateList.ATAB1_STANDBY;
                        break;
                }

                // OnDie decrements this count with the same unit index.
                GetMinion.PlusSummonCount(GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_IDX);
            }
        }
    }

    public void OnRelease()
    {
        LeanTweenY(movement, 0, LeanTweenType.easeOutCubic);
        // Snaps back to the hidden offset and forgets the toggle, so the next Initalize rebuilds
        // it.
        toggleAvatar = null;
    }

    public void Reset()
    {
        // Unchecks the toggle only if it is cached, but hides the spawn area in every case.
        if (toggleAvatar != null)
        {
            toggleAvatar.Set(false, true);
        }
        SingletonBase<UnitManager>.Instance.ShowSpawnArea(false);
    }

    public void OnDie()
    {
        isAlive = false;
        // Undoes the summon-count increment made by a successful spawn in OnTabScreen.
        GetMinion.MinusSummonCount(GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_IDX);
    }
    
    public bool IsAlive()
    {
        return isAlive;
    }
}

/*
 * Runs the two avatar-skill buttons in the battle HUD. LoadPrefab reuses or creates the group, and
 * Initalize builds one SkillBtnData per button. In live battles the skills come from the selected
 * avatar's unit table row and the buttons can be pressed; in replays they come from the recorded
 * offensive avatar skills and the buttons cannot. OnUpdate drives the buttons every frame and,
 * once the avatar's HP reaches zero, releases them and runs the active battle UI's skill-cancel
 * handler. Open and Closed slide the group vertically, and OnRelease drops the buttons so OnUpdate
 * stops until the next Initalize.
 */
using JalroRio;
using UnityEngine;

public class BattleModule_AvataSkill : BattleModule_Base, IBattle_Module
{
    //돌아갈 위치.
    public float movement;

    /// <summary>
    /// Stays null until Initalize runs for a type other than DEFENCE, and OnRelease sets it back to
    /// null; OnUpdate and OnRelease skip their loops while it is null.
    /// </summary>
    private SkillBtnData[] _skillBtnDatas;
    public SkillBtnData[] SkillBtnDatas { get { return _skillBtnDatas; } }

    /// <summary>
    /// Returns the first direct child of parent that carries this component. Only when none does,
    /// it instantiates the "Battle/BattleSkillGroup" UI prefab under parent with a zero local
    /// position, identity rotation and unit scale. A null parent returns null.
    /// </summary>
    public static BattleModule_AvataSkill LoadPrefab(Transform parent)
    {
        if (parent == null) { return null; }

        BattleModule_AvataSkill _bat = null;
        for (int _index = 0; _index < parent.childCount; _index++)
        {
            Transform _tr = parent.GetChild(_index);
            _bat = _tr.GetComponent<BattleModule_AvataSkill>();
            if (_bat != null) { return _bat; }
        }
        if (_bat != null) { return _bat; }

        GameObject _go = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleSkillGroup");
        _go.transform.parent = parent;
        _go.transform.localPosition = Vector3.zero;
        _go.transform.localRotation = Quaternion.identity;
        _go.transform.localScale = Vector3.one;

        _bat = _go.GetComponent<BattleModule_AvataSkill>();
        return _bat;
    }

    private void OnEnable()
    {
        // The group starts at the hidden offset each time it is enabled, so Open always tweens in
        // from the same place.
        SetPosY(movement);
    }

    //오프젝트 초기화
    public void Initalize(BattleType btype)
    {
        // Stored for OnSkillButtonPressed, which uses it to choose which battle UI manager to
        // switch to SKILL_STANDBY.
        Battletype = btype;
        switch (btype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                _skillBtnDatas = null;

                // Live battles read the selected avatar's unit row, and its skill_idx entries 1
                // and 2 feed buttons 0 and 1.
                TableUnit.Data _unitdata = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX());

                _skillBtnDatas = new SkillBtnData[2];

                TableUnitSkill.Data skilldata = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(_unitdata.skill_idx[1]);
                // A skill whose attack_type is 16 or 17 gets OnSkillButton_NoneDrag as its
                // callback, and any other skill gets OnSkillButtonPressed. Button 0 passes 1 as
                // its last argument and button 1 passes 2.
                if (skilldata.attack_type == 16 || skilldata.attack_type == 17)
                {
                    _skillBtnDatas[0] = new SkillBtnData(OnSkillButton_NoneDrag, Trans.FindChild("BtnSkill0"), _unitdata.skill_idx[1], 1);
                }
                else
                {
                    _skillBtnDatas[0] = new SkillBtnData(OnSkillButtonPressed, Trans.FindChild("BtnSkill0"), _unitdata.skill_idx[1], 1);
                }

                skilldata = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(_unitdata.skill_idx[2]);
                if (skilldata.attack_type == 16 || skilldata.attack_type == 17)
                {
                    _skillBtnDatas[1] = new SkillBtnData(OnSkillButton_NoneDrag, Trans.FindChild("BtnSkill1"), _unitdata.skill_idx[2], 2);
                }
                else
                {
                    _skillBtnDatas[1] = new SkillBtnData(OnSkillButtonPressed, Trans.FindChild("BtnSkill1"), _unitdata.skill_idx[2], 2);
                }

                // Colliders stay on in live battles so touches reach both buttons.
                for (int _index = 0; _index < _skillBtnDatas.Length; _index++)
                {
                    _skillBtnDatas[_index].SetColliderEnable(true);
                }
                break;
            case BattleType.RECORD:
                _skillBtnDatas = null;

                // In a replay the skill indices and levels passed to the buttons come from entries
                // 0 and 1 of the recorded offensive avatar skills.
                int unit_idx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx;
                TableUnit.Data _unitdata2 = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unit_idx);

                _skillBtnDatas = new SkillBtnData[2];
                _skillBtnDatas[0] = new SkillBtnData(OnSkillButtonPressed, Trans.FindChild("BtnSkill0"), 1,
                      CommanderManager.instance.recordManager.Get_OffenceAvatarSkill().skill_Idx[0],
                      CommanderManager.instance.recordManager.Get_OffenceAvatarSkill().skill_Lv[0]);
                _skillBtnDatas[1] = new SkillBtnData(OnSkillButtonPressed, Trans.FindChild("BtnSkill1"), 2,
                      CommanderManager.instance.recordManager.Get_OffenceAvatarSkill().skill_Idx[1],
                      CommanderManager.instance.recordManager.Get_OffenceAvatarSkill().skill_Lv[1]);

                // Colliders are turned off in a replay, so touches never reach the buttons.
                for (int _index = 0; _index < _skillBtnDatas.Length; _index++)
                {
                    _skillBtnDatas[_index].SetColliderEnable(false);
                }
                break;
            // DEFENCE builds no buttons, and the array keeps whatever value it already had.
            case BattleType.DEFENCE:
                break;
        }
    }

    //오픈
    public void Open()
    {
        // Tweens the group to local Y 0 over 0.5 s with an ease-out cubic curve.
        LeanTweenY(0f, 0.5f, LeanTweenType.easeOutCubic);
    }

    //리셋
    public void Reset()
    {
    }

    //끄기
    public void Closed()
    {
        LeanTweenY(movement, 0.5f, LeanTweenType.easeOutCubic);
    }

    //업데이트 
    public void OnUpdate()
    {
        if (_skillBtnDatas != null)
        {
            // Each button runs its own update and then its pressed-state update every frame,
            // before the death check.
            int loop = _skillBtnDatas.Length;
            for (int _index = 0; _index < loop; _index++)
            {
                _skillBtnDatas[_index].OnUpdate();
                _skillBtnDatas[_index].PressedBtn.PressedUpdate();
            }

            // This check repeats every frame while HP is 0 or below: held buttons are released,
            // then the skill-cancel module of the matching battle UI runs its cancel handler. A
            // battle mode not listed below only gets the button release.
            if (GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().NowHP <= 0)
            {
                for (int _index = 0; _index < loop; _index++)
                {
                    _skillBtnDatas[_index].PressedBtn.AvatarDeadToRelease();
                }
                switch (GlobalBase<BattleManager>.Instance.battleMode)
                {
                    case UIResult_Manager.BattleMode.PVP:
                    case UIResult_Manager.BattleMode.PVE:
                    case UIResult_Manager.BattleMode.REVENGE:
                        ((BattleModule_SkillCancel)UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL]).onClicked_Cancel();
                        break;
                    case UIResult_Manager.BattleMode.CVC:
                        ((BattleModule_SkillCancel)UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL]).onClicked_Cancel();
                        break;
                    case UIResult_Manager.BattleMode.DAILY:
                        ((BattleModule_SkillCancel)UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL]).onClicked_Cancel();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 화면을 터치하여 스킬이펙트를 사용했을때 호출됩니다.
    /// </summary>
    /// <param name="trSelect">스킬아이콘 트랜스폼 입니다.</param>
    /// <param name="worldPosition">유닛 위치입니다.</param>
    public void OnTabScreen(Transform trSelect, Vector3 worldPosition) {}

    //아바타 스킬 버튼을 눌렀을경우, 눌린 상태 settting.
    public void OnSkillButtonPressed(bool flag)
    {
        // Only a press (true) acts; false is ignored.
        if (!flag) { return; }

        // RECORD and DEFENCE have no case, so a press changes no state in those modes.
        switch(Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.REVENGE:
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.SKILL_STANDBY;
                break;
            case BattleType.CLAN:
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.SKILL_STANDBY;
                break;
            case BattleType.DAILY:
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.SKILL_STANDBY;
                break;
        }
    }

    private void OnSkillButton_NoneDrag(bool flag)
    {

    }

    public void OnRelease()
    {
        // Snaps back to the hidden offset with a zero-length tween, then releases every button and
        // forgets the array.
        LeanTweenY(movement, 0, LeanTweenType.easeOutCubic);

        if (_skillBtnDatas != null)
        {
            for (int _index = 0; _index < _skillBtnDatas.Length; _index++)
            {
                _skillBtnDatas[_index].OnRelease();
            }
        }
        _skillBtnDatas = null;
    }
}

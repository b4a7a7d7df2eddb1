/*
 * Shows one unit's skills as a toggle list with a name, a description, and level-up and reset
 * buttons, and forwards the player's actions to the avatar management model. SetSkillPopup stores
 * the skill index array and the selected slot, wires references once through Init, and calls
 * Refresh. Refresh reads the user's skill levels and skill points from UserDataManager to fill the
 * labels and button states. Toggle changes rerun Refresh, and it is also handed to the resource
 * bar. requestLevelUp carries a level-up click into the next Refresh so the effect plays once.
 */
using UnityEngine;

public class SkillPopup : JalroRio.UIObjectBase
{
    NguiAnim anim;
    UITable m_tableSkill;
    UIToggle[] skillToggles;
    ResourceAttacher skillLevelUp;
    UILabel lblSkillName, lblDesc;
    UIButton btnReset, btnLevelUp;
    GameObject objMaxLevel;

    UICard.UIItemInfo infoReset;
    UICard.UIItemInfo infoLevelUp;

    /// <summary>
    /// Filled by the tableUnitSkill property on first read.
    /// </summary>
    TableUnitSkill _tableUnitSkill;
    TableUnitSkill.Data dataUnitSkill;

    /// <summary>
    /// Skill indices, one per toggle in order. Refresh reads skills[i] for every toggle, so the
    /// array must be at least as long as skillToggles.
    /// </summary>
    int[] skills;
    /// <summary>
    /// Slot of the selected toggle; set to -1 by OnClickBack.
    /// </summary>
    int selectedIdx;
    /// <summary>
    /// The unit's skill points, recomputed on each Refresh.
    /// </summary>
    int sp;

    /// <summary>
    /// Set by OnClickLevelUp and consumed by the next Refresh, which shows the effect and clears
    /// it.
    /// </summary>
    bool requestLevelUp = false;

    AvatarManagement_Model Model { get { return AvatarManagement_Manager.instance.Model; } }

    TableUnitSkill tableUnitSkill
    {
        get
        {
            if (_tableUnitSkill == null)
            {
                _tableUnitSkill = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
            }
            return _tableUnitSkill;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Init()
    {
        // All lookups and event wiring happen only once, so handlers are never added twice.
        if (IsInit.Equals(false))
        {
            base.Init();

            // アニメーション用
            Transform trs = transform.FindChild("Anim");
            anim = JalroRio.UITool.FindComponent<NguiAnim>(trs);
            trs = transform.FindChild("Anim/Content");

            m_tableSkill = trs.FindChild("Skill").GetComponent<UITable>();
            skillToggles = trs.FindChild("Skill").GetComponentsInChildren<UIToggle>(true);
            skillLevelUp = JalroRio.UITool.FindComponent<ResourceAttacher>(trs, "SkillLevelUpEffect");

            //이벤트
            for (int i = 0; i < skillToggles.Length; i++)
            {
                // The handler is bound by method name, with the toggle and its slot as its two
                // arguments. Renaming OnChangeToggle or changing its parameters breaks this link
                // without a compile error.
                EventDelegate ed = new EventDelegate(this, "OnChangeToggle");
                ed.parameters[0] = new EventDelegate.Parameter(skillToggles[i]);
                ed.parameters[1] = new EventDelegate.Parameter(i);
                skillToggles[i].onChange.Add(ed);
            }

            lblSkillName = trs.FindChild("lblSkillName").GetComponent<UILabel>();
            lblDesc = trs.FindChild("lblDesc").GetComponent<UILabel>();

            btnReset = trs.FindChild("btnReset").GetComponent<UIButton>();
            // Clearing first removes any handlers already attached to the button, so only
            // OnClickReset runs.
            btnReset.onClick.Clear();
            btnReset.onClick.Add(new EventDelegate(OnClickReset));

            infoReset = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(btnReset, "Price");

            btnLevelUp = trs.FindChild("btnLevelUp").GetComponent<UIButton>();
            btnLevelUp.onClick.Clear();
            btnLevelUp.onClick.Add(new EventDelegate(OnClickLevelUp));

            infoLevelUp = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(btnLevelUp, "Price");

            objMaxLevel = JalroRio.UITool.FindGameObject(trs, "btnMaxLevel");
        }
    }

    /// <summary>
    /// 기본정보 세팅
    /// </summary>
    public void SetSkillPopup(int[] skills, int selectedIdx)
    {
        // 초기화
        Init();
        // Drops a pending effect left from an earlier opening.
        requestLevelUp = false;

        // 스킬목록
        this.skills = skills;

        // 선택된 스킬
        this.selectedIdx = selectedIdx;
        // selectedIdx is assigned before the toggle is switched on. If the change callback fires,
        // OnChangeToggle sees the same slot and returns instead of refreshing.
        skillToggles[selectedIdx].Set(true, true);

        // 이펙트 OFF
        skillLevelUp.SetActive(false);

        // UnitSkill 정보
        dataUnitSkill = tableUnitSkill.GetData(skills[selectedIdx]);

        // 새로고침
        Refresh();

        // 활성화
        gameObject.SetActive(true);

        // 애니메이션 실행
        anim.PlayForward();

        // 재화 표시
        UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.SP, false);
        // Refresh is passed to the resource bar together with the unit index.
        UIUserResouce_Manager.instance.SetSPData(dataUnitSkill.unit_idx, Refresh);

        AvatarManagement_Manager.instance.IsProcessing = false;
    }

    /// <summary>
    /// 새로고침
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        // 스킬목록
        for (int i = 0; i < skillToggles.Length; i++)
        {
            skillToggles[i].GetComponent<AvatarSkill_Info>().Set(skills[i]);
        }

        // Enabled and repositioned so the table lays the toggles out again after their content
        // changes.
        m_tableSkill.enabled = true;
        m_tableSkill.Reposition();

        // 스킬정보
        int skillIDX = skills[selectedIdx];
        // Defaults used when the user has no record: level 1, reset disabled, and 0 SP.
        int level = 1;
        bool resetEnable = false;
        sp = 0;

        dataUnitSkill = tableUnitSkill.GetData(skillIDX);

        // 유저정보가 있으면 표시
        if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills.ContainsKey(dataUnitSkill.unit_idx) == true)
        {
            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[dataUnitSkill.unit_idx].ContainsKey(dataUnitSkill.idx) == true)
            {
                level = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[dataUnitSkill.unit_idx][dataUnitSkill.idx].Skill_Level;
            }

            // Reset is enabled when any skill of this unit, not only the selected one, is above
            // level 1. For example, levels 1, 1 and 3 enable it.
            foreach (UserDataManager.Users_Avatar_Skill skillInfo in JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[dataUnitSkill.unit_idx].Values)
            {
                // 1이상인 스킬이 존재하면 리셋 버튼 활성화
                if (skillInfo.Skill_Level > 1)
                {
                    resetEnable = true;
                    break;
                }
            }
        }
        if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(dataUnitSkill.unit_idx) == true)
            sp = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[dataUnitSkill.unit_idx].Skill_Point;

        lblSkillName.text = string.Format("{0} {1}", JalroRio.UITool.GetLevelString(level, 1), dataUnitSkill.name);
        lblDesc.text = GlobalFunction.GetSkillDesc(skillIDX, level);

        //초기화버튼
        int honorCost = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue("SKILL_RESET_HONOR_POINT");
        JalroRio.UITool.SetButtonEnable(btnReset, resetEnable);
        infoReset.SetData_Price(Global.EDEF_ITEM_TYPE.HONOR_POINT, honorCost, true);

        // 최대레벨인 경우
        if (dataUnitSkill.skill_level_max <= level)
        {
            objMaxLevel.SetActive(true);
            btnLevelUp.gameObject.SetActive(false);
        }
        else
        {
            objMaxLevel.SetActive(false);
            btnLevelUp.gameObject.SetActive(true);

            // 사용가능 버튼상태
            JalroRio.UITool.SetButtonEnable(btnLevelUp, sp > 0);
            infoLevelUp.SetData_Price(Global.EDEF_ITEM_TYPE.SKILL_POINT, 1, false);
        }

        // 레벨업 이펙트
        if (requestLevelUp == true)
        {
            skillLevelUp.transform.position = skillToggles[selectedIdx].transform.position;
            skillLevelUp.SetActive(true);
        }
        else
        {
            skillLevelUp.SetActive(false);
        }
        requestLevelUp = false;
    }

    void OnChangeToggle(UIToggle toggleObj, int idx)
    {
        // Ignores the off event from the toggle being deselected and a repeat of the current slot,
        // so each selection change refreshes once.
        if (toggleObj.value == false)
        {
            return;
        }

        if (selectedIdx == idx)
        {
            return;
        }

        // Switching skills drops a pending effect so it does not appear on the new slot.
        requestLevelUp = false;
        selectedIdx = idx;
        Refresh();
    }

    void OnClickReset()
    {
        if (dataUnitSkill != null)
        {
            int unit_idx = dataUnitSkill.unit_idx;
            TableUnit.Data dataUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unit_idx);
            if (dataUnit != null)
            {
                string title = GlobalFunction.GetString(10040114);
                string desc = string.Format(GlobalFunction.GetString(10040242), dataUnit.name);
                // Bound by name to OnDelSkillResetOK with the unit index as its argument, so the
                // model is told only after the player confirms.
                EventDelegate OK = new EventDelegate(this, "OnDelSkillResetOK");
                OK.parameters[0] = new EventDelegate.Parameter(unit_idx);

                PopupManager.instance.AddAvatarPopup(title, desc, unit_idx, PopupManager.POPUPTYPE.OK_CANCEL, OK);
            }
        }
    }

    void OnDelSkillResetOK(int unit_idx)
    {
        PopupManager.instance.Close(false);
        Model.OnClickSkillReset(unit_idx);
    }

    void OnClickLevelUp()
    {
        // Set before asking the model, so the next Refresh shows the effect.
        requestLevelUp = true;
        Model.OnClickSkillLevelUp(skills[selectedIdx]);
    }

    /// <summary>
    /// Checks the ruby balance first and stops if CheckUserResourceAndLinkShopPopup returns false.
    /// Otherwise it opens a buy popup whose message adds, in color markup, how many points this
    /// unit has bought and how many it can buy. Confirming asks the model to buy a point.
    /// </summary>
    void OnClickBuySkillPoint()
    {
        TableDefineConst tableDefine = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
        int rubyPerSP = tableDefine.GetValue("RUBY_PER_SKILL_POINT");
        if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, rubyPerSP) == false)
        {
            return;
        }

        TableUnitSkill tableUnitSkill = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
        TableUnitSkill.Data dataSkill = tableUnitSkill.GetData(skills[selectedIdx]);

        if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(dataSkill.unit_idx) == true)
        {
            UserDataManager.Users_Avatar avaterInfo = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[dataSkill.unit_idx];
            TableUnit.Data dataAvater = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avaterInfo.Unit_IDX);

            string title = GlobalFunction.GetString(170021); // 스킬포인트 구매
            string message = string.Format("{0}\n[0DFF49]({1}/{2})[-]", GlobalFunction.GetString(180025), avaterInfo.Skill_Point_Buy, dataAvater.buyable_skill_point);
            PopupManager.instance.AddResourceBuyPopup(title, message, rubyPerSP, Global.EDEF_CASH_TYPE.SKILL_POINT, 1, Global.EDEF_CASH_TYPE.GOLD, 0, new EventDelegate(OnClickBuySkillPointConfirm));
        }
    }

    void OnClickBuySkillPointConfirm()
    {
        PopupManager.instance.Close(false);
        Model.OnClickBuySkillPoint();
    }

    public override void OnClickBack()
    {
        // Each active toggle is switched off with notification; OnChangeToggle ignores off events,
        // so no Refresh runs here.
        for (int i = 0; i < skillToggles.Length; i++)
        {
            if (skillToggles[i].value)
            {
                skillToggles[i].Set(false, true);
            }
        }

        // Refresh indexes skills[selectedIdx], so SetSkillPopup must run again before the next
        // Refresh.
        selectedIdx = -1;
        dataUnitSkill = null;
        AvatarManagement_Manager.instance.Event_Pop();
    }

    protected override void PostClose()
    {
        // Restores the resource bar that SetSkillPopup changed and clears IsProcessing.
        UIUserResouce_Manager.instance.BackUI();
        AvatarManagement_Manager.instance.IsProcessing = false;
    }
}

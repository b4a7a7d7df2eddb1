/*
 * Shows a popup with one toggle per skill, plus the name and description of the selected skill.
 * Init wires each toggle once to OnChangeToggle with its own index. SetSkillPopup fills the
 * skills, selects one, animates in and frees the manager. Switching toggles refreshes the text,
 * and OnClickBack clears the selection, closes the popup and lets the manager accept the same
 * skill event again.
 */
using UnityEngine;

public class CreateAvatar_SkillPopup : JalroRio.UIObjectBase
{
    UITable m_tableSkill;
    UIToggle[] skillToggles;

    UILabel lblSkillName, lblDesc;

    NguiAnim anim;
    TableUnitSkill _tableUnitSkill;

    TableUnitSkill tableUnitSkill
    {
        get
        {
            if (_tableUnitSkill == null)
                _tableUnitSkill = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
            return _tableUnitSkill;
        }
    }

    TableUnitSkill.Data dataUnitSkill;

    CreateAvatar_Manager GetManager { get { return CreateAvatar_Manager.instance; } }

    int[] skills;
    int selectedIdx;
    protected override void Init()
    {
        if (IsInit == false)
        {
            base.Init();

            Transform tf = transform;
            
            anim = tf.FindChild("Anim").GetComponent<NguiAnim>();
            m_tableSkill = tf.FindChild("Anim/Content/Skill").GetComponent<UITable>();
            // The true argument includes inactive toggles, so all of them are found even while the
            // popup is hidden.
            skillToggles = tf.FindChild("Anim/Content/Skill").GetComponentsInChildren<UIToggle>(true);

            for (int i = 0; i < skillToggles.Length; i++)
            {
                // Each delegate carries its toggle and index as parameters, so one handler serves
                // every toggle.
                EventDelegate ed = new EventDelegate(this, "OnChangeToggle");
                ed.parameters[0] = new EventDelegate.Parameter(skillToggles[i]);
                ed.parameters[1] = new EventDelegate.Parameter(i);
                skillToggles[i].onChange.Add(ed);
            }

            lblSkillName = tf.FindChild("Anim/Content/lblSkillName").GetComponent<UILabel>();
            lblDesc = tf.FindChild("Anim/Content/lblDesc").GetComponent<UILabel>();
        }
    }

    void Start()
    {
        // Starts hidden; SetSkillPopup activates it.
        gameObject.SetActive(false);
    }

    public void SetSkillPopup(int[] skills, int selectedIdx)
    {
        Init();
        
        this.skills = skills;
        this.selectedIdx = selectedIdx;

        // selectedIdx must be a valid toggle index, which the UI supplies as 0 to 3.
        skillToggles[selectedIdx].Set(true, true);

        dataUnitSkill = tableUnitSkill.GetData(skills[selectedIdx]);

        Refresh();
        gameObject.SetActive(true);
        anim.PlayForward();

        GetManager.IsProcessing = false;
    }

    public override void Refresh()
    {
        base.Refresh();

        // Expects skills to have at least as many entries as there are toggles.
        for (int i = 0; i < skillToggles.Length; i++)
        {
            skillToggles[i].GetComponent<AvatarSkill_Info>().Set(skills[i]);                   
        }

        m_tableSkill.enabled = true;
        m_tableSkill.Reposition();

        int lastSkillIndex = skills[selectedIdx];
        // Level is fixed at 1 for this preview.
        int replaceLevel = 1;
        dataUnitSkill = tableUnitSkill.GetData(lastSkillIndex);

        lblSkillName.text = string.Format("{0} {1}", JalroRio.UITool.GetLevelString(replaceLevel, 1), dataUnitSkill.name);
        lblDesc.text = GlobalFunction.GetSkillDesc(lastSkillIndex, replaceLevel);
    }

    void OnChangeToggle(UIToggle toggleObj, int idx)
    {
        // Ignores the off event of the previously selected toggle and any click on the toggle
        // already selected.
        if (false == toggleObj.value) return;
        if (selectedIdx == idx) return;
        selectedIdx = idx;
        Refresh();
    }

    public override void OnClickBack()
    {
        for (int i = 0; i < skillToggles.Length; i++)
        {
            // Setting with notify raises onChange, which OnChangeToggle ignores because the value
            // is now false.
            if (skillToggles[i].value)
                skillToggles[i].Set(false, true);
        }
        
        // A value of -1 makes any toggle chosen next count as a change.
        selectedIdx = -1;
        dataUnitSkill = null;
        // Resetting beforeArg lets the same SkillPopUp event be dispatched again.
        GetManager.beforeArg = CreateAvatar_Manager.EventArg.Popupcancel;

        Close(true);
        GetManager.IsProcessing = false;
        GetManager.Event_Pop();
    }

    protected override void PostClose()
    {
        GetManager.IsProcessing = false;
    }
}

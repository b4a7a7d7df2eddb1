/*
 * Presents the avatar creation screen: sliding panels, a stat and skill panel, a 3D preview of the
 * chosen unit and the select button. Each widget is found by child path the first time its
 * property is read, then cached. The model calls UiOpen, UiHide, SetAvatar and the skill popup
 * methods, and each path eventually clears the manager's busy flag so the next event can run.
 * Button handlers only push events to the manager rather than acting directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CreateAvatar_UI : MonoBehaviour
{
    public CreateAvatar_Model MODEL { get { return CreateAvatar_Manager.instance.Model; } }
    public CreateAvatar_Manager GetManager { get { return CreateAvatar_Manager.instance; } }

    NguiAnim[] uianims;
    public NguiAnim[] UiAnims
    {
        get
        {
            if (uianims == null)
            {
                // Three sliding panels in the order right, left, bottom; UiOpen and UiHide animate
                // all of them.
                uianims = new NguiAnim[] { 
                    transform.FindChild("Anchor_Right/Anim").GetComponent<NguiAnim>(),
                    transform.FindChild("Anchor_Left/Anim").GetComponent<NguiAnim>(),
                    transform.FindChild("Anchor_Bottom/Anim").GetComponent<NguiAnim>()
                };
            }
            return uianims;
        }
        set { uianims = value; }
    }
    UIWidget cameraView;
    public UIWidget CameraView
    {
        get
        {
            if (cameraView == null)
                cameraView = transform.FindChild("Anchor_Center/CameraView").GetComponent<UIWidget>();
            return cameraView;
        }
        set { cameraView = value; }
    }


    IDictionary<Global.AvatarInfoType, IStatType> dicStatTypes;
    public IDictionary<Global.AvatarInfoType, IStatType> DicStatTypes
    {
        get
        {
            if (dicStatTypes == null)
            {
                // Maps each info type to the widget that shows it. The value and bar entries for
                // one stat are different components on the same child; for example, Hp and HpBar
                // both live on Stat/Grid/hp.
                dicStatTypes = new Dictionary<Global.AvatarInfoType, IStatType>(new FastEnumIntEqualityComparer<Global.AvatarInfoType>());

                dicStatTypes.Add(Global.AvatarInfoType.AvatarName, transform.FindChild("Anchor_Left/Anim/Name/Name Label").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(Global.AvatarInfoType.AvatarDesc, transform.FindChild("Anchor_Left/Anim/Name/Descript Label").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(Global.AvatarInfoType.AvatarLevel, transform.FindChild("Anchor_Left/Anim/Name/lblLevel").GetComponent<AvatarText_Type>());

                dicStatTypes.Add(Global.AvatarInfoType.Hp, transform.FindChild("Anchor_Left/Anim/Stat/Grid/hp").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.Ap, transform.FindChild("Anchor_Left/Anim/Stat/Grid/ap").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.Range, transform.FindChild("Anchor_Left/Anim/Stat/Grid/range").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.MoveSpeed, transform.FindChild("Anchor_Left/Anim/Stat/Grid/movespeed").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.AtkSpeed, transform.FindChild("Anchor_Left/Anim/Stat/Grid/atkspeed").GetComponent<AvatarStat_ValueType>());

                dicStatTypes.Add(Global.AvatarInfoType.HpBar, transform.FindChild("Anchor_Left/Anim/Stat/Grid/hp").GetComponent<AvatarStat_BarType>());
                dicStatTypes.Add(Global.AvatarInfoType.ApBar, transform.FindChild("Anchor_Left/Anim/Stat/Grid/ap").GetComponent<AvatarStat_BarType>());
                dicStatTypes.Add(Global.AvatarInfoType.RangeBar, transform.FindChild("Anchor_Left/Anim/Stat/Grid/range").GetComponent<AvatarStat_BarType>());
                dicStatTypes.Add(Global.AvatarInfoType.MoveSpeedBar, transform.FindChild("Anchor_Left/Anim/Stat/Grid/movespeed").GetComponent<AvatarStat_BarType>());
                dicStatTypes.Add(Global.AvatarInfoType.AtkSpeedBar, transform.FindChild("Anchor_Left/Anim/Stat/Grid/atkspeed").GetComponent<AvatarStat_BarType>());

                dicStatTypes.Add(Global.AvatarInfoType.Attr, transform.FindChild("Anchor_Left/Anim/Attr").GetComponent<AvatarAttr_Type>());

                // Skill1 to Skill4 map to two active and two passive slots, which SetAvatar fills
                // from skill_idx 1 to 4.
                dicStatTypes.Add(Global.AvatarInfoType.Skill1, transform.FindChild("Anchor_Left/Anim/Skill/ActiveSkill_01").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(Global.AvatarInfoType.Skill2, transform.FindChild("Anchor_Left/Anim/Skill/ActiveSkill_02").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(Global.AvatarInfoType.Skill3, transform.FindChild("Anchor_Left/Anim/Skill/PassiveSkill_01").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(Global.AvatarInfoType.Skill4, transform.FindChild("Anchor_Left/Anim/Skill/PassiveSkill_02").GetComponent<AvatarSkill_Info>());   
            }
            return dicStatTypes;
        }
        set { dicStatTypes = value; }
    }
    CreateAvatar_List avatarList;
    public CreateAvatar_List AvatarList
    {
        get
        {
            if (avatarList == null)
                avatarList = transform.FindChild("Anchor_Right/Anim/AvatarList").GetComponent<CreateAvatar_List>();
            return avatarList;
        }
        set { avatarList = value; }
    }


    UIButton btnSelect;
    public UIButton BtnSelect
    {
        get
        {
            if (btnSelect == null)
                btnSelect = transform.FindChild("Anchor_Bottom/Anim/btnSelect").GetComponent<UIButton>();
            return btnSelect;
        }
    }

    CreateAvatar_SkillPopup _skillPopup;
    public CreateAvatar_SkillPopup SkillPopup
    {
        get
        {
            if (_skillPopup == null)
            {
                _skillPopup = transform.FindChild("PopUp/SkillPopup").GetComponent<CreateAvatar_SkillPopup>();
            }
            return _skillPopup;
        }
    }

    public UIBackgroundControl m_background;

    /// <summary>
    /// Opens the avatar list and slides in every panel not already shown. Each animated panel calls
    /// End_IsProcessing when it finishes, so with all three hidden it runs three times.
    /// </summary>
    public void UiOpen()
    {
        AvatarList.Open(true);

        for (int i = 0; i < UiAnims.Length; i++)
        { 
            if (false == UiAnims[i].isState)
            {
                UiAnims[i].set_MovinCallBack(UiAnims[i].MoveInTime(), new EventDelegate(MODEL.End_IsProcessing));
                UiAnims[i].MoveIn();
            }            
        }

        m_background.SetBackground(UIBackgroundControl.EBackground_Type.CHAR, true);
    }

    public void UiHide()
    {
        for (int i = 0; i < UiAnims.Length; i++)
        {
            // The slide-out callback is timed with the panel's move-in duration.
            UiAnims[i].set_MoveoutCallBack(UiAnims[i].MoveInTime(), new EventDelegate(MODEL.End_IsProcessing));
            UiAnims[i].MoveOut();
        }
    }

    public void SetAvatar(CreateAvatarTable data)
    {
        // Level is fixed at 1, so each growth term (level - 1) * increase is 0; for example, hp
        // 500 shows as 500 whatever hp_increase is.
        int level = 1;
        DicStatTypes[Global.AvatarInfoType.AvatarName].Set(data.UnitData.name);
        DicStatTypes[Global.AvatarInfoType.AvatarDesc].Set(data.UnitData.desc);

        DicStatTypes[Global.AvatarInfoType.AvatarLevel].Set(level.ToString());

        DicStatTypes[Global.AvatarInfoType.Hp].Set((data.UnitData.hp + (level - 1) * data.UnitData.hp_increase).ToString());
        DicStatTypes[Global.AvatarInfoType.Ap].Set(JalroRio.UITool.GetDamageString(data.UnitData.ap + (level - 1) * data.UnitData.ap_increase));
        // Raw table values are scaled before formatting; for example, attack_distance 350 becomes
        // 3.5 and skill_cooltime 1500 becomes 1.5.
        DicStatTypes[Global.AvatarInfoType.Range].Set(JalroRio.UITool.GetAttackRangeString(data.UnitSkillData.attack_distance * 0.01f));
        DicStatTypes[Global.AvatarInfoType.AtkSpeed].Set(JalroRio.UITool.GetAttackSpeedString(data.UnitSkillData.skill_cooltime * 0.001f));
        DicStatTypes[Global.AvatarInfoType.MoveSpeed].Set(JalroRio.UITool.GetMoveSpeedString(data.UnitData.move_speed * 0.01f));

        // Bar values of 0 to 5 are passed as text to the bar widgets.
        DicStatTypes[Global.AvatarInfoType.HpBar].Set(data.HpBar.ToString());
        DicStatTypes[Global.AvatarInfoType.ApBar].Set(data.ApBar.ToString());
        DicStatTypes[Global.AvatarInfoType.RangeBar].Set(data.RangeBar.ToString());
        DicStatTypes[Global.AvatarInfoType.AtkSpeedBar].Set(data.AtkSpeedBar.ToString());
        DicStatTypes[Global.AvatarInfoType.MoveSpeedBar].Set(data.MoveSpeedBar.ToString());

        // The attribute widget receives the avatar's Idx rather than a stat value.
        DicStatTypes[Global.AvatarInfoType.Attr].Set(data.Idx.ToString());
        // skill_idx[0] is not listed here; it feeds UnitSkillData, which supplies the range and
        // cooldown above.
        DicStatTypes[Global.AvatarInfoType.Skill1].Set(data.UnitData.skill_idx[1].ToString());
        DicStatTypes[Global.AvatarInfoType.Skill2].Set(data.UnitData.skill_idx[2].ToString());
        DicStatTypes[Global.AvatarInfoType.Skill3].Set(data.UnitData.skill_idx[3].ToString());
        DicStatTypes[Global.AvatarInfoType.Skill4].Set(data.UnitData.skill_idx[4].ToString());

        // Points the 3D camera at the CameraView widget with a zero rect, then loads the unit's
        // prefab into it.
        JalroRio.SingletonBase<JalroRio.UI3DCamera>.Instance.TargetUI(CameraView, new Rect(0, 0, 0, 0));
        JalroRio.SingletonBase<JalroRio.UI3DCamera>.Instance.ViewPrefab(JalroRio.UI3DCamera.TYPE.AVATAR, data.UnitData.prefab);

        // Locked avatars can be viewed but not chosen.
        BtnSelect.gameObject.SetActive(!data.IsLock);

        // Ends the AvatarClicked processing that the manager started.
        MODEL.End_IsProcessing();
    }

    public void OpenSkillPopup(int selectedIdx)
    {
        // Uses the same order as Skill1 to Skill4, so the index from SkillPopUp_n - 8 selects the
        // skill whose button was pressed.
        int[] skills = new int[] {
            GetManager.SelectedAvatarData.UnitData.skill_idx[1],
            GetManager.SelectedAvatarData.UnitData.skill_idx[2],
            GetManager.SelectedAvatarData.UnitData.skill_idx[3],
            GetManager.SelectedAvatarData.UnitData.skill_idx[4],
        };
        SkillPopup.SetSkillPopup(skills, selectedIdx);
    }

    public void CloseSkillPopup()
    {
        SkillPopup.OnClickBack();
    }

    public void OnDestroy()
    {
        if (dicStatTypes != null) { dicStatTypes.Clear(); dicStatTypes = null; }

        Destroy(UI3DLightGroup); UI3DLightGroup = null;
        uianims = null;
    }

    GameObject UI3DLightGroup;

    #region OnClicked Evnets
    public void onClicked_Avatar()
    {
       
    }

    /// <summary>
    /// Button handlers only queue events; the manager drops an event when two are already pending
    /// or the same one is already queued.
    /// </summary>
    public void onClicked_Selected()
    {
        GetManager.Event_Push(CreateAvatar_Manager.EventArg.Selected);
    }

    public void onClicked_Skill1()
    {
        GetManager.Event_Push(CreateAvatar_Manager.EventArg.SkillPopUp_1);
    }

    public void onClicked_Skill2()
    {
        GetManager.Event_Push(CreateAvatar_Manager.EventArg.SkillPopUp_2);
    }

    public void onClicked_Skill3()
    {
        GetManager.Event_Push(CreateAvatar_Manager.EventArg.SkillPopUp_3);
    }

    public void onClicked_Skill4()
    {
        GetManager.Event_Push(CreateAvatar_Manager.EventArg.SkillPopUp_4);
    }
    #endregion

    /// <summary>
    /// Drops the cached widgets so a later read rebuilds them; the manager's OnRelease calls this.
    /// </summary>
    public void OnRelease()
    {
        uianims = null;

        if (dicStatTypes != null)
        { dicStatTypes.Clear(); }

        dicStatTypes = null;
    }
}

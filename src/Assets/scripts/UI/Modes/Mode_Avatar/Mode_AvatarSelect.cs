/*
 * Drives the avatar detail screen. SetAvatar picks an avatar's management data by index, SetInfo
 * fills the stat, skill and skill-point widgets from it, and the 3D viewer shows a costume prefab
 * or the unit's default model, then plays an attack animation. Child widgets are found by
 * hierarchy path on first access and cached, and the button getters attach their click handler at
 * that moment. ResetButton chooses which controls show from ownership, HP and level cap. HP
 * recovery and level-up run through UIAvatarInfo, whose start and end delegates wrap a server
 * request between Model.onRequestServer and Model.onReceiveServer and then play timed effects.
 */
using Global;
using LitJson;
using UnityEngine;
using JalroRio;
using UICard;
using System.Collections.Generic;

public class Mode_AvatarSelect : ModeBase
{
    private UIAvatarInfo m_avatarInfo;
    private GameObject m_uiLevelupEffect;
    private GameObject m_objEffLevelUp;
    private GameObject m_objEffHPRecovery;
    private UILabel m_lblSkillPoint;
    private GameObject m_objSkillNew;

    public UIAvatarInfo AvatarInfo
    {
        get
        {
            // The four delegates are wired only when the component is first found, so callbacks
            // into this mode exist only after something reads AvatarInfo. SetInfo does this on
            // every refresh.
            if (m_avatarInfo == null)
            {
                m_avatarInfo = transform.FindChild("Anchor_Left/Anim/Slider").GetComponent<UIAvatarInfo>();
                m_avatarInfo.delAvatarHPRecoveryStart = onDelegate_HPRecoveryStart;
                m_avatarInfo.delAvatarHPRecoveryEnd = onDelegate_HPRecoveryEnd;
                m_avatarInfo.delLevelUpStart = onDelegate_AvatarLevelUpStart;
                m_avatarInfo.delLevelUpEnd = onDelegate_AvatarLevelUpEnd;
            }
            return m_avatarInfo;
        }
    }

    private GameObject UILevelUpEffect
    {
        get
        {
            if (m_uiLevelupEffect == null)
            {
                m_uiLevelupEffect = transform.FindChild("Anchor_Left/Anim/EffLevelUp").gameObject;
            }
            return m_uiLevelupEffect;
        }
    }

    private GameObject EffLevelUp
    {
        get
        {
            if (m_objEffLevelUp == null)
            {
                // The effect root is created under the 3D viewer's object, not under this UI, and
                // is built only once. It stays inactive until EffectLevelUp turns it on.
                m_objEffLevelUp = NGUITools.AddChild(SingletonBase<UI3DCamera>.Instance.Viewer.gameObject);
                m_objEffLevelUp.name = "EffAvatarLevelUp";
                m_objEffLevelUp.transform.localPosition = VVector3.GetVec3(0, 0f, 0f);

                GameObject efftemp = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_LEVEL_UP_back") as GameObject;
                GameObject eff = Object.Instantiate(efftemp) as GameObject;
                eff.transform.parent = m_objEffLevelUp.transform;
                eff.transform.localPosition = VVector3.GetVec3(0, 0f, 0f);
                eff.transform.localScale = VVector3.GetVec3(1f, 1f, 1f);

                efftemp = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_LEVEL_UP_text") as GameObject;
                eff = Object.Instantiate(efftemp) as GameObject;
                eff.transform.parent = m_objEffLevelUp.transform;
                // The text effect sits 3.5 units up and 10 units along z from the shared root,
                // while the back effect stays at the origin.
                eff.transform.localPosition = VVector3.GetVec3(0f, 3.5f, 10f);
                eff.transform.localScale = VVector3.GetVec3(1f, 1f, 1f);

                // The layer is set recursively after both instances are parented, so every child
                // of the root ends up on the "3DUI" layer.
                GlobalFunction.RecursiveSetLayer(m_objEffLevelUp.transform, LayerMask.NameToLayer("3DUI"));
                m_objEffLevelUp.SetActive(false);
            }
            return m_objEffLevelUp;
        }
    }

    private GameObject EffHPRecevery
    {
        get
        {
            if (m_objEffHPRecovery == null)
            {
                m_objEffHPRecovery = NGUITools.AddChild(SingletonBase<UI3DCamera>.Instance.Viewer.gameObject);
                m_objEffHPRecovery.name = "EffAvatarHPRecovery";
                m_objEffHPRecovery.transform.localPosition = VVector3.GetVec3(0f, 0f, 0f);

                GameObject efftemp = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_UI_Avata_Heal") as GameObject;
                GameObject eff = Object.Instantiate(efftemp) as GameObject;
                eff.transform.parent = m_objEffHPRecovery.transform;
                eff.transform.localPosition = VVector3.GetVec3(0f, 0f, 0f);
                eff.transform.localScale = VVector3.GetVec3(1f, 1f, 1f);

                // The heal effect root follows the same once-only build as the level-up root: it
                // gets the 3DUI layer and starts hidden until EffectHPRecovery shows it.
                GlobalFunction.RecursiveSetLayer(m_objEffHPRecovery.transform, LayerMask.NameToLayer("3DUI"));
                m_objEffHPRecovery.SetActive(false);
            }

            return m_objEffHPRecovery;
        }
    }

    public UILabel SkillPoint
    {
        get
        {
            if (m_lblSkillPoint == null)
            {
                m_lblSkillPoint = UITool.FindComponent<UILabel>(transform.FindChild("Anchor_Left/Anim/Skill/SkillPoint/SkillPointCount/lblSkillPointCount"));
            }
            return m_lblSkillPoint;
        }
    }
    protected GameObject ObjSkillNew 
    { 
        get 
        {
            if (m_objSkillNew == null)
            {
                m_objSkillNew = UITool.FindGameObject(transform, "Anchor_Left/Anim/Skill/SkillPoint/imgNew");
            }
            return m_objSkillNew;
        } 
    }

    UIGrid buttonsGrid;
    public UIGrid ButtonsGrid { get {
            if (buttonsGrid == null)
                buttonsGrid = transform.FindChild("Anchor_Bottom/Anim/Grid").GetComponent<UIGrid>();
            return buttonsGrid;
        } }


    UIButton selectbutton;
    public UIButton SelectButton
    {
        get
        {

            if (selectbutton == null)
            {
                selectbutton = transform.FindChild("Anchor_Bottom/Anim/Grid/btnSelect").GetComponent<UIButton>();

                // Clearing first leaves onClick with exactly one handler, even if the prefab had
                // handlers set.
                selectbutton.onClick.Clear();
                selectbutton.onClick.Add(new EventDelegate(onClicked_Selected));
            }
            return selectbutton;
        }
        set
        {
            selectbutton = value;
        }
    }

    UIButton buybutton;
    public UIButton BuyButton
    {
        get
        {
            if (buybutton == null)
            {
                buybutton = transform.FindChild("Anchor_Bottom/Anim/Grid/btnBuy").GetComponent<UIButton>();

                buybutton.onClick.Clear();
                buybutton.onClick.Add(new EventDelegate(onClicked_Buy));
            }
            return buybutton;
        }
        set
        {
            buybutton = value;
        }
    }

    UIButton recoverybutton;
    public UIButton RecoveryButton
    {
        get
        {
            if (recoverybutton == null)
            {
                recoverybutton = transform.FindChild("Anchor_Bottom/Anim/Grid/btnRecovery").GetComponent<UIButton>();

                recoverybutton.onClick.Clear();
                recoverybutton.onClick.Add(new EventDelegate(onClicked_Recovery));
            }
            return recoverybutton;
        }
        set
        {
            recoverybutton = value;
        }
    }

    UIButton levelupbutton;
    public UIButton LevelUpButton
    {
        get
        {
            if (levelupbutton == null)
            {
                levelupbutton = transform.FindChild("Anchor_Bottom/Anim/Grid/btnLevelUp").GetComponent<UIButton>();

                levelupbutton.onClick.Clear();
                levelupbutton.onClick.Add(new EventDelegate(onClicked_LevelUp));
            }
            return levelupbutton;
        }
        set
        {
            levelupbutton = value;
        }
    }

    Transform usingtrs;
    public Transform UsingTransform
    {
        get
        {
            if (usingtrs == null)
            {
                usingtrs = transform.FindChild("Anchor_Left/Anim/Name/btnUse").transform;
            }

            return usingtrs;
        }
        set
        {
            usingtrs = value;
        }
    }

    NguiAnim[] _uianims;
    public NguiAnim[] Uianims
    {
        get
        {
            if (_uianims == null)
            {
                // Open and Closed wait only on element 0's move time (the left panel), so that
                // panel's timing sets the wait for both.
                _uianims = new NguiAnim[] { transform.FindChild("Anchor_Left/Anim").GetComponent<NguiAnim>() , transform.FindChild("Anchor_Bottom/Anim").GetComponent<NguiAnim>() };
            }

            return _uianims;
        }
        set
        {
            _uianims = value;
        }
    }

    IDictionary<AvatarInfoType, IStatType> dicStatTypes;
    public IDictionary<AvatarInfoType, IStatType> DicStatTypes
    {
        get
        {
            if (dicStatTypes == null)
            {
                // SetInfo indexes all fourteen keys added here. A key left out would make that
                // lookup throw, and a child path that is not found would fail here on
                // GetComponent.
                dicStatTypes = new Dictionary<AvatarInfoType, IStatType>();
                dicStatTypes.Add(AvatarInfoType.AvatarLevel, transform.FindChild("Anchor_Left/Anim/Name/lblLevel").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(AvatarInfoType.AvatarName, transform.FindChild("Anchor_Left/Anim/Name/Name Label").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(AvatarInfoType.AvatarDesc, transform.FindChild("Anchor_Left/Anim/Name/Descript Label").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(AvatarInfoType.BattleType, transform.FindChild("Anchor_Left/Anim/Stat/Grid/type").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.Ap, transform.FindChild("Anchor_Left/Anim/Stat/Grid/ap").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.Range, transform.FindChild("Anchor_Left/Anim/Stat/Grid/range").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.MoveSpeed, transform.FindChild("Anchor_Left/Anim/Stat/Grid/movespeed").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.AtkSpeed, transform.FindChild("Anchor_Left/Anim/Stat/Grid/atkspeed").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.Hp, transform.FindChild("Anchor_Left/Anim/Stat/Grid/hp").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(AvatarInfoType.Attr, transform.FindChild("Anchor_Left/Anim/Attr").GetComponent<AvatarAttr_Type>());

                dicStatTypes.Add(AvatarInfoType.Skill1, transform.FindChild("Anchor_Left/Anim/Skill/Active_01").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(AvatarInfoType.Skill2, transform.FindChild("Anchor_Left/Anim/Skill/Active_02").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(AvatarInfoType.Skill3, transform.FindChild("Anchor_Left/Anim/Skill/Passive_01").GetComponent<AvatarSkill_Info>());
                dicStatTypes.Add(AvatarInfoType.Skill4, transform.FindChild("Anchor_Left/Anim/Skill/Passive_02").GetComponent<AvatarSkill_Info>());
            }

            return dicStatTypes;
        }
        set
        {
            dicStatTypes = value;
        }
    }

    UIWidget cameraView;
    public UIWidget CameraView
    {
        get
        {
            if (cameraView == null)
            {
                cameraView = transform.FindChild("CameraView").GetComponent<UIWidget>();
            }

            return cameraView;
        }
        set
        {
            cameraView = value;
        }
    }

    /// <summary>
    /// The selected avatar's data, set by SetAvatar and read by SetInfo and
    /// onDelegate_HPRecoveryEnd, so neither may run before SetAvatar.
    /// </summary>
    AvatarManagement_Data data;
    /// <summary>
    /// The same index is used for GetManager.AvatarList and GetManager.AvatarManagementDatas, so
    /// both lists must be in the same order. Only a costumeIdx above 0 counts as an explicit
    /// costume; the default of -1 falls through to ownership. For example, SetAvatar(3) on an owned
    /// avatar shows the prefab for its Costume_Idx, while an unowned avatar shows
    /// ViewPrefab(data.idx).
    /// </summary>
    public void SetAvatar(int index, int costumeIdx = -1)
    {
        UserDataManager.Shop shopdata = GetManager.AvatarList[index];

        data = GetManager.AvatarManagementDatas[index];

        SetInfo();

        // The viewer is aimed at the CameraView widget before any prefab is loaded into it.
        SingletonBase<UI3DCamera>.Instance.TargetUI(CameraView, new Rect(0, 0, 0, 0), true);

        if (costumeIdx > 0)
        {
            TableUnitCostume costumeTable = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
            TableUnitCostume.Data costumeData = costumeTable.GetData(costumeIdx);
            SingletonBase<UI3DCamera>.Instance.ViewPrefab(UI3DCamera.TYPE.AVATAR, costumeData.prefab, true, null);
        }
        else if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(data.idx))
        {
            TableUnitCostume costumeTable = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
            TableUnitCostume.Data costumeData = costumeTable.GetData(GlobalBase<UserDataManager>.Instance.users_avatars[data.idx].Costume_Idx);
            SingletonBase<UI3DCamera>.Instance.ViewPrefab(UI3DCamera.TYPE.AVATAR, costumeData.prefab, true, null);
        }
        else
            SingletonBase<UI3DCamera>.Instance.ViewPrefab(data.idx);

        // The attack animation plays on whichever model was just loaded.
        OnModelClick();
    }

    public void SetInfo()
    {
        // UpdateData runs first because every widget below reads fields of data.
        data.UpdateData();

        TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
        TableUnit.Data unit = tableUnit.GetData(data.idx);

        TableDefineString tableString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();

        DicStatTypes[AvatarInfoType.AvatarLevel].Set(data.level.ToString());
        DicStatTypes[AvatarInfoType.AvatarName].Set(unit.name);
        DicStatTypes[AvatarInfoType.AvatarDesc].Set(unit.desc);
        
        DicStatTypes[AvatarInfoType.BattleType].Set(data.atkType);
        DicStatTypes[AvatarInfoType.Ap].Set(data.ap.ToString());
        DicStatTypes[AvatarInfoType.Range].Set(data.range.ToString());
        DicStatTypes[AvatarInfoType.AtkSpeed].Set(data.atkspeed.ToString());
        DicStatTypes[AvatarInfoType.MoveSpeed].Set(data.movespeed.ToString());
        DicStatTypes[AvatarInfoType.Hp].Set(UITool.GetHPString(data.max_hp, false));
        DicStatTypes[AvatarInfoType.Attr].Set(data.idx.ToString());
        // data.skills must hold at least four entries, one for each skill slot.
        DicStatTypes[AvatarInfoType.Skill1].Set(data.skills[0].ToString());
        DicStatTypes[AvatarInfoType.Skill2].Set(data.skills[1].ToString());
        DicStatTypes[AvatarInfoType.Skill3].Set(data.skills[2].ToString());
        DicStatTypes[AvatarInfoType.Skill4].Set(data.skills[3].ToString());

        //스킬 포인트 변경
        var skillPoint = 0;
        // An unowned avatar shows 0 skill points with the new marker hidden. For example, an owned
        // avatar with Skill_Point 2 shows "2" with the marker on.
        if(GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(unit.idx))
            skillPoint = GlobalBase<UserDataManager>.Instance.users_avatars[unit.idx].Skill_Point;
        SkillPoint.text = skillPoint.ToString();
        ObjSkillNew.SetActive(skillPoint > 0);

        ((UIUnitInfo)AvatarInfo).SetData(data.idx, true, 1);

        // ResetButton comes after AvatarInfo.SetData because it reads AvatarInfo's HP slider,
        // UnitLevel and UnitData.
        ResetButton(data.idx);
    }

    /// <summary>
    /// For an owned avatar, the use marker shows if it is the selected avatar and Select shows
    /// otherwise. Recovery shows only while the HP slider is below 1, and LevelUp hides once
    /// UnitLevel reaches unit_level_max. An unowned avatar shows only Buy. For example, an owned,
    /// unselected avatar at slider 0.6 and level 10 of a max of 30 shows Select, Recovery and
    /// LevelUp.
    /// </summary>
    public void ResetButton(int unitIndex)
    {
        

        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(unitIndex))
        {
            bool usingtr = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX() == unitIndex;
            UsingTransform.gameObject.SetActive(usingtr);
            SelectButton.gameObject.SetActive(!usingtr);
            BuyButton.gameObject.SetActive(false);

            if (AvatarInfo.m_slidHP.value < 1f)
            {
                RecoveryButton.gameObject.SetActive(true);
            }
            else
            {
                RecoveryButton.gameObject.SetActive(false);
            }


            if (AvatarInfo.UnitLevel >= AvatarInfo.UnitData.unit_level_max)
            {
                LevelUpButton.gameObject.SetActive(false);
            }
            else
            {
                LevelUpButton.gameObject.SetActive(true);
            }
        }
        else
        {
            UsingTransform.gameObject.SetActive(false);
            SelectButton.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(true);

            RecoveryButton.gameObject.SetActive(false);
            LevelUpButton.gameObject.SetActive(false);
        }
        // The grid is re-laid after the toggling so the buttons are arranged again for the new set
        // of active ones.
        ButtonsGrid.Reposition();
    }

    public override System.Collections.IEnumerator Open()
    {
        // The level-up overlay is hidden on open in case it was still active when the screen was
        // last used.
        UILevelUpEffect.SetActive(false);
        SetAvatar(GetManager.SelectAvatarNumber);

        if (Uianims != null)
            for(int i = 0; i < Uianims.Length; ++i)
                Uianims[i].MoveIn();
        // GetManager.IsProcessing is cleared only after the left panel's move-in time has passed.
        if (Uianims != null)
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveInTime());

        GetManager.IsProcessing = false;
    }

    public override System.Collections.IEnumerator Closed()
    {
        // Closed mirrors Open: both panels slide out, and the flag is cleared after element 0's
        // move-out time.
        if (Uianims != null)
            for (int i = 0; i < Uianims.Length; ++i)
                Uianims[i].MoveOut();
        if (Uianims != null)
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveOutTime());

        GetManager.IsProcessing = false;
    }

    /// <summary>
    /// The four skill handlers push SkillUpMode_1 to SkillUpMode_4, matching the Skill1 to Skill4
    /// slots (Active_01, Active_02, Passive_01, Passive_02).
    /// </summary>
    public void onClicked_Skill1()
    {
        GetManager.Push(AvatarManagement_Manager.Event_Arg.SkillUpMode_1);
    }

    public void onClicked_Skill2()
    {
        GetManager.Push(AvatarManagement_Manager.Event_Arg.SkillUpMode_2);
    }

    public void onClicked_Skill3()
    {
        GetManager.Push(AvatarManagement_Manager.Event_Arg.SkillUpMode_3);
    }

    public void onClicked_Skill4()
    {
        GetManager.Push(AvatarManagement_Manager.Event_Arg.SkillUpMode_4);
    }

    void onDelegate_HPRecoveryStart()
    {
        // Model.onRequestServer is paired with the onReceiveServer call in
        // onDelegate_HPRecoveryEnd.
        Model.onRequestServer();
    }

    void onDelegate_HPRecoveryEnd(JsonData jsonData, int errorCode)
    {
        // The heal effect starts whatever the errorCode. ResetButton then rechecks Recovery
        // against the refreshed HP slider.
        StartCoroutine(EffectHPRecovery());
        
        ResetButton(data.idx);

        Model.onReceiveServer();
    }

    void onDelegate_AvatarLevelUpStart()
    {
        // The top event of the manager is popped before the request starts, and
        // Model.onRequestServer is paired with onReceiveServer in onDelegate_AvatarLevelUpEnd.
        AvatarManagement_Manager.instance.Event_Pop();
        Model.onRequestServer();
    }

    void onDelegate_AvatarLevelUpEnd(JsonData jsonData, int errorCode)
    {
        // The effects play only when the reply is a success, but SetInfo and the list refresh run
        // either way, so the screen is rebuilt from current data after any reply.
        if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
        {
            StartCoroutine(EffectLevelUp());
        }

        SetInfo();
        Model.CAvatarListView.Refresh();

        Model.onReceiveServer();
    }

    public void OnModelClick()
    {
        SingletonBase<UI3DCamera>.Instance.SetAnimation(UNIT_ANIMATION_CLIP.Attack, true, false, 0);
    }

    public void onClicked_Selected()
    {
        Model.OpenPopup_AvatarUsed();
    }

    public void onClicked_Recovery()
    {
        AvatarInfo.OnClick_HPRecovery();
    }

    /// <summary>
    /// This handler only pushes LevelUpMode. The level-up request itself goes through OnLevelUp and
    /// AvatarInfo.OnClick_LevelUp, whose delegates end in onDelegate_AvatarLevelUpEnd.
    /// </summary>
    public void onClicked_LevelUp()
    {
        GetManager.Push(AvatarManagement_Manager.Event_Arg.LevelUpMode);
    }

    public void OnLevelUp()
    {
        AvatarInfo.OnClick_LevelUp();
    }

    public void onClicked_Buy()
    {
        // The list view's SelectData is used as an index into GetManager.AvatarList, and the
        // purchase popup opens only when CheckBuy passes with the CHAR background type.
        UserDataManager.Shop sdata = GetManager.AvatarList[Model.CAvatarListView.SelectData];
        if (Model.CheckBuy(sdata, UIBackgroundControl.EBackground_Type.CHAR))
        {
            Model.OpenPopup(sdata);
        }
    }

    System.Collections.IEnumerator EffectHPRecovery()
    {
        // The coroutine waits for the end of the frame before showing anything, then shows the
        // heal effect for 1.5 seconds. The EffHPRecevery getter builds the effect on first use.
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        EffHPRecevery.SetActive(true);
        SingletonBase<UI3DCamera>.Instance.SetAnimation(UNIT_ANIMATION_CLIP.Attack, false, true, 0);
        SoundManager.PlaySFX("Avatar_Heal");

        yield return YieldInsturctionCache.WaitForSeconds(1.5f);
        EffHPRecevery.SetActive(false);
    }

    System.Collections.IEnumerator EffectLevelUp()
    {
        // The 3D level-up effect and the UI overlay switch on together and off together after 1.5
        // seconds.
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        EffLevelUp.SetActive(true);
        UILevelUpEffect.SetActive(true);
        SingletonBase<UI3DCamera>.Instance.SetAnimation(UNIT_ANIMATION_CLIP.Attack, false, true, 0);
        SoundManager.PlaySFX("Avatar_levelup");

        yield return YieldInsturctionCache.WaitForSeconds(1.5f);
        EffLevelUp.SetActive(false);
        UILevelUpEffect.SetActive(false);
    }
}

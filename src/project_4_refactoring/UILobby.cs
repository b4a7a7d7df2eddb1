/*
 * Controls the town lobby screen: its corner panels, the building and block selection buttons, and
 * the actions those buttons start. On each activation it sets itself up once through Init. It then
 * either redraws from cached user data or asks the server for fresh lobby data, and the server
 * reply runs UpdateUI. SetSelectBuilding and SetSelectBlock store the selection in
 * selectedUsersBldgIdx and selectedBlockIdx. The cancel, remove, complete, speed-up and expansion
 * handlers later read those indices to find the user's building record or block. Deactivate calls
 * Release, which destroys the summon gauge and the pooled particle effects.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using P31RestKit;
using JalroRio;
using UI_Lobby.LobbyPopup;

/// <summary>
/// Lobby screen driven through UIManager; Activate, Deactivate, Release and OnClickBack override
/// the UIBase lifecycle hooks.
/// </summary>
public class UILobby : UIBase
{
    /// <summary>
    /// Inspector references to the lobby's sub-panels. The code below expects m_userResource,
    /// m_infoMsg, m_rightGroup and m_buildSelect to be assigned, because it calls them without null
    /// checks.
    /// </summary>
    [Header( "5분할 UI" )]
    public Transform userInfoTransform;
    public UICard.UIAvatarInfo m_avatarInfo;
    public Lobby.UILobby_UserResource m_userResource;
    public UI_Lobby.UILobby_InfoMng m_infoMsg;
    public Lobby.UILobby_RightGroup m_rightGroup;
    public UILobby_BuildSelect m_buildSelect;
    
    [Header( "합성 게이지" )]
    private UISummonGauge m_summonGauge;

	public NguiAnim topLeftAnim;
	public NguiAnim topRightAnim;
	public NguiAnim leftAnim;
	public NguiAnim bottomLeftAnim;
    public NguiAnim bottomRightAnim;

    /// <summary>
    /// Sentinel for "nothing selected". Both selection indices start with it, and SetSelectBlock
    /// treats it as a request to deselect.
    /// </summary>
    public const int kSelectDefaultIndex = -99;
    public int selectedUsersBldgIdx = kSelectDefaultIndex;
    public int selectedBlockIdx = kSelectDefaultIndex;
    /// <summary>
    /// HideSelectBtnGroup switches the top resource bar back to this type when construction mode is
    /// off. It starts as NONE.
    /// </summary>
    UIUserResouce_Manager.AddResourceType topResType = UIUserResouce_Manager.AddResourceType.NONE;
    /// <summary>
    /// Set by SetSelectBuilding when the selected building index changes, and set to null when a
    /// block is selected instead.
    /// </summary>
    public ObjectBuilding clickedBuilding { get; set; }

    /// <summary>
    /// "imgNew" badge objects found under the bottom panels by Init. They stay null until Init has
    /// run, which is why UpdateNewMark and UpdateConstructCount check them first.
    /// </summary>
    GameObject newAvatar;
    GameObject newMinion;
    GameObject newConstruct;
    GameObject newGacha;
    GameObject newBuilder;

    /// <summary>
    /// Lets ShowThirdParty show the login notice only once for the life of this component.
    /// </summary>
    bool isFirstCheck = true;

    /// <summary>
    /// Escape-popup strings, left empty until the first back press fills them in.
    /// </summary>
    string escTitle = string.Empty;
    string escMsg = string.Empty;

    /// <summary>
    /// Current on/off state of building name labels. Set_BuildName applies it, and UpdateUI
    /// reapplies it after every lobby refresh.
    /// </summary>
    private bool isbuildname = false;
    public bool isBuildName
    {
        get
        {
            return isbuildname;
        }
        set
        {
            isbuildname = value;
        }
    }
    /// <summary>
    /// True while the building or block action panel is showing.
    /// </summary>
    public bool SelectionActivate
    {
        get
        {
            return m_buildSelect.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Lazily built pools of gold and lime pickup effects. They are created by Get_GoldParticle and
    /// Get_LimeParticle and destroyed in Release.
    /// </summary>
    List<ParticleSystem> goldeffectList = null;
    List<ParticleSystem> limeeffectList = null;

    UIButton buildnameButton;
    /// <summary>
    /// Handler for the name toggle button: it flips the stored state and then applies it.
    /// </summary>
    void onClicked_BuildName()
    {
        isBuildName = !isBuildName;
        Set_BuildName(isBuildName);
    }
    /// <summary>
    /// Pushes the name state to the HUD and swaps the button's Enable and Disable child objects.
    /// When names are being hidden, it also refreshes the currently touched building.
    /// </summary>
    public void Set_BuildName(bool isShow)
    {
        UIHUD hud = UIManager.Instance.Get<UIHUD>();
        hud.IsBuildingNameShow(isShow);

        if(isShow == true)
        {
            buildnameButton.transform.Find("Disable").gameObject.SetActive(false);
            buildnameButton.transform.Find("Enable").gameObject.SetActive(true);
        }
        else
        {
            buildnameButton.transform.Find("Disable").gameObject.SetActive(true);
            buildnameButton.transform.Find("Enable").gameObject.SetActive(false);
        }

        // When names turn off, the selected building updates its user state and gets
        // OnSelect(true) again, so its own selection display is redrawn. DontRequireReceiver keeps
        // SendMessage from logging an error if nothing handles OnSelect.
        if(TouchProcessor.Instance.selectTarget != null && isShow == false)
        {
            ObjectBuilding ob = TouchProcessor.Instance.selectTarget.GetComponent<ObjectBuilding>();
            if(ob != null)
            {
                ob.UpdateUserState();
                ob.SendMessage( "OnSelect", true, SendMessageOptions.DontRequireReceiver );
            }
        }
    }    

    /// <summary>
    /// Returns an inactive pooled gold effect placed 4 units above pos; the caller is left to
    /// enable and play it. The scan keeps the last inactive entry it finds. When none is free, it
    /// loads the prefab and adds 4 inactive copies under the ObjectPool transform, then returns the
    /// first of the new ones. For example, with 4 pooled effects all playing, the pool grows to 8
    /// and entry 4 is returned. If the prefab fails to load, the result is null.
    /// </summary>
    public ParticleSystem Get_GoldParticle(Vector3 pos)
    {
        if(goldeffectList == null)
            goldeffectList = new List<ParticleSystem>(2);
        
        ParticleSystem result = null;
        for(int i = 0; i < goldeffectList.Count; ++i)
        {
            if(goldeffectList[i].gameObject.activeInHierarchy == false)
                result = goldeffectList[i];
        }
        
        if(result == null)
        {
            Transform trf = ObjectPool.Instance.transform;
            UnityEngine.Object obj = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "EF_Explore_Money");
            if(obj != null)
            {
                // The pool grows in batches of 4 so that several pickups in quick succession do
                // not each trigger a prefab instantiate.
                for(int i = 0; i < 4; ++i)
                {
                    GameObject newObj = Instantiate(obj) as GameObject;
                    newObj.transform.parent = trf;
                    newObj.gameObject.SetActive(false);
                    ParticleSystem tempps = newObj.GetComponent<ParticleSystem>();
                    goldeffectList.Add( tempps );
                    
                    if(result == null)
                        result = tempps;
                }
            }
        }

        if(result != null)
        {
            // The effect is lifted 4 units on Y so it shows above the spot passed in rather than
            // at ground level.
            result.transform.position = pos + VVector3.GetVec3(0, 4.0f, 0);
        }

        return result;
    }

    /// <summary>
    /// Same pooling scheme as Get_GoldParticle, using the lime effect prefab and its own list.
    /// </summary>
    public ParticleSystem Get_LimeParticle(Vector3 pos)
    {
        if(limeeffectList == null)
            limeeffectList = new List<ParticleSystem>(2);
        
        ParticleSystem result = null;
        for(int i = 0; i < limeeffectList.Count; ++i)
        {
            if(limeeffectList[i].gameObject.activeInHierarchy == false)
                result = limeeffectList[i];
        }
        
        if(result == null)
        {
            Transform trf = ObjectPool.Instance.transform;
            UnityEngine.Object obj = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "EF_Explore_Lime");
            if(obj != null)
            {
                for(int i = 0; i < 4; ++i)
                {
                    GameObject newObj = Instantiate(obj) as GameObject;
                    newObj.transform.parent = trf;
                    newObj.gameObject.SetActive(false);
                    ParticleSystem tempps = newObj.GetComponent<ParticleSystem>();
                    limeeffectList.Add( tempps );
                    
                    if(result == null)
                        result = tempps;
                }
            }
        }
        
        if(result != null)
        {
            result.transform.position = pos + VVector3.GetVec3(0, 4.0f, 0);
        }
        
        return result;
    }

    /* Initialize the elements of the UI when necessary */
    protected override void Init()
    {
        // Runs the setup only while IsInit is false, so calling Init again on later activations
        // does nothing.
        if(IsInit.Equals(false))
        {
            base.Init();

            // The build-name button gets its click handler here. Its Disable child is hidden at
            // start, and Set_BuildName later controls both children.
            buildnameButton = UITool.FindComponent<UIButton>(bottomLeftAnim, "BtnBuildName");
            buildnameButton.onClick.Add(new EventDelegate(onClicked_BuildName));
        
            buildnameButton.transform.Find("Disable").gameObject.SetActive(false);

            newConstruct = UITool.FindGameObject(bottomLeftAnim, "Pocus/BtnConstruct/imgNew");
            newAvatar = UITool.FindGameObject(bottomLeftAnim, "Pocus/BtnArmyAvatar/imgNew");
            newMinion = UITool.FindGameObject(bottomLeftAnim, "Pocus/BtnArmyMinion/imgNew");
            newGacha = UITool.FindGameObject(bottomRightAnim, "Pocus/BtnGacha/imgNew");
            newBuilder = UITool.FindGameObject(bottomLeftAnim, "Pocus/BtnBuilder/imgNew");

            // The builder badge is always hidden at setup, and nothing in this class turns it back
            // on.
            newBuilder.SetActive(false);

            // The summon gauge is loaded as a child of this lobby at depth 4. Activate,
            // UpdateSummonCount, ViewAllUI and Release all work on this instance.
            m_summonGauge = UISummonGauge.LoadPrefab(transform);
            m_summonGauge.SetDepth(4);
        }        
    }
    
    /* Destroy UI elements when you need it */
    public override void Release()
    {
        // The gauge exists only after Init has run, so it is released only when initialized.
        if(IsInit == true)
        {
            m_summonGauge.Release();
            m_summonGauge = null;
        }

        if(goldeffectList != null)
        {
            // Destroys each pooled effect object and then empties the list. The next
            // Get_GoldParticle or Get_LimeParticle call then builds a fresh pool.
            for(int i = goldeffectList.Count - 1; i >= 0; --i)
                Destroy(goldeffectList[i].gameObject);
        
            goldeffectList.Clear();
        }

        if(limeeffectList != null)
        {
            for(int i = limeeffectList.Count - 1; i >= 0; --i)
                Destroy(limeeffectList[i].gameObject);
        
            limeeffectList.Clear();
        }
        
        base.Release();
    }
    
    /* Called when the UI set to Active */
    internal override void Activate(params object[] args)
    {
        // Init must run first because later steps use m_summonGauge and the found badge and button
        // objects.
        Init();
        
        // The defence war and unit collection buttons are switched on again on every activation.
        GameObject tempObj = UITool.FindGameObject(this, "BottomLeftAnchor/BottomLeftAnim/btnDefenceWar" );
        tempObj.SetActive(true);

        tempObj = UITool.FindGameObject(this, "BottomLeftAnchor/BottomLeftAnim/btnUnitCollection" );
        tempObj.SetActive(true);

        m_userResource.Open(true);
        m_infoMsg.Open(true);

        // Clears any leftover building selection panel. HideSelectBtnGroup does nothing unless the
        // current scene is LOBBY.
        HideSelectBtnGroup();
        
        // If the first argument is the bool false, the screen is redrawn from data already held,
        // with no server call. With no arguments, or true, RequestLobby runs and the redraw
        // happens in OnResponseLobby. A non-bool first argument would make the cast throw.
        if (args.Length >= 1 && false == (bool)args[0])
        {
            UpdateUI();
        }
        else
        {
            RequestLobby();
        }

        base.Activate(args);

        UIManager.Instance.Activate<UIHUD>();
        UIHUD hud = UIManager.Instance.Get<UIHUD>();
        if(hud != null )
        {
            hud.SetActive(true);
        }

        m_summonGauge.Open(true);
        
        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_TOWN);

        if(ExpertSkill_EditorManager.Instance)
        {
        }

        // A guide popup can ask for a follow-up action by passing its button type as the second
        // argument and an int value as the third.
        if(args.Length >= 3 && args[1].GetType() == typeof(UIPopupGuide.EButton_Type) )
        {
            PopupGuideAction(( UIPopupGuide.EButton_Type )args[1], ( int )args[2]);
        }
    }

    /// <summary>
    /// Maps a guide popup button to the matching lobby action. The int value is used only as the
    /// construction category for the Build case.
    /// </summary>
    private void PopupGuideAction(UIPopupGuide.EButton_Type popupGuideButtonType, int popupGuideButtonValue)
    {
        switch(popupGuideButtonType)
        {
        case UIPopupGuide.EButton_Type.Build:   
                OnClickConstructWithCategory(popupGuideButtonValue);
                break;

        case UIPopupGuide.EButton_Type.AvatarManagement:
                OnClickArmyAvatar();
                break;

        case UIPopupGuide.EButton_Type.ComposeRandom:
                OnClickArmyDeckWithTab(UIDeckManager.DeckPage.COMPOSE_RANDOM);
                break;

        case UIPopupGuide.EButton_Type.GachaShop:
                OnClickGachaShop();
                break;

        case UIPopupGuide.EButton_Type.TownhallUpgrade:
                // The town hall is made the touch target and selected before the upgrade view
                // opens. OnClickUpgradeInfo opens the detail view for whatever
                // selectedUsersBldgIdx holds at that moment.
                var townhall = ObjectManager.Instance.Get_TownHall();
                if(townhall != null)
                {
                    TouchProcessor.Instance.selectTarget = townhall.trs;
                    townhall.OnSelect(true);
                    UIManager.Instance.Get<UILobby>().OnClickUpgradeInfo();            
                }
                break;
        }
    }

    /* Called when the UI set to Deactivate */
    internal override void Deactivate()
    {
        // After the base deactivation and closing the info panel, Release destroys the gauge and
        // the particle pools.
        base.Deactivate();

        m_infoMsg.Close(true);

        Release();
    }

    /// <summary>
    /// Called once a construction finishes, to refresh the clan mark and the summon gauge.
    /// </summary>
    public void UpdateBuildComplete()
    {
        UpdateClanMark();
        UpdateSummonCount();
    }

    /// <summary>
    /// Fills the name label and league icon from user data. League index 0 is passed when the user
    /// has no league record.
    /// </summary>
    public void UpdateUserInfo()
    {
        UILabel nameLabel = userInfoTransform.Find( "NameLabel" ).GetComponent<UILabel>();
        UISprite leagueImg = userInfoTransform.Find( "League/imgLeague" ).GetComponent<UISprite>();

        nameLabel.text = UserDataManager.Instance.users.User_Name;

        int leaugeIdx = 0;
        if ( UserDataManager.Instance.users_league != null )
        {
            leaugeIdx = UserDataManager.Instance.users_league.League_IDX;
        }
        
        UITool.SetLeagueImage( leagueImg, leaugeIdx);

        m_userResource.UpdateData();
    }

    /// <summary>
    /// Shows the first avatar found in enumeration order that has Select set, then stops. If none
    /// is selected, m_avatarInfo keeps whatever it showed before.
    /// </summary>
    public void UpdateAvatarInfo()
    {
        Dictionary<int, UserDataManager.Users_Avatar>.Enumerator avatar_itor = UserDataManager.Instance.users_avatars.GetEnumerator();
        while(avatar_itor.MoveNext())
        {                
            if(avatar_itor.Current.Value.Select == true)
            {
                m_avatarInfo.SetData(avatar_itor.Current.Value.Unit_IDX, avatar_itor.Current.Value.Costume_Idx, true);
                break;
            }
        }
    }

    public void UpdateClanMark()
    {
        if ( m_rightGroup != null )
        {
            m_rightGroup.UpdateClanMark();
        }
    }

    /// <summary>
    /// Each badge lights up when any of its guide checks passes. For example, the avatar badge
    /// shows if either avatar level-up or skill level-up is available.
    /// </summary>
    public void UpdateNewMark()
    {
        if(m_rightGroup != null)
            m_rightGroup.UpdateNewMark();
        
        if(newAvatar != null)
        {
            bool isNew = GuideManager.CheckType(Guide.ECheck_Type.AVATAR_CanLevelUp, -1) ||
                         GuideManager.CheckType(Guide.ECheck_Type.AVATAR_Skill_CanLevelUp, -1);
            
            newAvatar.SetActive(isNew);    
        }

        if(newMinion != null)
        {
            bool isNew = GuideManager.CheckType(Guide.ECheck_Type.MINION_CanCompose) ||
                         GuideManager.CheckType(Guide.ECheck_Type.MINION_CanLevelUp) ||
                         GuideManager.CheckType(Guide.ECheck_Type.MINION_NewCollect);
            
            newMinion.SetActive(isNew);    
        }

        if(newGacha != null)
        {
            bool isNew = GuideManager.CheckType(Guide.ECheck_Type.GACHA_Free);
            
            newGacha.SetActive(isNew);    
        }        

        // The unit collection badge is looked up by path on every call, and it follows the user's
        // NewCollection flag.
        GameObject newRemain = UITool.FindGameObject(this, "BottomLeftAnchor/BottomLeftAnim/btnUnitCollection/imgNew");
        if(newRemain != null)
        {
            newRemain.SetActive( UserDataManager.Instance.users.NewCollection );
        }
    }

    public void UpdateMainQuest()
    {
        m_infoMsg.Refresh();
    }

    /// <summary>
    /// Decides whether the construct badge shows, by comparing buildings owned with the building
    /// cap.
    /// </summary>
    public void UpdateConstructCount()
    {
        if ( newConstruct != null )
        {
            int currentConstruct = 0;
            int maxConstruct = 0;

            // Counts every shop building toward the current total. Only categories other than 2
            // and 3 add their maxCnt to the cap.
            Dictionary<int, ConstructItemData>.Enumerator itor = UserDataManager.Instance.ShopBldgList.GetEnumerator();
            while ( itor.MoveNext() )
            {
                currentConstruct += itor.Current.Value.nowCnt;
                if ( itor.Current.Value.shopData.category != 2  && 
                    itor.Current.Value.shopData.category != 3 )
                {
                    maxConstruct += itor.Current.Value.maxCnt;
                }
            }
            
            // The caps of group entries 1014 and 1015 are then added. For example, owned counts
            // summing to 10 and a cap of 9 + 2 + 1 = 12 give 2 left, so the badge shows. Any value
            // of 0 or less hides it.
            maxConstruct += UserDataManager.Instance.ShopBldgGroupCountList[ 1014 ].maxCnt;
            maxConstruct += UserDataManager.Instance.ShopBldgGroupCountList[ 1015 ].maxCnt;

            int constLeft = maxConstruct - currentConstruct;

            if ( constLeft <= 0 )
            {
                newConstruct.SetActive(false);
            }
            else
            {
                newConstruct.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Re-initializes the gauge with BattleType.NONE so it re-reads its counts.
    /// </summary>
    public void UpdateSummonCount()
    {
        if ( m_summonGauge != null )
        {
            m_summonGauge.Initalize(BattleType.NONE);
        }
    }

    /// <summary>
    /// Sends the base packet to /user/lobby; the result arrives in OnResponseLobby.
    /// </summary>
    public void RequestLobby()
    {
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();        
        RequestHandler.Instance.Request( "/user/lobby", packet, OnResponseLobby, true);
    }

    /// <summary>
    /// On success, spreads the lobby payload across the data managers, redraws the screen, then
    /// runs the tutorial, notice, popup-queue and blocked-account checks in that order. On failure
    /// nothing here changes.
    /// </summary>
    void OnResponseLobby( JsonData jsonData, int errorCode )
    {
        if(GlobalFunction.IsSuccess(jsonData, errorCode) == true)
        {
            // User data is updated before anything else because UpdateUI and the guide refresh
            // read it.
            UserDataManager.Instance.UpdateUsers(jsonData);

            GiftManager.Instance.UpdateData(jsonData);
            SocialManager.Instance.UpdateData( jsonData );
            QuestManager.Instance.UpdateData( jsonData );
            UIManager.Instance.Get<UIBattleRecord_Manager>().UpdateData(jsonData);

            UIUserResouce_Manager.instance.UpdateWing();
            UIUserResouce_Manager.instance.UpdateMoney();
            

            // 가이드 체크를 먼저 해주고
            GuideManager.Instance.Refresh();
            // 업데이트 해야 함
            UILobbyPopupManager.Instance.UpdateDefenceFail(jsonData);
            UpdateUI();

            // 튜토리얼 검사
            if(GlobalFunction.IsTutorial == false &&
               UIManager.Instance.Get<UITutorialManager>().CheckTutorial == true)
            {
                UIManager.Instance.Activate<UITutorialManager>();
            }

            // 서드파티 공지 검사
            ShowThirdParty();

            // 팝업 리스트 검사해서 있으면 띄우기
            UILobbyPopupManager.Instance.CheckStart();

            // A blocked account gets a quit popup after the lobby has been filled in.
            if(UserDataManager.Instance.users.Status == Global.USER_STATUS.BLOCK) // 로그아웃 처리
            {
                var tempDelegate = new EventDelegate(UserDataManager.Instance, "Logout");
                tempDelegate.parameters[0] = new EventDelegate.Parameter(true);
                PopupManager.instance.AddQuitPopup( 181005, 30000317, PopupManager.POPUPTYPE.OK, true );                
            }
        }
    }

    /// <summary>
    /// UI 에 업데이트를 해준다
    /// </summary>
    void UpdateUI()
    {
        UpdateAvatarInfo();
        UpdateClanMark();
        UpdateNewMark();
        UpdateMainQuest();
        UpdateConstructCount();        
        UpdateSummonCount();        

        Set_BuildName(isBuildName);
        ViewAllUI(true);
    }

    /// <summary>
    /// Shows the login notice through the third-party SDK only while the lobby is active, outside
    /// the tutorial, and only on the first call that meets those conditions.
    /// </summary>
    public void ShowThirdParty()
    {
        if(IsActivate == true && 
           GlobalFunction.IsTutorial == false &&
           isFirstCheck == true)
        {
            ThirdPartySDKManager.Instance.ShowPopup("login");
            isFirstCheck = false;
        }
    }

    /* 버튼 클릭 */
     public void OnClickStage()
	 {
        GameMain.Instance.ChangeScene(GameMain.SCENE.WORLD_MAP);
     }

    public void OnClickPVPLobby()
    {
        BattleManager.Instance.RequestPVPLeagueInfo();
    }

    /// <summary>
    /// Slides the top, left and gauge panels in or out, then calls ViewSideButton with the same
    /// flag. isState is true while a panel is shown, so PlayForward runs only on hidden panels and
    /// PlayReverse only on shown ones. Calling this twice therefore does not replay an animation.
    /// </summary>
    public void ViewAllUI(bool view)
    {
        if(view == true)
        {
            m_rightGroup.PlayAnim(true);
            
            if (!topLeftAnim.isState)
            {
                topLeftAnim.PlayForward();
            }

            if (!topRightAnim.isState)
            {
                topRightAnim.PlayForward();
            }

            if (!leftAnim.isState)
            {
                leftAnim.PlayForward();
            }

            if ( m_summonGauge != null )
            {
                m_summonGauge.PlayAnim(true);
            }
        }
        else
        {
            m_rightGroup.PlayAnim(false);

            if (topLeftAnim.isState)
            {
                topLeftAnim.PlayReverse();
            }

            if (topRightAnim.isState)
            {
                topRightAnim.PlayReverse();
            }

            if (leftAnim.isState)
            {
                leftAnim.PlayReverse();
            }

            if ( m_summonGauge != null )
            {
                m_summonGauge.PlayAnim(false);
            }
        }

        // ViewSideButton plays the right group animation again with the same flag, then moves the
        // bottom panels.
        ViewSideButton(view);
    }

    /// <summary>
    /// Moves the right group together with both bottom panels. The isState guards work the same way
    /// as in ViewAllUI.
    /// </summary>
    public void ViewSideButton(bool view)
    {
        if(view == true)
        {
            m_rightGroup.PlayAnim(true);
            
            if (!bottomLeftAnim.isState)
            {
                bottomLeftAnim.PlayForward();
            }

            if (!bottomRightAnim.isState)
            {
                bottomRightAnim.PlayForward();
            }
        }
        else
        {
            m_rightGroup.PlayAnim(false);

            if (bottomLeftAnim.isState)
            {
                bottomLeftAnim.PlayReverse();
            }

            if (bottomRightAnim.isState)
            {
                bottomRightAnim.PlayReverse();
            }
        }
    }

    /// <summary>
    /// Moves only the two bottom panels and leaves the right group alone. The selection panels use
    /// this to hide the bottom bar while their own buttons are up.
    /// </summary>
    public void ViewBottomButton(bool view)
    {
        if(view == true)
        {            
            if (!bottomLeftAnim.isState)
            {
                bottomLeftAnim.PlayForward();
            }

            if (!bottomRightAnim.isState)
            {
				bottomRightAnim.PlayForward();
            }
        }
        else
        {
            if (bottomLeftAnim.isState)
            {
                bottomLeftAnim.PlayReverse();
            }

            if (bottomRightAnim.isState)
            {
                bottomRightAnim.PlayReverse();
            }
        }
    }

    /// <summary>
    /// When the index differs from the stored one, the building and index are stored and the action
    /// panel is shown or hidden depending on whether users_bldgs holds that index. The guide check
    /// is then ended. When the same index comes again, the panel is only re-shown and
    /// clickedBuilding is left as it was; IsUpgradeEnd relies on this to refresh the buttons.
    /// </summary>
    public void SetSelectBuilding(int users_bldg_idx, ObjectBuilding objectbuild = null)
    {
        if(selectedUsersBldgIdx != users_bldg_idx)
        {
            clickedBuilding = objectbuild;
            selectedUsersBldgIdx = users_bldg_idx;

            if(UserDataManager.Instance.users_bldgs.ContainsKey(users_bldg_idx) == false)
            {
                HideSelectBtnGroup();
            }
            else
            {
                ShowSelectBtnGroup(users_bldg_idx, objectbuild);
            }

            GuideManager.Instance.EndCheck();
        }
        else
        {
            ShowSelectBtnGroup(users_bldg_idx, objectbuild);
        }
    }

    /// <summary>
    /// Opens the building action panel for selectedUsersBldgIdx and hides the bottom bar. If the
    /// detail panel is open, it is switched to this building. An index that the user does not own
    /// closes the panel instead.
    /// </summary>
    void ShowSelectBtnGroup(int users_bldg_idx, ObjectBuilding objectbuild = null)
    {
        if(UserDataManager.Instance.users_bldgs.ContainsKey(users_bldg_idx) == false)
        {
            HideSelectBtnGroup();
            return;
        }

        m_buildSelect.ShowSelectBtnGroup(selectedUsersBldgIdx);
        ViewBottomButton(false);

        if(UILobbyDetail_Manager.instance.DetailOn == true)
        {
            UILobbyDetail_Manager.instance.onClicked_OtherBuild(selectedUsersBldgIdx);
        }
    }

    /// <summary>
    /// blockIdx equal to kSelectDefaultIndex stores it and closes the panel. Otherwise the block
    /// action panel is shown. When blockIdx also differs from selectedUsersBldgIdx, the building
    /// selection is cleared first and the block index is stored.
    /// </summary>
    public void SetSelectBlock(int blockIdx, ObjectBlock objectBlock = null)
    {
        if(blockIdx == kSelectDefaultIndex)
        {
            selectedBlockIdx = blockIdx;
            HideSelectBtnGroup();
            return;
        }

        if(selectedUsersBldgIdx != blockIdx)
        {
            clickedBuilding = null;
            selectedUsersBldgIdx = kSelectDefaultIndex;
            selectedBlockIdx = blockIdx;

            ShowSelectBlockBtnGroup(blockIdx, objectBlock);
        }
        else
        {
            ShowSelectBlockBtnGroup(blockIdx, objectBlock);
        }
    }
    /// <summary>
    /// Opens the block action panel for selectedBlockIdx, hides the bottom bar, and clears the
    /// detail panel if it is open.
    /// </summary>
    void ShowSelectBlockBtnGroup(int blockIdx, ObjectBlock objectBlock = null)
    {
        m_buildSelect.ShowSelectBlockBtnGroup(selectedBlockIdx);
        ViewBottomButton(false);

        if(UILobbyDetail_Manager.instance.DetailOn == true)
        {
            UILobbyDetail_Manager.instance.OnClear();
        }
    }

    /// <summary>
    /// Closes the action panel, but only in the LOBBY scene. In construction mode it hides the
    /// resource bar and all panels; otherwise it restores topResType and shows the panels. The
    /// resource bar history is cleared and ChangeUI called only when the bar's current type differs
    /// from the target.
    /// </summary>
    void HideSelectBtnGroup()
    {
        if(GameMain.Instance.CurrentScene != GameMain.SCENE.LOBBY)
            return;

        m_buildSelect.Close();
        
        if(ObjectManager.Instance.IsConstruct == true)
        {
            if(UIUserResouce_Manager.instance != null &&
               UIUserResouce_Manager.instance.CurrentType() != UIUserResouce_Manager.AddResourceType.HIDE)
            {
                UIUserResouce_Manager.instance.ClearIUHistory();
                UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.HIDE, false);
            }

            ViewAllUI(false);
        }
        else
        {
            if(UIUserResouce_Manager.instance != null &&
               UIUserResouce_Manager.instance.CurrentType() != topResType)
            {
                UIUserResouce_Manager.instance.ClearIUHistory();
                UIUserResouce_Manager.instance.ChangeUI(topResType, false);
            }
            
            ViewAllUI(true);
        }
    }

    /// <summary>
    /// Plays the action panel's move animation when the detail view closes.
    /// </summary>
    public void CloseLobbyDetail()
    {
        m_buildSelect.SetMoveAnim();
    }

    /// <summary>
    /// Each of these screen-opening handlers first passes a null target to TouchProcessor.Selected,
    /// then opens its screen.
    /// </summary>
    public void OnClickLeagueInfo()
    {
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIPVP_LeagueInfo>();
    }

    public void OnClickOption()
    {
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIOption>();
    }

    /// <summary>
    /// Blocked when the tutorial rejects the click. If the detail manager is already showing, it
    /// switches to the info view (false); otherwise it opens for the selected building in that
    /// view. The action panel's move animation then plays.
    /// </summary>
    public void OnClickDetailInfo()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        if(UIManager.Instance.Get<UILobbyDetail_Manager>().gameObject.activeInHierarchy == true)
        {   
            UIManager.Instance.Get<UILobbyDetail_Manager>().OnChangeViewType(false);
        }
        else
        {
            UIManager.Instance.Activate<UILobbyDetail_Manager>(selectedUsersBldgIdx, false);
        }

        m_buildSelect.SetMoveAnim();
    }

    /// <summary>
    /// Same flow as OnClickDetailInfo, except true selects the upgrade view.
    /// </summary>
    public void OnClickUpgradeInfo()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        if(UIManager.Instance.Get<UILobbyDetail_Manager>().gameObject.activeInHierarchy == true)
        {   
            UIManager.Instance.Get<UILobbyDetail_Manager>().OnChangeViewType(true);
        }
        else
        {
            UIManager.Instance.Activate<UILobbyDetail_Manager>(selectedUsersBldgIdx, true);  // 여기는 인자값 2개
        }

        m_buildSelect.SetMoveAnim();
    }
    
    /// <summary>
    /// Opens the pub shop selection screen once the tutorial allows the click.
    /// </summary>
    public void OnClickSelectPubShop()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        UIManager.Instance.Activate<UIPubShopSelect>();
    }

    public void OnClickBuildingMiniGame()
    {
        
    }

    /// <summary>
    /// Like the other handlers, every deck, army and construct entry point returns early when
    /// UITutorialManager.ClickUIButton reports false.
    /// </summary>
    public void OnClickArmyDeck()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        GameMain.Instance.ChangeScene(GameMain.SCENE.DECK);
    }
    
    /// <summary>
    /// Opens the deck scene on a given page; the guide popup uses this with COMPOSE_RANDOM.
    /// </summary>
    public void OnClickArmyDeckWithTab(UIDeckManager.DeckPage deckPage)
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        GameMain.Instance.ChangeScene(GameMain.SCENE.DECK, deckPage);
    }
    
    /// <summary>
    /// Does not change scene directly. Request_Category fetches the avatar shop list, and the scene
    /// change happens in OnResponseShopList.
    /// </summary>
    public void OnClickArmyAvatar()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        Request_Category();
    }
	
	// 수비 아바타 관리
	public void OnClickArmyDefenceAvatar()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        UIManager.Instance.Activate<UIArmy_DefenceAvatar>();
    }
    
    /// <summary>
    /// Goes to the same deck scene as OnClickArmyDeck.
    /// </summary>
    public void OnClickArmyMinion()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        GameMain.Instance.ChangeScene(GameMain.SCENE.DECK);
    }
    
    public void OnClickConstruct()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIConstruct_Manager>();
    }

    /// <summary>
    /// Opens the construct screen for the category given by a guide popup.
    /// </summary>
    private void OnClickConstructWithCategory(int category)
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIConstruct_Manager>(category);
    }
    
    /// <summary>
    /// Opens the builder management screen, subject to the tutorial click check.
    /// </summary>
    public void OnClickBuilder()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        UIManager.Instance.Activate<UIBuilderManager>();
    }
    
    /// <summary>
    /// Opens the world map with the daily dungeon battle type.
    /// </summary>
    public void OnClickSevenGate()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        GameMain.Instance.ChangeScene(GameMain.SCENE.WORLD_MAP, Global.EBATTLE_TYPE.DUNGEON_DAILY);
    }

    /// <summary>
    /// Opens the detail view first, which runs its own tutorial check, and then the barrack screen
    /// for the selected building.
    /// </summary>
    public void OnClickBarrack()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        OnClickDetailInfo();
        UIManager.Instance.Activate<UIBarrack>(selectedUsersBldgIdx);
    }

    /// <summary>
    /// Leaves for the defence lobby scene after passing a null target to TouchProcessor.Selected.
    /// </summary>
    public void OnClickDefenceWar()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        TouchProcessor.Instance.Selected(null, Vector3.zero);
        GameMain.Instance.ChangeScene(GameMain.SCENE.DEFENCE_LOBBY);
    }

    /// <summary>
    /// Opens the unit collection screen.
    /// </summary>
    public void OnClickUnitCollection()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIUnitCollection>();
    }

    /// <summary>
    /// Same request as OnClickPVPLobby, but guarded by the tutorial click check and clearing the
    /// touch target first.
    /// </summary>
    public void OnClickPVP()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        TouchProcessor.Instance.Selected(null, Vector3.zero);

        BattleManager.Instance.RequestPVPLeagueInfo();
    }

    /// <summary>
    /// 건설 완료가 되었는지 확인
    /// </summary>
    /// <returns>건설 완료시 : true</returns>
    bool IsUpgradeEnd()
    {
        // Reads the selected building and its table row by selectedUsersBldgIdx. Remaining seconds
        // are the timer end minus server time, counted only for buildings under construction or
        // upgrade that have a timer; otherwise the value is 0. A positive value returns false so
        // the caller carries on. At 0 or below, the "finished" popup is shown, the panel is
        // refreshed through SetSelectBuilding with the same index, and true is returned so the
        // caller stops.
        UserDataManager.Users_Bldg bldg = UserDataManager.Instance.users_bldgs[selectedUsersBldgIdx];
        TableBuilding tableBuilding = TableManager.Instance.Get<TableBuilding>();
        
        TableBuilding.Data data = tableBuilding.GetData(bldg.Bldg_IDX);
        int remainSeconds = 0;
            
        if(bldg.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT || bldg.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE )
        {
            BuildingTimer buildingTimer = ObjectManager.Instance.GetBuildingTimer(bldg.Users_Bldg_IDX);
            if(buildingTimer != null)
            {
                remainSeconds = (int)( buildingTimer.status_end_time - TimeManager.Instance.ServerTime );                    
            }
        }

        // 기존 데이터가 남아 있는 시점이 있어서, 0이 될 때까지 취소 못하는 경우도 생긴다
        if( remainSeconds > 0)
        {
            return false;
        }

        // Passing the unchanged index takes the re-show branch of SetSelectBuilding, so the
        // buttons redraw for the finished state.
        PopupManager.instance.AddPopup(GlobalFunction.GetString(10130021), string.Format(GlobalFunction.GetString(10130022), data.name) );
        SetSelectBuilding(selectedUsersBldgIdx, null);

        return true;
    }

    /// <summary>
    /// Closes the current popup before opening the shop on the given category.
    /// </summary>
    void OnMoveShop(int category)
    {
        PopupManager.instance.Close();
        UIManager.Instance.Activate<UIShop_Manager>(category);
    }
    
    /// <summary>
    /// Not available during the tutorial, and stops if the build has already finished. Otherwise it
    /// asks for confirmation, naming the building, with OnBuildingCancel as the OK action.
    /// </summary>
    public void OnClickBuildCancel()
    {
        if(GlobalFunction.IsTutorial == true)
           return;
        
        if(IsUpgradeEnd() == true)
            return;
        
        UserDataManager.Users_Bldg bldg = UserDataManager.Instance.users_bldgs[selectedUsersBldgIdx];
        TableBuilding tableBuilding = TableManager.Instance.Get<TableBuilding>();
        TableBuilding.Data data = tableBuilding.GetData(bldg.Bldg_IDX);
        
        PopupManager.instance.AddPopup(GlobalFunction.GetString(10130015), string.Format(GlobalFunction.GetString(10130016), data.name), PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnBuildingCancel));
    }

    /// <summary>
    /// Runs from the confirm popup. The finish check is repeated because the timer can run out
    /// while the popup is open.
    /// </summary>
    void OnBuildingCancel()
    {
        if(GlobalFunction.IsTutorial == true)
           return;
        
        PopupManager.instance.Close();
        
        if(IsUpgradeEnd() == true)
            return;
        
        ObjectManager.Instance.RequestBuildCancel(selectedUsersBldgIdx);
    }
    
    /// <summary>
    /// Removal is refused with a popup naming both buildings when CheckUserBuildingDependency
    /// returns a building that depends on this one. Otherwise it asks for confirmation, with
    /// OnBuildingRemove as the OK action.
    /// </summary>
    public void OnClickBuildRemove()
    {
        if(GlobalFunction.IsTutorial == true)
           return;

        UserDataManager.Users_Bldg bldg = UserDataManager.Instance.users_bldgs[selectedUsersBldgIdx];
        TableBuilding tableBuilding = TableManager.Instance.Get<TableBuilding>();
        TableBuilding.Data data = tableBuilding.GetData(bldg.Bldg_IDX);

        TableBuilding.Data dependency = UserDataManager.Instance.CheckUserBuildingDependency(bldg.Bldg_IDX);
        
        if(dependency != null)
        {
            PopupManager.instance.AddPopup(GlobalFunction.GetString(10130019), string.Format(GlobalFunction.GetString(10130020), data.name, dependency.name));
            return;
        }

        PopupManager.instance.AddPopup(GlobalFunction.GetString(10130017), string.Format(GlobalFunction.GetString(10130018), data.name), PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnBuildingRemove));        
    }

    /// <summary>
    /// Closes the confirmation and sends the remove request for the selected building.
    /// </summary>
    void OnBuildingRemove()
    {
        PopupManager.instance.Close();
        ObjectManager.Instance.RequestBuildRemove(selectedUsersBldgIdx);
    }

    /// <summary>
    /// Expansion needs the block's table row and a town hall found in the user's buildings; if
    /// either is missing, nothing happens. The town hall level must be at least need_bldg_level,
    /// and the block index must not exceed Town_Map_Level. For example, a need of 5 with a level 4
    /// town hall shows the level popup. Passing both checks shows the gold cost popup.
    /// </summary>
    public void OnClickBlockRemove()
    {
        if(GlobalFunction.IsTutorial == true)
           return;
        
        TableBuildingBlock tableBuildingBlock = TableManager.Instance.Get<TableBuildingBlock>();
        TableBuildingBlock.Data blockData = tableBuildingBlock.GetData(selectedBlockIdx);

        if(blockData != null)
        {
            ObjectBuilding townHall = ObjectManager.Instance.Get_TownHall();
            if(townHall != null && UserDataManager.Instance.users_bldgs.ContainsKey(townHall.UsersBldgIdx) == true)
            {
                UserDataManager.Users_Bldg bldgData = UserDataManager.Instance.users_bldgs[townHall.UsersBldgIdx];
                
                if(bldgData.Bldg_Level < blockData.need_bldg_level)
                {
                    PopupManager.instance.AddPopup(GlobalFunction.GetString(10000054), string.Format(GlobalFunction.GetString(10000057), blockData.need_bldg_level));
                    return; 
                }
                
                if(selectedBlockIdx > UserDataManager.Instance.users.Town_Map_Level)
                {
                    PopupManager.instance.AddPopup(GlobalFunction.GetString(10000054), GlobalFunction.GetString(10000058));
                    return;
                }
                
                PopupManager.instance.AddUseResourcePopup(GlobalFunction.GetString(10000054), GlobalFunction.GetString(10000055), Global.EDEF_CASH_TYPE.GOLD, blockData.need_gold, new EventDelegate(OnBlockRemoveConfirm) );
            }
        }
    }

    /// <summary>
    /// CheckUserResource_GoldLime returns the ruby amount still needed for the gold cost. A result
    /// of 0 or less sends the request at once. A positive result leaves the next step to the
    /// delegate handed to that helper, which names Request_BlockRemove.
    /// </summary>
    void OnBlockRemoveConfirm()
    {
        PopupManager.instance.Close();
        TableBuildingBlock tableBuildingBlock = TableManager.Instance.Get<TableBuildingBlock>();
        TableBuildingBlock.Data blockData = tableBuildingBlock.GetData(selectedBlockIdx);
        var tempDelegate = new EventDelegate(this, "Request_BlockRemove");
        int needRuby = GlobalFunction.CheckUserResource_GoldLime(blockData.need_gold, 0, true, tempDelegate);
        if(needRuby <= 0)
        {
            Request_BlockRemove( needRuby );
        }
    }

    /// <summary>
    /// Stops if the user lacks the rubies, leaving the shop link popup to the helper. cash_yn is
    /// "N" when no rubies are needed and "Y" otherwise, so 0 gives "N" and 30 gives "Y".
    /// </summary>
    void Request_BlockRemove(int needRuby)
    {
        PopupManager.instance.Close();
        

        if( GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.RUBY, needRuby ) == false )
            return;
        
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();        
        packet.Add("cash_yn", needRuby <= 0? "N": "Y");
        packet.Add("need_ruby", needRuby);
        RequestHandler.Instance.Request( "/user/town/extension", packet, OnResponse_BlockRemove, true);
    }

    /// <summary>
    /// On success it updates data and money, removes the block, marks its cells with 1, rebuilds
    /// the walkable area and drops the HUD entry. These steps all use selectedBlockIdx, so
    /// deselecting with SetSelectBlock must come after them, since that call overwrites it with
    /// kSelectDefaultIndex.
    /// </summary>
    void OnResponse_BlockRemove(JsonData jsonData, int errorCode)
    {      
        if(GlobalFunction.IsSuccess(jsonData, errorCode) == true)
        {
            UserDataManager.Instance.UpdateData(jsonData);

            UIUserResouce_Manager.instance.UpdateMoney();
            ObjectManager.Instance.RemoveBlockWithEffect(selectedBlockIdx);
            CellManager.Instance.SetBlockHomeTown(selectedBlockIdx, 1);
            PathNodeManager.Instance.UpdateWalkableArea();

            UIHUD hud = UIManager.Instance.Get<UIHUD>();
            if(hud != null)
            {
                hud.DelLobbyBlock(selectedBlockIdx);
            }
            
            SetSelectBlock(kSelectDefaultIndex);
            Set_BuildName(isBuildName);
            GuideManager.Instance.EndCheck();
            AchievementManager.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.TOWN_EXPANSION, UserDataManager.Instance.users.Town_Map_Level);
        }
    }

    /// <summary>
    /// Stops if the build has already finished. For a building under construction or upgrade, the
    /// ruby cost is the remaining seconds divided by DEF_TIME_PER_RUBY times 60, rounded up. For
    /// example, a table value of 1 means 60 seconds per ruby, so 150 seconds left costs ceil(2.5) =
    /// 3. Without a timer the cost stays 0 and the ruby check is skipped.
    /// </summary>
    public void OnClickDirectComplete()
    {
        if(IsUpgradeEnd() == true)
            return;

        UserDataManager.Users_Bldg bldg = UserDataManager.Instance.users_bldgs[selectedUsersBldgIdx];
        TableBuilding tableBuilding = TableManager.Instance.Get<TableBuilding>();
        TableBuilding.Data data = tableBuilding.GetData(bldg.Bldg_IDX);

        int remainRuby = 0;

        if(bldg.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT || bldg.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE )
        {
            BuildingTimer buildingTimer = ObjectManager.Instance.GetBuildingTimer(bldg.Users_Bldg_IDX);
            if(buildingTimer != null)
            {
                TableDefineConst tableDefineConst = TableManager.Instance.Get<TableDefineConst>();
                
                remainRuby = (int)System.Math.Ceiling( ( buildingTimer.status_end_time - TimeManager.Instance.ServerTime ) / ( tableDefineConst.GetValue("DEF_TIME_PER_RUBY") * 60.0f ) );
            }
            
            if( remainRuby > 0 && 
                GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.RUBY, remainRuby ) == false )
                return;
        }
        
        ObjectManager.Instance.RequestComplete(selectedUsersBldgIdx, true);
    }    

    /// <summary>
    /// A building that already has any speed-up recorded is refused with a message. So is a user
    /// holding fewer than 100 friend points. Only then is the speed-up request sent.
    /// </summary>
    public void OnClickBuildTimeDecrease01()
    {
        if(IsUpgradeEnd() == true)
            return;
        
        UserDataManager.Users_Bldg bldg = UserDataManager.Instance.users_bldgs[selectedUsersBldgIdx];
        
        if(bldg.Speed_Up_Cnt > 0)
        {
            UISystemMessage sysMsg = UIManager.Instance.Get<UISystemMessage>();
            if(sysMsg != null)
                sysMsg.PrintText(GlobalFunction.GetString(10130027));
            return;
        }
        else if(UserDataManager.Instance.users.GetItemCount( Global.EDEF_ITEM_TYPE.FRIEND_POINT ) < 100)
        {
            UISystemMessage sysMsg = UIManager.Instance.Get<UISystemMessage>();
            if(sysMsg != null)
                sysMsg.PrintText( GlobalFunction.GetNotEnoughString( Global.EDEF_ITEM_TYPE.FRIEND_POINT ) );
            return;
        }
        
        ObjectManager.Instance.RequestBldgSpeedUp(selectedUsersBldgIdx);
    }

    public void OnClickBuildTimeDecrease02()
    {
        if(IsUpgradeEnd() == true)
            return;
    }

    /// <summary>
    /// Opens the attendance screen on its main page.
    /// </summary>
    public void OnClickEvent()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIAttendance_Controller>(UIAttendance.Page_Type.Main);
    }

    /// <summary>
    /// The mailbox opens through RequestGiftList, which only activates UIMailBox.
    /// </summary>
    public void OnClickMailBox()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        RequestGiftList();
    }

    /// <summary>
    /// Opens the quest screen.
    /// </summary>
    public void OnClickAchievement()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);
        
        UIManager.Instance.Activate<UIQuestManager>();
    }
    
    /// <summary>
    /// Opens the friend screen.
    /// </summary>
    public void OnClickFriend()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIFriendManager>();
    }
    
    /// <summary>
    /// Leaves for the clan scene on its main lobby page.
    /// </summary>
    public void OnClickClan()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);
        
        GameMain.Instance.ChangeScene(GameMain.SCENE.CLAN, UIClan.ECLAN_PAGE.MAIN_LOBBY);
    }
    
    /// <summary>
    /// Opens the battle record screen; OnResponseLobby also feeds this manager its data.
    /// </summary>
    public void OnClickRecode()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);

        UIManager.Instance.Activate<UIBattleRecord_Manager>();
    }
    
    /// <summary>
    /// Opens the shop with no category argument, unlike OnMoveShop.
    /// </summary>
    public void OnClickShop()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;

        TouchProcessor.Instance.Selected(null, Vector3.zero);
        
        UIManager.Instance.Activate<UIShop_Manager>();
    }

    /// <summary>
    /// Leaves for the gacha shop scene.
    /// </summary>
    public void OnClickGachaShop()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);
        
        GameMain.Instance.ChangeScene(GameMain.SCENE.GACHA_SHOP);
    }

    /// <summary>
    /// Opens the second attendance controller on its New page.
    /// </summary>
    public void OnClickAttendanceNR()
    {
        if(UITutorialManager.ClickUIButton() == false)
           return;
        
        TouchProcessor.Instance.Selected(null, Vector3.zero);
        
        UIManager.Instance.Activate<UIAttendance_NR_Controller>(UIAttendance_NR.Page_Type.New);
    }

    private void RequestGiftList()
    {        
        UIManager.Instance.Activate<UIMailBox>();
    }
    
    /// <summary>
    /// Loads the quit popup strings on the first back press and reuses them afterwards. Each press
    /// then queues an OK_CANCEL quit popup.
    /// </summary>
    public override void OnClickBack()
    {
        if(escTitle == string.Empty)
        {
            escTitle = GlobalFunction.GetString(181001);
            escMsg = GlobalFunction.GetString(10130012);
        }

        PopupManager.instance.AddQuitPopup(escTitle, escMsg, PopupManager.POPUPTYPE.OK_CANCEL, false);
    }

    /// <summary>
    /// Builds its packet from the user index and token rather than the base packet, and asks
    /// /shop/list for shop type 1.
    /// </summary>
    public void Request_Category()
    {
        Dictionary<string, object> packet = new Dictionary<string, object>();
        packet.Add("u_idx", UserDataManager.Instance.User_IDX);
        packet.Add("user_token", UserDataManager.Instance.users.User_Token);
        packet.Add("shop_type", 1); // 0: AllList, 1: 아바타, 2: 바나나큐브, 3: 뉴비뽑기

        RequestHandler.Instance.Request( "/shop/list", packet, OnResponseShopList, true );
    }

    /// <summary>
    /// Only a successful reply stores the user data and the type 1 shop entries from the "shop"
    /// field, then switches to the avatar management scene.
    /// </summary>
    void OnResponseShopList( JsonData jsonData, int errorCode )
    {
        if(GlobalFunction.IsSuccess(jsonData, errorCode) == true)
        {
            UserDataManager.Instance.UpdateData(jsonData);

            JsonData shopjsonData;
            shopjsonData = jsonData["shop"];
            UserDataManager.Instance.UpdateShop(shopjsonData, 1, -1);
            GameMain.Instance.ChangeScene(GameMain.SCENE.AVATARMANAGEMENT);
        }
    }
}

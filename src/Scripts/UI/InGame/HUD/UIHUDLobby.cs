/*
 * Runs the floating HUD above a lobby building: a name and level plate, an upgrade countdown with
 * a progress gauge, and gather icons for gold, lime or friend points. Set_Target anchors the HUD
 * to the building. InitBuilding or InitGatherFp then sets the gather and upgrade flags from stored
 * user data and tables. Update polls the building timer from ObjectManager and the server time
 * each frame, and shows or hides each group to match the follow target's visibility. A gather
 * click checks storage space, sends a request, and on response refreshes data and effects before
 * InitBuilding rebuilds the HUD.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using LitJson;

public class UIHUDLobby : MonoBehaviour
{
    public GameObject upgradeGroup;
    public GameObject nameGroup;
    public GameObject gatherGroup;
    public UIFollowTarget uiFollowTarget;
    public UILabel upgradeTimeLabel;
    public GameObject gatherCollect;
    public GameObject gatherChase;
    
    public Transform buildingObject { get; set; }
    
    /// <summary>
    /// Index into UserDataManager.users_bldgs. The same value is the key for ObjectManager's
    /// building timer and for UIHUD.DelLobby.
    /// </summary>
    public int users_bldg_idx = 0;
    public int bldg_idx = 0;

    
    public bool isSelect = false;

    
    bool isUpgrade = false;

    
    /// <summary>
    /// These three flags decide which icons SetGatherImage enables and which branch of Update runs.
    /// </summary>
    bool canGatherGold = false;
    
    bool canGatherLime = false;

    
    bool canGatherFp = false;

    
    /// <summary>
    /// True while a collectable amount is displayed. Update flips it from the server time elapsed
    /// since the timer's get_time.
    /// </summary>
    public bool showGather = false;
    public bool ShowGather
    {
        get
        {
            return showGather;
        }
    }
    
    bool showName = false;

    public GoldLime_Direction resDirection;

    
    /// <summary>
    /// Set while a gather request is pending, so Update does not hide resDirection before the
    /// response starts its animation.
    /// </summary>
    bool aniWait = false;

    
    UISprite upgradeGage = null;
    
    /// <summary>
    /// Denominator of the upgrade progress ratio in Update, so it must be in the same unit as the
    /// remaining time computed there.
    /// </summary>
    int needTime = 0;
    
    float timer = 0f;    

    #region Basic below
    /// <summary>
    /// The gauge is looked up only when an upgrade label is wired. The upgrade branch of Update
    /// uses both without checking.
    /// </summary>
    void Awake()
    {
        if (upgradeTimeLabel != null)
        {
            upgradeGage = transform.FindChild("UpgradeGroup/Gage").GetComponent<UISprite>();
            upgradeGage.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Anchors the HUD to the building's descendant named UI. It picks up a GoldLime_Direction from
    /// a child named hud only when none is assigned yet.
    /// </summary>
    public void Set_Target(Transform _target)
    {
        buildingObject = _target;
        uiFollowTarget.target = GlobalFunction.RecursiveFindChildTransform(buildingObject, "UI");

        if ( null == resDirection && buildingObject.FindChild("hud") )
        {
            resDirection = buildingObject.FindChild("hud").GetComponent<GoldLime_Direction>();
        }
    }
    #endregion

    #region Building inforamtion & Gather
    /// <summary>
    /// Rebuilds all HUD state from the stored building record and the two building tables. It runs
    /// on setup and again after every gather response.
    /// </summary>
    public void InitBuilding(int usersBldgIdx)
    {
        UserDataManager.Users_Bldg usersBldgInfo = GlobalBase<UserDataManager>.Instance.users_bldgs[usersBldgIdx];
        TableBuilding.Data bldgData = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(usersBldgInfo.Bldg_IDX);
        TableBuildingLevel.Data bldgLevelData = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>().GetData(usersBldgInfo.Bldg_IDX, usersBldgInfo.Bldg_Level);

        users_bldg_idx = usersBldgIdx;
        bldg_idx = usersBldgInfo.Bldg_IDX;
        // Any status other than idle counts as an upgrade in progress.
        isUpgrade = usersBldgInfo.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE;
        canGatherGold = bldgData.category == 1 && bldgData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER;
        canGatherLime = bldgData.category == 1 && bldgData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER;
        canGatherFp = false;
        // Buildings of category 4 show their name without a level.
        bool showLevel = !( bldgData.category == 4 );
        timer = 0f;

        if (isUpgrade)
        {
            upgradeGroup.SetActive(true);
            // The name plate is raised by 13 units so it clears the upgrade group shown below it.
            nameGroup.transform.localPosition = new Vector3(0, 13f, 0);
            // For example, a need_time of 10 gives needTime 600; with 150 remaining, Update
            // targets a fill of 1 - 150/600 = 0.75.
            needTime = bldgLevelData.need_time * 60;
            showGather = false;
            aniWait = false;
        }
        else
        {
            upgradeGroup.SetActive(false);
            nameGroup.transform.localPosition = new Vector3(0, 0f, 0);
            if (canGatherGold || canGatherLime)
            {
                // The collect button stays unclickable here; only the chase icon is driven by
                // Update for gold and lime.
                BoxCollider collectBoxCollider = gatherGroup.transform.FindChild("Collect/BtnCollect").GetComponent<BoxCollider>();
                collectBoxCollider.enabled = false;
                // Starts as visible when the record holds saved resources. Update can still turn
                // it off if less than 60 has passed since get_time.
                if (usersBldgInfo.Save_Data > 0)
                {
                    showGather = true;
                }
                else
                {
                    showGather = false;
                }
            }
        }
        gatherCollect.SetActive(false);
        gatherChase.SetActive(false);
        SetGatherImage();

        UILabel nameLabel = nameGroup.transform.FindChild("NameLabel").GetComponent<UILabel>();
        UILabel levelLabel = nameGroup.transform.FindChild("LevelLabel").GetComponent<UILabel>();
        nameLabel.text = bldgData.name;
        levelLabel.text = string.Format("Lv.{0}", usersBldgInfo.Bldg_Level);
        levelLabel.enabled = showLevel;
        // Starts hidden; Update reveals it only after ShowBuildingName(true, ...).
        nameGroup.SetActive(false);
    }

    /// <summary>
    /// Friend-point variant with no building table data. The collect button calls
    /// RequestFriendFpReceive, and this is the only case Update handles when no building timer
    /// exists.
    /// </summary>
    public void InitGatherFp(int usersBldgIdx, Vector3 pos)
    {
        users_bldg_idx = usersBldgIdx;
        isUpgrade = false;
        canGatherGold = false;
        canGatherLime = false;
        canGatherFp = true;
        timer = 0f;

        UIHUDGather gather = gatherGroup.transform.FindChild("Collect").GetComponent<UIHUDGather>();
        gather.onClick = RequestFriendFpReceive;
        gather.postion = pos;

        showGather = true;

        upgradeGroup.SetActive(false);
        nameGroup.SetActive(false);
        gatherCollect.SetActive(false);
        gatherChase.SetActive(false);
        SetGatherImage();
    }

    /// <summary>
    /// Collect-button images are used only for friend points, and gold and lime collect sprites are
    /// always off. The chase sprites follow each flag, and the whole group is hidden when no gather
    /// type applies.
    /// </summary>
    void SetGatherImage()
    {
        UISprite collectBackgroundSprite = gatherGroup.transform.FindChild("Collect/BtnCollect/Background").GetComponent<UISprite>();
        UISprite collectGoldSprite = gatherGroup.transform.FindChild("Collect/BtnCollect/GoldSprite").GetComponent<UISprite>();
        UISprite collectLimeSprite = gatherGroup.transform.FindChild("Collect/BtnCollect/LimeSprite").GetComponent<UISprite>();
        UISprite collectFpSprite = gatherGroup.transform.FindChild("Collect/BtnCollect/FpSprite").GetComponent<UISprite>();

        UISprite chaseGoldSprite = gatherGroup.transform.FindChild("Chase/GoldSprite").GetComponent<UISprite>();
        UISprite chaseLimeSprite = gatherGroup.transform.FindChild("Chase/LimeSprite").GetComponent<UISprite>();
        UISprite chaseFpSprite = gatherGroup.transform.FindChild("Chase/FpSprite").GetComponent<UISprite>();

        collectBackgroundSprite.enabled = canGatherFp;
        collectGoldSprite.enabled = false;
        collectLimeSprite.enabled = false;
        collectFpSprite.enabled = canGatherFp;

        chaseGoldSprite.enabled = canGatherGold;
        chaseLimeSprite.enabled = canGatherLime;
        chaseFpSprite.enabled = canGatherFp;

        gatherGroup.SetActive(canGatherGold || canGatherLime || canGatherFp);
    }
    #endregion

    #region Show Building Name or Not
    /// <summary>
    /// Visibility is stored here and applied by Update each frame. Hiding takes effect at once so
    /// the plate does not linger.
    /// </summary>
    public void ShowBuildingName(bool show, bool isAlpha)
    {
        showName = show;

        IsSelectBuilding(isAlpha);

        if (!showName)
        {
            nameGroup.SetActive(false);
        }
    }

    public void IsSelectBuilding(bool isAlpha)
    {
        UISprite bg = nameGroup.transform.FindChild("BG").GetComponent<UISprite>();

        // The alpha setting uses half the opacity of the normal one.
        if (isAlpha)
        {
            bg.alpha = 0.3529412f;
        }
        else
        {
            bg.alpha = 0.7058824f;
        }
    }
    #endregion

    #region Manipulator Gather
    /// <summary>
    /// Returns true when gathering must be refused: storage for the resource is full, or the
    /// building is neither a gold nor a lime gatherer.
    /// </summary>
    bool CheckGather(out string message)
    {
        bool isGatherNotEnoughSpace = false;
        message = string.Empty;

        TableBuilding.Data bldgData = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx].Bldg_IDX);

        if (bldgData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER)
        {
            if (!GlobalBase<UserDataManager>.Instance.CheckAddableResource(Global.EDEF_ITEM_TYPE.GOLD, out message, true))
            {
                isGatherNotEnoughSpace = true;
            }
        }
        else if (bldgData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER)
        {
            if (!GlobalBase<UserDataManager>.Instance.CheckAddableResource(Global.EDEF_ITEM_TYPE.LIME, out message, true))
            {
                isGatherNotEnoughSpace = true;
            }
        }
        else
        {
            isGatherNotEnoughSpace = true;
        }

        return isGatherNotEnoughSpace;
    }

    /// <summary>
    /// Returns false without sending anything when CheckGather refuses. Otherwise it sends the
    /// request and returns true.
    /// </summary>
    public bool OnClickGather()
    {
        string message;

        if (CheckGather(out message))
        {
            return false;
        }

        RequestBldgGather();
        return true;
    }

    void RequestBldgGather()
    {
        // Cleared only in the success branch of the response.
        aniWait = true;

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        args.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        args.Add("users_bldg_idx", users_bldg_idx);

        SingletonBase<RequestHandler>.Instance.Request("/bldg/gather", args, OnResponseBldgGather, true);
    }

    /// <summary>
    /// On success, the gather fields are cleared before the server's data is merged. The timer is
    /// then refreshed, so the next Update measures from the new get_time.
    /// </summary>
    void OnResponseBldgGather(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

            UIUserResouce_Manager.instance.UpdateMoney();
            GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx].ClearAboutGather();
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            SingletonBase<ObjectManager>.Instance.UpdateBuildingTimer(users_bldg_idx, true, false);

            UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
            JsonData gatherRes = jsonData["get_resource"];
            // The response names the item type as a string, and TableDefineConst maps it to the
            // enum value.
            Global.EDEF_ITEM_TYPE itemType = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(gatherRes["item_type"].ToString());
            int itemVal = (int)gatherRes["item_cnt"];

            ParticleSystem ps = null;
            switch (itemType)
            {
                case Global.EDEF_ITEM_TYPE.GOLD:
                    UIUserResouce_Manager.instance.UpdateGold(itemVal);
                    // The particle is taken from the lobby UI at the building anchor's parent
                    // position. Item types other than gold and lime get no particle.
                    ps = uiLobby.Get_GoldParticle(uiFollowTarget.target.parent.position);
                    break;
                case Global.EDEF_ITEM_TYPE.LIME:
                    UIUserResouce_Manager.instance.UpdateLime(itemVal);
                    ps = uiLobby.Get_LimeParticle(uiFollowTarget.target.parent.position);
                    break;
            }

            if (ps != null)
            {
                ps.gameObject.SetActive(true);
            }

            if (null != resDirection)
            {
                resDirection.Start_Animation();
            }

            UISystemMessage uiSystemMessage = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
            if (uiSystemMessage != null)
            {
                // The count is formatted with thousands separators, so 12345 prints as 12,345.
                string message = string.Format(GlobalFunction.GetString(170184), itemVal.ToString("#,0"), GlobalFunction.GetItemString(itemType));
                uiSystemMessage.PrintText(message);
            }

            aniWait = false;
            SingletonBase<ObjectManager>.Instance.ShowUpgradeFlag(true);

            // 가이드
            SingletonBase<GuideManager>.Instance.GatherEnd(bldg_idx);

            // requset Quest check
            SingletonBase<QuestManager>.Instance.Request_QuestCompleteCheck(null);
        }

        // Runs after failures too, so the HUD is always rebuilt from the stored record.
        InitBuilding(users_bldg_idx);
    }
    #endregion

    #region Friend FP receive.
    void RequestFriendFpReceive()
    {
        GlobalBase<SocialManager>.Instance.Request_FriendPoint(OnResponseFriendFpReceive);
    }

    void OnResponseFriendFpReceive(JsonData jsonData, int errorCode)
    {
        UIHUD uiHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
        // The HUD entry is removed whatever the response holds.
        uiHUD.DelLobby(users_bldg_idx);
    }
    #endregion

    /// <summary>
    /// Visibility comes from the follow target, and each group is toggled only when its active
    /// state differs from it. This avoids calling SetActive every frame.
    /// </summary>
    void Update()
    {
        bool isVisible = uiFollowTarget.isVisible;
        BuildingTimer buildingTimer = SingletonBase<ObjectManager>.Instance.GetBuildingTimer(users_bldg_idx);

        // Without a timer, only the friend-point gather is handled. The early return also skips
        // the name plate at the end.
        if (buildingTimer == null)
        {
            if (canGatherFp && showGather)
            {
                if (gatherCollect.activeSelf != isVisible)
                {
                    if (null != resDirection)
                    {
                        resDirection.gameObject.SetActive(uiFollowTarget.isVisible);
                    }

                    gatherCollect.SetActive(uiFollowTarget.isVisible);
                }

                if (!gatherChase.activeSelf)
                {
                    gatherChase.SetActive(true);
                }
            }

            return;
        }

        #region Upgrade
        if (isUpgrade)
        {
            timer += Time.deltaTime;
            // Adds 1.5 before truncating. For example, an end time of 1000 and a server time of
            // 900.2 give 101.
            int needTimeSec = (int)(buildingTimer.status_end_time - GlobalBase<TimeManager>.Instance.ServerTime + 1.5);
            upgradeTimeLabel.text = JalroRio.UITool.ConvertTimeText(needTimeSec, false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_TWIN);
            // Lerp runs from the target toward the current fill with a small frame-time factor. At
            // 0.02 the result is 0.98 of the target plus 0.02 of the old fill.
            upgradeGage.fillAmount = Mathf.Lerp(1 - ((float)needTimeSec / needTime), upgradeGage.fillAmount, Time.deltaTime);

            // The completion check runs only on frames where the group's visibility changes.
            if (upgradeGroup.activeSelf != isVisible)
            {
                upgradeGroup.SetActive(uiFollowTarget.isVisible);
                if (upgradeGage.fillAmount >= 1)
                {
                    // play particle.
                    ParticleSystem particle = Resources.Load<ParticleSystem>("Effect/FX_BuildDone");
                    NGUITools.AddChild<ParticleSystem>(gameObject);

                    timer = 0;
                }
            }
        }
        #endregion

        #region Gather		
        if (canGatherGold || canGatherLime)
        {
            if (!showGather)
            {
                // For example, a get_time of 1000 and a server time of 1062 give 60.5, which is at
                // least 60, so the icon appears.
                double deltaTime = GlobalBase<TimeManager>.Instance.ServerTime - (double)buildingTimer.get_time - 1.5;

                if (deltaTime >= 60)
                {
                    showGather = true;
                    if (null != resDirection)
                    {
                        resDirection.gameObject.SetActive(showGather);
                    }
                }
            }

            // Runs in the same frame as a switch-on above, so collect and chase are synced at
            // once. It also turns off a showGather set by InitBuilding when less than 60 has
            // elapsed.
            if (showGather)
            {
                double deltaTime = GlobalBase<TimeManager>.Instance.ServerTime - (double)buildingTimer.get_time - 1.5;

                if ( deltaTime < 60 )
                {
                    showGather = false;
                    if (null != resDirection)
                    {
                        resDirection.gameObject.SetActive(showGather);
                    }

                    if (gatherChase.activeSelf)
                    {
                        gatherChase.SetActive(false);
                    }                    
                }
                else
                {
                    if (gatherCollect.activeSelf != isVisible)
                    {
                        gatherCollect.SetActive(uiFollowTarget.isVisible);

                        if ( null != resDirection )
                        {
                            resDirection.gameObject.SetActive(uiFollowTarget.isVisible);
                        }
                    }

                    if (!gatherChase.activeSelf)
                    {
                        gatherChase.SetActive(true);
                    }
                }
            }
            else
            {                
                // resDirection is hidden only when no gather is pending and it has finished
                // moving, so a running collect animation is not cut short.
                if (
                    null != resDirection
                    && !aniWait
                    && resDirection.gameObject.activeInHierarchy
                    && !resDirection.isMove
                    )
                {
                    resDirection.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        if (showName)
        {
            if (nameGroup.activeSelf != isVisible)
            {
                nameGroup.SetActive(uiFollowTarget.isVisible);
            }
        }
    }
}

/*
 * Shows another user's profile screen, with a set of action buttons chosen by the page that opened
 * it. Activate takes that page and an optional extra value, then fills avatar, name, clan and
 * league or defence info from SocialManager.TargetFriendInfo and UserDataManager.target. It hides
 * every bottom-right button and shows a set picked from the page and the friend type. Click
 * handlers send social requests or open other UI, and the OnResponse handlers show result popups
 * and rebuild the friend button set. Back and return-to-town clear TargetFriendInfo before
 * changing scene.
 */
using UnityEngine;

using UICard;
using LobbyDetail;

public class UILobbyOtherUser : JalroRio.UIBase
{
    /// <summary>
    /// Page that opened this screen, passed as the first Activate argument; it picks the buttons,
    /// the info slot and the scene OnClickBack returns to.
    /// </summary>
    public enum EBefore_Page
    {
        Lobby,
        Friend,
        PVP,
        Clan,
        Defence
    }

    /// <summary>
    /// Indexes into m_btnRightBottom, and Max is the array length, so a new button needs a value
    /// before Max and a lookup in Init.
    /// </summary>
    private enum EButton_Type
    {
        MyTown,
        Ranking,
        MiniGame,
        MyRequest,
        MyRequestcancel,
        OtherRequestConfirm,
        OtherRequestCancel,
        FriendPoint_Send,
        Max,
    }


    #region memver
    private UIAvatarInfo m_avatarInfo;

    private UIComponent.UIUserSlot m_userSlot;
    private UIComponent.UILeagueSlot m_leagueSlot;
    private UIComponent.UIMessageTimeSlot m_defenceSlot;

    private NguiAnimSystem m_animTopRight;
    private NguiAnimSystem m_animRight;
    private NguiAnimSystem m_animBottomRight;

    private GameObject m_objRight;
    private UIGrid m_btnGrid;
    private UIButton[] m_btnRightBottom;

    private EBefore_Page m_beforePage;
    /// <summary>
    /// Second Activate argument, used only when going back to the clan scene; it is overwritten
    /// only when a second argument is given.
    /// </summary>
    private object m_subParam;

    public EBefore_Page BeforePage { get { return m_beforePage; } }
    #endregion


    #region UIBase
    /// <summary>
    /// The lookups run once, guarded by IsInit. FindChild results for the animations and the right
    /// anchor are dereferenced directly, so those paths must exist.
    /// </summary>
    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();
            Transform a_tr = this.transform;
            {
                m_avatarInfo = JalroRio.UITool.FindComponent<UICard.UIAvatarInfo>(a_tr, "TopLeftAnchor/Avatar");

                m_userSlot = new UIComponent.UIUserSlot();
                m_userSlot.Init(a_tr.FindChild("TopLeftAnchor/User"));

                m_leagueSlot = new UIComponent.UILeagueSlot();
                m_leagueSlot.Init(a_tr.FindChild("TopLeftAnchor/League"));

                m_defenceSlot = new UIComponent.UIMessageTimeSlot();
                m_defenceSlot.Init(a_tr.FindChild("TopLeftAnchor/Defence"));

                m_animTopRight = a_tr.FindChild("TopRightAnchor/TopRightAnim").GetComponent<NguiAnimSystem>();
                m_animRight = a_tr.FindChild("RightAnchor/RightGroup/Group").GetComponent<NguiAnimSystem>();
                m_animBottomRight = a_tr.FindChild("BottomRightAnchor/BottomRightAnim").GetComponent<NguiAnimSystem>();
            
                m_objRight = a_tr.FindChild("RightAnchor").gameObject;

                // The transform is switched to the button container, so the grid and every button
                // are found under it by name.
                a_tr = this.transform.FindChild("BottomRightAnchor/BottomRightAnim/Pocus");

                m_btnGrid = JalroRio.UITool.FindComponent<UIGrid>(a_tr);
                m_btnRightBottom = new UIButton[(int)EButton_Type.Max];

                m_btnRightBottom[(int)EButton_Type.MyTown] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_MyTown");
                m_btnRightBottom[(int)EButton_Type.Ranking] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_Ranking");
                m_btnRightBottom[(int)EButton_Type.MiniGame] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_Minigame");
                m_btnRightBottom[(int)EButton_Type.MyRequest] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_MyRequest");

                m_btnRightBottom[(int)EButton_Type.MyRequestcancel] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_MyRequestCancel");

                m_btnRightBottom[(int)EButton_Type.OtherRequestConfirm] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_OtherRequestConfirm");
                m_btnRightBottom[(int)EButton_Type.OtherRequestCancel] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_OtherRequestCancel");

                m_btnRightBottom[(int)EButton_Type.FriendPoint_Send] = JalroRio.UITool.FindComponent<UIButton>(a_tr, "btn_PresentFriendPoint");
            }
        }
    }

    /// <summary>
    /// Init runs before the arguments are read so the lookups exist. The first argument must be a
    /// boxed EBefore_Page or the cast throws; with no arguments the page is Lobby.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        Init();

        if (0 < args.Length)
        {
            m_beforePage = (EBefore_Page)args[0];

            if (1 < args.Length)
                m_subParam = args[1];
        }
        else
        {
            m_beforePage = EBefore_Page.Lobby;
        }

        // m_beforePage is set first because UpdateUserInfo picks the league or defence slot from
        // it. ResetType hides every button and the right group before the switch shows a new set.
        UpdateUserInfo();
        ResetType();

        switch (BeforePage)
        {
            case EBefore_Page.Friend:
            case EBefore_Page.Lobby:
                SetFriendButton(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.FriendType);
                break;
            case EBefore_Page.Clan:
                SetClanButton(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.FriendType, JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.SameClan);
                break;
            case EBefore_Page.PVP:
                SetPVPButton();
                break;
            // Only Defence reaches here, and it gets just the MyTown button.
            default:
                SetStateButtonActivate(EButton_Type.MyTown, true);
                    m_animBottomRight.PlayForward();
                m_btnGrid.enabled = true;
                m_btnGrid.Reposition();
                break;
        }
        ViewSideButton(true);
    }

    /// <summary>
    /// Reverses only the side animations whose isState is set, as ViewSideButton(false) does.
    /// </summary>
    internal override void Deactivate()
    {
        base.Deactivate();

        if (m_animTopRight.isState) m_animTopRight.PlayReverse();
        if (m_animRight.isState) m_animRight.PlayReverse();
        if (m_animBottomRight.isState) m_animBottomRight.PlayReverse();
    }
    #endregion


    #region Private implementation
    private void SetStateButtonActivate(EButton_Type btnType, bool pActivate)
    {
        // Buttons whose lookup found nothing stay null and are skipped here instead of throwing.
        if (m_btnRightBottom.Length >= (int)btnType && m_btnRightBottom[(int)btnType] != null)
        {
            m_btnRightBottom[(int)btnType].gameObject.SetActive(pActivate);
        }
    }

    private void SetStateButtonEnable(EButton_Type btnType, bool pEnable)
    {
        if (m_btnRightBottom.Length >= (int)btnType && m_btnRightBottom[(int)btnType] != null)
        {
            JalroRio.UITool.SetButtonEnable(m_btnRightBottom[(int)btnType], pEnable);
        }
    }

    /// <summary>
    /// Hides the right group and all eight button slots. SetClanButton and SetPVPButton only turn
    /// buttons on and rely on this having run in Activate.
    /// </summary>
    private void ResetType()
    {
        m_objRight.SetActive(false);

        for (int i = 0; i < m_btnRightBottom.Length; ++i)
        {
            SetStateButtonActivate((EButton_Type)i, false);
        }
    }

    /// <summary>
    /// Calls ResetType itself, so the response handlers can use it to swap button sets. Example:
    /// "S" leaves only the cancel-my-request button, and "R" shows confirm and cancel. Any other
    /// value, such as the empty string from OnResponse_Delete, shows only the send-request button;
    /// only this method turns the right group on.
    /// </summary>
    private void SetFriendButton(string friendType)
    {
        ResetType();
        m_objRight.SetActive(true);

        UIHUD a_hud = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();

        switch (friendType)
        {
            // Only this case has the HUD build the other user's buildings; the rest clear the
            // other lobby. The friend point button is enabled only while GiftCoolTime is zero or
            // below.
            case "C": // 친구
                {
                    if (a_hud != null)
                    {
                        a_hud.InitOtherUserBuilding();
                    }
                    SetStateButtonActivate(EButton_Type.MiniGame, true);
                    SetStateButtonActivate(EButton_Type.FriendPoint_Send, true);
                    SetStateButtonEnable(EButton_Type.FriendPoint_Send, JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.GiftCoolTime <= 0);
                } break;
            case "S": // 친구신청을 보냄
                {
                    if (a_hud != null)
                    {
                        a_hud.ClearOtherLobby();
                    }
                    SetStateButtonActivate(EButton_Type.MyRequestcancel, true);
                } break;
            case "R": // 친구신청을 받음
                {
                    if (a_hud != null)
                    {
                        a_hud.ClearOtherLobby();
                    }
                    SetStateButtonActivate(EButton_Type.OtherRequestConfirm, true);
                    SetStateButtonActivate(EButton_Type.OtherRequestCancel, true);
                } break;
            default:
                {
                    if (a_hud != null)
                    {
                        a_hud.ClearOtherLobby();
                    }
                    SetStateButtonActivate(EButton_Type.MyRequest, true);
                } break;
        }

        // The grid is re-enabled and repositioned after the active set changes so it lays out the
        // new set.
        m_animBottomRight.PlayForward();
        m_btnGrid.enabled = true;
        m_btnGrid.Reposition();
    }

    /// <summary>
    /// sameClan decides both whether the HUD builds the user's buildings or clears the lobby and
    /// whether the mini-game button shows; MyTown shows either way.
    /// </summary>
    private void SetClanButton(string friendType, bool sameClan)
    {
        UIHUD a_hud = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();
        if (a_hud != null)
        {
            if(sameClan)
            {
                a_hud.InitOtherUserBuilding();
            }
            else
            {
                a_hud.ClearOtherLobby();
            }
        }

        SetStateButtonActivate(EButton_Type.MyTown, true);
        SetStateButtonActivate(EButton_Type.MiniGame, sameClan);

        m_animBottomRight.PlayForward();
        m_btnGrid.enabled = true;
        m_btnGrid.Reposition();
    }

    private void SetPVPButton()
    {
        SetStateButtonActivate(EButton_Type.MyTown, true);
        SetStateButtonActivate(EButton_Type.Ranking, true);

        m_animBottomRight.PlayForward();
        m_btnGrid.enabled = true;
        m_btnGrid.Reposition();
    }

    /// <summary>
    /// Showing plays all three side animations forward; hiding reverses only those whose isState is
    /// set.
    /// </summary>
    public void ViewSideButton(bool view)
    {
        if (view)
        {
            m_animTopRight.PlayForward();
            m_animRight.PlayForward();
            m_animBottomRight.PlayForward();
        }
        else
        {
            if (m_animTopRight.isState)
                m_animTopRight.PlayReverse();
            if (m_animRight.isState)
                m_animRight.PlayReverse();
            if (m_animBottomRight.isState)
                m_animBottomRight.PlayReverse();
        }
    }
    #endregion private implementation


    #region Public
    /// <summary>
    /// Avatar data comes from TargetFriendInfo, while name, clan, league and target id come from
    /// UserDataManager.target, so both must describe the same user before this runs.
    /// </summary>
    public void UpdateUserInfo()
    {
        m_avatarInfo.SetData(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.Avatar_IDX, 
                             JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.Costume_IDX, 
                             false, JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.Unit_Level);

        m_userSlot.SetData(0, JalroRio.GlobalBase<UserDataManager>.Instance.target.User_Name, JalroRio.GlobalBase<UserDataManager>.Instance.target.Clan_Mark, JalroRio.GlobalBase<UserDataManager>.Instance.target.Clan_Name);

        switch (BeforePage)
        {
            case UILobbyOtherUser.EBefore_Page.Clan:
            case UILobbyOtherUser.EBefore_Page.PVP:
            case UILobbyOtherUser.EBefore_Page.Friend:
            case UILobbyOtherUser.EBefore_Page.Lobby:
            default:
                m_leagueSlot.Active = true;
                m_defenceSlot.Active = false;
                m_leagueSlot.SetData(JalroRio.GlobalBase<UserDataManager>.Instance.target.League_IDX, JalroRio.GlobalBase<UserDataManager>.Instance.target.Rank_Point, 0);
                break;
            // The league slot is hidden. The defence slot is shown only when the defence war
            // manager exists and has ranking data for the target, titled with its defence index
            // and timed by its clear time.
            case UILobbyOtherUser.EBefore_Page.Defence:
                m_leagueSlot.Active = false;
                {
                    UIDefenceWar_Manager a_defenceMgr = JalroRio.SingletonBase<UIManager>.Instance.Get<UIDefenceWar_Manager>();

                    if (null != a_defenceMgr)
                    {
                        UIDefenceWar.UIDefenceWar_RankingData rankData = ((UIDefenceWar.UIDefenceWar_Model)a_defenceMgr.Model()).GetRankingData(JalroRio.GlobalBase<UserDataManager>.Instance.target.Target_IDX);

                        if (null != rankData)
                        {
                            m_defenceSlot.Active = true;
                            string a_title = string.Format(GlobalFunction.GetString(10000078), rankData.DefenceIdx);
                            int a_timer = rankData.ClearTime;
                            m_defenceSlot.SetData(a_title, a_timer);
                        }
                    }
                } break;
        }
    }

    /// <summary>
    /// Clears the viewed user's info before switching to the lobby scene.
    /// </summary>
    public void OnClickReturnMyTown()
    {
        JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.Clear();
        JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
    }

    public void OnClickRanking()
    {
        JalroRio.SingletonBase<UIManager>.Instance.Activate<UIPVP_LeagueMember>(JalroRio.GlobalBase<UserDataManager>.Instance.target.League_IDX);
    }

    public void OnClickMiniGame()
    {
        JalroRio.SingletonBase<UIManager>.Instance.Activate<UIMinigameManager>();
    }

    public void OnClickFriend()
    {
        JalroRio.SingletonBase<UIManager>.Instance.Activate<UIFriendManager>();
    }

    /// <summary>
    /// Sends only when the target is flagged as a friend; otherwise the click does nothing.
    /// </summary>
    public void OnClickPresentFriendPoint()
    {
        if (JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.IsFriend)
            JalroRio.GlobalBase<SocialManager>.Instance.Request_FriendPointSend(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    public void OnClickMyRequestCancel()
    {
        JalroRio.GlobalBase<SocialManager>.Instance.Request_RequestCancel(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    public void OnClickOtherRequestConfirm()
    {
        JalroRio.GlobalBase<SocialManager>.Instance.Request_FriendReceiveAllow(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    /// <summary>
    /// Declining a received request uses the same call as cancelling one's own,
    /// Request_RequestCancel with the target's user id.
    /// </summary>
    public void OnClickOtherRequestCancel()
    {
        JalroRio.GlobalBase<SocialManager>.Instance.Request_RequestCancel(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    public void OnClickMyRequest()
    {
        JalroRio.GlobalBase<SocialManager>.Instance.Request_FriendRequest(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    /// <summary>
    /// TargetFriendInfo is cleared after the base handler runs. Clan returns with the stored
    /// m_subParam, PVP opens the world map in PVP mode, and Friend, Lobby and any unlisted value go
    /// to the lobby.
    /// </summary>
    public override void OnClickBack()
    {
        base.OnClickBack();
        JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.Clear();

        switch (BeforePage)
        {
            case EBefore_Page.PVP:
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.WORLD_MAP, Global.EBATTLE_TYPE.PVP);
                break;
            case EBefore_Page.Friend:
            case EBefore_Page.Lobby:
            default:
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                break;
            case EBefore_Page.Clan:
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.CLAN, m_subParam);
                break;
            case EBefore_Page.Defence:
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.DEFENCE_LOBBY);
                break;
        }
    }

    /// <summary>
    /// Closes the open popup first, then asks for the target to be deleted.
    /// </summary>
    public void OnResponse_DeleteOk()
    {
        PopupManager.instance.Close(false);

        JalroRio.GlobalBase<SocialManager>.Instance.Request_FriendDelete(JalroRio.GlobalBase<SocialManager>.Instance.TargetFriendInfo.User_ID, null);
    }

    /// <summary>
    /// Acts only on errorCode 0. Each point value defaults to 0 when the fp object or its field is
    /// absent, so {"fp":{"fp_send":10}} gives 10 sent and 0 received. After the popup the send
    /// button is disabled.
    /// </summary>
    public void OnResponse_FriendPointSend(LitJson.JsonData jsonData, int errorCode)
    {
        if (errorCode == 0)
        {
            int sendPoint = 0;
            int getPoint = 0;
            if (jsonData.Keys.Contains("fp"))
            {
                if (jsonData["fp"].Keys.Contains("fp_send"))
                    sendPoint = ConvertJson.ToInt32(jsonData["fp"]["fp_send"]);
                if (jsonData["fp"].Keys.Contains("fp_send_receive"))
                    getPoint = ConvertJson.ToInt32(jsonData["fp"]["fp_send_receive"]);                
            }
            string a_title = GlobalFunction.GetString(10100031);
            string a_content = string.Format(GlobalFunction.GetString(10100032), JalroRio.GlobalBase<UserDataManager>.Instance.target.User_Name, sendPoint, getPoint);

            PopupManager.instance.AddPopup(a_title, a_content, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
            SetStateButtonEnable(EButton_Type.FriendPoint_Send, false);
        }
    }

    /// <summary>
    /// On success shows the popup and switches to the "C" set, which also has the HUD build the
    /// user's buildings.
    /// </summary>
    public void OnResponse_ReceiveAllow(LitJson.JsonData jsonData, int errorCode)
    {
        if (errorCode == 0)
        {
            string a_title = GlobalFunction.GetString(10100036);
            string a_content = string.Format(GlobalFunction.GetString(10100037), JalroRio.GlobalBase<UserDataManager>.Instance.target.User_Name);

            PopupManager.instance.AddPopup(a_title, a_content, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
            SetFriendButton("C");
        }
    }

    /// <summary>
    /// On success the empty friend type selects the default set of SetFriendButton.
    /// </summary>
    public void OnResponse_Delete(LitJson.JsonData jsonData, int errorCode)
    {
        if (errorCode == 0)
            SetFriendButton(string.Empty);
    }

    /// <summary>
    /// Switches to the "S" set, leaving only the cancel-my-request button.
    /// </summary>
    public void OnResponse_FriendRequest(LitJson.JsonData jsonData, int errorCode)
    {
        SetFriendButton("S");
    }
    #endregion Public
}

/*
 * Runs the PvP search screen for the current target in UserDataManager. It shows the target's name
 * and league, a ranking effect on the town hall, the crowns, gold and lime expected for a win, the
 * crowns at stake for a loss, and the prices for searching again or attacking. Activate runs
 * SetLobby, and its Init call loads the deck panel and reward widgets before anything reads them.
 * Every button handler checks isDisableBackButton, which is raised when a search is accepted, an
 * attack is sent or the screen is left. SetLobby, SearchFail or a failed start response clear it
 * again. Used_Gold and Used_Wing refresh a resource display, wait one second and change scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using LitJson;
using JalroRio;

public class UIBattle_Search : UIBase
{
    #region Inspector variables
    public Transform	m_transTargetUserInfo;					//상대유저 정보
	public Transform	m_transWinInfo;							//승리 예상시 정보
    /// <summary>
    /// Win widgets found under Reward/ in m_transWinInfo during Init; null until Init runs.
    /// </summary>
    private UICard.UIItemInfo m_rewardWinCrown;
    private UICard.UIItemInfo m_rewardWinGold;
    private UICard.UIItemInfo m_rewardWinLime;
    /// <summary>
    /// Labels for the league's extra gold and lime, filled from the player's own league row.
    /// </summary>
    private UILabel m_rewardBonusGold;
    private UILabel m_rewardBonusLime;
    public Transform m_transLoseInfo;
    /// <summary>
    /// Crown change shown for a loss, found under m_transLoseInfo.
    /// </summary>
    private UICard.UIItemInfo m_rewardLoseCrown;
    public UIButton     btnMyTown;
    public UIButton     btnSearch;
    public UIButton     btnAttack;
    public UIButton     btnClose;
    #endregion //Inspector variables

    #region Member variables
    private UIDeck		m_deckInfo;
	/// <summary>
	/// Ranking effect parented to the town hall; SetTownhallEffect destroys and respawns it on
	/// every call.
	/// </summary>
	private GameObject	m_objEffect;
	/// <summary>
	/// Set from outside to ask for a one-time shield warning on the next Activate.
	/// </summary>
	public  bool		isShowedShieldPopup;
    #endregion //Member variables

    #region Public Functions
    internal override void Activate(params object[] args)
    {
        base.Activate(args);

		// SetLobby runs Init first, so m_deckInfo exists by the time it is opened.
		SetLobby(true);

        m_deckInfo.Open(true);

		GameMain.Instance.mainCamera.orthographicSize = GameMain.Instance.mainCamera.GetComponent<CameraMove>().zoomMinMax.y;
		GameMain.Instance.mainCamera.GetComponent<CameraMove>().StartDirection(0, 0);

		// The flag is cleared before the time check, so each request is offered once; the warning
		// shows only while the shield end time is later than server time.
		if(isShowedShieldPopup)
		{
			isShowedShieldPopup = false;
			if(UserDataManager.Instance.users.Protect_End_Time > TimeManager.Instance.ServerTime)
			{
				UIPopup.ContentImage.ImageSetting imageSetting = new UIPopup.ContentImage.ImageSetting();
				imageSetting.atlasName = "icon";
				imageSetting.spriteName = "Icon_Caution_Big";
				imageSetting.pixelPerfect = true;
				PopupManager.instance.AddImagePopup(181001, DefineCommonMessage.IDX.PVP_SHIELD_PROTECT, imageSetting, PopupManager.POPUPTYPE.OK, null, null, true);
			}
		}

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        // Hide the panels, then Release releases the deck and destroys the effect.
        PlayAnim(false, false);
        Release();
    }

    protected override void Init()
    {
		// Init is reached again through Refresh and SetLobby; the guard keeps a single deck.
		if(false == IsInit)
		{
			base.Init();

            m_deckInfo = UIDeck.LoadPrefab(transform);
            m_deckInfo.onAvatarChange = Refresh;

            m_rewardWinCrown = UITool.FindComponent<UICard.UIItemInfo>(m_transWinInfo, "Reward/Crown");
            m_rewardWinGold = UITool.FindComponent<UICard.UIItemInfo>(m_transWinInfo, "Reward/Gold");
            m_rewardWinLime = UITool.FindComponent<UICard.UIItemInfo>(m_transWinInfo, "Reward/Lime");
            m_rewardBonusGold = UITool.FindComponent<UILabel>(m_transWinInfo, "Reward/GoldBonus/lblAddBonus");
            m_rewardBonusLime = UITool.FindComponent<UILabel>(m_transWinInfo, "Reward/LimeBonus/lblAddBonus");

            m_rewardLoseCrown = UITool.FindComponent<UICard.UIItemInfo>(m_transLoseInfo, "Reward/Crown");

            EventDelegate.Set(btnMyTown.onClick, new EventDelegate(OnClick_MyTown));
            EventDelegate.Set(btnSearch.onClick, new EventDelegate(OnClick_Search));
            EventDelegate.Set(btnAttack.onClick, new EventDelegate(OnClick_Battle));
            // Close shares OnClickBack, so it also closes an open deck popup before leaving.
            EventDelegate.Set(btnClose.onClick, new EventDelegate(OnClickBack));
		}
    }

	public override void Release()
	{
		// m_deckInfo is only created by Init, so it is released only in that case.
		if(IsInit)
		{
            m_deckInfo.Release();
            m_deckInfo = null;
        }

		if(null != m_objEffect)
		{
			Destroy(m_objEffect);
			m_objEffect = null;
		}

		base.Release();
	}

	public void Refresh()
	{
		Init();

        // Deck avatar changes land here; rebuilding with false recomputes the avatar bonus without
        // forcing the animation.
        SetLobby(false);
	}

	public override void PlayAnim(bool isActive, bool force = false)
	{
		base.PlayAnim(isActive, force);

		// m_deckInfo is null before Init and after Release.
		if(null != m_deckInfo)
		{
			m_deckInfo.PlayAnim(isActive, force);
		}
	}

    public void SetLobby(bool playAnim = true)
    {
        Init();

		SetTargetUserInfo();
		SetTownhallEffect();
		SetBattleInfo();

        SetButtonInfo();
        
        PlayAnim(true, playAnim);

        // Unlocks input that a search, attack or exit may have locked.
        isDisableBackButton = false;
    }

	private void SetTargetUserInfo()
	{
		UILabel lblUserName = UITool.FindComponent<UILabel>(m_transTargetUserInfo.FindChild("lblUserName"));
		if(null != lblUserName)
		{
			lblUserName.text = UserDataManager.Instance.target.User_Name;
		}

		UIComponent.UILeagueSlot leagueSlot = new UIComponent.UILeagueSlot();
		leagueSlot.Init(m_transTargetUserInfo.FindChild("League"));
		leagueSlot.SetData(UserDataManager.Instance.target.League_IDX, UserDataManager.Instance.target.Rank_Point, UserDataManager.Instance.target.Pre_League_IDX);
	}

	private void SetTownhallEffect()
	{
		string effectName = string.Empty;
		// Previous total ranking 1 to 30 selects a prefab: 1, 2 and 3 each have their own, 4 to 30
		// use the Etc one, and 0 or above 30 leaves effectName empty, so no effect is spawned.
		if(0 < UserDataManager.Instance.target.Pre_Total_Ranking && UserDataManager.Instance.target.Pre_Total_Ranking <= 30)
		{								
			switch(UserDataManager.Instance.target.Pre_Total_Ranking)
			{
				case 1:	effectName = "FX_Rangking_Reward_First";  break;
				case 2:	effectName = "FX_Rangking_Reward_Second"; break;
				case 3:	effectName = "FX_Rangking_Reward_Third";  break;
				default: effectName = "FX_Rangking_Reward_Etc";   break;
			}				
		}
		
		if(null != m_objEffect)
		{
			// Any existing effect is destroyed, so each SetLobby call respawns it, and a target
			// outside the top 30 ends with none.
			Destroy(m_objEffect);
			m_objEffect = null;				
		}
				
		if(null == m_objEffect && string.IsNullOrEmpty(effectName) == false)
		{
			ObjectBuilding townHall = SingletonBase<ObjectManager>.Instance.Get_TownHall();
			GameObject goEffect = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, effectName) as GameObject;
			// If the town hall or the prefab is missing nothing is spawned and m_objEffect stays
			// null.
			if(null != townHall && goEffect != null)
			{
				m_objEffect = Instantiate(goEffect, townHall.transform) as GameObject;
				// Named after the prefab and moved to the town hall's layer so it shares that
				// layer.
				m_objEffect.gameObject.name = effectName;
				GlobalFunction.RecursiveSetLayer(m_objEffect.transform, townHall.gameObject.layer);
			}
		}
	}

    private void SetBattleInfo()
    {
        SetWInInfo();

        // Lose_Rank_Point from the target row is shown as-is for a loss.
        m_rewardLoseCrown.SetData(Global.EDEF_ITEM_TYPE.RANK_POINT, 0, UserDataManager.Instance.target.Lose_Rank_Point);
    }

	private void SetWInInfo()
	{
        m_rewardWinCrown.SetData(Global.EDEF_ITEM_TYPE.RANK_POINT, 0, UserDataManager.Instance.target.Win_Rank_Point);

		int orgGold = UserDataManager.Instance.target.Plunder_Gold;
		int orgGoldSaved = UserDataManager.Instance.target.Plunder_Gold_Save;
		int orgLime = UserDataManager.Instance.target.Plunder_Lime;
		int orgLimeSaved = UserDataManager.Instance.target.Plunder_Lime_Save;
		
		int bonusGold = 0;
		int bonusLime = 0;
		UserDataManager.Users_Avatar avatar = UserDataManager.Instance.GetSelectedAvatar();
		// With no selected avatar or unit row the bonus is 0.
		if(null != avatar)
		{				
			TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avatar.Unit_IDX);
			if(null != unitData)
			{
				double bonusAddGold = GlobalFunction.GetAvatarAttributeValue(UIResult_Manager.BattleMode.PVP, Global.EDEF_ITEM_TYPE.GOLD, avatar.Unit_IDX, avatar.Unit_Level);
				double bonusAddLime = GlobalFunction.GetAvatarAttributeValue(UIResult_Manager.BattleMode.PVP, Global.EDEF_ITEM_TYPE.LIME, avatar.Unit_IDX, avatar.Unit_Level);

				// When attr_val_pct_yn is set the attribute is a rate on unsaved plunder, so 2000
				// gold at 0.1 adds 200; otherwise it is a flat amount, and 30.9 is floored to 30.
				if(unitData.attr_val_pct_yn)
				{
					bonusGold = (int)System.Math.Floor(orgGold * bonusAddGold);
					bonusLime = (int)System.Math.Floor(orgLime * bonusAddLime);
				}
				else
				{
					bonusGold = (int)System.Math.Floor(bonusAddGold);
					bonusLime = (int)System.Math.Floor(bonusAddLime);
				}
			}
		}
		
		// Saved plunder is added without bonus: 500 saved, 2000 unsaved and 200 bonus show 2700.
		int getGold = orgGoldSaved + orgGold + bonusGold;
		int getLime = orgLimeSaved + orgLime + bonusLime;

        m_rewardWinGold.SetData(Global.EDEF_ITEM_TYPE.GOLD, 0, getGold);
        m_rewardWinLime.SetData(Global.EDEF_ITEM_TYPE.LIME, 0, getLime);

        // The league bonus comes from the player's own league, not the target's; "#,0" groups
        // thousands, so 12500 shows as 12,500.
        TablePVPLeague.Data leagueData = SingletonBase<TableManager>.Instance.Get<TablePVPLeague>().GetData(UserDataManager.Instance.users_league.League_IDX);
        m_rewardBonusGold.text = leagueData.gold.ToString("#,0");
        m_rewardBonusLime.text = leagueData.lime.ToString("#,0");
    }

    private void SetButtonInfo()
    {
        btnSearch.enabled = true;
        btnAttack.enabled = true;

        // The search price is the league's Search_Gold and the attack price is NeedPVPWing;
        // OnClick_Battle checks the same wing amount.
        UICard.UIItemInfo btnSearchPrice = btnSearch.transform.FindChild("Price").GetComponent<UICard.UIItemInfo>();
        btnSearchPrice.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, UserDataManager.Instance.users_league.Search_Gold, true);

        UICard.UIItemInfo btnAttackPrice = btnAttack.transform.FindChild("Price").GetComponent<UICard.UIItemInfo>();
        btnAttackPrice.SetData_Price(Global.EDEF_ITEM_TYPE.WING, BattleManager.Instance.NeedPVPWing, false);
    }

    public void OnClick_MyTown()
    {
        if (isDisableBackButton)
        {
            return;
        }
        // Locked before the scene change, so a second tap cannot start it again.
        isDisableBackButton = true;        
        ChangeScene(GameMain.SCENE.LOBBY);        
    }

    public void OnClick_Search()
    {
        if (isDisableBackButton)
        {
            return;
        }

		// Input is locked and the panels hidden only when the search request is accepted;
		// SearchFail unlocks it again.
		if(BattleManager.Instance.RequestPVPTargetSearch())
		{
			isDisableBackButton = true;
			PlayAnim(false, false);
		}
    }
    public void OnClick_Battle()
    {
        if (isDisableBackButton)
        {
            return;
        }

        // The attack goes out only if the NeedPVPWing check passes; input then stays locked unless
        // a failure response clears it.
        if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.WING, BattleManager.Instance.NeedPVPWing, UIBackgroundControl.EBackground_Type.COMMON))
        {
            isDisableBackButton = true;
            BattleManager.Instance.RequestStart(true, 0, OnResponseBattleStart);
        }
    }

    public override void OnClickBack()
    {
        if (isDisableBackButton)
        {
            return;
        }

        // An open deck popup takes the back press first.
        if(m_deckInfo.IsOnPopup())
        {
            m_deckInfo.OnClickBack();
        }
        else
        {
			// Leaving clears commanders and returns to the world map with the PVP battle type.
			CommanderManager.instance.RemoveAll();
			isDisableBackButton = true;
			ChangeScene(GameMain.SCENE.WORLD_MAP, Global.EBATTLE_TYPE.PVP);
        }
    }

	/// <summary>
	/// Counterpart to OnClick_Search: unlocks input when a search does not go through.
	/// </summary>
	public void SearchFail()
	{
		isDisableBackButton = false;
	}

    /// <summary>
    /// Refreshes the gold display, waits one second, then loads the search scene again.
    /// </summary>
    public IEnumerator Used_Gold()
    {
		UIUserResouce_Manager.instance.UpdateGold();
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        GameMain.Instance.ChangeScene(GameMain.SCENE.BATTLE_SEARCH);
    }

    /// <summary>
    /// After the wing display refreshes and one second passes, the screen is hidden, the HUD
    /// restored and the battle scene loaded.
    /// </summary>
    public IEnumerator Used_Wing()
    {
        UIUserResouce_Manager.instance.UpdateWing();
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        PlayAnim(false, false);
        SingletonBase<UIManager>.Instance.Activate<UIHUD>();
        UIHUD uiHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
        if (uiHUD != null)
        {
            uiHUD.SetActive(true);
        }
        GameMain.Instance.ChangeScene(GameMain.SCENE.BATTLE);
    }

    private void OnResponseBattleStart(JsonData jsonData, int errorCode)
    {
        // A failed start unlocks input so the player can attack again or leave.
        if (GlobalFunction.IsSuccess(jsonData, errorCode).Equals(false))
        {
            isDisableBackButton = false;
        }
    }
    #endregion //Public Functions
}

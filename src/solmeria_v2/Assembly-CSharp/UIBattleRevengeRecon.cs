/*
 * Sets up the revenge-battle screen against the current target in UserDataManager. It shows the
 * target's name and league, places a ranking effect on the town hall, works out the plunder reward
 * and prices the attack button. Activate runs SetLobby, and its Init call must come first because
 * it loads the deck panel that Activate opens next. The deck calls Refresh again when the avatar
 * changes. An attack costs one wing at RevengeCount 0 and 100 ruby at RevengeCount 1. From 2 on,
 * the button is disabled and a click only shows a message. Both input handlers check
 * isDisableBackButton.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using LitJson;
using JalroRio;

public class UIBattleRevengeRecon : UIBase
{
	#region Inspector variables
	public Transform	m_transTargetUserInfo;					//상대유저 정보
	public Transform	m_transWinInfo;							//승리시 보상
    /// <summary>
    /// Reward slots found by child path in Init; they stay null until Init has run, so SetWInInfo
    /// relies on SetLobby calling Init first.
    /// </summary>
    private UICard.UIItemInfo m_rewardWinGold;
    private UICard.UIItemInfo m_rewardWinLime;
    public UIButton     btnAttack;
    #endregion //Inspector variables

    #region Member variables
    /// <summary>
    /// Deck panel created in Init; its avatar-change callback runs Refresh, so the bonus reward
    /// follows the newly selected avatar.
    /// </summary>
    private UIDeck		m_deckInfo;
	/// <summary>
	/// Ranking effect spawned under the town hall, named after its prefab so SetTownhallEffect can
	/// tell whether to keep it.
	/// </summary>
	private GameObject	m_objEffect;
	/// <summary>
	/// One-shot request, set from outside, to warn on the next Activate that the player's shield is
	/// still up; Activate clears it.
	/// </summary>
	public  bool		isShowedShieldPopup;
    #endregion //Member variables

    #region Public Functions
    internal override void Activate(params object[] args)
    {
        base.Activate(args);      

		// SetLobby calls Init, so m_deckInfo exists before it is opened below; true lets the intro
		// animation play on first show.
		SetLobby(true);

        m_deckInfo.Open(true);

		GameMain.Instance.mainCamera.orthographicSize = GameMain.Instance.mainCamera.GetComponent<CameraMove>().zoomMinMax.y;
		GameMain.Instance.mainCamera.GetComponent<CameraMove>().StartDirection(0, 0);

		if(isShowedShieldPopup)
		{
			// Cleared before the time check, so each request is considered once even when the
			// shield has already run out.
			isShowedShieldPopup = false;
			// The warning appears only while the shield end time is still later than server time.
			if(UserDataManager.Instance.users.Protect_End_Time > TimeManager.Instance.ServerTime)
			{
				UIPopup.ContentImage.ImageSetting imageSetting = new UIPopup.ContentImage.ImageSetting();
				imageSetting.atlasName = "icon";
				imageSetting.spriteName = "Icon_Caution_Big";
				imageSetting.pixelPerfect = true;
				PopupManager.instance.AddImagePopup(181005, DefineCommonMessage.IDX.PVP_SHIELD_PROTECT, imageSetting, PopupManager.POPUPTYPE.OK, null, null, true);
			}
		}

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        // Hide the panels without forcing, then Release drops the deck and destroys the town hall
        // effect.
        PlayAnim(false, false);
        Release();
    }

    protected override void Init()
    {
		// Guarded so Refresh and SetLobby can call Init again without loading a second deck.
		if(false == IsInit)
		{
			base.Init();

            m_deckInfo = UIDeck.LoadPrefab(transform);
            m_deckInfo.onAvatarChange = Refresh;
            m_rewardWinGold = m_transWinInfo.FindChild("Grid/Gold").GetComponent<UICard.UIItemInfo>();
            m_rewardWinLime = m_transWinInfo.FindChild("Grid/Lime").GetComponent<UICard.UIItemInfo>();

            EventDelegate.Set(btnAttack.onClick, new EventDelegate(OnClick_Battle));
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
		// Reached from the deck when the avatar changes; SetLobby(false) rebuilds every section
		// and passes false as PlayAnim's force flag.
		Init();

        SetLobby(false);
	}

	public override void PlayAnim(bool isActive, bool force = false)
	{
		base.PlayAnim(isActive, force);

		// The deck is null before Init and after Release.
		if(null != m_deckInfo)
		{
			m_deckInfo.PlayAnim(isActive, force);
		}
	}

    public void SetLobby(bool playAnim = true)
    {
        // Init loads the deck and reward slots that the setters below use, so this works even when
        // called before Activate.
        Init();

		SetTargetUserInfo();
		SetTownhallEffect();
		SetBattleInfo();

        SetButtonInfo();
        
        PlayAnim(true, playAnim);

        // The HUD is turned back on and the input lock released, so the screen is usable again
        // after a refresh.
        SingletonBase<UIManager>.Instance.Get<UIHUD>().SetActive(true);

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
		// Only previous total rankings 1 to 30 get an effect: 1, 2 and 3 have their own prefabs, 4
		// to 30 share the Etc one, and 0 or above 30 leaves effectName empty.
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
			// A matching effect is kept, so a Refresh with the same ranking does not respawn it;
			// an empty effectName never matches, so the old effect is removed.
			if(string.Equals(m_objEffect.name, effectName) == false)
			{
				Destroy(m_objEffect);
				m_objEffect = null;				
			}
		}
				
		if(null == m_objEffect && string.IsNullOrEmpty(effectName) == false)
		{
			ObjectBuilding townHall = SingletonBase<ObjectManager>.Instance.Get_TownHall();
			GameObject goEffect = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, effectName) as GameObject;
			// Nothing spawns if the town hall or the prefab is missing; m_objEffect stays null and
			// the next call tries again.
			if(null != townHall && goEffect != null)
			{
				// Renamed to the prefab name because Instantiate adds a "(Clone)" suffix, so the
				// name check above matches next time; the layer is copied from the town hall.
				m_objEffect = Instantiate(goEffect, townHall.transform) as GameObject;
				m_objEffect.gameObject.name = effectName;
				GlobalFunction.RecursiveSetLayer(m_objEffect.transform, townHall.gameObject.layer);
			}
		}
	}

    private void SetBattleInfo()
    {
        SetWInInfo();   
    }

	private void SetWInInfo()
	{       
		int orgGold = UserDataManager.Instance.target.Plunder_Gold;
		int orgGoldSaved = UserDataManager.Instance.target.Plunder_Gold_Save;
		int orgLime = UserDataManager.Instance.target.Plunder_Lime;
		int orgLimeSaved = UserDataManager.Instance.target.Plunder_Lime_Save;
		
		int bonusGold = 0;
		int bonusLime = 0;
		UserDataManager.Users_Avatar avatar = UserDataManager.Instance.GetSelectedAvatar();
		// Without a selected avatar or its unit row the bonus stays 0, and the reward is saved
		// plus unsaved plunder.
		if(null != avatar)
		{				
			TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avatar.Unit_IDX);
			if(null != unitData)
			{
				double bonusAddGold = GlobalFunction.GetAvatarAttributeValue(UIResult_Manager.BattleMode.PVP, Global.EDEF_ITEM_TYPE.GOLD, avatar.Unit_IDX, avatar.Unit_Level);
				double bonusAddLime = GlobalFunction.GetAvatarAttributeValue(UIResult_Manager.BattleMode.PVP, Global.EDEF_ITEM_TYPE.LIME, avatar.Unit_IDX, avatar.Unit_Level);

				// With attr_val_pct_yn the attribute is a rate on unsaved plunder, so 1000 gold at
				// 0.15 gives 150; otherwise it is a flat amount, and 50.7 is floored to 50.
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
		
		// Saved plunder gets no bonus: 200 saved, 1000 unsaved and 150 bonus show 1350.
		int getGold = orgGoldSaved + orgGold + bonusGold;
		int getLime = orgLimeSaved + orgLime + bonusLime;

        m_rewardWinGold.SetData(Global.EDEF_ITEM_TYPE.GOLD, 0, getGold);
        m_rewardWinLime.SetData(Global.EDEF_ITEM_TYPE.LIME, 0, getLime);
    }

    private void SetButtonInfo()
    {
        btnAttack.enabled = true;

        // The price widget is a child named Price under the attack button; it is hidden once no
        // revenge is left.
        var btnAttackPrice = UITool.FindComponent<UICard.UIItemInfo>(btnAttack, "Price");
        btnAttackPrice.gameObject.SetActive(true);
        if (UIBattleRecord_Model.RevengeCount < 2)
        {
            if (UIBattleRecord_Model.RevengeCount == 0)
            {
                btnAttackPrice.SetData_Price(Global.EDEF_ITEM_TYPE.WING, 1, false);
            }
            else
            {
                btnAttackPrice.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, 100, false);
            }
        }
        else
        {
            btnAttackPrice.gameObject.SetActive(false);
        }

        // The button is enabled only while RevengeCount is below 2, the same limit OnClick_Battle
        // checks.
        UITool.SetButtonEnable(btnAttack, (UIBattleRecord_Model.RevengeCount < 2), true);
    }

    public void OnClick_Battle()
    {
        if (isDisableBackButton)
        {
            return;
        }

        if (UIBattleRecord_Model.RevengeCount < 2)
        {
            if (UIBattleRecord_Model.RevengeCount == 0)
            {
                // RequestRevenge runs only when the check for 1 wing passes; the prices here must
                // stay in step with SetButtonInfo.
                if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.WING, 1, UIBackgroundControl.EBackground_Type.COMMON))
                {
                    RequestRevenge();
                }
            }
            else
            {
                if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, 100, UIBackgroundControl.EBackground_Type.COMMON))
                {
                    RequestRevenge();
                }
            }
        }
        else
        {
            UISystemMessage.ShowText(10120030);
        }
    }

    public override void OnClickBack()
    {
        if (isDisableBackButton)
        {
            return;
        }

        // While the deck has a popup open, back closes that first instead of leaving the screen.
        if(m_deckInfo.IsOnPopup())
        {
            m_deckInfo.OnClickBack();
        }
        else
        {
			// Input is locked before the scene change, so repeated back presses cannot start it
			// twice.
			CommanderManager.instance.RemoveAll();
			isDisableBackButton = true;
			ChangeScene(GameMain.SCENE.LOBBY);
        }
    }

    /// <summary>
    /// Coroutine: refreshes the wing display, waits one second, then hides the screen, restores the
    /// HUD, sets the user state to REVENGE and loads the battle scene.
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
        GameMain.Instance.ChangeUserState(GameMain.USER_STATE.REVENGE);
        GameMain.Instance.ChangeScene(GameMain.SCENE.BATTLE);
    }

    public void RequestRevenge()
    {
        // OnResponseBattleStart acts only on a failed response.
        BattleManager.Instance.RequestStart(true, 0, OnResponseBattleStart);
    }

    private void OnResponseBattleStart(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode).Equals(false))
        {
            // On failure input is unlocked, so the player can retry or leave.
            isDisableBackButton = false;
        }
    }
    #endregion //Public Functions
}

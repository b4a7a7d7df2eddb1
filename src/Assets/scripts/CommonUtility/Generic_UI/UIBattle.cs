/*
 * Runs the attacking side's battle HUD. Activate resets counters, loads the tables, sets the time
 * limit and fills the minion and avatar slots, then starts a coroutine that reloads bullets and
 * plays the opening animations. When the BATTLE_ENTRY direction completes, `started` turns true,
 * and from then on Update counts down the timer and refreshes the skill cooldown fills, the avatar
 * MP gauge and the targeting cooldown. Summon energy is shared state: spawning and move orders
 * spend it, building mana adds it through SetPlusMP, and spending or adding it rechecks which
 * minion and targeting toggles stay usable. Finish requests go to BattleManager on timeout, on
 * retreat, or when CheckSummonUnit finds nothing left to do. The IBattleController queries are
 * forwarded to ObjectManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;

public class UIBattle : UIBase, IBattleController
{
	/// <summary>
	/// InitMinionInfo reads entries 0 to 4, so this array needs at least five toggles. Entry i
	/// matches deck position i of the selected deck.
	/// </summary>
	public UIToggle[] toggleMinions;
	public UIToggle toggleAvatar;
	public Transform avatarSkillGauge;
	public UIButton btnAvatarSkill_0;
	public UIButton btnAvatarSkill_1;
	public UIButton btnBack;

	/// <summary>
	/// This toggle and the cooldown bar below swap visibility. After a move order the toggle hides
	/// and the bar shows until Update sees guideDurationTime elapse.
	/// </summary>
	public UIToggle toggleTargeting;
	public UIProgressBar targetingCooltime;

	public UILabel timeLabel;

	public UILabel summonEnergyLabel;
	public UIProgressBar summonEnergyGauge;

	private UILabel costLabel_0, costLabel_1;

	/// <summary>
	/// True while the targeting toggle is on. The next screen tap is then used as a move order
	/// instead of a spawn.
	/// </summary>
	private bool targetingMode = false;
	private float elapsedTargetingCooltime = 0.0f;

	/// <summary>
	/// OnToggleUnit sets summonMode and summonUnitIndex. A summonUnitIndex of 0 means no unit is
	/// resolved for the selected slot.
	/// </summary>
	private bool summonMode = false;
    /// <summary>
    /// Once the avatar has been spawned, its toggle is disabled and OnToggleUnit ignores the avatar
    /// slot (name ending in 9).
    /// </summary>
    private bool summonedAvatar = false;
	private int summonUnitIndex = 0;
	
	/// <summary>
	/// onDirectionComplete sets this flag. Until then Update does nothing, so the timer does not
	/// run during the entry direction.
	/// </summary>
	private bool started = false;
	/// <summary>
	/// Set once the timer reaches zero. It stops Update for the rest of the battle, so the finish
	/// is requested only once.
	/// </summary>
	private bool timeOut = false;
	private float remainTime = 0.0f;
    /// <summary>
    /// Activate resets both values to the user's Unit_Recall_CNT. Every later change keeps the
    /// current value between 0 and summonMaxEnergy.
    /// </summary>
    public int summonCurEnergy = 0;
    private int summonMaxEnergy = 0;

	public NguiAnim[] openAnim;

    /// <summary>
    /// While this is true, taps and toggles are ignored, the timer freezes, GetBattleState reports
    /// END, and retreat finishes with true.
    /// </summary>
    public bool destroyTownhallMdoe { get; set; }

    private TableUnit tableUnit;
	private TableUnitCostume tableUnitCostume;
	private TableUnitSkill tableUnitSkill;

    private UISprite skill1_Filled;
    private UISprite skill2_Filled;

    private float skill1_cooltimeMax;
    private float skill2_cooltimeMax;

    private NguiAnim[] battleStartAnimations;

	private Transform bottomAnchor;
	/// <summary>
	/// Returns null until InitAvatarInfo has created the finish points. After that it returns one
	/// of the three at random, because the int Random.Range upper bound is exclusive (0, 1 or 2).
	/// </summary>
	public Transform getFinishPoint
    {
		get
        {
			if (manaFinishPoint == null)
				return null;
			int idx = UnityEngine.Random.Range(0, manaFinishPoint.Length);

			Vector3 temp = UICamera.currentCamera.WorldToScreenPoint( manaFinishPoint[idx].position );
			temp = TouchProcessor.Instance.ScreenToWorldPosition ( temp );

			return manaFinishPoint[idx];
		}
	}
	
	private NguiAnimSystem m_animSkillBottom;

	/// <summary>
	/// Looks up child objects by fixed hierarchy paths, so renaming those objects in the prefab
	/// breaks these lookups. The start animations are staggered by 0.1 s each: with four of them
	/// the delays are 0, 0.1, 0.2 and 0.3. The last one gets a callback at 4 × 0.1 + 1.0 = 1.4 s
	/// that runs BattleStart_Closed.
	/// </summary>
	private void Awake()
	{
		bottomAnchor = transform.FindChild("Bottom Anchor/Anchor/Anim");

		skill1_Filled = bottomAnchor.FindChild("BottomRightAnchor/BtnSkill0/FiledSprite").GetComponent<UISprite>();
		skill2_Filled = bottomAnchor.FindChild("BottomRightAnchor/BtnSkill1/FiledSprite").GetComponent<UISprite>();

		battleStartAnimations = transform.FindChild("CenterAnchor/BattleStart").GetComponentsInChildren<NguiAnim>();

		m_animSkillBottom = transform.FindChild("SkillBottomAnchor/Anim").GetComponent<NguiAnimSystem>();

		if (battleStartAnimations != null)
		{
			for (int i = 0; i < battleStartAnimations.Length; ++i)
			{
				battleStartAnimations[i].nGUIScaleIn.Time = 0.5f;
				battleStartAnimations[i].nGUIScaleIn.Delay = i * 0.1f;

				battleStartAnimations[i].nGUIFadeIn.Delay = i * 0.1f;
				battleStartAnimations[i].nGUIFadeIn.Alpha = 1.0f;
				battleStartAnimations[i].nGUIFadeOut.Time = 0.3f;
				battleStartAnimations[i].nGUIFadeOut.Alpha = 0.0f;
			}

			battleStartAnimations[battleStartAnimations.Length - 1].SetMovinCallBack(battleStartAnimations.Length*0.1f+1.0f, new EventDelegate(BattleStart_Closed));
		}
		
		// Moves the open animations out so the panels start hidden. BattleStart_Open moves them
		// back in.
		for (int i = 0; i < openAnim.Length; i++)
		{
			openAnim[i].MoveOut();
		}
	}

	/// <summary>
	/// Releases any PressedButton on the two skill buttons so a held skill is not carried into the
	/// next activation. The townhall flag is cleared before the base deactivation.
	/// </summary>
	internal override void Deactivate ()
	{
        if (btnAvatarSkill_0.gameObject.GetComponent<PressedButton>() != null)
            btnAvatarSkill_0.gameObject.GetComponent<PressedButton>().Release();
        if (btnAvatarSkill_1.gameObject.GetComponent<PressedButton>() != null)
            btnAvatarSkill_1.gameObject.GetComponent<PressedButton>().Release();

        destroyTownhallMdoe = false;
		base.Deactivate ();
	}

	/// <summary>
	/// The order matters. The tables must be loaded before InitMinionInfo, InitAvatarInfo and
	/// Set_BuffLabel read them. summonMaxEnergy must be set before the gauge divides by it.
	/// </summary>
	internal override void Activate (params object[] args)
	{
        System.GC.Collect(0);

        BattleManager.Instance.meleehitCnt = 0;
        BattleManager.Instance.bulletCnt = 0;

        // The bottom panel and the skill panel start 400 units below their place, the same offset
        // Set_BottomUI(false) tweens to.
        bottomAnchor.gameObject.transform.localPosition =new Vector3(0.0f, -400.0f, 0.0f);
        m_animSkillBottom.gameObject.transform.localPosition = new Vector3(0.0f, -400.0f, 0.0f);

        btnBack.gameObject.SetActive(false);

        // Clears any offensive-layer units and buildings held by CommanderManager before the new
        // battle starts.
        CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
        CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));
        CommanderManager.instance.Sort_Category();

        tableUnit = TableManager.Instance.Get<TableUnit>();
		tableUnitCostume = TableManager.Instance.Get<TableUnitCostume>();
		tableUnitSkill = TableManager.Instance.Get<TableUnitSkill>();

        // After recon, the stage's play_time is divided by 1000 to convert milliseconds to
        // seconds. Every other previous scene gets a fixed 180 seconds.
        if (GameMain.Instance.PreviousScene == GameMain.SCENE.RECON)
        {
            UIStageRecon reconUI = UIManager.Instance.Get<UIStageRecon>();
            if (reconUI != null)
            {
                TableStage tbl_stage = TableManager.Instance.Get<TableStage>();
                TableStage.Data stage_data = tbl_stage.GetData(reconUI.StageIdx);

                remainTime = stage_data.play_time / 1000;
            }
        }
        else
            remainTime = 180f;

        InitMinionInfo();
		InitAvatarInfo();
        Set_BuffLabel();

		toggleAvatar.enabled = true;
		toggleAvatar.GetComponent<UICustomActivate>().SetActivate(true);

		destroyTownhallMdoe = false;
		targetingMode = false;
		summonMode = false;
        summonedAvatar = false;
        summonUnitIndex = 0;
        summonCurEnergy = summonMaxEnergy = UserDataManager.Instance.users.Unit_Recall_CNT;
        started = false;
		timeOut = false;

		for (int i = 0; i < toggleMinions.Length; i++)
		{
			// Resets each slot's spawn count to "0". PlusSummonCount and MinusSummonCount parse
			// this text back, so it must stay a plain integer.
			Transform trSpawnLabel = toggleMinions[i].transform.FindChild("SpawnLabel");
			UILabel lblSpawnCnt = trSpawnLabel.GetComponent<UILabel>();
			lblSpawnCnt.text = "0";

			toggleMinions[i].Set(false, false);
		}

		toggleAvatar.Set(false, false);
		
		// Example: remainTime 180 gives CeilToInt 180, then 180 % 3600 / 60 = 3 and 180 % 60 = 0,
		// so the label shows "03 : 00". Because of the % 3600, whole hours drop out of the
		// display.
		timeLabel.text = string.Format("{0:D2} : {1:D2}", Mathf.CeilToInt(remainTime) % 3600 / 60, Mathf.CeilToInt(remainTime) % 3600 % 60);
		timeLabel.color = Color.white;

		summonEnergyLabel.text = string.Format("{0:#,##0}", summonCurEnergy);
		summonEnergyGauge.value = (float)summonCurEnergy/(float)summonMaxEnergy;

		// The move-order cost comes from the define table and is shown on the targeting toggle's
		// label. SetEnableTargetMove compares it with the current energy.
		targetMoveCost = GlobalFunction.Get_TableDefineConst().GetValue("DEF_TARGET_MOVE_COST");
		Transform trSpawnLabel_Target = toggleTargeting.transform.FindChild("SpawnLabel");
		UILabel lblSpawnCnt_Target = trSpawnLabel_Target.GetComponent<UILabel>();
		lblSpawnCnt_Target.text = targetMoveCost.ToString();

		SetEnableSummonMinionButtons();

		toggleTargeting.gameObject.SetActive(true);
		targetingCooltime.gameObject.SetActive(false);
		toggleTargeting.Set(false, false);

		base.Activate(args);

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE);
		// The coroutine reloads bullets first. Only then does it open the start animations, which
		// trigger the entry direction.
		StartCoroutine(Bullet_Init());

		// A DamageHUD is added only when none exists yet, so repeated activations do not stack
		// components.
		if (DamageHUD.instance == null)
		{
			gameObject.AddComponent<DamageHUD>();
		}

		GameMain.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);

		UIManager.Instance.Get<UIHUD>().SetActive(true);
	}

    /// <summary>
    /// Builds the passive buff list from the avatar's skill_idx entries 3 and 4. InitAvatarInfo
    /// uses entries 1 and 2 for the active skill buttons. passivedBuff is found once and then
    /// reused; Bullet_Init reads it later.
    /// </summary>
    void Set_BuffLabel()
    {
        if (passivedBuff == null)
            passivedBuff = transform.FindChild("CenterAnchor/Passive Buff").GetComponent<PassiveBuffLabel>();

        UserDataManager.Users_Avatar avatarInfo = UserDataManager.Instance.GetSelectedAvatar();
        TableUnit.Data unitData = tableUnit.GetData(avatarInfo.Unit_IDX);

        TableUnitSkill.Data[] SkillList = new TableUnitSkill.Data[2] 
        {
            tableUnitSkill.GetData(unitData.skill_idx[3]),
            tableUnitSkill.GetData(unitData.skill_idx[4])
        };

        passivedBuff.Add_Buff(ref SkillList, null);
    }

    /// <summary>
    /// Tweens the bottom panel to local Y 0 (shown) or -400 (hidden) over 0.5 s with a cubic
    /// ease-out.
    /// </summary>
    public void Set_BottomUI(bool State)
    {
		if (State)
		{
			LeanTween.moveLocalY(bottomAnchor.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutCubic);
		}
		else
		{
			LeanTween.moveLocalY(bottomAnchor.gameObject, -400.0f, 0.5f).setEase(LeanTweenType.easeOutCubic);
		}
	}

	/// <summary>
	/// PlayForward runs only when the animation is not already in that state, so a repeated press
	/// does not restart it. The reverse always plays.
	/// </summary>
	public void SetSKillStartUI(bool state)
	{
		if (state)
		{
			if (m_animSkillBottom.isState == false)
            {
               m_animSkillBottom.PlayForward();
            }
		}
		else
		{
			m_animSkillBottom.PlayReverse();
		}
	}
	
	/// <summary>
	/// Starts the BATTLE_ENTRY direction, whose completion callback starts the battle. It then
	/// moves in the HUD panels and the start banner.
	/// </summary>
	private void BattleStart_Open()
	{
		DirectionManager.Instance.Action(DirectionManager.DirectionType.BATTLE_ENTRY, onDirectionComplete);

		for (int i = 0; i < openAnim.Length; i++)
		{
			openAnim[i].MoveIn();
		}

		if (battleStartAnimations != null)
		{
			for (int i = 0; i < battleStartAnimations.Length; ++i)
			{
				battleStartAnimations[i].MoveIn();
			}
		}
	}

	/// <summary>
	/// Runs from the move-in callback that Awake set on the last start animation. It slides the
	/// banner back out.
	/// </summary>
	private void BattleStart_Closed()
	{
		if (battleStartAnimations != null)
		{
			for (int i = 0; i < battleStartAnimations.Length; ++i)
			{
				battleStartAnimations[i].MoveOut();
			}
		}
	}

	/// <summary>
	/// For slots 0 to 4, shows the unit at that position of the selected deck. If the deck or that
	/// position is missing, the card falls back to SetDefault.
	/// </summary>
	private void InitMinionInfo()
	{
		for (int i = 0; i < 5; i++)
		{
			Transform trSelected = toggleMinions[i].transform;

			UIMinionSlot uiMinionCard = trSelected.FindChild("Card").GetComponent<UIMinionSlot>();
			uiMinionCard.Init();

			UISprite sprSelected = trSelected.FindChild("SelectedSprite").GetComponent<UISprite>();

			if (UserDataManager.Instance.users_minion_decks.ContainsKey(UserDataManager.Instance.users.Unit_Deck_Select_Num) == true)
			{
				if (UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num].ContainsKey(i) == true)
				{
					int Unit_Idx = UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num][i].Unit_IDX;

					uiMinionCard.SetData(Unit_Idx, true, 1, 0);
				}
                else
                {
                    uiMinionCard.SetDefault();
                }
			}
			else
			{
				uiMinionCard.SetDefault();
			}
		}
	}

	/// <summary>
	/// Fills the avatar toggle with the costume sprite and shows a full MP gauge. The label holds
	/// mp + (level − 1) × mp_increase; for example, mp 100, level 3 and increase 10 give 120.
	/// </summary>
	private void InitAvatarInfo()
	{
		UserDataManager.Users_Avatar avatarInfo = UserDataManager.Instance.GetSelectedAvatar();
		TableUnit.Data unitData = tableUnit.GetData(avatarInfo.Unit_IDX);
		TableUnitCostume.Data costumeData = tableUnitCostume.GetData(avatarInfo.Costume_Idx);
		TableUnitSkill.Data[] unitSkillData = new TableUnitSkill.Data[2] { tableUnitSkill.GetData(unitData.skill_idx[1]), tableUnitSkill.GetData(unitData.skill_idx[2]) };

		UISprite sprRacingImg = toggleAvatar.transform.FindChild("Sprite").GetComponent<UISprite>();
		UISprite sprSelectedRacingImg = toggleAvatar.transform.FindChild("SelectedSprite").GetComponent<UISprite>();
		sprRacingImg.atlas = AtlasManager.Instance.GetAtlas(costumeData.atlas);
		sprRacingImg.spriteName = costumeData.sprite_name;
		sprSelectedRacingImg.atlas = AtlasManager.Instance.GetAtlas(costumeData.atlas);
		sprSelectedRacingImg.spriteName = costumeData.sprite_name;

		UIProgressBar uiProgressMpGauage = avatarSkillGauge.FindChild("GaugeMp").GetComponent<UIProgressBar>();
        UILabel lblProgressMpGauage = avatarSkillGauge.FindChild("GaugeLabel").GetComponent<UILabel>();

		// Element 0 is the outline glow. Its move-in callback fires after 0.3 s and calls
		// ChargeAnimationOff, which moves it back out. Element 1 is the gauge's own animation.
		manaChargeAnimation = new NguiAnim[2];
		manaChargeAnimation[0] = uiProgressMpGauage.transform.FindChild("OutLine Light").GetComponent<NguiAnim>();
		manaChargeAnimation[0].SetMovinCallBack(0.3f, new EventDelegate(ChargeAnimationOff));
		manaChargeAnimation[1] = uiProgressMpGauage.GetComponent<NguiAnim>();
		manaChargeAnimation[1].MoveIn();
		uiProgressMpGauage.value = 1f;

		lblProgressMpGauage.text = string.Format("{0:#,##0}", (unitData.mp + (avatarInfo.Unit_Level - 1)*unitData.mp_increase));


		// The finish points are created only once and parented to the MP gauge. Each one
		// ping-pongs along local X to a random 100–179 over a random 3–7 seconds, since int
		// Random.Range excludes the upper bound. Mana effects fly toward them.
		if (manaFinishPoint == null)
        {
			manaFinishPoint = new Transform[3];
			manaFinishPoint[0] = new GameObject("finish1").transform;
			manaFinishPoint[1] = new GameObject("finish2").transform;
			manaFinishPoint[2] = new GameObject("finish3").transform;

			for (int i = 0; i < manaFinishPoint.Length; i++)
            {
				manaFinishPoint[i].transform.parent = uiProgressMpGauage.transform;
				manaFinishPoint[i].transform.localPosition = Vector3.zero;

				LeanTween.moveLocalX(manaFinishPoint[i].gameObject, 100 + UnityEngine.Random.Range(0, 80), UnityEngine.Random.Range(3, 8))
						 .setEase(LeanTweenType.linear)
						 .setLoopPingPong();
			}
		}

		// A user skill record is looked up only when the table has the skill, by avatar unit index
		// and then by skill index. Otherwise null is passed and the button is hidden.
		UserDataManager.Users_Avatar_Skill skill = unitSkillData[0] != null ? UserDataManager.Instance.users_avatar_skills[avatarInfo.Unit_IDX][unitSkillData[0].idx] : null;
		costLabel_0 = btnAvatarSkill_0.transform.FindChild("CostLabel").GetComponent<UILabel>();
		SkillBtn1 = SetBtnSkillData(0, btnAvatarSkill_0, costLabel_0, skill, unitSkillData[0]);

		skill = unitSkillData[1] != null ? UserDataManager.Instance.users_avatar_skills[avatarInfo.Unit_IDX][unitSkillData[1].idx] : null;
		costLabel_1 = btnAvatarSkill_1.transform.FindChild("CostLabel").GetComponent<UILabel>();
		SkillBtn2 = SetBtnSkillData(1, btnAvatarSkill_1, costLabel_1, skill, unitSkillData[1]);
	}

	/// <summary>
	/// Returns the configured PressedButton, or null when the skill is missing or its attack type
	/// is not one listed below. The cost label uses need_mp + (level − 1) × need_mp_increase; for
	/// example, 30 + (2 − 1) × 5 = 35. An existing PressedButton is reused rather than added twice.
	/// </summary>
	private PressedButton SetBtnSkillData(int num, UIButton btnAvatarSkill, UILabel lblCost, UserDataManager.Users_Avatar_Skill avatarSkill, TableUnitSkill.Data dataUnitSkill)
	{
		PressedButton PressBtn = null;
		if (dataUnitSkill != null)
		{
			UISprite sprIcon = btnAvatarSkill.transform.FindChild("IconSprite").GetComponent<UISprite>();
			sprIcon.atlas = AtlasManager.Instance.GetAtlas(dataUnitSkill.atlas);
			sprIcon.spriteName = dataUnitSkill.sprite_name;

			lblCost.text = string.Format("{0:#,##0}", (dataUnitSkill.need_mp + (avatarSkill.Skill_Level - 1) * dataUnitSkill.need_mp_increase));

			btnAvatarSkill.gameObject.SetActive(true);

			// 스킬 타입이 누르고 있는 스킬(3), 범위에서 터트리는 스킬(8) 은 FIXED 로 동작 합니다 #AVATAR_SKILL_UI_TYPE
			if (dataUnitSkill.attack_type == 3 || dataUnitSkill.attack_type == 8)
			{
				PressBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
				if (PressBtn == null)
				{
					PressBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
				}

				PressBtn.selectType = PressedButton.TYPE.FIXED;
				PressBtn.pressedCallback = OnSkillButtonPressed;
			}
			// 마름모 스킬 MOVING
			else if (dataUnitSkill.attack_type == 9 || dataUnitSkill.attack_type == 13)
			{
				PressBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
				if (PressBtn == null)
				{
					PressBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
				}

				PressBtn.selectType = PressedButton.TYPE.MOVING;
				PressBtn.pressedCallback = OnSkillButtonPressed;
			}
		}
		else
		{
			btnAvatarSkill.gameObject.SetActive(false);
		}

		return PressBtn;
	}
	
	/// <summary>
	/// Only BATTLE_ENTRY matters here. It switches defence to battle state, adds the defender's
	/// passive skills when a target avatar skill is set, unlocks Update, and zeroes the record
	/// timer so replays measure from this moment.
	/// </summary>
	private void onDirectionComplete(DirectionManager.DirectionType directionType)
	{
		if (directionType == DirectionManager.DirectionType.BATTLE_ENTRY)
		{
			DefenceManager.Instance.state = DEFENCE_STATE.BATTLE;

			if(UserDataManager.Instance.targetAvatarSkill != null)
			{
				List<SkillConditionBase.ConditionData>  preloadList = DefenceManager.Instance.Add_AllDefencePassiveSkill(UserDataManager.Instance.targetAvatarSkill);
			}
			started = true;

			CommanderManager.instance.recordflowTimer = 0.0f;
		}
	}

	/// <summary>
	/// A tap acts by mode. Summon mode spawns the chosen unit at the tapped point. Targeting mode
	/// sends every unit to a building or a point. With neither mode on, or in townhall mode, the
	/// tap does nothing.
	/// </summary>
	internal override void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
		if (destroyTownhallMdoe) return;

		if (summonMode)
		{
			TableUnit.Data tableUnitData = tableUnit.GetData(summonUnitIndex);
			if (tableUnitData != null)
			{
				// With too little energy the tap is silently ignored and nothing spawns.
				if (summonCurEnergy < tableUnitData.recall_cost)
				{
					return;
				}

				Global.SearchType[] searchTypes = null;
				// An avatar uses the selected avatar's search list. A minion uses its own list
				// only when the user owns it; otherwise searchTypes stays null.
				if (tableUnitData.unit_type == 1) // 유닛 타입. 1 == 아바타
				{
					searchTypes = UserDataManager.Instance.GetSelectedAvatar().SearchList;
				}
				else if (UserDataManager.Instance.IsGetMinion(tableUnitData.idx) == true)
				{
					searchTypes = UserDataManager.Instance.GetMinion(tableUnitData.idx).SearchList;
				}

				if (UnitManager.Instance.Spawn(summonUnitIndex, worldPosition, LayerMask.NameToLayer("Offensive"), UserDataManager.Instance.User_IDX, searchTypes))
				{
					// Mathf.Max keeps energy from going below zero when it is deducted.
					summonCurEnergy = Mathf.Max(0, summonCurEnergy - tableUnitData.recall_cost);
					summonEnergyLabel.text = string.Format("{0:#,##0}", summonCurEnergy);
					summonEnergyGauge.value = (float)summonCurEnergy / (float)summonMaxEnergy;

					// Shows the spent cost as a negative red number on the energy HUD text.
					mSPHudText.Add(-1 * tableUnitData.recall_cost, Color.red, 0, 3);

					UIBattle battleUI = UIManager.Instance.Get<UIBattle>();
					if (battleUI != null)
					{
						battleUI.PlusSummonCount(summonUnitIndex);
                    }

					// After the avatar spawns, its toggle is switched off with notification and
					// disabled, so it cannot be summoned again.
					if (tableUnitData.unit_type == 1)
					{
						summonedAvatar = true;
						toggleAvatar.Set(false, true);
						toggleAvatar.enabled = false;
						toggleAvatar.GetComponent<UICustomActivate>().SetActivate(false);
					}
				}
			}
		}
		else if (targetingMode)
		{
			// Taps outside any grid cell are ignored, and targeting mode stays on.
			if (CellManager.Instance.IsExistCell(worldPosition) == false)
			{
				return;
			}

			// The order is consumed: targeting ends and the cooldown bar starts full. Update
			// counts it down and shows the toggle again when it finishes.
			targetingMode = false;
			toggleTargeting.Set(false, false);
			elapsedTargetingCooltime = 0.0f;
			targetingCooltime.value = 1.0f;

			toggleTargeting.gameObject.SetActive(false);
			targetingCooltime.gameObject.SetActive (true);

			ObjectBuilding bldg = null;
			if (trSelect != null)
				bldg = trSelect.GetComponent<ObjectBuilding>();

			// A targetable building that is not destroyed becomes the move target. Any other tap
			// moves units to the raw world position.
			if (bldg != null && bldg.IsTargetable() && bldg.State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY)
			{
				UnitManager.Instance.MoveAll(trSelect);
			}
			else
			{
				UnitManager.Instance.MoveAll(worldPosition);
			}

			PathNodeManager.Instance.ShowBorderLine (targetingMode);

			// SetPlusMP with a negative value deducts the cost, clamps it at zero and refreshes
			// the buttons. If nothing more can be done afterward, the battle finishes as a loss.
			SetPlusMP(-targetMoveCost);
			SetEnableSummonMinionButtons();

			if (CheckSummonUnit () == false) 
			{
				BattleManager.Instance.RequestFinish (false);
			}
		}
	}

	/// <summary>
	/// Overwrites the skill cost labels set by SetBtnSkillData. A negative cost shows as 0, because
	/// Mathf.Clamp raises it to the minimum.
	/// </summary>
	public void Set_MPCOSTDown(int Cost0, int Cost1)
	{
		costLabel_0.text = Mathf.Clamp(Cost0, 0, Cost0).ToString();
		costLabel_1.text = Mathf.Clamp(Cost1, 0, Cost1).ToString();
	}

	void Update()
	{
		if (started == false) return;
		if (timeOut) return;

		if (destroyTownhallMdoe == false)
		{
			// The label shows the ceiling before the decrement. Example: remainTime 9.2 shows "00
			// : 10"; after subtracting it falls below 10, so the colour turns red.
			int remainTimeInt = Mathf.CeilToInt(remainTime);
			timeLabel.text = string.Format("{0:D2} : {1:D2}", remainTimeInt % 3600 / 60, remainTimeInt % 3600 % 60);
			remainTime = Mathf.Max(0f, remainTime - Time.deltaTime);
			if (remainTime < 10f)
				timeLabel.color = CColor.red;
			else if (remainTime < 30f)
				timeLabel.color = CColor.yellow;
			else
				timeLabel.color = Color.white;

            CommanderManager.instance.recordflowTimer += Time.deltaTime;

			// Mathf.Max above stops remainTime exactly at 0, so this equality is reached and the
			// loss is requested once.
			if (remainTime == 0f)
			{
				timeOut = true;
				BattleManager.Instance.RequestFinish(false);
			}
		}

		// While a skill is unavailable, its overlay fill is current cooldown / max cooldown. Once
		// it is available again the fill is cleared to 0.
		btnAvatarSkill_0.isEnabled = UnitManager.Instance.IsAvailableAvatarSkill(1);
		btnAvatarSkill_1.isEnabled = UnitManager.Instance.IsAvailableAvatarSkill(2);

        if (btnAvatarSkill_0.isEnabled == false)
        {
            float skill1_currentCooltime = UnitManager.Instance.getSkillCoolTime(1);
            float skill1_totalCooltieme = UnitManager.Instance.getSkillCoolTimeMax(1);
            float skill1_result = skill1_currentCooltime / skill1_totalCooltieme;

            skill1_Filled.fillAmount = skill1_result;
        }
        else
        {
            skill1_Filled.fillAmount = 0.0f;
        }

        if (btnAvatarSkill_1.isEnabled == false)
        {
            float skill2_currentCooltime = UnitManager.Instance.getSkillCoolTime(2);
            float skill2_totalCooltieme = UnitManager.Instance.getSkillCoolTimeMax(2);

            skill2_Filled.fillAmount = skill2_currentCooltime / skill2_totalCooltieme;
        }
        else
        {
            skill2_Filled.fillAmount = 0.0f;
        }

        // 마나 회복 부분.
        if (UnitManager.Instance.AvatarTransform != null)
        {
        	UIProgressBar uiProgressMpGauage = avatarSkillGauge.FindChild("GaugeMp").GetComponent<UIProgressBar>();
        	UILabel lblProgressMpGauage = avatarSkillGauge.FindChild("GaugeLabel").GetComponent<UILabel>();

        	if (UnitManager.Instance.AvatarTransform != null)
        	{
        		UnitAttribute unitAttAvatar = UnitManager.Instance.AvatarTransform.GetComponent<UnitAttribute>();
        
        		uiProgressMpGauage.value = (float)unitAttAvatar.MP / (float)unitAttAvatar.MAX_MP;
        		lblProgressMpGauage.text = string.Format("{0:#,##0}", unitAttAvatar.MP);
            }
        }

        // The bar drains from 1 to 0 over guideDurationTime; for example, a duration of 5 with 2
        // elapsed gives 0.6. When elapsed reaches the duration, the bar hides and the targeting
        // toggle returns.
        if (targetingCooltime.gameObject.activeSelf)
        {
            elapsedTargetingCooltime += Time.deltaTime;
            targetingCooltime.value = 1.0f - (float)elapsedTargetingCooltime / UnitManager.Instance.guideDurationTime;

            if (elapsedTargetingCooltime >= UnitManager.Instance.guideDurationTime)
            {
                targetingCooltime.gameObject.SetActive(false);
                toggleTargeting.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Adds a signed amount and clamps the result to 0..summonMaxEnergy. For example, 40 + 20 with
    /// a maximum of 50 gives 50. The HUD text still shows the full requested amount. ManaPoint also
    /// calls this as its completion callback.
    /// </summary>
    public void SetPlusMP(int _value)
    {
    	summonCurEnergy += _value;
    	summonCurEnergy = Mathf.Clamp(summonCurEnergy, 0, summonMaxEnergy);
    	summonEnergyLabel.text = string.Format("{0:#,##0}", summonCurEnergy);
    	summonEnergyGauge.value = (float)summonCurEnergy/(float)summonMaxEnergy;

        mSPHudText.Add(_value, Color.green, 0.0f, 0);
        SetEnableSummonMinionButtons();
    }

	private void ChargeAnimationOff()
    {
		if (manaChargeAnimation != null)
		{
			manaChargeAnimation[0].MoveOut();
		}
	}

	/// <summary>
	/// Adds the unit's recall_cnt to its slot's count label. Units not in the deck, such as the
	/// avatar, map to -1 and skip the label, but the buttons are still refreshed.
	/// </summary>
	public void PlusSummonCount(int unitIdx)
	{
		TableUnit.Data tableUnitData = tableUnit.GetData(unitIdx);
		if (tableUnitData != null)
		{
			int btnMinionIdx = ConvertUnitIdxToBtnMinionIdx(unitIdx);
			if (btnMinionIdx != -1)
			{
				Transform trSpawnLabel = toggleMinions[btnMinionIdx].transform.FindChild("SpawnLabel");
				UILabel lblSpawnCnt = trSpawnLabel.GetComponent<UILabel>();
				int count = int.Parse(lblSpawnCnt.text) + tableUnitData.recall_cnt;
				lblSpawnCnt.text = count.ToString();
			}
		}
		SetEnableSummonMinionButtons();
	}

	/// <summary>
	/// Lowers the slot count by one, never below 0. The battle is then ended as a loss if
	/// CheckSummonUnit finds no way to continue.
	/// </summary>
	public void MinusSummonCount(int unitIdx)
	{
		TableUnit.Data tableUnitData = tableUnit.GetData(unitIdx);
		if (tableUnitData != null)
		{
			int btnMinionIdx = ConvertUnitIdxToBtnMinionIdx(unitIdx);
			if (btnMinionIdx != -1)
			{
				Transform trSpawnLabel = toggleMinions[btnMinionIdx].transform.FindChild("SpawnLabel");
				UILabel lblSpawnCnt = trSpawnLabel.GetComponent<UILabel>();
				int count = int.Parse(lblSpawnCnt.text)-1;
				int zero_check = (count >= 0 ? count : 0);
				lblSpawnCnt.text = zero_check.ToString();
			}

			if (CheckSummonUnit () == false) 
			{
				BattleManager.Instance.RequestFinish (false);
			}
		}
	}

	/// <summary>
	/// A slot that is selected but can no longer be afforded is switched off with notification
	/// before it is disabled. The targeting toggle is rechecked last.
	/// </summary>
	private void SetEnableSummonMinionButtons()
	{
		for (int i = 0; i < toggleMinions.Length; i++)
		{
			bool flag = CheckEnableSummonMinion(i);

			if(!flag)
			{
				if (toggleMinions[i].value == true)
				{
					toggleMinions[i].Set(false, true);
				}
			}

			toggleMinions[i].enabled = flag;

			UIMinionSlot minionSlot = toggleMinions[i].transform.FindChild("Card").GetComponent<UIMinionSlot>();
			if (minionSlot != null)
			{
				minionSlot.SetTweenWidgetValue(flag);
			}
		}

		SetEnableTargetMove();
	}
	
	// 이동 명령할 수 있도록 수정.
	private bool SetEnableTargetMove()
	{
		if (targetMoveCost > summonCurEnergy)
		{
			toggleTargeting.enabled = false;
			toggleTargeting.GetComponent<UICustomActivate>().SetActivate(false);
		}
		else
		{
			toggleTargeting.enabled = true;
			toggleTargeting.GetComponent<UICustomActivate>().SetActivate(true);
		}
		return toggleTargeting.enabled;
	}

	/// <summary>
	/// Only minion-type units (unit_type 2) with enough energy can be chosen. An empty slot maps to
	/// unit index 0.
	/// </summary>
	private bool CheckEnableSummonMinion(int btnIdx)
	{
		int unitIdx = ConvertBtnMinionIdxToUnitIdx(btnIdx);
		TableUnit.Data tableUnitData = tableUnit.GetData(unitIdx);
		if (tableUnitData != null
			&& tableUnitData.unit_type == 2 && summonCurEnergy >= tableUnitData.recall_cost)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the cheapest minion recall_cost in the deck; if there are no minions it uses 0, so the
	/// energy test passes. The result is false only when the commander is not alive, energy is
	/// below that cost, and the avatar toggle is disabled. For example, cheapest 30, energy 20 and
	/// the avatar already summoned give false.
	/// </summary>
	private bool CheckSummonUnit()
	{
        bool flag = true;

		int minimumCost = int.MaxValue;
		for (int i = 0; i < toggleMinions.Length; i++)
		{
			int unitIdx = ConvertBtnMinionIdxToUnitIdx(i);
			TableUnit.Data tableUnitData = tableUnit.GetData(unitIdx);
			if (tableUnitData != null
				&& tableUnitData.unit_type == 2 && minimumCost > tableUnitData.recall_cost)
			{
				minimumCost = tableUnitData.recall_cost;
			}
		}

		if (minimumCost == int.MaxValue)
		{
			minimumCost = 0;
		}

		return CommanderManager.instance.StillAlive() || summonCurEnergy >= minimumCost || toggleAvatar.enabled == flag ;
	}

	/// <summary>
	/// Linear search of the selected deck that returns the first position holding the unit, or -1.
	/// </summary>
	public int ConvertUnitIdxToBtnMinionIdx(int unitIdx)
	{
		int btnMinionIdx = -1;
		if (UserDataManager.Instance.users_minion_decks.ContainsKey(UserDataManager.Instance.users.Unit_Deck_Select_Num) == true)
		{
			foreach (KeyValuePair<int, UserDataManager.Users_Minion_Deck> minionDeck in UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num])
			{
				if (minionDeck.Value.Unit_IDX == unitIdx)
				{
					btnMinionIdx = minionDeck.Key;
					break;
				}
			}
		}
		return btnMinionIdx;
	}

	/// <summary>
	/// Returns 0 when the selected deck or that position does not exist. Callers treat 0 as no
	/// unit.
	/// </summary>
	private int ConvertBtnMinionIdxToUnitIdx(int btnMinionIdx)
	{
		int unitIdx = 0;
		if (UserDataManager.Instance.users_minion_decks.ContainsKey(UserDataManager.Instance.users.Unit_Deck_Select_Num) == true)
		{
			if (UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num].ContainsKey(btnMinionIdx) == true)
			{
				unitIdx = UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num][btnMinionIdx].Unit_IDX;
			}
		}
		return unitIdx;
	}

	/// <summary>
	/// In townhall mode, retreat finishes at once with true. Otherwise an OK/Cancel confirmation
	/// opens, with a different message for PVE than for other modes.
	/// </summary>
	public void OnClickRetreat()
	{
        if (destroyTownhallMdoe)
        {
            BattleManager.Instance.RequestFinish(true);
        }
        else if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVE)
        {
            PopupManager.instance.AddPopup(10130032, 10000047, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnClickRetreatConfirm), null, true, UIBackgroundControl.EBackground_Type.COMMON);
        }
        else
        {
            PopupManager.instance.AddPopup(10130032, 10000046, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnClickRetreatConfirm), null, true, UIBackgroundControl.EBackground_Type.COMMON);
        }
	}

	/// <summary>
	/// The retreat is recorded with the current flow time before the popup closes and the battle
	/// finishes as a loss.
	/// </summary>
	private void OnClickRetreatConfirm()
    {
		CommanderManager.instance.recordManager.Add_RetreatBtn(new RecordRetreatOver(CommanderManager.instance.recordflowTimer));
        PopupManager.instance.Close(false);
        BattleManager.Instance.RequestFinish(false);
    }

	/// <summary>
	/// Summon state is cleared first, so deselecting leaves nothing chosen. The last character of
	/// the toggle name picks the slot: "Minion3" gives slot 3, 9 is the avatar, and other digits
	/// are ignored. A name that does not end in a digit makes int.Parse throw.
	/// </summary>
	public void OnToggleUnit(UIToggle toggleUnit)
	{
		summonUnitIndex = 0;
		summonMode = false;
		UnitManager.Instance.ShowSpawnArea(false);
		
		if (destroyTownhallMdoe) return;
		
		UIToggle toggle = UIToggle.GetActiveToggle(toggleUnit.group);
		if (toggle == null) {
			return;
		}

		summonMode = toggle.value;
		UnitManager.Instance.ShowSpawnArea(summonMode);
		string toggleName = toggleUnit.name;
		switch (int.Parse(toggleName.Substring(toggleName.Length - 1, 1)))
		{
			case 0:
				summonUnitIndex = UserDataManager.Instance.GetUnitIdxInSelectedDeck(0);
				break;
			case 1:
				summonUnitIndex = UserDataManager.Instance.GetUnitIdxInSelectedDeck(1);
				break;
			case 2:
				summonUnitIndex = UserDataManager.Instance.GetUnitIdxInSelectedDeck(2);
				break;
			case 3:
				summonUnitIndex = UserDataManager.Instance.GetUnitIdxInSelectedDeck(3);
				break;
			case 4:
				summonUnitIndex = UserDataManager.Instance.GetUnitIdxInSelectedDeck(4);
				break;
			case 9:
				if (summonedAvatar) return;
				
				summonUnitIndex = UserDataManager.Instance.GetSelectedAvatarIDX ();
				break;
			default:
				return;
		}

		// When the slot resolves to no unit, a system message is shown.
		if (summonUnitIndex == 0)
		{
			UISystemMessage ui_systemMessage = UIManager.Instance.Get<UISystemMessage>();
			if (ui_systemMessage != null)
			{
				ui_systemMessage.PrintText (ResourceLoader.GetString ("170258"));
			}
		}

		// Summoning and targeting are exclusive. Choosing a unit turns targeting off and reruns
		// OnToggleTargeting to sync its mode and border lines.
		if (summonMode && toggleTargeting.value == true)
		{
			toggleTargeting.Set(false, true);
			OnToggleTargeting();
		}
	}

	public void OnClickSkill0()
	{

    }

	public void OnClickSkill1()
	{

	}
	
	/// <summary>
	/// While a skill button is held, the bottom panel hides and the skill panel shows. Releasing
	/// reverses both.
	/// </summary>
	public void OnSkillButtonPressed(bool flag)
    {
		Set_BottomUI(!flag);
		SetSKillStartUI(flag);
    }

    /// <summary>
    /// Cancels a pending press on whichever skill buttons carry a PressedButton.
    /// </summary>
    public void OnSkillCancel()
    {
		if (btnAvatarSkill_0 != null && btnAvatarSkill_0.GetComponent<PressedButton>() != null)
        	btnAvatarSkill_0.GetComponent<PressedButton>().OnClickCancel();
		if (btnAvatarSkill_1 != null && btnAvatarSkill_1.GetComponent<PressedButton>() != null)
			btnAvatarSkill_1.GetComponent<PressedButton>().OnClickCancel();
    }

	/// <summary>
	/// An unaffordable toggle is forced off before its value is read. Entering targeting deselects
	/// the active toggle in the avatar's group and reruns OnToggleUnit, which ends summon mode.
	/// </summary>
	public void OnToggleTargeting()
	{
        if (destroyTownhallMdoe) return;
        if (!SetEnableTargetMove())
        {
            toggleTargeting.Set(false, false);
        }

        targetingMode = toggleTargeting.value;
		PathNodeManager.Instance.ShowBorderLine (targetingMode);

		if (targetingMode)
        {
			UIToggle toggle = UIToggle.GetActiveToggle(toggleAvatar.group);
			if (toggle != null && toggle.value == true)
			{
				toggle.Set(false, true);
				OnToggleUnit(toggle);
			}
		}
	}

	/// <summary>
	/// Unloads bullets and waits one frame before reloading. The start animations open only after
	/// loading finishes, then the passive buff info appears 0.5 s later.
	/// </summary>
	IEnumerator Bullet_Init()
    {
        BulletManager.Instance.Unload();

        yield return YieldInsturctionCache.WaitForEndOfFrame;

        yield return StartCoroutine( BulletManager.Instance.Load() );

		BattleStart_Open();

		yield return YieldInsturctionCache.WaitForSeconds(0.5f);
		
		passivedBuff.passivedInfo_Render(true);
	}

	/// <summary>
	/// END takes precedence over PLAYING once the townhall flag is set. Before the entry direction
	/// completes, the state is NONE.
	/// </summary>
	public Global.BattleState GetBattleState()
	{
		if (destroyTownhallMdoe == true)
		{
			return Global.BattleState.END;
		}

		if (started == true)
		{
			return Global.BattleState.PLAYING;
		}

		return Global.BattleState.NONE;
	}

	public ObjectBase[] GetAllObjectBase()
	{
		return ObjectManager.Instance.ObjectBaseArray;
	}

	public List<IUnitTargetInfomation> GetUnitTargetInfomation()
	{
		return ObjectManager.Instance.GetUnitTargetInfomation();
	}

	public ObjectBase GetBuildingObjectFromTransform(Transform tr)
	{
		return ObjectManager.Instance.GetBuildingObjectFromTransform(tr);
	}

	public ObjectBase GetNearestObjectBuilding(Transform tr)
	{
		return ObjectManager.Instance.GetNearestObjectBuilding(tr);
	}

	public List<int> GetSpawnedBuildingIndexList()
	{
		return ObjectManager.Instance.GetSpawnedBuildingIndexList();
	}

	/// <summary>
	/// Defensive-layer units are skipped here. Offensive units lower their slot count, which can
	/// end the battle, before DefenceManager handles the death.
	/// </summary>
	public void DieUnit(Transform trUnit)
    {
		if(trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive"))
			return;

		UnitAttribute unitAtt = trUnit.GetComponent<UnitAttribute>();
		if (unitAtt != null)
		{
			MinusSummonCount (unitAtt.ID);
		}

		DefenceManager.Instance.DieUnit(trUnit);
	}

	public void DestroyBuilding(int layer, int bldg_idx)
    {
	}

	/// <summary>
	/// Plays victory and defeat motions and marks the matching player group as over. Unlike the
	/// parameterless overload, it leaves destroyTownhallMdoe unchanged.
	/// </summary>
	public void DestroyTownhall(int layer, string uidx)
    {
		CommanderManager.instance.OffensivePlayer.AvatarMotion(Global.Unit_Animation_State.VICTORY);
		CommanderManager.instance.DefensivePlayer.AvatarMotion(Global.Unit_Animation_State.DEFEAT);
		CommanderManager.instance.Get_FindPlayerGroup(layer, uidx).IsOver = true;

		ObjectManager.Instance.SetDestroyTownhall();
		CommanderManager.instance.RemoveAll();

		btnBack.gameObject.SetActive(false);

		Set_BottomUI(false);
		SetSKillStartUI(false);
	}

	/// <summary>
	/// Sets townhall mode, which freezes the timer and input, then clears all commanders and hides
	/// the bottom and skill panels.
	/// </summary>
	public void DestroyTownhall()
    {
		destroyTownhallMdoe = true;

		ObjectManager.Instance.SetDestroyTownhall();

		CommanderManager.instance.RemoveAll();

		btnBack.gameObject.SetActive(false);

		Set_BottomUI(false);
		SetSKillStartUI (false);
	}

	public void AddScore(int value)
    {
	}

	public void SendBroadcastMessage(string methodName, SendMessageOptions options)
	{
		ObjectManager.Instance.BroadcastMessage(methodName, options);
	}

    /// <summary>
    /// Spawns the mana effect at the building under its parent. ManaPoint sends it to a random
    /// finish point and credits chargeValue through SetPlusMP.
    /// </summary>
    public void ChargeMPFromBuilding(Transform trBuilding, int chargeValue)
    {
		UnityEngine.Object prefab = Resources.Load("Effect/FX_Mana_Get");
		GameObject spawn = Instantiate(prefab) as GameObject;
		spawn.transform.parent = trBuilding.transform.parent;
		spawn.transform.position = trBuilding.transform.position;
		spawn.transform.localScale = Vector3.one; 

		if(spawn.GetComponent<ManaPoint>() != null)
			spawn.GetComponent<ManaPoint>().Spawn(getFinishPoint, 1, 1.2f, chargeValue, SetPlusMP);
		else
			spawn.AddComponent<ManaPoint>().Spawn(getFinishPoint, 1, 1.2f, chargeValue, SetPlusMP);
    }

    public HUDText mMPHudText;
    /// <summary>
    /// Shows summon energy changes: red for spawn costs, green for SetPlusMP amounts.
    /// </summary>
    public HUDText mSPHudText;

    public Transform target;
    bool mHover;

    public GameObject prefab;

	/// <summary>
	/// Stays null until InitAvatarInfo creates the three points, and getFinishPoint returns null
	/// until then.
	/// </summary>
	Transform[] manaFinishPoint;
	int targetMoveCost = 0;

	NguiAnim[] manaChargeAnimation;

	public PassiveBuffLabel passivedBuff;
	/// <summary>
	/// Set by SetBtnSkillData. Each is null when the skill is missing or its attack type is not one
	/// of 3, 8, 9 or 13.
	/// </summary>
	public PressedButton SkillBtn1;
	public PressedButton SkillBtn2;
}

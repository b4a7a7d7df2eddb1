/*
 * Runs the battle-replay screen: it builds a table of battle UI modules keyed by
 * BattleModule_Type, drives them from a flag-based playing state, and serves as the
 * IBattleController that units and buildings report deaths, mana and townhall loss to. Activate
 * must run first, since it fills dicMoudle, sets the static instance and enters the cut-in state;
 * Deactivate releases every module and drops the table. Each assignment to PlayingState adds a
 * flag, opens or closes modules and picks which module receives screen taps. Update reads those
 * flags each frame to tick the timer, the skill module and the replay recorder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public class UIBattleRecordPlay2_Manager : UIBase, IBattleController
{
	/// <summary>
	/// Set in Activate and cleared in OnDisable, so it is null whenever this screen is disabled.
	/// </summary>
	public static UIBattleRecordPlay2_Manager instance;

	[SerializeField]
	public IBattle_Module eventTouchModule;

	[SerializeField]
	public PlayingStateList _playingstate;
	public PlayingStateList PlayingState
	{
		get { return _playingstate; }
		set
		{//set 하는경우 touchmodule은 무조건 null로 리셋 !! (EX: 게임오버시에는 마기석을 끌 수 없음)
			if(eventTouchModule != null) eventTouchModule.Reset();
			eventTouchModule = null;

			// NONE wipes every flag, and any other value is OR-ed onto the current ones, so states
			// accumulate: PLAYING followed by AVATAR_STANDBY leaves PLAYING | AVATAR_STANDBY until
			// Remove_State or NONE clears them.
			if(PlayingStateList.NONE == value)
				_playingstate = value;
			else
				_playingstate |= value;


			// The switch tests the single value just assigned, not the combined flags, so only
			// that state's modules are opened, closed or reset here.
			switch(value)
			{
				case PlayingStateList.NONE:
				_playingstate = PlayingStateList.NONE;
				break;
			
			case PlayingStateList.CUTIN: // CutIn Start
				this.GetComponent<UIPanel>().alpha = 1; // Panel All On.

				dicMoudle[BattleModule_Type.CUTIN].Open();
				break;
			case PlayingStateList.PASSIVEDINFO:
				dicMoudle[BattleModule_Type.PASSIVEDINFO].Open();
				break;
			
			case PlayingStateList.PLAYING: // Game Start - Enable All moudle
				dicMoudle[BattleModule_Type.AVATAR].Open();
				dicMoudle[BattleModule_Type.MINION].Open();
				dicMoudle[BattleModule_Type.BACKBUTTON].Open();		
				
				dicMoudle[BattleModule_Type.SUMMONGAUGE].Open();
				dicMoudle[BattleModule_Type.MOVEUNIT].Open();
				dicMoudle[BattleModule_Type.AVATARSKILL].Open();
				dicMoudle[BattleModule_Type.TIMER].Open();

				// Skill cancel and passive info are closed when play starts, since only the
				// SKILL_STANDBY and PASSIVEDINFO states open them.
				dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
				dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
				break;

			// Avatar and minion standby route taps to their own module and reset the move-unit
			// module, while MOVEALL_STANDBY below does the reverse, so a unit selection and a
			// move-all selection are not both held.
			case PlayingStateList.AVATAR_STANDBY:
				eventTouchModule = dicMoudle[BattleModule_Type.AVATAR];
				dicMoudle[BattleModule_Type.MOVEUNIT].Reset(); // ★ Exception 
				break;
			case PlayingStateList.MINION_STANDBY:
				eventTouchModule = dicMoudle[BattleModule_Type.MINION];
				dicMoudle[BattleModule_Type.MOVEUNIT].Reset(); // ★ Exception 
				break;
			case PlayingStateList.SKILL_STANDBY:
				// While a skill is being aimed, taps go to the avatar-skill module, the summon,
				// unit and skill bars are closed and only the cancel button is shown.
				eventTouchModule = dicMoudle[BattleModule_Type.AVATARSKILL];

				dicMoudle[BattleModule_Type.SKILL_CANCEL].Open();

				dicMoudle[BattleModule_Type.AVATAR].Closed();
				dicMoudle[BattleModule_Type.MINION].Closed();
				dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
				dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
				dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
				break;
			case PlayingStateList.MOVEALL_STANDBY:
				eventTouchModule = dicMoudle[BattleModule_Type.MOVEUNIT];
				dicMoudle[BattleModule_Type.AVATAR].Reset();
				dicMoudle[BattleModule_Type.MINION].Reset();
				break;
			
			case PlayingStateList.PAUSE:
				dicMoudle[BattleModule_Type.PAUSE].Open();
				break;

			case PlayingStateList.BACKBUTTON:
				dicMoudle[BattleModule_Type.BACKBUTTON].Open();
				break;

			// Win and lose differ only in which game-over module is opened and given the taps;
			// both close every in-battle control.
			case PlayingStateList.GAME_OVER_WIN:
				eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_WIN];
				dicMoudle[BattleModule_Type.GAMEOVER_WIN].Open();

				dicMoudle[BattleModule_Type.AVATAR].Closed();
				dicMoudle[BattleModule_Type.MINION].Closed();
				dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
				dicMoudle[BattleModule_Type.TIMER].Closed();
				dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
				dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
				dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
				dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
				break;
			case PlayingStateList.GAME_OVER_LOSE:
				eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_LOSE];
				dicMoudle[BattleModule_Type.GAMEOVER_LOSE].Open();

				dicMoudle[BattleModule_Type.AVATAR].Closed();
				dicMoudle[BattleModule_Type.MINION].Closed();
				dicMoudle[BattleModule_Type.SUMMONGAUGE].Closed();
				dicMoudle[BattleModule_Type.TIMER].Closed();
				dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed();
				dicMoudle[BattleModule_Type.AVATARSKILL].Closed();
				dicMoudle[BattleModule_Type.MOVEUNIT].Closed();
				dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
				break;
			}
		}
	}

	#region Assignments
	public IDictionary<BattleModule_Type, IBattle_Module> dicMoudle;

	/// <summary>
	/// Creates each module, initialises it for BattleType.RECORD and stores it under its type. The
	/// six bottom-bar modules load as prefabs under the Bottom Anchor child, and the timer and back
	/// button load under this object. The cut-in and passive-info modules reuse or add a component
	/// on existing CenterAnchor children, and the game-over modules sit on this GameObject itself.
	/// </summary>
	void Add_Module()
	{
		if(dicMoudle == null)
		{
			dicMoudle =new Dictionary<BattleModule_Type, IBattle_Module>(default(FastEnumIntEqualityComparer<BattleModule_Type>));
		}
		// Clearing first makes every ContainsKey check below false, so each module is created and
		// initialised on every call.
		dicMoudle.Clear();

		if(!dicMoudle.ContainsKey(BattleModule_Type.SUMMONGAUGE)){
			IBattle_Module _summon = BattleModule_Summon.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_summon.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.SUMMONGAUGE, _summon);
		}
		
		if(!dicMoudle.ContainsKey(BattleModule_Type.AVATAR)){
			IBattle_Module _avatar = BattleModule_Avatar.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_avatar.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.AVATAR, _avatar);
		}
		if(!dicMoudle.ContainsKey(BattleModule_Type.MINION)){
			IBattle_Module _minion = BattleModule_Minion.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_minion.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.MINION, _minion);
		}
		if(!dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT)){
			IBattle_Module _moveunit = BattleModule_MoveUnit.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_moveunit.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.MOVEUNIT, _moveunit);
		}
		if(!dicMoudle.ContainsKey(BattleModule_Type.AVATARSKILL)){
			IBattle_Module _avsk = BattleModule_AvataSkill.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_avsk.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.AVATARSKILL, _avsk);
		}
		if(!dicMoudle.ContainsKey(BattleModule_Type.SKILL_CANCEL)){
			IBattle_Module _skcc = BattleModule_SkillCancel.LoadPrefab(transform.FindChild("Bottom Anchor"));
			_skcc.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.SKILL_CANCEL, _skcc);
		}
		
		if(!dicMoudle.ContainsKey(BattleModule_Type.TIMER)){
			IBattle_Module _timer = BattleModule_Timer.LoadPrefab(transform);
			_timer.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.TIMER, _timer);

			// Timer ReadOnly 이벤트 전송
			CommanderManager.instance.BattleTimer = (dicMoudle[BattleModule_Type.TIMER]as BattleModule_Timer) ;
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.CUTIN) == false)
		{
			var path = "CenterAnchor/BattleStart";
			// Reuses the component already on the BattleStart child when there is one and adds one
			// otherwise; the passive-info and game-over blocks below follow the same pattern.
			IBattle_Module _cutin = transform.FindChild(path).GetComponent<BattleModule_ClanCutIn>();
			if(_cutin == null)
			{
				_cutin = transform.FindChild(path).gameObject.AddComponent<BattleModule_ClanCutIn>();
			}
			_cutin.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.CUTIN, _cutin);
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.PASSIVEDINFO) == false)
		{
			var path = "CenterAnchor/Passive Buff_Infomation";
			IBattle_Module _passive = transform.FindChild(path).GetComponent<BattleModule_PassivedInfo>();
			if(_passive == null)
			{
				_passive = transform.FindChild(path).gameObject.AddComponent<BattleModule_PassivedInfo>();
			}
			_passive.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.PASSIVEDINFO, _passive);
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON) == false)
		{
			IBattle_Module _backButton = BattleModule_BackButton.LoadPrefab(transform);
			_backButton.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.BACKBUTTON, _backButton);
		}


		if(dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_WIN) == false)
		{
			IBattle_Module _winModule = this.GetComponent<BattleModule_GameOver_WIN>();
			if(_winModule == null)
			{_winModule = gameObject.AddComponent<BattleModule_GameOver_WIN>();}
			_winModule.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.GAMEOVER_WIN, _winModule);
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_LOSE) == false)
		{
			IBattle_Module _loseModule = this.GetComponent<BattleModule_GameOver_LOSE>();
			if(_loseModule == null)
			{_loseModule = gameObject.AddComponent<BattleModule_GameOver_LOSE>();}
			_loseModule.Initalize(BattleType.RECORD);
			dicMoudle.Add(BattleModule_Type.GAMEOVER_LOSE, _loseModule);
		}
	}
	#endregion
	/// <summary>
	/// Order matters here. The panel is hidden before the modules are built, and dicMoudle must be
	/// filled before the PlayingState assignment at the end reads it. The CUTIN state then shows
	/// the panel again.
	/// </summary>
	internal override void Activate (params object[] args)
	{
		// Resets LeanTween, reinitialises it with room for 800 tweens, then forces a garbage
		// collection before the battle starts.
		LeanTween.reset();
		LeanTween.init(800);
		System.GC.Collect();

		instance = this;

		this.GetComponent<UIPanel>().alpha = 0; // Panel All Off.

		Add_Module();
		
		// Offensive-layer units and buildings are cleared, and the melee-hit and bullet counters
		// are zeroed, before the replay begins.
		CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
		CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));
		GlobalBase<BattleManager>.Instance.meleehitCnt = 0;
		GlobalBase<BattleManager>.Instance.bulletCnt = 0;

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE);

		CommanderManager.instance.Sort_Category(); //중요

		base.Activate(args);

		// A DamageHUD is added only while DamageHUD.instance is null, so repeated activations do
		// not stack components.
		if(DamageHUD.instance == null)
		{
			gameObject.AddComponent<DamageHUD>();
		}
		
		GlobalBase<GameMain>.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);

		PlayingState = PlayingStateList.CUTIN;
		SingletonBase<UIManager>.Instance.Get<UIHUD>().SetActive(true);
	}
	/// <summary>
	/// Reloads the replay's bullets and waits one end-of-frame after the unload. It then shows the
	/// cut-in and, half a second later, switches to the passive-info state.
	/// </summary>
	IEnumerator Bullet_Init()
	{
		// Content Load Setting
		SingletonBase<BulletManager>.Instance.Unload();
		yield return YieldInsturctionCache.WaitForEndOfFrame;
		yield return StartCoroutine(SingletonBase<BulletManager>.Instance.Load_RecordBullet());
		
		PlayingState = PlayingStateList.CUTIN;
		yield return YieldInsturctionCache.WaitForSeconds(0.5f);
		PlayingState = PlayingStateList.PASSIVEDINFO;
	}
	/// <summary>
	/// Releases every module through OnRelease and drops the table. After this, Update, DieUnit and
	/// the other members that index dicMoudle need Activate to run again.
	/// </summary>
	internal override void Deactivate ()
	{
		base.Deactivate();
		
		var	enumerator = dicMoudle.GetEnumerator();
		while(enumerator.MoveNext())
		{
			enumerator.Current.Value.OnRelease();
		}
		dicMoudle.Clear();
		dicMoudle = null;
	}

	/// <summary>
	/// Clears bits without opening or closing modules or touching eventTouchModule. For example,
	/// PLAYING | SKILL_STANDBY minus SKILL_STANDBY leaves PLAYING.
	/// </summary>
	public void Remove_State(PlayingStateList state)
	{
		_playingstate &= ~state;
	}
	void OnDisable()
	{
		instance = null;
		_playingstate = PlayingStateList.NONE;
	}


	/// <summary>
	/// The PAUSE bit takes priority: while it is set, only the pause module is ticked and nothing
	/// else runs this frame.
	/// </summary>
	void Update()
	{
		if( (PlayingState & PlayingStateList.PAUSE) == PlayingStateList.PAUSE)
		{
			dicMoudle[BattleModule_Type.PAUSE].OnUpdate();
			return;
		}
		// The timer and avatar-skill modules tick while PLAYING is set, and the move-unit module
		// ticks only while MOVEALL_STANDBY is also set.
		if( (PlayingState & PlayingStateList.PLAYING) != 0)
		{
			dicMoudle[BattleModule_Type.TIMER].OnUpdate();
			dicMoudle[BattleModule_Type.AVATARSKILL].OnUpdate();
			if((PlayingState & PlayingStateList.MOVEALL_STANDBY) != 0)
			{dicMoudle[BattleModule_Type.MOVEUNIT].OnUpdate();}


			// The timer is ticked above before its flow time is copied, so recordflowTimer holds
			// this frame's value by the time Record_Update runs.
			var timer = dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
			if(timer != null)
			{
				CommanderManager.instance.recordflowTimer = timer.GetFlowTime;
			}
			
			if(CommanderManager.instance.recordManager.IsPlay == true)
			{
				CommanderManager.instance.recordManager.Record_Update();
			}
		}
	}

	public override void OnClickBack()
	{
		base.OnClickBack();

		if(dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON) == true)
		{
			(dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton).OnClickBack();
		}
	}

	/// <summary>
	/// Taps reach only the module chosen by the PlayingState setter, and they are dropped once the
	/// town hall is destroyed.
	/// </summary>
	internal override void OnTabScreen (Transform trSelect, Vector3 worldPosition)
	{
		if(eventTouchModule != null && GlobalBase<BattleManager>.Instance.IsTownHallDestroy == false)
		{eventTouchModule.OnTabScreen(trSelect, worldPosition);}
	}

	public Global.BattleState GetBattleState()
	{
		return default(Global.BattleState);
	}

	/// <summary>
	/// These queries pass straight through to ObjectManager.
	/// </summary>
	public ObjectBase[] GetAllObjectBase () {return SingletonBase<ObjectManager>.Instance.ObjectBaseArray;}

	public List<IUnitTargetInfomation> GetUnitTargetInfomation () {return SingletonBase<ObjectManager>.Instance.GetUnitTargetInfomation();}

	public ObjectBase GetBuildingObjectFromTransform (Transform tr) {return SingletonBase<ObjectManager>.Instance.GetBuildingObjectFromTransform(tr);}

	public ObjectBase GetNearestObjectBuilding (Transform tr) {return SingletonBase<ObjectManager>.Instance.GetNearestObjectBuilding(tr);}

	public List<int> GetSpawnedBuildingIndexList () {return SingletonBase<ObjectManager>.Instance.GetSpawnedBuildingIndexList();}

	/// <summary>
	/// Defensive-layer units return at once, skipping both the module bookkeeping and
	/// DefenceManager. For other units that have a UnitAttribute, a Minion tag lowers the summon
	/// count for that unit ID and an Avatar tag reports the avatar's death.
	/// </summary>
	public void DieUnit (Transform trUnit)
	{ // Exception
		if(trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive")) return;

		var module_m = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
		var module_a = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

		var  unit_attribute = trUnit.GetComponent<UnitAttribute>();
		if(unit_attribute != null) 
		{
			if(trUnit.CompareTag("Minion"))
			{
				if(module_m != null)
					module_m.MinusSummonCount(unit_attribute.ID);
			}
			else if(trUnit.CompareTag("Avatar"))
			{
				if(module_a != null)
					module_a.OnDie();
			}
		}




		// The loss test runs after every non-defensive death, even for a unit without a
		// UnitAttribute. The energy is truncated, so 3.7 becomes 3 before it is passed to the
		// minion module. The battle finishes as a loss only when that check returns false and the
		// avatar is not alive.
		var module_s = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

		if( module_s != null)  // 게임 오버 체크
		{
			int summoncount = (int)module_s.summonCurEnergy;
			bool _hasminion = module_m != null ? (module_m.CheckGameOver(summoncount)) : false;
			bool _hasavatar = module_a != null ? module_a.IsAlive() : false;
			if((!_hasminion) && (!_hasavatar))
			{
				GlobalBase<BattleManager>.Instance.RequestFinish(false);
 			}
		}

		GlobalBase<DefenceManager>.Instance.DieUnit(trUnit);
	}



	public void DestroyBuilding (int layer, int bldg_idx)
	{

	}


	/// <summary>
	/// Marks the player group as over and enters GAME_OVER_WIN, which opens the win module, gives
	/// it the taps and closes the battle controls.
	/// </summary>
	public void DestroyTownhall (int layer, string uidx)
	{
		CommanderManager.instance.Get_FindPlayerGroup(layer, uidx).IsOver = true;
		PlayingState = PlayingStateList.GAME_OVER_WIN;
	}

	/// <summary>
	/// Creates the mana effect at the building's position under the building's parent, then sends
	/// it to the summon gauge's finish point with SetPlusMP as its callback. An existing ManaPoint
	/// on the prefab is reused, otherwise one is added. When the summon module is absent, the
	/// effect is still created but never sent.
	/// </summary>
	public void ChargeMPFromBuilding (Transform trBuilding, int chargeValue)
	{
		GameObject resource =  Resources.Load("Effect/FX_Mana_Get") as GameObject;
		resource = (GameObject)GameObject.Instantiate(resource);
		resource.transform.parent = trBuilding.transform.parent;
		resource.transform.position = trBuilding.transform.position;
		resource.transform.localScale = Vector3.one;
		
		if(resource.GetComponent<ManaPoint>() != null)
		{
			var _summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
			if(_summon != null)
			{
				resource.GetComponent<ManaPoint>().Spawn(_summon.getFinishPoint, 1.0f, 1.2f, chargeValue, SetPlusMP);
			}
		}
		else
		{
			var _summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
			if(_summon != null)
			{
				resource.AddComponent<ManaPoint>().Spawn(_summon.getFinishPoint, 1.0f, 1.2f, chargeValue, SetPlusMP);
			}
		}
	}

	/// <summary>
	/// Zero is ignored. The sign picks the gauge call and the magnitude is passed on, so -5 becomes
	/// Minus_SummonGage(5) and 5 becomes Plus_SummonGage(5).
	/// </summary>
	public void SetPlusMP(int _value)
	{
		if(_value == 0) return;

		if(( PlayingState == PlayingStateList.GAME_OVER_WIN ) ||( PlayingState == PlayingStateList.GAME_OVER_LOSE))
		{return;}

		var _summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
		if(_summon != null)
		{
			if(_value > 0)
			{
				_summon.Plus_SummonGage(Mathf.Abs(_value));
			}
			else
			{
				_summon.Minus_SummonGage(Mathf.Abs(_value));
			}
		}
	}

	/// <summary>
	/// Runs the same loss test as the end of DieUnit, without any unit bookkeeping.
	/// </summary>
	public void CheckGameOver()
	{

		var _finder_m = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
		var _finder_a = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
		var module_s = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
		
		if( module_s != null)  // 게임 오버 체크
		{
			int summoncount = (int)module_s.summonCurEnergy;
			bool _hasminion = _finder_m != null ? (_finder_m.CheckGameOver(summoncount)) : false;
			bool _hasavatar = _finder_a != null ? (_finder_a.IsAlive()) : false;
			if((false == _hasminion) && (false == _hasavatar))
			{
				GlobalBase<BattleManager>.Instance.RequestFinish(false);
 			}
		}
	}
	public void AddScore(int value)
	{
	}


	public void SendBroadcastMessage (string methodName, SendMessageOptions options)
	{ // trigger 로 전체 오브젝트 동기화  -- batleunit 에서만 전달
		SingletonBase<ObjectManager>.Instance.BroadcastMessage(methodName, options);
	}
}

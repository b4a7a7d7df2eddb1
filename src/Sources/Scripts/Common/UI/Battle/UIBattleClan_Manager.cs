/*
 * Runs a clan battle's UI as a flag-based state machine. Each assignment to PlayingState adds its
 * flag and opens or closes modules held in dicMoudle, and it picks which module receives screen
 * taps. Activate builds every module for BattleType.CLAN, prepares the field, then reloads bullets
 * in a coroutine that passes through the CUTIN and PASSIVEDINFO states. Update ticks the timer,
 * avatar skill and move modules only while PLAYING is set and no game-over flag is. Unit deaths
 * queue a game-over check that runs one per frame. A destroyed town hall gives a win, while the
 * timer or an exhausted army gives a loss. Deactivate releases and drops all modules.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using JalroRio;
using System;

public class UIBattleClan_Manager : UIBase, IBattleController
{
	#region declare
	/// <summary>
	/// Set in Activate and cleared in OnDisable; the battle timer uses it to push the lose state.
	/// </summary>
	public static UIBattleClan_Manager instance;
	#endregion

	#region variable
	[SerializeField]
	public IBattle_Module eventTouchModule;
	[SerializeField]
	public PlayingStateList _playingstate = PlayingStateList.NONE;
	#endregion

	#region Moudule Variable
	/// <summary>
	/// Filled by Add_Module with one module per BattleModule_Type; the state switch and Update
	/// index it directly, so a key that was never added throws.
	/// </summary>
	public IDictionary<BattleModule_Type, IBattle_Module> dicMoudle;
	#endregion


	/// <summary>
	/// Holds deferred game-over checks queued by DieUnit; Update dequeues at most one per frame.
	/// </summary>
	Queue<delegateEndChecking> queueEndCheck;
	delegate void delegateEndChecking();

	#region SubModule
	BattleModule_Minion minion;
	BattleModule_Avatar avatar;
	BattleModule_Summon summon;
	#endregion
	#region property
	
	public PlayingStateList PlayingState
	{
		get 
		{
			return _playingstate;
		}
		// NONE replaces all flags, while any other value is ORed in, so states pile up (for
		// example PLAYING stays set beside SKILL_STANDBY) until Remove_State clears them. The
		// switch then acts only on the value just assigned, not on the combined flags.
		set
		{
			//불러온 모듈에 한해서 닫아준다.
			if (eventTouchModule != null)
			{
				eventTouchModule.Reset();
			}
			eventTouchModule = null;

			//======================================================
			//스테이트와 스테이트를 동시에 적용 할 수 있는 로직
			//겹치치 않는 로직에서 그냥 넣으면 됨.
			if (value == PlayingStateList.NONE)
			{
				_playingstate = value;
			}
			else
			{
				_playingstate |= value;
			}
			//======================================================
			switch(value)
			{
			case PlayingStateList.NONE:
				_playingstate = PlayingStateList.NONE;
				break;

			case PlayingStateList.CUTIN:
				GetComponent<UIPanel>().alpha = 1f;
				dicMoudle[BattleModule_Type.CUTIN].Open();
				break;

			case PlayingStateList.PASSIVEDINFO:
				dicMoudle[BattleModule_Type.PASSIVEDINFO].Open();
				break;
			case PlayingStateList.PLAYING:
				UIHUD pHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
				if (pHUD != null)
				{
					pHUD.SetActive(true);
				}
				
				dicMoudle[BattleModule_Type.AVATAR].Open();
				dicMoudle[BattleModule_Type.MINION].Open();
				dicMoudle[BattleModule_Type.BACKBUTTON].Open();
				dicMoudle[BattleModule_Type.SUMMONGAUGE].Open();
				dicMoudle[BattleModule_Type.MOVEUNIT].Open();
				dicMoudle[BattleModule_Type.AVATARSKILL].Open();
				dicMoudle[BattleModule_Type.TIMER].Open();

				//요거 2개는 안 띄워준다.
				dicMoudle[BattleModule_Type.SKILL_CANCEL].Closed(); 
				dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
				break;
			case PlayingStateList.AVATAR_STANDBY:
				eventTouchModule = dicMoudle[BattleModule_Type.AVATAR];
				dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
				
				break;
				
			// MINION_STANDBY falls through, so both minion states route taps to the minion module
			// and reset the move module.
			case PlayingStateList.MINION_STANDBY:
				
			case PlayingStateList.MINIONMOVE_STANDBY:
				
				eventTouchModule = dicMoudle[BattleModule_Type.MINION];
				dicMoudle[BattleModule_Type.MOVEUNIT].Reset();
				
				break;
				
			// While aiming a skill, only the cancel control stays open and taps go to the avatar
			// skill module.
			case PlayingStateList.SKILL_STANDBY:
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
			// Both game-over branches hand taps to the result module, show it and close every
			// battle HUD module, including the timer.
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
	
	/// <summary>
	/// Clears only the given bits and runs no module actions, unlike the PlayingState setter.
	/// </summary>
	public void Remove_State(PlayingStateList state)
	{
		_playingstate &= ~state;
	}
	#endregion
	
	#region private

	/// <summary>
	/// Each bottom-bar module is loaded under "Bottom Anchor", the timer and back button under this
	/// transform, and the cut-in and passive info under CenterAnchor paths. Those two and the
	/// game-over modules reuse an existing component or add one.
	/// </summary>
	private void Add_Module()
	{
		if (dicMoudle == null)
		{
			dicMoudle = new Dictionary<BattleModule_Type, IBattle_Module>(new FastEnumIntEqualityComparer<BattleModule_Type>());
		}
		// The clear runs before the ContainsKey checks, so each call loads and initialises every
		// module again.
		dicMoudle.Clear();

		if (!dicMoudle.ContainsKey(BattleModule_Type.SUMMONGAUGE))
		{
			IBattle_Module module = BattleModule_Summon.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);	
			dicMoudle.Add(BattleModule_Type.SUMMONGAUGE, module);
		}
		
		if (!dicMoudle.ContainsKey(BattleModule_Type.AVATAR))
		{
			IBattle_Module module = BattleModule_Avatar.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.AVATAR, module);
		}
		
		if (!dicMoudle.ContainsKey(BattleModule_Type.MINION))
		{
			IBattle_Module module = BattleModule_Minion.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.MINION, module);
		}
		
		
		if (!dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT))
		{
			IBattle_Module module = BattleModule_MoveUnit.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.MOVEUNIT, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.AVATARSKILL))
		{
			IBattle_Module module = BattleModule_AvataSkill.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.AVATARSKILL, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.SKILL_CANCEL))
		{
			IBattle_Module module = BattleModule_SkillCancel.LoadPrefab(transform.FindChild("Bottom Anchor"));
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.SKILL_CANCEL, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.TIMER))
		{
			IBattle_Module module = BattleModule_Timer.LoadPrefab(transform);
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.TIMER, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.CUTIN))
		{
			string tr_CutIn = "CenterAnchor/BattleStart";
			IBattle_Module module = transform.FindChild(tr_CutIn).GetComponent<BattleModule_ClanCutIn>();
			if (module == null)
			{
				module = transform.FindChild(tr_CutIn).gameObject.AddComponent<BattleModule_ClanCutIn>();
			}
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.CUTIN, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.PASSIVEDINFO))
		{
			string tr_CutIn = "CenterAnchor/Passive Buff_Infomation";
			IBattle_Module module = transform.FindChild(tr_CutIn).GetComponent<BattleModule_PassivedInfo>();
			if(module == null)
			{
				module = transform.FindChild(tr_CutIn).gameObject.AddComponent<BattleModule_PassivedInfo>();
			}
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.PASSIVEDINFO,module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
		{
			IBattle_Module module = BattleModule_BackButton.LoadPrefab(transform);
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.BACKBUTTON, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_WIN))
		{
			IBattle_Module module = transform.GetComponent<BattleModule_GameOver_WIN>();
			if (module == null)
			{
				module = this.gameObject.AddComponent<BattleModule_GameOver_WIN>();
			}
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.GAMEOVER_WIN, module);
		}

		if (!dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_LOSE))
		{
			IBattle_Module module = transform.GetComponent<BattleModule_GameOver_LOSE>();
			if (module == null)
			{
				module = this.gameObject.AddComponent<BattleModule_GameOver_LOSE>();
			}
			module.Initalize(BattleType.CLAN);
			dicMoudle.Add(BattleModule_Type.GAMEOVER_LOSE, module);
		}
	}

	#endregion
	#region override
	/// <summary>
	/// Order matters here. instance is set before the modules are built, the modules exist before
	/// the units are cleared and the state changes, and the minion, avatar and summon references
	/// are cached last for CheckGameOver.
	/// </summary>
	internal override void Activate(params object[] args)
	{
		// Clears all running tweens and reinitialises LeanTween with room for 800 at once.
		LeanTween.reset();
		LeanTween.init(800);

		GC.Collect();

		instance = this;
		
		// The panel stays invisible until the CUTIN state sets its alpha back to 1.
		GetComponent<UIPanel>().alpha = 0f;
		
		Add_Module();

		CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
		CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));

		GlobalBase<BattleManager>.Instance.meleehitCnt = 0;
		GlobalBase<BattleManager>.Instance.bulletCnt = 0;

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE);

		CommanderManager.instance.Sort_Category();

		base.Activate(args);

		if (DamageHUD.instance == null)
		{
			gameObject.AddComponent<DamageHUD>();
		}

		StartCoroutine(Bullet_Init());
		
		GlobalBase<GameMain>.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);


		PlayingState = PlayingStateList.CUTIN;

		queueEndCheck = new Queue<delegateEndChecking>();

		// The as casts leave a field null if the stored module has another type; CheckGameOver
		// tolerates null minion or avatar and does nothing without summon.
		minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
		avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
		summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
	}
	#region BulletInit
	/// <summary>
	/// Unloads bullets, waits a frame end, loads them again, then re-enters CUTIN and moves to
	/// PASSIVEDINFO half a second later.
	/// </summary>
	private IEnumerator Bullet_Init()
	{
		SingletonBase<BulletManager>.Instance.Unload();
		yield return YieldInsturctionCache.WaitForEndOfFrame;
		yield return StartCoroutine(SingletonBase<BulletManager>.Instance.Load());
		
		
		PlayingState = PlayingStateList.CUTIN;
		
		yield return YieldInsturctionCache.WaitForSeconds(0.5f);
		PlayingState = PlayingStateList.PASSIVEDINFO;
	}
	#endregion

	/// <summary>
	/// Every module gets OnRelease before the dictionary and queue are dropped; both are null
	/// afterwards until the next Activate.
	/// </summary>
	internal override void Deactivate()
	{
		base.Deactivate();
		
		foreach (var v in dicMoudle)
		{
			v.Value.OnRelease();
		}
		dicMoudle.Clear();
		dicMoudle = null;

		queueEndCheck.Clear();
		queueEndCheck = null;

		minion = null;
		avatar = null;
		summon = null;
	}


	/// <summary>
	/// Clears the state field directly, bypassing the setter, so disabling opens or closes no
	/// modules.
	/// </summary>
	void OnDisable()
	{
		instance = null;
		_playingstate = PlayingStateList.NONE;
	}
	
	/// <summary>
	/// PAUSE takes priority and only the pause module ticks. Otherwise the battle modules tick only
	/// while PLAYING is set and neither game-over flag is.
	/// </summary>
	void Update()
	{
		if ((PlayingState & PlayingStateList.PAUSE) == PlayingStateList.PAUSE)
		{
			dicMoudle[BattleModule_Type.PAUSE].OnUpdate();
		}
		else if ((PlayingState & PlayingStateList.PLAYING) != 0)
		{
			if (((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0) && ((PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0))
			{
				// Handling one queued check per frame spreads the checks out when several units
				// die in the same frame.
				if (!(object.ReferenceEquals(queueEndCheck, null) == true) && queueEndCheck.Count > 0)
				{
					delegateEndChecking DelegateEndChecking = queueEndCheck.Dequeue();
					DelegateEndChecking();
				}

				dicMoudle[BattleModule_Type.TIMER].OnUpdate();
				dicMoudle[BattleModule_Type.AVATARSKILL].OnUpdate();

				if ((PlayingState & PlayingStateList.MOVEALL_STANDBY) != 0)
				{
					dicMoudle[BattleModule_Type.MOVEUNIT].OnUpdate();
				}
			}
		}
	}
	
	/// <summary>
	/// Taps are ignored when no module is waiting for one, or once the town hall has been
	/// destroyed.
	/// </summary>
	internal override void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
		if (eventTouchModule != null && !GlobalBase<BattleManager>.Instance.IsTownHallDestroy)
		{
			eventTouchModule.OnTabScreen(trSelect, worldPosition);
			return;
		}
	}

	public override void OnClickBack()
	{
		base.OnClickBack();

		if (dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
		{
			(dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton).OnClickBack();
		}
	}

	#endregion
	#region interface
	public Global.BattleState GetBattleState()
	{
		return default(Global.BattleState);
	}

	public ObjectBase[] GetAllObjectBase()
	{
		return SingletonBase<ObjectManager>.Instance.ObjectBaseArray;
	}
	
	public List<IUnitTargetInfomation> GetUnitTargetInfomation()
	{
		return SingletonBase<ObjectManager>.Instance.GetUnitTargetInfomation();
	}

	public ObjectBase GetBuildingObjectFromTransform(Transform tr)
	{
		return SingletonBase<ObjectManager>.Instance.GetBuildingObjectFromTransform(tr);
	}

	public ObjectBase GetNearestObjectBuilding(Transform tr)
	{
		return SingletonBase<ObjectManager>.Instance.GetNearestObjectBuilding(tr);
	}

	public List<int> GetSpawnedBuildingIndexList()
	{
		return SingletonBase<ObjectManager>.Instance.GetSpawnedBuildingIndexList();
	}

	/// <summary>
	/// Units on the Defensive layer are dropped first. Minions lower their summon count by unit ID,
	/// avatars are told they died, and every other unit still reaches DefenceManager. The game-over
	/// check is queued for a later Update instead of running now.
	/// </summary>
	public void DieUnit(Transform trUnit)
	{
		// 방어시설은 병력수가 없음으로 제외시킨다.
		if (trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive"))
		{
			return;
		}
		
		BattleModule_Minion module_Minion = dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
		BattleModule_Avatar module_Avatar = dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
		
		UnitAttribute attr = trUnit.GetComponent<UnitAttribute>();
		
		if (attr != null)
		{
			if (trUnit.CompareTag("Minion"))
			{
				if (module_Minion != null)
				{
					module_Minion.MinusSummonCount(attr.ID);
				}
			}
			else if (trUnit.CompareTag("Avatar"))
			{
				if (module_Avatar != null)
				{
					module_Avatar.OnDie();
				}
			}
		}
		
		GlobalBase<DefenceManager>.Instance.DieUnit(trUnit);

		queueEndCheck.Enqueue(CheckGameOver);
	}

	/// <summary>
	/// Declares a loss when neither the minion module's check for the current energy nor the
	/// avatar's IsAlive returns true. For example, if both return false, the state becomes
	/// GAME_OVER_LOSE. A win or loss already set is never overwritten.
	/// </summary>
	public void CheckGameOver()
	{
		if (summon != null)
		{
			// The gauge energy is truncated to an int before the minion check.
			int summonCurEnergy = (int)summon.summonCurEnergy;
			
			bool is_deaderMinion = false;
			bool is_deaderAvatar = false;
			
			is_deaderMinion = minion != null ? minion.CheckGameOver(summonCurEnergy) : false;
			
			is_deaderAvatar = avatar != null ? avatar.IsAlive() : false;
			
			if (!is_deaderMinion && !is_deaderAvatar)
			{
				if ((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 && (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0)
				{
					PlayingState = PlayingStateList.GAME_OVER_LOSE;
				}
			}
		}
	}

	public void DestroyBuilding(int layer, int bldg_idx)
	{
		// 목탑 파괴는 처리하지 않음
	}

	/// <summary>
	/// Marks the owning player group as over and switches to the win state.
	/// </summary>
	public void DestroyTownhall(int layer, string uidx)
	{
		CommanderManager.instance.Get_FindPlayerGroup(layer, uidx).IsOver = true;
		PlayingState = PlayingStateList.GAME_OVER_WIN;
	}

	/// <summary>
	/// Spawns the mana pickup effect at the building, under the building's parent. When the effect
	/// carries ManaPoint, it flies to the summon gauge's finish point and delivers chargeValue
	/// through SetPlusMP.
	/// </summary>
	public void ChargeMPFromBuilding(Transform trBuilding, int chargeValue)
	{
		GameObject chargeItem = Resources.Load("Effect/FX_Mana_Get") as GameObject;
		chargeItem = Instantiate(chargeItem) as GameObject;
		chargeItem.transform.parent = trBuilding.transform.parent;
		chargeItem.transform.position = trBuilding.transform.position;
		chargeItem.transform.localScale = Vector3.one;

		if (chargeItem.GetComponent<ManaPoint>() != null)
		{
			var module = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

			if (module != null)
			{
				chargeItem.GetComponent<ManaPoint>().Spawn(module.getFinishPoint, 1, 1.2f, chargeValue, SetPlusMP);
			}

		}
	}

	/// <summary>
	/// Zero is ignored, as is any change after a game-over flag is set. The sign picks add or
	/// subtract, and the magnitude is passed, so -3 calls Minus_SummonGage(3). The game-over check
	/// then runs at once, not through the queue.
	/// </summary>
	public void SetPlusMP(int _value)
	{
		if (_value == 0)
		{
			return;
		}

		if ((PlayingState & PlayingStateList.GAME_OVER_WIN) != 0 || (PlayingState & PlayingStateList.GAME_OVER_LOSE) != 0)
		{
			return;
		}

		if (summon != null)
		{
			if (_value > 0)
			{
				summon.Plus_SummonGage(Mathf.Abs(_value));
			}
			else
			{
				summon.Minus_SummonGage(Mathf.Abs(_value));
			}
		}

		CheckGameOver();
	}

	public void AddScore(int value)
	{
	}

	/// <summary>
	/// Forwards the broadcast to ObjectManager.
	/// </summary>
	public void SendBroadcastMessage(string methodName, SendMessageOptions options)
	{
		SingletonBase<ObjectManager>.Instance.BroadcastMessage(methodName, options);
	}

	#endregion
}

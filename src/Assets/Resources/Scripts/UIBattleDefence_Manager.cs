/*
 * Runs the UI side of a defence battle. Activate builds a table of battle modules keyed by
 * BattleModule_Type, then drives them through the PlayingState property, which opens or closes
 * modules as the battle moves from cut-in to play to a win or a loss. PlayingState is a flag set:
 * writing a value ORs it in, NONE wipes it, and Remove_State clears bits. Update ticks the timer
 * and defence-note modules only during play, and the IBattleController callbacks (unit deaths,
 * building and town hall destruction, mana charges) feed the defence-note and summon modules and
 * decide the outcome. Deactivate releases every module and drops the table, so each Activate
 * rebuilds it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalroRio;




public class UIBattleDefence_Manager : UIBase, IBattleController{

	/// <summary>
	/// Set in Activate and cleared in OnDisable.
	/// </summary>
	public static UIBattleDefence_Manager instance;

	/// <summary>
	/// The one module that receives screen taps through OnTabScreen; only the game-over cases of
	/// the PlayingState setter assign it, and every write clears it first.
	/// </summary>
	[SerializeField]public IBattle_Module eventTouchModule;

	// Play State
	[SerializeField]public PlayingStateList _playingstate;
	/// <summary>
	/// Writing updates the flags and also opens or closes modules for the value written; reading
	/// returns the raw flags.
	/// </summary>
	public PlayingStateList
		PlayingState
	{
		get{ return _playingstate; }
		set{


			// The previous touch module is reset and dropped on every write, so after setting e.g.
			// PLAYING no module handles taps until a game-over value is written.
			if(eventTouchModule != null)
			{
				eventTouchModule.Reset();
			}
			
			eventTouchModule = null;


			// NONE replaces all flags; any other value is ORed in, so CUTIN then PLAYING leaves
			// both set until Remove_State or NONE clears them.
			if(value == PlayingStateList.NONE){
				_playingstate = value;	
			}else{
				_playingstate |= value;
			}


			// The switch reacts only to the value just written, not to flags already held.
			switch(value)
			{
			case PlayingStateList.NONE:
				_playingstate = PlayingStateList.NONE;
				break;
			case PlayingStateList.CUTIN:

				// Activate hides the panel with alpha 0, so the cut-in is what makes it visible
				// again.
				GetComponent<UIPanel>().alpha = 1;
				dicMoudle[BattleModule_Type.CUTIN].Open();
				break;
			case PlayingStateList.PASSIVEDINFO:
				dicMoudle[BattleModule_Type.PASSIVEDINFO].Open();
				break;
			case PlayingStateList.PLAYING:


				// The HUD is shown only if UIManager returns one.
				UIHUD currHUD = UIManager.Instance.Get<UIHUD>();
				if(currHUD != null)
				{
					currHUD.SetActive(true);
				}


				dicMoudle[BattleModule_Type.BACKBUTTON].Open();
				dicMoudle[BattleModule_Type.TIMER].Open();
				dicMoudle[BattleModule_Type.DEFENCE_NOTE].Open();
				dicMoudle[BattleModule_Type.DEFENCE_STAGE].Open();
				dicMoudle[BattleModule_Type.PLAY_SPEED].Open();
				break;
				
			// These standby and pause values only record their flag; no module is opened or
			// closed.
			case PlayingStateList.AVATAR_STANDBY:
				break;

			case PlayingStateList.MINION_STANDBY:
			case PlayingStateList.MINIONMOVE_STANDBY:
				break;

			case PlayingStateList.SKILL_STANDBY:
				break;
			case PlayingStateList.MOVEALL_STANDBY:
				break;
			case PlayingStateList.PAUSE:
				break;

			case PlayingStateList.BACKBUTTON:
				dicMoudle[BattleModule_Type.BACKBUTTON].Open();
				break;

			case PlayingStateList.GAME_OVER_WIN:
				
				// On a win the win module takes over taps while the timer, back button, stage and
				// speed modules close; the defence-note module stays open.
				eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_WIN];
				dicMoudle[BattleModule_Type.GAMEOVER_WIN].Open();
				
				dicMoudle[BattleModule_Type.TIMER].Closed();
				dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
				dicMoudle[BattleModule_Type.DEFENCE_STAGE].Closed();
				dicMoudle[BattleModule_Type.PLAY_SPEED].Closed();
				break;

			case PlayingStateList.GAME_OVER_LOSE:
				
				// Mirrors the win case using the lose module.
				eventTouchModule = dicMoudle[BattleModule_Type.GAMEOVER_LOSE];
				dicMoudle[BattleModule_Type.GAMEOVER_LOSE].Open();
				
				dicMoudle[BattleModule_Type.TIMER].Closed();
				dicMoudle[BattleModule_Type.BACKBUTTON].Closed();
				dicMoudle[BattleModule_Type.DEFENCE_STAGE].Closed();
				dicMoudle[BattleModule_Type.PLAY_SPEED].Closed();
				break;

			}
			
		}	

	}

	/// <summary>
	/// Clears only the given bits with AND NOT; e.g. PLAYING|PAUSE minus PAUSE leaves PLAYING.
	/// Unlike the setter it opens or closes no modules and leaves eventTouchModule alone.
	/// </summary>
	public void
		Remove_State(PlayingStateList state)
	{
		// remove state
		_playingstate =(PlayingStateList)((int)_playingstate & ~(int)state);
	}

	/// <summary>
	/// Built by Add_Module and released in Deactivate; the setter, Update and callbacks index it
	/// directly, so they rely on their keys being present.
	/// </summary>
	public IDictionary<BattleModule_Type, IBattle_Module> dicMoudle;

	public int tableIndex;

	/// <summary>
	/// Builds the battle's modules, each initialised with battleType, so battleType must be set
	/// before this runs.
	/// </summary>
	private void
		Add_Module()
	{
		// The table is created once with an enum comparer and then emptied, so each ContainsKey
		// check below is true-to-add and every module is loaded or fetched again.
		if(dicMoudle == null)dicMoudle = new Dictionary<BattleModule_Type, IBattle_Module>(new FastEnumIntEqualityComparer<BattleModule_Type>());
		dicMoudle.Clear();

		//DefenceNote
		if(dicMoudle.ContainsKey(BattleModule_Type.DEFENCE_NOTE) == false) {

			// Note, stage and speed prefabs are parented under the "Bottom Anchor" child; timer
			// and back button go directly under this transform.
			var module =  BattleModule_DefenceNote.LoadPrefab(transform.Find ("Bottom Anchor"));
			module.Initalize(battleType);

			dicMoudle.Add
				(BattleModule_Type.DEFENCE_NOTE, module);
		}

		//DefenceStage
		if(dicMoudle.ContainsKey(BattleModule_Type.DEFENCE_STAGE) == false) {

			var module =  BattleModule_DefenceStage.LoadPrefab(transform.Find ("Bottom Anchor"));
			module.Initalize(battleType);
			
			dicMoudle.Add
				(BattleModule_Type.DEFENCE_STAGE, module);
		}

		//PlaySpeed
		if(dicMoudle.ContainsKey(BattleModule_Type.PLAY_SPEED) == false) {
			
			var module =  BattleModule_PlaySpeed.LoadPrefab(transform.Find ("Bottom Anchor"));
			module.Initalize(battleType);
			
			dicMoudle.Add
				(BattleModule_Type.PLAY_SPEED, module);
		}

		// These checks add nothing, so AVATAR, MINION, MOVEUNIT, AVATARSKILL and SKILL_CANCEL get
		// no entry.
		if(dicMoudle.ContainsKey(BattleModule_Type.AVATAR) == false) { 
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.MINION) == false) {
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.MOVEUNIT) == false) {
		}
		
		if(dicMoudle.ContainsKey(BattleModule_Type.AVATARSKILL) == false) {
		}

		if(dicMoudle.ContainsKey(BattleModule_Type.SKILL_CANCEL) == false) {
		}




		if(dicMoudle.ContainsKey(BattleModule_Type.TIMER) == false) {
			
			var module =  BattleModule_Timer.LoadPrefab(transform);
			module.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.TIMER, module);
		}

		//CUTIN
		if(dicMoudle.ContainsKey(BattleModule_Type.CUTIN) == false) {
			
			// The cut-in and passive-info modules live on existing scene children; a component
			// already there is reused, otherwise one is added.
			string InforPath = "CenterAnchor/BattleStart";
			
			IBattle_Module cutInModule = transform.Find (InforPath).GetComponent<BattleModule_ClanCutIn> ();
			if(cutInModule == null)
			{
				cutInModule = transform.Find (InforPath).gameObject.AddComponent<BattleModule_ClanCutIn>();
			}
			
			cutInModule.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.CUTIN, cutInModule);
		}
		
		// PASSIVEDINFO
		if(dicMoudle.ContainsKey(BattleModule_Type.PASSIVEDINFO) == false) {
			
			string InforPath = "CenterAnchor/Passive Buff_Infomation";
			
			IBattle_Module cutInModule = transform.Find (InforPath).GetComponent<BattleModule_PassivedInfo> ();
			if(cutInModule == null)
			{
				cutInModule = transform.Find (InforPath).gameObject.AddComponent<BattleModule_PassivedInfo>();
			}
			
			cutInModule.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.PASSIVEDINFO, cutInModule);
		}


		if(dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON) == false)
		{
			var module =  BattleModule_BackButton.LoadPrefab(transform);
			module.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.BACKBUTTON, module);
		}
		
		//GAMEOVER_WIN
		if(dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_WIN) == false) {
			
			// Both game-over modules sit on this manager's own GameObject, reused if already
			// present.
			IBattle_Module gameOverModule = transform.GetComponent<BattleModule_GameOver_WIN>();
			if(gameOverModule == null)
			{
				gameOverModule = gameObject.AddComponent<BattleModule_GameOver_WIN>();
			}
			
			gameOverModule.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.GAMEOVER_WIN, gameOverModule);
		}
		
		//GAMEOVER_LOSE
		if(dicMoudle.ContainsKey(BattleModule_Type.GAMEOVER_LOSE) == false) {
			
			IBattle_Module gameOverModule = transform.GetComponent<BattleModule_GameOver_LOSE>();
			if(gameOverModule == null)
			{
				gameOverModule = gameObject.AddComponent<BattleModule_GameOver_LOSE>();
			}
			
			gameOverModule.Initalize(battleType);
			
			dicMoudle.Add 
				(BattleModule_Type.GAMEOVER_LOSE, gameOverModule);
		}
	}

	/// <summary>
	/// Read from args[0] in Activate and passed to each module's Initalize.
	/// </summary>
	private BattleType battleType;
	/// <summary>
	/// Sets up a fresh battle; args[0] must be a BattleType. battleType and panel alpha are set
	/// before Add_Module and the CUTIN state that depend on them.
	/// </summary>
	internal override void 
		Activate( params object[] args )
	{

		// Resets LeanTween and re-initialises it with room for 800 tweens.
		LeanTween.reset();
		LeanTween.init(800);

		System.GC.Collect ();

		instance = this;


		GetComponent<UIPanel>().alpha = 0;

		battleType = (BattleType)args[0];

		//일단 현재 선택된 라운드 테이블 인덱스 가져오기
		tableIndex = GameMain.Instance.DefenceTable_No;

		Add_Module();

		// Units and buildings on the "Offensive" layer are cleared before the battle begins.
		CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
		CommanderManager.instance.BattleReady_ClearBuilding(LayerMask.NameToLayer("Offensive"));

		BattleManager.Instance.meleehitCnt =  0;

		BattleManager.Instance.bulletCnt =  0;

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE);


		base.Activate(args);

		// damage 인스턴스 생성.
		if (DamageHUD.instance == null)
			gameObject.AddComponent<DamageHUD>();

		GameMain.Instance.mainCamera.GetComponent<CameraMove>().EndDirection(255);

		// CUTIN restores panel alpha 1 and opens the cut-in module.
		PlayingState = PlayingStateList.CUTIN;
	}

	/// <summary>
	/// Unloads bullets and waits to the end of the frame before loading, then loads NPC bullets for
	/// UnitManager's unit indexes, shows the cut-in and, half a second later, adds PASSIVEDINFO.
	/// </summary>
	IEnumerator
		Bullet_Init()
	{
		BulletManager.Instance.Unload();
		
		yield return YieldInsturctionCache.WaitForEndOfFrame;
		
		yield return StartCoroutine(BulletManager.Instance.Load());
		
		yield return StartCoroutine(BulletManager.Instance.Load_DefenceBattleNPCBullet(UnitManager.Instance.UnitIdxArray));
		
		
		PlayingState = PlayingStateList.CUTIN;
		
		yield return YieldInsturctionCache.WaitForSeconds(0.5f);
		
		
		PlayingState = PlayingStateList.PASSIVEDINFO;
		
	}


	/// <summary>
	/// Calls OnRelease on each module and nulls the table, so the next Activate must rebuild it
	/// before the setter, Update or callbacks use it.
	/// </summary>
	internal override void
		Deactivate()
	{
		base.Deactivate();

		foreach(var key in dicMoudle)
		{
			key.Value.OnRelease();
		}

		dicMoudle.Clear();
		dicMoudle = null;


		

	}

	/// <summary>
	/// Writes the flags field directly, bypassing the setter, so no module is opened, closed or
	/// reset here.
	/// </summary>
	void 
		OnDisable()
	{
		instance = null;
		_playingstate = PlayingStateList.NONE;
	}
	
	// Update is called once per frame
	void 
		Update () {


		// Pause 중에는 Timer 갱신.
		if ((PlayingState & PlayingStateList.PAUSE) == PlayingStateList.PAUSE)
		{
			// While PAUSE is set only the PAUSE module ticks and the rest of Update is skipped.
			dicMoudle[BattleModule_Type.PAUSE].OnUpdate();
			return;
		}


		// Timer and notes tick only while PLAYING is set and neither game-over flag is.
		if ( (PlayingState & PlayingStateList.PLAYING ) != 0 )
		{
			if((PlayingState & PlayingStateList.GAME_OVER_WIN) == 0 &&
			   (PlayingState & PlayingStateList.GAME_OVER_LOSE) == 0)
			{
				dicMoudle[BattleModule_Type.TIMER].OnUpdate();
				dicMoudle[BattleModule_Type.DEFENCE_NOTE].OnUpdate();
			}


		}
	}

	// Back Button
	public override void 
		OnClickBack ()
	{
		// Base handling runs first; then the back-button module, if registered, handles the press.
		base.OnClickBack ();

		if(dicMoudle.ContainsKey(BattleModule_Type.BACKBUTTON))
		{
			((BattleModule_BackButton)dicMoudle[BattleModule_Type.BACKBUTTON]).OnClickBack();
		}
	}


	internal override void 
		OnTabScreen (Transform trSelect, Vector3 worldPosition){

		// Taps are forwarded only when a touch module is set and the town hall still stands.
		if (eventTouchModule != null &&
			BattleManager.Instance.IsTownHallDestroy == false ) {
			eventTouchModule.OnTabScreen (trSelect,worldPosition);
		}
	}

	
	public Global.BattleState GetBattleState()
	{
		// Returns the enum's default value.
		return default(Global.BattleState);
	}

	/// <summary>
	/// This and the following queries pass straight through to ObjectManager.
	/// </summary>
	public ObjectBase[]
		GetAllObjectBase()
	{
		return ObjectManager.Instance.ObjectBaseArray;
	}

	public List<IUnitTargetInfomation>
		GetUnitTargetInfomation()
	{
		return ObjectManager.Instance.GetUnitTargetInfomation();
	}
		
	public ObjectBase 
		GetBuildingObjectFromTransform(Transform tr){
		return ObjectManager.Instance.GetBuildingObjectFromTransform (tr);
	}

	public ObjectBase 
		GetNearestObjectBuilding(Transform tr){
		return ObjectManager.Instance.GetNearestObjectBuilding (tr);
	}

	public List<int> 
		GetSpawnedBuildingIndexList(){
		return ObjectManager.Instance.GetSpawnedBuildingIndexList ();
	}
	
	
	/// <summary>
	/// Deaths on the "Defensive" layer are ignored; others go to DefenceManager and the
	/// defence-note module before the win check.
	/// </summary>
	public void 
		DieUnit(Transform trUnit){
		
		if(trUnit.gameObject.layer == LayerMask.NameToLayer("Defensive"))
		{
			return;
		}





		GlobalBase<DefenceManager>.Instance.DieUnit(trUnit);
		
		((BattleModule_DefenceNote)dicMoudle[BattleModule_Type.DEFENCE_NOTE]).DeathUnit(trUnit);
		
		CheckGameOver();
	}
	
	/// <summary>
	/// A win needs the defence-note module to have a list that is empty and the offensive player to
	/// have no units; the defensive group for the current user index is then marked over. A null
	/// list or any remaining note or unit changes nothing.
	/// </summary>
	public void
		CheckGameOver()
	{
		var list = dicMoudle[BattleModule_Type.DEFENCE_NOTE] as BattleModule_DefenceNote;
		
		if(list != null && list.GetlistDefenceNote != null)
		{
			if(list.GetlistDefenceNote.Count <= 0)
			{
				
				if(CommanderManager.instance.OffensivePlayer.Units.Count <= 0)
				{
					int layer = LayerMask.NameToLayer("Defensive");
					CommanderManager.instance.Get_FindPlayerGroup(layer,GlobalBase<UserDataManager>.Instance.User_IDX).IsOver = true;
					
					PlayingState = PlayingStateList.GAME_OVER_WIN;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Buildings on the "Offensive" layer are ignored; others are passed by index to the
	/// defence-note module.
	/// </summary>
	public void
		DestroyBuilding(int layer, int bldg_idx)
	{
		if(layer == LayerMask.NameToLayer("Offensive")){return;}

		
		((BattleModule_DefenceNote)dicMoudle[BattleModule_Type.DEFENCE_NOTE]).DestroyBuilding(bldg_idx);
	}
	
	/// <summary>
	/// Marks the given player's group over and sets the loss state, whatever the layer.
	/// </summary>
	public void
		DestroyTownhall(int layer, string uidx)
	{
		CommanderManager.instance.Get_FindPlayerGroup(layer,uidx).IsOver = true;
		
		PlayingState = PlayingStateList.GAME_OVER_LOSE;
	}
	
	/// <summary>
	/// Spawns the mana effect as a sibling of the building at its position; if it has ManaPoint and
	/// the summon module is a BattleModule_Summon, the effect travels to the gauge's finish point
	/// and calls SetPlusMP with chargeValue.
	/// </summary>
	public void 
		ChargeMPFromBuilding(Transform trBuilding, int chargeValue){

		var effect = Resources.Load("Effect/FX_Mana_Get") as GameObject;
		effect = GameObject.Instantiate(effect)as GameObject;
		effect.transform.parent		= trBuilding.transform.parent;
		effect.transform.position	= trBuilding.transform.position;
		effect.transform.localScale	= Vector3.one;
		
		
		if(effect.GetComponent<ManaPoint>() != null)
		{
			var summon = dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
			if(summon != null)
			{
				effect.GetComponent<ManaPoint>().Spawn(summon.getFinishPoint,1f,1.2f,chargeValue,SetPlusMP);
			}
		}

	}


	/// <summary>
	/// Zero is ignored; a positive value raises the summon gauge and a negative one lowers it by
	/// its absolute value, e.g. -3 calls Minus_SummonGage(3). The win check then runs again.
	/// </summary>
	public void SetPlusMP( int _value)
	{
		if(_value == 0)return;

		// Compares the whole flag value, so it matches only when a game-over flag is the only one
		// set.
		if(PlayingState == PlayingStateList.GAME_OVER_WIN || PlayingState == PlayingStateList.GAME_OVER_LOSE)
		{	
			return;
		}

		

		IBattle_Module summonModule;
		// TryGetValue means a missing summon entry skips the gauge change but still reaches
		// CheckGameOver.
		dicMoudle.TryGetValue(BattleModule_Type.SUMMONGAUGE, out summonModule);
		var summon = summonModule as BattleModule_Summon;
		if(summon != null)
		{

			if(_value > 0)
				summon.Plus_SummonGage((int)Mathf.Abs(_value));
			else
				summon.Minus_SummonGage((int)Mathf.Abs(_value));
		}

		CheckGameOver();
	}
	
	public void
		AddScore(int value)
	{
	}
	
	public void
		SendBroadcastMessage(string methodName, SendMessageOptions options)
	{
		// Forwards the method name and options unchanged to ObjectManager.
		ObjectManager.Instance.BroadcastMessage (methodName, options);
		
	}
}

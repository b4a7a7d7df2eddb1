/*
 * Puts a toggle on screen that sends every unit to a tapped cell or building, at a cost in summon
 * energy. Initalize wires the toggle; OnTabScreen then moves the units and records the move.
 * OnTabScreen also deducts the cost through the manager for the current battle type and pulses the
 * button. SetEnableTargetMoveButton turns the toggle on only while energy covers the cost, and
 * Reset re-arms the toggle once guideDurationTime has passed. Open and Closed slide the panel
 * along X, and OnRelease drops the cached UI references.
 */
using System;
using UnityEngine;
using JalroRio;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleModule_MoveUnit : BattleModule_Base, IBattle_Module {

	/// <summary>
	/// X offset of the panel while hidden. OnEnable places it here, Closed and OnRelease tween back
	/// to it, and Open tweens to 0.
	/// </summary>
	public float movement;

	private UIToggle toggleTargeting 					= null;
	private	UIProgressBar targetingCooltime				= null;
	/// <summary>
	/// Seconds that Reset has added up since the last tap. Initalize and OnTouchScreen set it back
	/// to zero.
	/// </summary>
	private float elapsedTargetingCooltime				= 0;
	
	private UILabel costLabel							= null;
	
	private const int Avalue 							= 1;

	/// <summary>
	/// Goes up by one for each accepted tap in OnTabScreen and is set to zero by OnRelease.
	/// </summary>
	public int movingCount = 0;	// 유닛들 이동 횟수

	/// <summary>
	/// OnTabScreen charges this cost, SetEnableTargetMoveButton checks it against energy, and the
	/// label shows it. The switch adds this module's movingCount to the minion module's count when
	/// the battle type's manager has one. The value returned is 4, converted to int.
	/// </summary>
	public ObscuredInt targetMoveCost{
		get {
			int movingPlus = 0;
			switch(Battletype){
			case BattleType.PVE:
			case BattleType.PVP:
			case BattleType.REVENGE:{
					if(UIBattlePVEP_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MINION)) {
						movingPlus = ((BattleModule_Minion)UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.MINION]).movingCount + movingCount;
					}
					else {
						movingPlus = movingCount;
					}
				}
				break;
			case BattleType.CLAN:{
					if(UIBattleClan_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MINION)) {
						movingPlus = ((BattleModule_Minion)UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.MINION]).movingCount + movingCount;
					}
					else {
						movingPlus = movingCount;
					}
				}
				break;
			case BattleType.RECORD:{
					if(UIBattleRecordPlay2_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MINION)) {
						movingPlus = ((BattleModule_Minion)UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.MINION]).movingCount + movingCount;
					}
					else {
						movingPlus = movingCount;
					}
				}
				break;
			case BattleType.DAILY:{
					if(UIBattleDaily_Manager.instance.dicMoudle.ContainsKey(BattleModule_Type.MINION)) {
						movingPlus = ((BattleModule_Minion)UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.MINION]).movingCount + movingCount;
					}
					else {
						movingPlus = movingCount;
					}
				}
				break;
			default:
				break;
			}
			double currentQValue = 4;

			return (ObscuredInt)Convert.ToInt32(currentQValue);
		}
	}

	/// <summary>
	/// Returns the first direct child of parent that carries this module. If none does, it
	/// instantiates the UI prefab under parent. Returns null when parent is null.
	/// </summary>
	public static BattleModule_MoveUnit LoadPrefab(Transform parent){
		if(parent == null){ return null; }
		BattleModule_MoveUnit mModule = null;
		for(int i=0;i<parent.childCount;i++){
			Transform tr = parent.GetChild(i);
			mModule = (BattleModule_MoveUnit)tr.GetComponent<BattleModule_MoveUnit>();
			if(mModule != null){ return mModule; }
		}
		if(mModule != null){ return mModule; }
		// No child has the module, so the prefab is created and reset to identity local position,
		// rotation and scale under parent.
		GameObject obj = (GameObject)ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleMoveUnitGroup");
		obj.transform.parent           = parent;
		obj.transform.localPosition    = Vector3.zero;
		obj.transform.localRotation    = Quaternion.identity;
		obj.transform.localScale       = Vector3.one;
		

		mModule = (BattleModule_MoveUnit)obj.GetComponent("BattleModule_MoveUnit");

		return mModule;
	}
	
	void OnEnable(){
		SetPosX(movement);
	}
	
	/// <summary>
	/// Looks up child widgets only while their cached fields are null, so calling it again after
	/// OnRelease finds them again.
	/// </summary>
	public void Initalize(BattleType btype){ 

		Battletype = btype;

		elapsedTargetingCooltime = 0;
		

		if(toggleTargeting == null) {
			toggleTargeting = (UIToggle)Trans.FindChild("ToggleTargeting").GetComponent<UIToggle>();
		}

		if(targetingCooltime == null) {
			targetingCooltime = Trans.FindChild("GaugeCooltime").GetComponent<UIProgressBar>();
		}

		if(costLabel == null) {
			costLabel = toggleTargeting.transform.FindChild("SpawnLabel").GetComponent<UILabel>();
		}


		if(toggleTargeting != null) {
			// Clearing before adding keeps repeated Initalize calls from stacking several click
			// handlers on the toggle.
			toggleTargeting.onChange.Clear();
			toggleTargeting.onChange.Add(new EventDelegate(onClicked_TouchMove));
		}
		
		toggleTargeting.gameObject.SetActive(true);
		toggleTargeting.Set(false,false);
		
		targetingCooltime.gameObject.SetActive(false);
		
		costLabel.text = targetMoveCost.ToString();

		if(toggleTargeting.GetComponent<UICustomActivate>() == null) {
			toggleTargeting.gameObject.AddComponent<UICustomActivate>();
		}

		if(toggleTargeting.GetComponent<Collider>() != null) {
			// The collider is switched off during RECORD playback so touches can't press the
			// button.
			toggleTargeting.GetComponent<Collider>().enabled = (btype == BattleType.RECORD) ? false : true;
		}

		SetEnableTargetMoveButton();
	}
	public void Open(){
		LeanTweenX(0,0.5f,LeanTweenType.easeInOutExpo);
	}
	/// <summary>
	/// Each call adds one frame's deltaTime. Once the total reaches guideDurationTime, it unchecks
	/// and shows the toggle, resets the label colour, hides the border line and starts counting
	/// again.
	/// </summary>
	public void Reset(){

		elapsedTargetingCooltime += Time.deltaTime;

		if(elapsedTargetingCooltime < UnitManager.Instance.guideDurationTime) {
			return;
		}

		elapsedTargetingCooltime = 0;

		toggleTargeting.Set(false,false);
		toggleTargeting.gameObject.SetActive(true);
		
		costLabel.color = CColor.GetColor("63D6EE");
		
		PathNodeManager.Instance.ShowBorderLine(false);

	}
	public void Closed(){
		LeanTweenX(movement,0.5f,LeanTweenType.easeInOutExpo);
		PathNodeManager.Instance.ShowBorderLine(false);
	}
	public void OnUpdate(){

	}
	/// <summary>
	/// OnTabScreen calls this for every accepted tap, which unchecks the toggle and restarts the
	/// Reset timer.
	/// </summary>
	public void OnTouchScreen(){
		toggleTargeting.Set(false,false);
		elapsedTargetingCooltime = 0;
	}
	/// <summary>
	/// Ignores taps that fall outside any cell, and in the tutorial ignores taps the tutorial
	/// rejects. A tap on a targetable building that isn't destroyed sends the units to that
	/// building. Any other tap sends them to the world point.
	/// </summary>
	public void OnTabScreen(Transform trSelect,Vector3 worldPosition){

		if(CellManager.Instance.IsExistCell(worldPosition) == false) {
			return;
		}

		if(GlobalFunction.IsTutorial) {
			ObjectBuilding pObjectBuilding = null;
			if(trSelect != null) {
				pObjectBuilding = trSelect.GetComponent<ObjectBuilding>();
			}
			if(UITutorialManager.ClickBLDG(pObjectBuilding) == false) {
				return;
			}
		}

		OnTouchScreen();

		// 글로벌
		ObjectBuilding pBuilding = null;
		if(trSelect != null) {
			pBuilding = trSelect.GetComponent<ObjectBuilding>();
		}
		// Untargetable or destroyed buildings fall through to a move to the tapped point.
		if(pBuilding != null && pBuilding.IsTargetable() && pBuilding.State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY) {
			
			UnitManager.Instance.MoveAll(trSelect);

			RecordMoveTarget record = new RecordMoveTarget(GetTimer.GetFlowTime, trSelect.name);
			// The byte cast keeps only the low 8 bits of the cost; 4 fits unchanged.
			record.cost = (byte)targetMoveCost;
			CommanderManager.instance.recordManager.Add_MoveTarget(record);
			UnitManager.Instance.rMemo.Add_Use((byte)record.cost);
			record.rCost = UnitManager.Instance.rMemo.Get_Remain();

			UnitManager.Instance.ShowGuidEffect(trSelect.position, 1);
		}
		else {
			UnitManager.Instance.MoveAll(worldPosition);
			
			// Point moves are recorded only for PVP and REVENGE, while building moves are recorded
			// in every battle type.
			if(Battletype == BattleType.PVP || Battletype == BattleType.REVENGE) {
				RecordMovePoint record = new RecordMovePoint(GetTimer.GetFlowTime, worldPosition.x, worldPosition.y, worldPosition.z);
				record.cost = (byte)targetMoveCost;
				CommanderManager.instance.recordManager.Add_MovePoint(record);
				UnitManager.Instance.rMemo.Add_Use((byte)record.cost);
				record.rCost = UnitManager.Instance.rMemo.Get_Remain();
			}

			UnitManager.Instance.ShowGuidEffect(worldPosition, 0);
		}

		
		PathNodeManager.Instance.ShowBorderLine(true);


		// 로컬
		switch(Battletype) {
		case BattleType.PVE:
		case BattleType.PVP:
		case BattleType.REVENGE:{
				UIBattlePVEP_Manager.instance.SetPlusMP(-(int)targetMoveCost);
			}
			break;
		case BattleType.CLAN:{
				UIBattleClan_Manager.instance.SetPlusMP(-(int)targetMoveCost);

				// CLAN also refreshes the minion module's move cost; the as-cast gives null if the
				// stored module isn't a BattleModule_Minion.
				BattleModule_Minion minion = UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
				if(minion != null){
					minion.Set_MoveSquadCost();
				}
			}
			break;
		case BattleType.RECORD:{
				UIBattleRecordPlay2_Manager.instance.SetPlusMP(-(int)targetMoveCost);
			}
			break;
		case BattleType.DAILY:{
				UIBattleDaily_Manager.instance.SetPlusMP(-(int)targetMoveCost);
			}
			break;
		}


		movingCount++;

		Set_Cost((int)targetMoveCost);

		// Scales the button up to 1.03 over 0.2 s, then eases it back to 1 over another 0.2 s.
		LeanTween.scale(toggleTargeting.gameObject, VVector3.GetVec3(1.03f, 1.03f, 1.03f), 0.2f).setEase(LeanTweenType.linear).setOnComplete(()=> {
			LeanTween.scale(toggleTargeting.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
		});
	}

	/// <summary>
	/// Example: with summon energy 3 and a cost of 4, the toggle is disabled and the label turns
	/// red; with energy 4 it is enabled again.
	/// </summary>
	public void SetEnableTargetMoveButton() {
		if(toggleTargeting == null) {
			return;
		}

		bool enabled = GetSummon.summonCurEnergy >= targetMoveCost;
		toggleTargeting.enabled = enabled;
		costLabel.color = enabled ? CColor.GetColor("63D6EE") : CColor.GetColor("FF0000");
	}

	/// <summary>
	/// When the tutorial accepts the click, the battle manager is switched to MOVEALL_STANDBY. The
	/// border line is then shown or hidden to match the toggle's state.
	/// </summary>
	void onClicked_TouchMove() {
		
		if(UITutorialManager.ClickUIButton() == false) {//튜토리얼에서 뷰가 아닐 때 기능
			return;
		}


		switch(Battletype) {
		case BattleType.PVE:
		case BattleType.PVP:
		case BattleType.REVENGE:
			UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.MOVEALL_STANDBY;
			break;
		case BattleType.CLAN:
			UIBattleClan_Manager.instance.PlayingState = PlayingStateList.MOVEALL_STANDBY;
			break;
		case BattleType.RECORD:
			UIBattleRecordPlay2_Manager.instance.PlayingState = PlayingStateList.MOVEALL_STANDBY;
			// RECORD returns here, so the border line keeps its current visibility.
			return;
		case BattleType.DAILY:
			UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.MOVEALL_STANDBY;
			break;
		default:
			break;
		}


		if(!toggleTargeting.value){
			PathNodeManager.Instance.ShowBorderLine(false);
		}
		else {
			PathNodeManager.Instance.ShowBorderLine(true);
		}
	}
	
	public void Set_Cost(int cost) {
		costLabel.text = GlobalFunction.valueToString(cost);
	}

	/// <summary>
	/// Snaps the panel back to its hidden offset with a zero-length tween, and nulls the widget
	/// references so the next Initalize looks them up again.
	/// </summary>
	public void OnRelease(){
		LeanTweenX(movement,0,LeanTweenType.easeInOutExpo);

		toggleTargeting = null;

		movingCount = 0;

		toggleTargeting = null;
		costLabel = null;
	}
}

/*
 * Tracks and displays the summon energy pool. Initalize sets both current and maximum energy from
 * user data, or from the record header in RECORD battles. Minus_SummonGage and Plus_SummonGage
 * change the current value and update the label, the two progress bars and a floating number. Both
 * then ask the minion and move modules to re-evaluate which of their buttons are enabled. Open and
 * Closed slide the panel along Y.
 */
using UnityEngine;
using JalroRio;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleModule_Summon : BattleModule_Base, IBattle_Module {

	public Transform getFinishPoint {
		get { 
			return IconSummon;
		}
	}

	UnityEngine.Animation WaterIconAnimation = null;
	
	public	ObscuredInt	  summonCurEnergy;
	ObscuredInt			  summonMaxEnergy;
	
	private	UILabel		  summonEnergyLabel			= null;
	private UIProgressBar summonEnergyGauge			= null;
	private UIProgressBar summonBackgroundGauge		= null;
	
	HUDText				  HudText					= null;
	
	UISprite			  background_add			= null;

	private	Transform	  IconSummon				= null;

	Transform[] manaFinishPoint;

	/// <summary>
	/// Y offset the panel sits at while hidden; Open tweens it to 0.
	/// </summary>
	float movement = -300;
	

	/// <summary>
	/// 프리팹 로드
	/// </summary>
	public static BattleModule_Summon LoadPrefab(Transform parent) {
		if(parent == null) {
			return null;
		}
		BattleModule_Summon module = null;
		for(int i = 0; i < parent.childCount; i++) {
			Transform tr = parent.GetChild(i);
			module = (BattleModule_Summon)tr.GetComponent<BattleModule_Summon>();

			if(module != null) {
				return module;
			}
		}


		if(module != null) {
			return module;
		}


		GameObject obj = (GameObject)ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleSummonGroup");
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;



		module = (BattleModule_Summon)obj.GetComponent("BattleModule_Summon");

		return module;
	}
	
	void OnEnable(){
		SetPosY(movement);
	}
	
	public void Initalize(BattleType btype){

		Battletype = btype;

		if(summonEnergyLabel == null) {
			summonEnergyLabel = Trans.FindChild("EnergyLabel").GetComponent<UILabel>();
		}
		
		if(summonEnergyGauge == null) {
			summonEnergyGauge = Trans.FindChild("GaugeEnergy").GetComponent<UIProgressBar>();
		}

		background_add	= summonEnergyGauge.transform.FindChild("Background_Add").GetComponent<UISprite>();
		background_add.gameObject.SetActive(false);
		
		if(HudText == null) {
			HudText = Trans.FindChild("Panel 0: HUD/HudText").GetComponent<HUDText>();
		}



		HudText.transform.localPosition = VVector3.GetVec3(-100,40,0);

		if(summonBackgroundGauge == null) {
			summonBackgroundGauge = Trans.FindChild("GaugeEnergy Yellow").GetComponent<UIProgressBar>();
		}
		
		// Unlisted battle types keep whatever energy values the fields already hold.
		switch(btype) {
		case BattleType.PVE:
		case BattleType.PVP:
		case BattleType.CLAN:
		case BattleType.REVENGE:
		case BattleType.DAILY:
		case BattleType.NONE:
			summonCurEnergy = summonMaxEnergy = (ObscuredInt)GlobalBase<UserDataManager>.Instance.users.Unit_Recall_CNT;
			break;
		case BattleType.RECORD:
			summonCurEnergy = summonMaxEnergy = (ObscuredInt)CommanderManager.instance.recordManager.recordGroup.Header.Offensive.summonEnergy;
			break;
		}

		

		// Example: 1234 of 1500 is shown as "1,234/1,500".
		summonEnergyLabel.text			= string.Format("{0:#,##0}/{1:#,##0}", summonCurEnergy, summonMaxEnergy);
		summonEnergyGauge.value			= (int)summonCurEnergy /(float)(int)summonMaxEnergy;
		summonBackgroundGauge.value		= summonEnergyGauge.value;


		// ==================================
		// 소환 완료 이펙트 모션
		// ==================================
		if(manaFinishPoint == null) {
			IconSummon = Trans.FindChild("IconSummon").transform;
		}

		if(WaterIconAnimation == null) {
			WaterIconAnimation = IconSummon.GetComponent<UnityEngine.Animation>();
		}
	}
	
	/// <summary>
	/// Returns true when current energy is at least useEnergy, e.g. 5 against a cost of 5.
	/// </summary>
	public	bool  CheckEnergy(int useEnergy) {
		if(summonCurEnergy < useEnergy) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Any exception is caught and written to the console instead of being thrown to the caller.
	/// </summary>
	public	void  Minus_SummonGage(int cost) {
		try {
			// Cancels any running fill tween so it can't overwrite the lowered value set next.
			LeanTween.cancel(summonEnergyGauge.gameObject);
			// Energy never drops below 0: 3 - 5 leaves 0, although the floating text still shows
			// -5.
			summonCurEnergy				= Mathf.Max(0, summonCurEnergy - cost);
			summonEnergyLabel.text		= string.Format("{0:#,##0}/{1:#,##0}", summonCurEnergy, summonMaxEnergy);
			summonEnergyGauge.value		= (int)summonCurEnergy / (float)(int)summonMaxEnergy;
			summonBackgroundGauge.value = summonEnergyGauge.value;
			
			HudText.Add((-cost), Color.red, 0, 3);
			GetMinion.SetEnableSummonMinionButtons();
			GetMinion.SetEnableSummonMoveButton();
			GetMoveUnit.SetEnableTargetMoveButton();

		}
		catch(System.Exception e) {
			System.Console.WriteLine(e);
		}
	}
	
	/// <summary>
	/// The yellow background bar jumps straight to the new ratio while the main bar animates up to
	/// it, with Background_Add shown until the animation completes.
	/// </summary>
	void PlusSummonGage(float oldvalue) {
		try {
			summonBackgroundGauge.value = (int)summonCurEnergy / (float)(int)summonMaxEnergy;
			background_add.gameObject.SetActive(true);
			LeanTween.cancel(summonEnergyGauge.gameObject);
			// The 0.12 s tween ignores timeScale, so the play-speed setting doesn't change how
			// long it takes.
			LeanTween.value(summonEnergyGauge.gameObject, oldvalue, (int)summonCurEnergy /(float)(int)summonMaxEnergy, 0.12f).setIgnoreTimeScale(true).setOnUpdate(
			   (float manavalue) => {

					// Guards against OnRelease nulling the gauge while the tween is still running.
					if(summonEnergyGauge != null)
						summonEnergyGauge.value = manavalue;

			   }).setOnComplete(() => {
					background_add.gameObject.SetActive(false);
			   });

		}
		catch(System.Exception e) {
			System.Console.WriteLine(e);
		}
		
	}
	
	public	void  Plus_SummonGage(int value) {
		if(WaterIconAnimation != null) {
			WaterIconAnimation.Play();
		}
			
		float oldvalue				= summonEnergyGauge.value;

		summonCurEnergy				= summonCurEnergy + value;
		// Clamped to the maximum: with max 10, current 8 and +5, the result is 10, but the HUD
		// text below still shows +5.
		summonCurEnergy				= Mathf.Clamp(summonCurEnergy, 0, summonMaxEnergy);
		summonEnergyLabel.text		= string.Format("{0:#,##0}/{1:#,##0}", summonCurEnergy, summonMaxEnergy);

		HudText.Add(value, Color.green, 0, 0);
		PlusSummonGage(oldvalue);
		GetMinion.SetEnableSummonMinionButtons();
		GetMinion.SetEnableSummonMoveButton();
		GetMoveUnit.SetEnableTargetMoveButton();

		UITutorialManager.SummonValue(summonCurEnergy);
	}
	
	public void Open(){
		LeanTweenY(0,0.5f,LeanTweenType.easeInQuad);
	}	
	public void Closed(){
		LeanTweenY(movement,0.5f,LeanTweenType.easeInQuad);
	}	
	public void OnUpdate(){

	}
	public void OnTabScreen(Transform trSelect,Vector3 worldPosition){}

	/// <summary>
	/// Snaps the panel back to its hidden offset and drops the cached widgets. Initalize must run
	/// again before the gauge methods are used.
	/// </summary>
	public void OnRelease(){
		LeanTweenY(movement,0,LeanTweenType.easeInQuad);

		
		summonEnergyLabel					= null;
		summonEnergyGauge					= null;
		WaterIconAnimation					= null;
		summonBackgroundGauge				= null;
		HudText								= null;
	}

	public void Reset() {
	}
}

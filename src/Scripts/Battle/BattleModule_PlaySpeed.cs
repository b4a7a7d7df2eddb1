/*
 * Cycles the global game speed through 1.0x, 1.5x and 2.0x with a single button. Init finds the
 * button and label once, guarded by isInit. Reset runs Init and sets normal speed, and
 * OnClickSpeed steps to the next speed. OnRelease clears the cached widgets and the isInit flag so
 * the next Reset finds them again.
 */
using System;
using UnityEngine;
using JalroRio;

public class BattleModule_PlaySpeed : BattleModule_Base, IBattle_Module {
	/// <summary>
	/// The values are tenths of Time.timeScale: 10 is 1.0, 15 is 1.5 and 20 is 2.0. Base repeats 10
	/// and MAX aliases Double.
	/// </summary>
	private	enum SPEED_TYPE {
		Normal			= 10,
		Half_Again		= 15,
		Double			= 20,
		Base			= 10,
		MAX				= Double
	}

	public float movement;
	
	private UIButton	m_btnSpeed;
	private UILabel		m_lblSpeed;
	private bool		isInit;
	private SPEED_TYPE	m_speed;

	public BattleModule_PlaySpeed()
		: base() {
	}

	public  static BattleModule_PlaySpeed LoadPrefab(Transform parent) {
		if(parent == null) {
			return null;
		}


		BattleModule_PlaySpeed module = null;
		for(int i = 0; i < parent.childCount; i++) {
			Transform tr = parent.GetChild(i);
			module = (BattleModule_PlaySpeed)tr.GetComponent<BattleModule_PlaySpeed>();

			if(module != null) {
				return module;
			}
		}


		if(module != null) {
			return module;
		}


		GameObject obj		= (GameObject)ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattlePlaySpeed");
		obj.transform.parent		= parent;
		obj.transform.localPosition	= Vector3.zero;
		obj.transform.localRotation	= Quaternion.identity;
		obj.transform.localScale	= Vector3.one;

		module						= (BattleModule_PlaySpeed)obj.GetComponent("BattleModule_PlaySpeed");


		return module;
	}
	
	private void Init() {
		if(isInit.Equals(false)) {
			isInit				= true;
			
			m_btnSpeed				= UITool.FindComponent<UIButton    >(this, "Anim/btnPlaySpeed");
			m_lblSpeed				= UITool.FindComponent<UILabel     >(m_btnSpeed, "lblSpeed"  );
			
			EventDelegate.Set(m_btnSpeed.onClick, new EventDelegate(OnClickSpeed));
		}
	}

	public	void Initalize(BattleType btype){
		Reset();
	}

	void OnEnable(){
		SetPosX(movement);
	}

	public void Open(){
		LeanTweenX(0,0.5f,LeanTweenType.easeInOutExpo);
	}
	public void Reset(){
		Init();

		ChangeSpeed(SPEED_TYPE.Normal);
	}
	public void Closed(){
		LeanTweenX(movement,0.5f,LeanTweenType.easeInOutExpo);
	}
	public void OnUpdate(){}
	public void OnTabScreen(Transform trSelect,Vector3 worldPosition){}

	public void OnRelease(){
		LeanTweenX(movement,0,LeanTweenType.easeInOutExpo);

		m_btnSpeed				= null;
		m_lblSpeed				= null;
		isInit				= false;

	}
	
	/// <summary>
	/// 속도별로 뭔가다름
	/// </summary>
	private void ChangeSpeed(SPEED_TYPE speed_type) {
		m_speed			= speed_type;

		int iValue		= (int)m_speed;
		// Example: Half_Again gives 15 / 10f = 1.5.
		float Value		= iValue / 10f;

		m_lblSpeed.text	= string.Format(GlobalFunction.GetString(10000089), Value);
		// Time.timeScale is global, so this changes the speed of everything that uses scaled time,
		// not just the battle.
		Time.timeScale	= Value;
	}

	/// <summary>
	/// Walks the enum values in ascending order and picks the first value after the current one
	/// that differs from it. Names that share the current value also match m_speed, so they are
	/// skipped. From Normal it goes to Half_Again, from Half_Again to Double, and Double wraps to
	/// Normal.
	/// </summary>
	private void OnClickSpeed() {
        if (m_speed == SPEED_TYPE.Double) {
			ChangeSpeed(SPEED_TYPE.Normal);
		} else {
			bool isNext		= false;
			foreach(SPEED_TYPE type in Enum.GetValues(typeof(SPEED_TYPE))) {
				if(m_speed == type) {
					isNext	= true;
				} else if(isNext == true) {
					ChangeSpeed(type);
					break;
				}
			}
		}
	}
}

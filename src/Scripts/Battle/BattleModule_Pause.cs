/*
 * Battle module with no UI or behaviour beyond storing the battle type. LoadPrefab reuses an
 * existing child module or creates an empty "Pause" object that holds it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public	class BattleModule_Pause : BattleModule_Base, IBattle_Module {

	public BattleModule_Pause(){
	}


	public static BattleModule_Pause LoadPrefab(Transform parent) {
		if(parent == null) {
			return null;
		}
		
		
		BattleModule_Pause module = null;
		for(int i = 0; i < parent.childCount; i++) {
			Transform tr = parent.GetChild(i);
			module = (BattleModule_Pause)tr.GetComponent<BattleModule_Pause>();

			if(module != null) {
				return module;
			}
		}


		if(module != null) {
			return module;
		}


		GameObject goField		= new GameObject("Pause");
		goField.transform.parent		= parent;
		goField.transform.localPosition	= Vector3.zero;
		goField.transform.localRotation	= Quaternion.identity;
		goField.transform.localScale	= Vector3.one;

		module = goField.AddComponent<BattleModule_Pause>();
		return module;
	}


	public void Initalize(BattleType btype){
		Battletype = btype;
	}

	public void Open(){
	}
	public void Reset(){
	}
	public void Closed(){
	}
	public void OnUpdate(){}
	public void OnTabScreen(Transform trSelect, Vector3 worldPosition){}
	public void OnRelease() {
		// Destroy(this) removes only this component; the "Pause" GameObject stays under its
		// parent.
		Destroy(this);
	}
}

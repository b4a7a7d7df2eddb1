/*
 * Slides a skill-cancel button in and out along Y. Pressing it returns the battle manager for the
 * current type to PLAYING. In PVP and REVENGE it also records the cancel for one side. Closing the
 * panel also resets the touch skill.
 */
using UnityEngine;
using JalroRio;

public class BattleModule_SkillCancel : BattleModule_Base, IBattle_Module {

	public float movement;
	
	private UIButton cancelButton						= null;

	
	public static BattleModule_SkillCancel LoadPrefab(Transform parent){
		if(parent == null){ return null; }
		
		
		BattleModule_SkillCancel mModule = null;
		for(int i=0;i<parent.childCount;i++){
			Transform tr = parent.GetChild(i);
			
			mModule = (BattleModule_SkillCancel)tr.GetComponent<BattleModule_SkillCancel>();
			if(mModule != null){ return mModule; }
		}
		
		
		if(mModule != null){ return mModule; }
		
		
		GameObject obj = (GameObject)ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleSkillCancel");
		obj.transform.parent           = parent;
		obj.transform.localPosition    = Vector3.zero;
		obj.transform.localRotation    = Quaternion.identity;
		obj.transform.localScale       = Vector3.one;
		
		mModule = (BattleModule_SkillCancel)obj.GetComponent("BattleModule_SkillCancel");

		return mModule;
	}
	
	void OnEnable(){
		SetPosY(movement);
	}
	
	/// <summary>
	/// The button is looked up and wired only while cancelButton is null, which OnRelease restores
	/// so a later Initalize rewires it.
	/// </summary>
	public void Initalize(BattleType btype){ 
		Battletype = btype;

		if(cancelButton == null) {
			cancelButton = Trans.FindChild("BtnSkillCancel").GetComponent<UIButton>();
			cancelButton.onClick.Clear();
			cancelButton.onClick.Add(new EventDelegate(onClicked_Cancel));
		}
	}
	public void Open(){
		LeanTweenY(0,0.5f,LeanTweenType.easeInQuad);
	}
	public void Reset(){
		Closed();
	}
	/// <summary>
	/// Reset calls this too, so resetting the module also clears the started touch skill.
	/// </summary>
	public void Closed(){
		LeanTweenY(movement,0.5f,LeanTweenType.easeInQuad);
		
		// 터치 스킬 리셋
		TouchProcessor.Instance.SetStartSkill(false);
	}
	public void OnUpdate(){

	}
	public void OnTabScreen(Transform trSelect,Vector3 worldPosition){}
	
	
	/// <summary>
	/// RECORD and any other unlisted type fall to default and leave the playing state unchanged.
	/// </summary>
	public void onClicked_Cancel(){
		switch(Battletype) {
		case BattleType.PVE:
		case BattleType.PVP:
		case BattleType.REVENGE:
			UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.PLAYING;


			if(Battletype == BattleType.PVP || Battletype == BattleType.REVENGE) {
				// The side comes from the object's name: a "0" is checked first, then a "1". A
				// name with neither keeps -1, which the byte cast turns into 255.
				int side = -1;
				if(transform.name.Contains("0")) {
					side = 0;
				}
				else if(transform.name.Contains("1")) {
					side = 1;
				}
				CommanderManager.instance.recordManager.Add_SkillCancel(new RecordDragSkillCancel(GetTimer.GetFlowTime, (byte)side));
			}
			break;
		case BattleType.CLAN:
			UIBattleClan_Manager.instance.PlayingState = PlayingStateList.PLAYING;
			break;
		case BattleType.DAILY:
			UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.PLAYING;
			break;
		default:
			break;
		}
	}
	
	public void OnRelease(){
		LeanTweenY(movement,0,LeanTweenType.easeInQuad);

		cancelButton = null;
	}
}

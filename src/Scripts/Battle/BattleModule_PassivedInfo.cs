/*
 * Shows the selected avatar's two passive skills through a PassiveBuffLabel on the same object,
 * adding the component if it is missing. Initalize loads the skill data, Reset and OnEnable jump
 * the panel to fixed Y positions, and OnRelease releases the label.
 */
using UnityEngine;
using JalroRio;

public class BattleModule_PassivedInfo : BattleModule_Base,IBattle_Module {
	
	PassiveBuffLabel passivedBuff = null;


	void OnEnable(){
		LeanTween.moveLocalY(this.gameObject,-800,0).setEase(LeanTweenType.easeInOutExpo);
	}
	
	public void Initalize(BattleType btype){
		Battletype = btype;

		if(passivedBuff == null) {
			passivedBuff = transform.GetComponent<PassiveBuffLabel>();
			if(passivedBuff == null) {
				passivedBuff = transform.gameObject.AddComponent<PassiveBuffLabel>();
			}
		}

		UserDataManager.Users_Avatar data = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
		TableUnit.Data tableUnitData = TableManager.Instance.Get<TableUnit>().GetData(data.Unit_IDX);

		TableUnitSkill.Data[] passive = new TableUnitSkill.Data[2];
		// Reads skill slots 3 and 4 of the avatar's unit, so skill_idx needs at least five
		// entries.
		passive[0] = TableManager.Instance.Get<TableUnitSkill>().GetData(tableUnitData.skill_idx[3]);
		passive[1] = TableManager.Instance.Get<TableUnitSkill>().GetData(tableUnitData.skill_idx[4]);



		passivedBuff.Add_Buff(ref passive, null);
	}
	public void Open(){}
	public void Reset(){
		LeanTween.moveLocalY(this.gameObject,-500,0).setEase(LeanTweenType.easeInOutExpo);
	}
	public void Closed(){}
	public void OnUpdate(){}
	public void OnTabScreen(Transform trSelect,Vector3 worldPosition){}
	public void OnRelease(){
		if(passivedBuff != null) {
			passivedBuff.OnRelease();
		}
	}
}

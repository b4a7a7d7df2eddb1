/*
 * Keeps the registered DefenceControllers and drives them: setting state broadcasts it to every
 * controller, and LateUpdate calls UpdateController on each one every frame unless the state is
 * NONE or BATTLE_END. The passive skill methods turn the user's equipped skills into skill
 * condition data and hand it to every controller on the "Defensive" layer. Reset sets NONE,
 * releases each controller and empties the list, so controllers must be added again afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using Ot;
using System;

public class DefenceManager : GlobalBase<DefenceManager>
{
	/// <summary>
	/// Filled only by AddController, with no duplicates; emptied by Reset.
	/// </summary>
	private System.Collections.Generic.List<DefenceController> listController = new System.Collections.Generic.List<DefenceController>();
	
	private DEFENCE_STATE _state;
	
	public DEFENCE_STATE state
	{
		get
		{
			return _state;
		}
		set
		{
			// Setting the same state twice does not re-broadcast it, so a controller added after
			// the last change keeps its own state until the next one.
			if(_state == value) return;
			
			_state = value;
			SetControllerState();
		}
	}
	
	
	void LateUpdate()
	{
		// Running in LateUpdate means controllers update after the Update calls of the frame.
		if(state == DEFENCE_STATE.NONE || state == DEFENCE_STATE.BATTLE_END) return;
		
		for(int i=0;i<listController.Count;++i)
			listController[i].UpdateController();
	}
	
	void SetControllerState()
	{
		for(int i=0;i<listController.Count;++i)
			listController[i].state = state;
	}
	
	public void AddController(DefenceController defenceController)
	{
		if(!listController.Contains(defenceController))
			listController.Add(defenceController);
	}

	public List<SkillConditionBase.ConditionData> Add_AllDefencePassiveSkill_MainLobby()
	{
		// Passive들을 모두 제거하고..
		Remove_AllDefencePassiveSkill();

		// skillType이 3이 스킬만 추가한다.

		// 우선 초기화된 ObjectBuilding 을 찾어온면...
		ObjectBuilding objectBuilding = ObjectManager.Instance.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
		if(objectBuilding != null)
		{
			// The army building's saved data is read as a unit index; only a positive index goes
			// on.
			int unitIdx = UserDataManager.Instance.users_bldgs[objectBuilding.UsersBldgIdx].Save_Data;
			if(unitIdx > 0)
			{
				// 여기서 passiveSkilldata를 만들어 주고.. Add_AllDefencePassiveSkill에 전송
				TableUnitSkill tableUnitSkillAvatar = TableManager.Instance.Get<TableUnitSkill>();
				TableConditionList tableConditionList = TableManager.Instance.Get<TableConditionList>();

				List<SkillConditionBase.ConditionData> passiveConditionDatas = new List<SkillConditionBase.ConditionData>();
				List<TableUnitSkill.Data> usersDatas = tableUnitSkillAvatar.GetDataByUnitIdx(unitIdx);
				// 캐릭터 텔이 읽어온 데이타에서 지금 착용한,, idx를 이용해서 condition 테이블을 찾어오고.. 방어타워에 사용하기 위한 데이타를 만들어 준다.
				for(int i=0;i<usersDatas.Count;++i)
				{
					int equipIdx = usersDatas[i].idx;
					// Only skills of skill_type 3 that the user holds for this unit are used; each
					// one takes its first buff index at the user's skill level.
					if(usersDatas[i].skill_type == 3 && UserDataManager.Instance.users_avatar_skills[unitIdx].ContainsKey(equipIdx))
					{
						int skill_level = UserDataManager.Instance.users_avatar_skills[unitIdx][equipIdx].Skill_Level;
						SkillConditionBase.ConditionData conditionData = tableConditionList.GetSkillConditionData(usersDatas[i].unit_skill_buff_idx[0], skill_level);
						if(conditionData != null)
						{
							passiveConditionDatas.Add(conditionData);
						}
					}
				}
				
				Add_AllDefencePassiveSkill(passiveConditionDatas);
				
				return passiveConditionDatas;				
			}
		}
		return null;
	}
	
	public List<SkillConditionBase.ConditionData> Add_AllDefencePassiveSkill(List<SkillConditionBase.ConditionData> passiveDatas)
	{
		// Null or empty input changes nothing and returns null.
		if(passiveDatas == null || passiveDatas.Count <= 0) return null;
		
		Add_AllPassiveSkill(LayerMask.NameToLayer("Defensive"), passiveDatas);
		
		return passiveDatas;
	}
	
	public void Add_AllPassiveSkill(int layer, List<SkillConditionBase.ConditionData> passiveDatas)
    {
        for (int i = 0; i < passiveDatas.Count; ++i)
        {
            // Only data targeting ALL or BLDG reaches the controllers; each matching item goes to
            // every controller whose GameObject is on the given layer.
            if (passiveDatas[i].targetType == Global.SKillCondition_TargetType.ALL || passiveDatas[i].targetType == Global.SKillCondition_TargetType.BLDG)
            {
				if(listController != null)
				{
					for(int j=0; j<listController.Count; ++j)
					{
						if(listController[j] != null && listController[j].gameObject.layer == layer)
						{
							if(passiveDatas[i] != null)
							{
								listController[j].SkillConditionGroup.Add_PassivedSkill(passiveDatas[i]);
							}
			            }
			        }
			    }
            }
        }
    }

	public void Remove_AllDefencePassiveSkill()
	{
		Remove_AllPassiveSkill(LayerMask.NameToLayer("Defensive"));
	}
	
	public void Remove_AllPassiveSkill(int layer)
	{
		for(int j=0;j<listController.Count;++j)
		{
			if(listController[j].gameObject.layer == layer)
			{
				listController[j].SkillConditionGroup.Remove_AllSkilltCondition();
			}
		}
	}

	public void DieUnit(Transform trUnit)
	{
		if (trUnit == null) return;
		
		// GetComponent looks on the transform itself, not its parents; without the interface
		// nothing is forwarded.
		IUnitTargetInfomation IUnitTargetInfo = trUnit.GetComponent<IUnitTargetInfomation>();
		if (IUnitTargetInfo == null) return;
		
		for(int i=0;i<listController.Count;++i)
		{
			listController[i].DieUnit(IUnitTargetInfo);
		}
	}
	
	public void Reset()
	{
		// Setting NONE broadcasts to the controllers before they are released, unless the state
		// was already NONE.
		state = DEFENCE_STATE.NONE;
		
		for(int i=0;i<listController.Count;++i)
		{
			listController[i].Release();
		}
		
		listController.Clear();
	}
}

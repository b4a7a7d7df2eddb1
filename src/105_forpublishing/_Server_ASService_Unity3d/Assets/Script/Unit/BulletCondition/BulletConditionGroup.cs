/*
 * Manages one unit's bullet conditions in a type-keyed dictionary owned by the shared
 * IConditionInfomation, so at most one condition of each type exists. Condition components
 * register themselves through Add_BulletCondition and are ticked by BulletCondition_Update. They
 * leave through Remove_BulletCondition, which calls their OnRelease. After each add or remove,
 * IsAction is recomputed so that it is false while FREEZING or STUN is present.
 */
using UnityEngine;
using System.Collections.Generic;



public class BulletConditionGroup {

	IConditionInfomation _conditionInfo;

	/// <summary>
	/// Counter stamped into each newly added condition's Number, recording insertion order; it is
	/// never reset.
	/// </summary>
	uint _number;

	public BulletConditionGroup(IConditionInfomation conditionInfo)
	{
		_conditionInfo = conditionInfo;
	}

	public void BulletCondition_Update(){
		if (_conditionInfo.DicBulletCondition != null) {
						// An OnUpdate that expires removes its own entry during this loop. The
						// exception that raises, like any other, is swallowed and ends the pass,
						// so the remaining conditions wait for the next call.
						try {
								foreach (KeyValuePair<Global.BulletCondition_Type, BulletConditionBase> _item in _conditionInfo.DicBulletCondition) {
										_item.Value.OnUpdate ();
								}
						} catch {
						}								
		}

	}
	public BulletConditionBase Get_BulletCondition(Global.BulletCondition_Type type)
	{
		if (_conditionInfo.DicBulletCondition == null || !_conditionInfo.DicBulletCondition.ContainsKey (type)) {
						return null;
				}
		return _conditionInfo.DicBulletCondition [type];
	}
	
	public T Get_BulletCondition<T>(Global.BulletCondition_Type type) where T : BulletConditionBase
	{
		if (_conditionInfo.DicBulletCondition == null || !_conditionInfo.DicBulletCondition.ContainsKey (type)) {
			return null;
		}
		return (T)_conditionInfo.DicBulletCondition [type];
	}



	public void Add_BulletCondition(BulletConditionBase bulletcondition){
		if (_conditionInfo.DicBulletCondition == null) {
			_conditionInfo.DicBulletCondition = new Dictionary<Global.BulletCondition_Type, BulletConditionBase>(new FastEnumIntEqualityComparer<Global.BulletCondition_Type>());
		}
		// Freezing clears every other condition type. Keys are collected first because the
		// dictionary cannot be changed while it is being enumerated, and OnRelease runs before
		// removal so stat changes are undone.
		if (bulletcondition._ConditionData.conditionType == Global.BulletCondition_Type.FREEZING &&
			_conditionInfo.DicBulletCondition!= null){
			List<Global.BulletCondition_Type> list = new List<Global.BulletCondition_Type>();
			foreach(KeyValuePair<Global.BulletCondition_Type , BulletConditionBase> _item in _conditionInfo.DicBulletCondition) {
				if(_item.Value._ConditionData.conditionType==Global.BulletCondition_Type.FREEZING){
				}else{
					list.Add(_item.Key);			
				}
			}
			for(int i=0;i<list.Count;i++){
				_conditionInfo.DicBulletCondition[list[i]].OnRelease();
				_conditionInfo.DicBulletCondition.Remove(list[i]);
			}

		}
		// A second condition of a type already present is not stored; refreshing is left to each
		// Approch.
		if (!_conditionInfo.DicBulletCondition.ContainsKey (bulletcondition._ConditionData.conditionType)) {
						bulletcondition._ConditionData.Number = _number++;
						_conditionInfo.DicBulletCondition.Add (bulletcondition._ConditionData.conditionType, bulletcondition);
				} 
		_conditionInfo.IsAction = !(_conditionInfo.DicBulletCondition.ContainsKey (Global.BulletCondition_Type.FREEZING) ||
		                            _conditionInfo.DicBulletCondition.ContainsKey (Global.BulletCondition_Type.STUN));
	}

	public void Remove_BulletCondition(Global.BulletCondition_Type _type ){
		if (_conditionInfo.DicBulletCondition.ContainsKey (_type)) {
			_conditionInfo.DicBulletCondition[_type].OnRelease();
			_conditionInfo.DicBulletCondition.Remove (_type);
		}
		_conditionInfo.IsAction = !(_conditionInfo.DicBulletCondition.ContainsKey (Global.BulletCondition_Type.FREEZING) ||
		                            _conditionInfo.DicBulletCondition.ContainsKey (Global.BulletCondition_Type.STUN));
	}

	public void Remove_AllBulletCondition(){
		if (_conditionInfo.DicBulletCondition != null) {
						foreach (KeyValuePair<Global.BulletCondition_Type,BulletConditionBase> item in _conditionInfo.DicBulletCondition) {
								item.Value.OnRelease();
						}
						_conditionInfo.DicBulletCondition.Clear ();
						// Set to null so the next Add_BulletCondition builds a fresh dictionary.
						_conditionInfo.DicBulletCondition = null;
				}
	}

	public void Destroy_AllSkillCondition(){
		if (_conditionInfo.DicSkillCondition != null) {
						foreach (KeyValuePair<Global.SkillCondition_BuffType,SkillConditionBase> item in _conditionInfo.DicSkillCondition) {
								item.Value.OnDestory();
						}
						_conditionInfo.DicSkillCondition.Clear ();
						_conditionInfo.DicSkillCondition = null;
				}
	}


	

}

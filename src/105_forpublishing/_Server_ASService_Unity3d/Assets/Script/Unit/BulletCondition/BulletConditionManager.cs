/*
 * Scene-wide singleton that routes incoming ConditionData to the matching condition behaviour. The
 * instance is found in the scene or created on first access. Awake builds one prototype per
 * condition type. Add_BulletCondition looks the prototype up by conditionType, filters by target
 * type and calls its Approch, which attaches or refreshes a component on the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletConditionManager : MonoBehaviour
{
	#region SINGLETON PATTERN
	static BulletConditionManager s_Instance = null;

	public static BulletConditionManager instance
	{
		get{
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(BulletConditionManager)) as BulletConditionManager;
			}
			if (s_Instance == null) {
				GameObject go = new GameObject("BulletConditionManager");
				s_Instance = go.AddComponent(typeof(BulletConditionManager)) as BulletConditionManager;
			}
						
			return s_Instance;
		}
	}
	#endregion

	/// <summary>
	/// Prototypes serve only to dispatch Approch; the shown Approch methods read and write
	/// components found on the target, not the prototype's own fields.
	/// </summary>
	private Dictionary<Global.BulletCondition_Type , BulletConditionBase> dicConditionBases;

	void Awake()
	{
		dicConditionBases = new Dictionary<Global.BulletCondition_Type, BulletConditionBase>(new FastEnumIntEqualityComparer<Global.BulletCondition_Type>());
		dicConditionBases.Add(Global.BulletCondition_Type.SLOW,new BulletCondition_Slow());
		dicConditionBases.Add(Global.BulletCondition_Type.STUN,new BulletCondition_Stun());
		dicConditionBases.Add(Global.BulletCondition_Type.FIRE_DOT,new BulletCondition_FireDot());
		dicConditionBases.Add(Global.BulletCondition_Type.FIRE_DOT_PCT,new BulletCondition_FireDotPct());
		dicConditionBases.Add(Global.BulletCondition_Type.POISON_DOT,new BulletCondition_PoisonDot());
		dicConditionBases.Add(Global.BulletCondition_Type.POISON_DOT_PCT,new BulletCondition_PoisonDotPct());
		dicConditionBases.Add(Global.BulletCondition_Type.FREEZING,new BulletCondition_Freezing());
		dicConditionBases.Add(Global.BulletCondition_Type.ATTACK,new BulletCondition_Attack());
		dicConditionBases.Add(Global.BulletCondition_Type.ATTACK_SPEED_DOWN_PCT, new BulletCondition_AttackSpeedDownPct());
		dicConditionBases.Add(Global.BulletCondition_Type.CURSE_ATK,new BulletCondition_CurseAttack());
		dicConditionBases.Add(Global.BulletCondition_Type.ATTACK_DOWN,new BulletCondition_AttackDown());
		dicConditionBases.Add(Global.BulletCondition_Type.ATTACK_DOWN_PCT,new BulletCondition_AttackDownPct());
		dicConditionBases.Add(Global.BulletCondition_Type.CORROSION_DOT,new BulletCondition_CorrosionDot());
		dicConditionBases.Add(Global.BulletCondition_Type.CORROSION_DOT_PCT,new BulletCondition_CorrosionDotPct());
		dicConditionBases.Add(Global.BulletCondition_Type.REDUCE_DAMAGE_PCT,new BulletCondition_ReduceDamagePct());
	}

	


	/// <summary>
	/// Targets with HP at or below zero are skipped. A null target still reaches IsApproch. A
	/// conditionType missing from the table throws KeyNotFoundException.
	/// </summary>
	public void Add_BulletCondition(BulletConditionBase.ConditionData data ,IUnitTargetInfomation target){
		if (target != null && target.Get_TargetHP() <= 0) {
			return;
		}
		IsApproch (dicConditionBases [data.conditionType], data, target);
	}



	private void IsApproch(BulletConditionBase _condition, BulletConditionBase.ConditionData _data , IUnitTargetInfomation target) {
		if (_data == null) {
			return;
		}
		// && binds tighter than ||, so this reads: ALL, or UNIT with a Sample_Unit target, or BLDG
		// with an ObjectBuilding target. The result of Approch is ignored.
		if (_data.targetType == Global.BulletCondition_TargetType.ALL ||
		    _data.targetType == Global.BulletCondition_TargetType.UNIT && target as Sample_Unit != null ||
		    _data.targetType == Global.BulletCondition_TargetType.BLDG && target as ObjectBuilding != null)
						_condition.Approch (_data, target);

	}

	void OnDestroy() {
		dicConditionBases.Clear ();
	}

}

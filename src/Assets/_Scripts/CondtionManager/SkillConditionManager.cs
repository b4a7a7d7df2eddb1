/*
 * Applies skill buff conditions to units and buildings through one scene-wide manager. The
 * instance property returns the manager already in the scene, or creates a GameObject that carries
 * one. Awake fills a table that maps each buff type to a handler object. Add_BuffCondition skips
 * targets whose HP is zero or below and picks the handler for the data's condition type. IsApproch
 * then checks the data's target type against the target's class, calls the handler's Approch and
 * starts the matching effect.
 */
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

/// <summary>
/// 유닛 ( 캐릭터 )들 컨디션 관리하는곳
/// </summary>
public class SkillConditionManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton. The instance getter fills it lazily, and nothing in this class resets it.
    /// </summary>
    static SkillConditionManager s_Instance = null;
    public static SkillConditionManager instance
    {
        get
        {
            // Reuses a manager that already exists in the scene before creating a new one.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(SkillConditionManager)) as SkillConditionManager;
            }

            // Nothing was found, so a new GameObject gets the component. Unity runs Awake inside
            // AddComponent on an active object, so the table is built before the getter returns.
            if (s_Instance == null)
            {
                var obj = new GameObject("SkillConditionManager");
                s_Instance = obj.AddComponent(typeof(SkillConditionManager)) as SkillConditionManager;
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Holds one handler per buff type. A handler's Approch attaches or updates the real condition
    /// component on the target, so these entries keep no per-target data except _effectIds.
    /// </summary>
    private Dictionary<Global.SkillCondition_BuffType, SkillConditionBase> dicConditionBases = null;

    void Awake()
    {
        // Add throws on a duplicate key, so each buff type can be registered only once. A buff
        // type that is not registered here makes the dictionary lookup in Add_BuffCondition throw
        // KeyNotFoundException.
        dicConditionBases = new Dictionary<Global.SkillCondition_BuffType, SkillConditionBase>(new FastEnumIntEqualityComparer<Global.SkillCondition_BuffType>());
        dicConditionBases.Add(Global.SkillCondition_BuffType.ATTACK,new SkillCondition_Attack());
        dicConditionBases.Add(Global.SkillCondition_BuffType.ATTACK_PCT,new SkillCondition_AttackPCT());
  
        dicConditionBases.Add(Global.SkillCondition_BuffType.HP,new SkillCondition_HP());
        dicConditionBases.Add(Global.SkillCondition_BuffType.HP_PCT, new SkillCondition_HPPCT());
  
        dicConditionBases.Add(Global.SkillCondition_BuffType.MP, new SkillCondition_MP());
  
        dicConditionBases.Add(Global.SkillCondition_BuffType.ATTACK_SPEED_PCT, new SkillCondition_AttackSpeedPCT());
        dicConditionBases.Add(Global.SkillCondition_BuffType.ATTACK_DISTANCE_PCT, new SkillCondition_AttackDistancePCT());
        dicConditionBases.Add(Global.SkillCondition_BuffType.MOVE_SPEED, new SkillCondition_MoveSpeed());
        dicConditionBases.Add(Global.SkillCondition_BuffType.MOVE_SPEED_PCT, new SkillCondition_MoveSpeedPCT());

        dicConditionBases.Add(Global.SkillCondition_BuffType.MP_COST_DOWN, new SkillCondition_MPCostDown());
        dicConditionBases.Add(Global.SkillCondition_BuffType.MP_COST_DOWN_PCT, new SkillCondition_MPCostDownPCT());
       
        dicConditionBases.Add(Global.SkillCondition_BuffType.CLAN_ATK, new SkillCondition_ClanATK());
        dicConditionBases.Add(Global.SkillCondition_BuffType.CLAN_HP, new SkillCondition_ClanHP());
        dicConditionBases.Add(Global.SkillCondition_BuffType.CLAN_AS, new SkillCondition_ClanAS());
        dicConditionBases.Add(Global.SkillCondition_BuffType.CLAN_MS, new SkillCondition_ClanMS());
    }

    /// <summary>
    /// Entry point for applying a buff. The handler is chosen by data.conditionType.
    /// </summary>
    public void Add_BuffCondition(SkillConditionBase.ConditionData data, IUnitTargetInfomation target)
    {
        // A target with HP of 0 or below gets no buff and no effect.
        if (target.Get_TargetHP() <= 0) return;
        IsApproch(dicConditionBases[data.conditionType], data, target);
    }

    /// <summary>
    /// Applies the buff only when the target's class matches the data's target type. ALL accepts
    /// any target, UNIT accepts only a Sample_Unit and BLDG accepts only an ObjectBuilding. Any
    /// other combination returns without doing anything.
    /// </summary>
    void IsApproch(SkillConditionBase _condition, SkillConditionBase.ConditionData _data, IUnitTargetInfomation target)
    {
        if (_data == null) return;

        if (_data.targetType == Global.SKillCondition_TargetType.ALL)
        {
            _condition.Approch(_data, target);
            // The effect plays whatever Approch returns. Its ids overwrite the ones stored earlier
            // on this shared handler.
            _condition._effectIds = EffectManager.Instance.PlaySkillCondition(target.trs, _data.conditionType);
            return;
        }

        if (_data.targetType == Global.SKillCondition_TargetType.UNIT)
        {
            if (target is Sample_Unit)
            {
                _condition.Approch(_data, target);
                _condition._effectIds = EffectManager.Instance.PlaySkillCondition(target.trs, _data.conditionType);

                return;
            }
        }
        else if (_data.targetType == Global.SKillCondition_TargetType.BLDG)
        {
            if (target is ObjectBuilding)
            {
                _condition.Approch(_data, target);
                _condition._effectIds = EffectManager.Instance.PlaySkillCondition(target.trs, _data.conditionType);

                return;
            }
        }
    }


    /// <summary>
    /// Empties the handler table when the manager is destroyed.
    /// </summary>
    void OnDestroy()
    {
        dicConditionBases.Clear();
    }
}

/*
 * SkillConditionBase is a buff component built from one TableConditionList row. It holds that
 * row's level-scaled values, the target it sits on and the ids of the effects it shows.
 * SkillConditionGroup stores at most one condition per buff type in the owner's DicSkillCondition,
 * numbers them in the order they are added, and calls OnUpdate on each every frame. Removing a
 * condition calls OnRelease or OnDestory, which stop its effects, clear its references and destroy
 * the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 스킬 컨디션 (버프) : 유닛/건물에 붙어서 능력치를 올려주는 컴포넌트의 기본형.
/// Built like BulletConditionBase: the data row of TableConditionList, the target it sits on, its effects.
/// </summary>
public abstract class SkillConditionBase : MonoBehaviour
{
	[Serializable]
	public class ConditionData
	{
		public Global.SkillCondition_BuffType conditionType;
		public Global.BulletCondition_SubType subType;
		public Global.SKillCondition_TargetType targetType;
		public uint Number;
		public int Value;
		public int Value_Increase;

		public float Value_Pct;
		public float Value_Pct_Increase;

		public float EndTime;
		public float EndTime_Increase;

		public float TICK;

		public int Lv;

		private int _calcedValue;
		private float _calcedValuePct;

		/// <summary>
		/// Enum.Parse throws when a name does not match the enum. Percentages come in 1/10000 units
		/// (2500 → 0.25) and times in milliseconds.
		/// </summary>
		public ConditionData(string _name, string _subType, string _targetType,
							 int _value, int _valueincrease, int _valuepct, int _valuepctincrease,
							 int _time, int _timeincrease, int _tick, int _level)
		{
			Lv = _level;

			conditionType = (Global.SkillCondition_BuffType)Enum.Parse(typeof(Global.SkillCondition_BuffType), _name);
			subType = (Global.BulletCondition_SubType)Enum.Parse(typeof(Global.BulletCondition_SubType), _subType);
			targetType = (Global.SKillCondition_TargetType)Enum.Parse(typeof(Global.SKillCondition_TargetType), _targetType);

			Value = _value;
			Value_Increase = _valueincrease;

			Value_Pct = (float)_valuepct * 0.0001f;
			Value_Pct_Increase = (float)_valuepctincrease * 0.0001f;

			EndTime_Increase = (float)_timeincrease * 0.001f;
			// Level 1 uses the base time. For example, _time 3000, _timeincrease 500 and level 3
			// give 3 + 2 × 0.5 = 4 seconds.
			EndTime = (float)_time * 0.001f + (float)(Lv - 1) * EndTime_Increase;
			TICK = (float)_tick * 0.001f;

			// Replaced with a running number when the group accepts this condition.
			Number = 0;

			// For example, Value 10, increase 5 and level 3 give 10 + 2 × 5 = 20.
			_calcedValue = Value + (Lv - 1) * Value_Increase;
			_calcedValuePct = Value_Pct + (Lv - 1) * Value_Pct_Increase;
		}

		public int CalcedValue
		{
			get
			{
				return _calcedValue;
			}
		}

		public float CalcedValuePct
		{
			get
			{
				return _calcedValuePct;
			}
		}
	}

	public IUnitTargetInfomation _target;

	public ConditionData _ConditionData;
	public int[] _effectIds;

	public abstract bool Approch(ConditionData data, IUnitTargetInfomation targetInfo);

	public abstract void OnUpdate();

	public virtual void OnRelease()
	{
		if (_effectIds != null && _effectIds.Length > 0)
		{
			// Effects are stopped only when ids exist, so a condition with no visuals skips
			// EffectManager.
			JalroRio.SingletonBase<EffectManager>.Instance.StopEffect(_effectIds);
		}
		_target = null;
		_ConditionData = null;
		_effectIds = null;
		Destroy(this);
	}

	public virtual void OnDestory()
	{
		if (_effectIds != null && _effectIds.Length > 0)
		{
			JalroRio.SingletonBase<EffectManager>.Instance.StopEffect(_effectIds);
		}
		_target = null;
		_ConditionData = null;
		_effectIds = null;
		Destroy(this);
	}
}

/// <summary>
/// 유닛/건물 하나의 스킬 컨디션 목록 : 같은 종류는 하나만 (더 센 것으로 바뀐다), 매 프레임 OnUpdate.
/// </summary>
public class SkillConditionGroup
{
	private IConditionInfomation _conditionInfo;

	/// <summary>
	/// Goes up only when a condition is actually added, so the numbers follow the order in which
	/// conditions were accepted.
	/// </summary>
	private uint _number;

	public SkillConditionGroup(IConditionInfomation conditionInfo)
	{
		_conditionInfo = conditionInfo;
	}

	public void SkillCondition_Update()
	{
		if (_conditionInfo.DicSkillCondition == null)
		{
			return;
		}
		// A copy is iterated so that a condition that removes itself during OnUpdate does not
		// break the loop.
		foreach (SkillConditionBase item in new List<SkillConditionBase>(_conditionInfo.DicSkillCondition.Values))
		{
			item.OnUpdate();
		}
	}

	public T Get_SkillCondition<T>(Global.SkillCondition_BuffType type) where T : SkillConditionBase
	{
		if (_conditionInfo.DicSkillCondition == null || !_conditionInfo.DicSkillCondition.ContainsKey(type))
		{
			return null;
		}
		// The cast throws if the stored condition is not of type T.
		return (T)_conditionInfo.DicSkillCondition[type];
	}

	public void Add_SkillCondition(SkillConditionBase skillcondition)
	{
		if (_conditionInfo.DicSkillCondition == null)
		{
			_conditionInfo.DicSkillCondition = new Dictionary<Global.SkillCondition_BuffType, SkillConditionBase>(new FastEnumIntEqualityComparer<Global.SkillCondition_BuffType>());
		}
		// A second condition of a type already present is not added; the first one stays.
		if (!_conditionInfo.DicSkillCondition.ContainsKey(skillcondition._ConditionData.conditionType))
		{
			skillcondition._ConditionData.Number = _number++;
			_conditionInfo.DicSkillCondition.Add(skillcondition._ConditionData.conditionType, skillcondition);
		}
	}

	// 패시브 스킬 : 조건 종류의 컨디션을 찾아 대상에 붙인다.
	public void Add_PassivedSkill(SkillConditionBase.ConditionData data)
	{
		if (_conditionInfo.UnitTargetInfo == null)
		{
			return;
		}
		// The condition is built and attached by SkillConditionManager, not inserted here
		// directly.
		SkillConditionManager.instance.Add_BuffCondition(data, _conditionInfo.UnitTargetInfo);
	}

	public void Remove_SkillCondition(Global.SkillCondition_BuffType _type)
	{
		if (_conditionInfo.DicSkillCondition != null && _conditionInfo.DicSkillCondition.ContainsKey(_type))
		{
			_conditionInfo.DicSkillCondition[_type].OnRelease();
			_conditionInfo.DicSkillCondition.Remove(_type);
		}
	}

	public void Remove_AllSkilltCondition()
	{
		if (_conditionInfo.DicSkillCondition != null)
		{
			foreach (KeyValuePair<Global.SkillCondition_BuffType, SkillConditionBase> item in _conditionInfo.DicSkillCondition)
			{
				item.Value.OnRelease();
			}
			_conditionInfo.DicSkillCondition.Clear();
			// Set to null so that the next Add_SkillCondition creates a fresh dictionary.
			_conditionInfo.DicSkillCondition = null;
		}
	}

	public void Destroy_AllSkillCondition()
	{
		if (_conditionInfo.DicSkillCondition != null)
		{
			foreach (KeyValuePair<Global.SkillCondition_BuffType, SkillConditionBase> item in _conditionInfo.DicSkillCondition)
			{
				item.Value.OnDestory();
			}
			_conditionInfo.DicSkillCondition.Clear();
			_conditionInfo.DicSkillCondition = null;
		}
	}
}

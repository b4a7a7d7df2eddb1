/*
 * Defines the shared shape of a timed bullet condition that is attached as a component to a hit
 * target. ConditionData turns table integers into level-scaled values. Subclasses implement
 * Approch to attach or refresh themselves on a target, and OnUpdate to run once per update.
 * OnRelease and OnDestory stop the condition's effects, drop its references and destroy the
 * component.
 */
using UnityEngine;
using System;

public abstract class BulletConditionBase : MonoBehaviour
{
	[Serializable]
	public class ConditionData
	{
		public Global.BulletCondition_Type conditionType;
		public Global.BulletCondition_SubType subType;
		public Global.BulletCondition_TargetType targetType;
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
		/// Enum names must match exactly or Enum.Parse throws. Ratios are stored per ten thousand
		/// and times in milliseconds. For example, _valuepct 1500 gives 0.15, and _time 3000 with
		/// _timeincrease 500 at level 3 gives EndTime 3.0 + 2 × 0.5 = 4.0 seconds.
		/// </summary>
		public ConditionData(string _name, string _subType, string _targetType, 
		                     int _value, int _valueincrease, int _valuepct, int _valuepctincrease,
		                     int _time, int _timeincrease, int _tick, int _level)
		{
			Lv = _level;

			conditionType = (Global.BulletCondition_Type)System.Enum.Parse(typeof(Global.BulletCondition_Type), _name);
			subType = (Global.BulletCondition_SubType)Enum.Parse(typeof(Global.BulletCondition_SubType), _subType);
			targetType = (Global.BulletCondition_TargetType)Enum.Parse(typeof(Global.BulletCondition_TargetType), _targetType);

			Value = _value;
			Value_Increase = _valueincrease;

			Value_Pct = (float)_valuepct * 0.0001f;
			Value_Pct_Increase = (float)_valuepctincrease * 0.0001f;

			EndTime_Increase = (float)_timeincrease * 0.001f;
			EndTime = (float)_time * 0.001f + (float)(Lv-1) * EndTime_Increase;
			TICK = (float)_tick * 0.001f;

			Number = 0;

			// Level 1 uses the base values, and each level above it adds one increment; e.g. Value
			// 10 with Value_Increase 5 at Lv 3 gives 20.
			_calcedValue = Value + (Lv-1) * Value_Increase;
			_calcedValuePct = Value_Pct + (Lv-1) * Value_Pct_Increase;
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

	//특수 조건 add 함수.
	public abstract bool Approch( ConditionData _data,IUnitTargetInfomation targetInfo);

	//snapupdate
	public abstract void OnUpdate();

	public virtual void OnRelease(){
		if (_effectIds != null && _effectIds.Length > 0) {
						JalroRio.SingletonBase<EffectManager>.Instance.StopEffect (_effectIds);
		}
		_target = null;
		_ConditionData = null;
		_effectIds = null;
		Destroy (this);
	}

	/// <summary>
	/// Runs the same steps as the base OnRelease, but the shown subclasses override only OnRelease,
	/// so this path does not run their stat restoration.
	/// </summary>
	public virtual void OnDestory(){
		if (_effectIds != null && _effectIds.Length > 0) {
			JalroRio.SingletonBase<EffectManager>.Instance.StopEffect (_effectIds);
		}
		_target = null;
		_ConditionData = null;
		_effectIds = null;
		Destroy (this);
	}

}

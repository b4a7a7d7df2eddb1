/*
 * Skill components added to a unit, each driven through IExpertBase: Init reads its arguments and
 * finds the unit, Open applies the effect, Closed undoes it, OnUpdate runs each frame, and Release
 * undoes the effect and destroys the component. Stealth and the spawn buff set a flag on
 * Sample_Unit. The speed skills add a scaled value to MOVE_SPEED.PctValue and then refresh the
 * move animation speed.
 */
using UnityEngine;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;

//상급 - 은신 : 적의 대상 검색에 잡히지 않는다
public class ExpertSkill_Stealth : MonoBehaviour, IExpertBase
{
	private Sample_Unit _unit;

	public void Init(params object[] args)
	{
		_unit = transform.GetComponent<Sample_Unit>();
		Open();
	}

	public void Open()
	{
		if (_unit != null)
		{
			_unit.IsStealth = true;
		}
	}

	public void Closed()
	{
		if (_unit != null)
		{
			_unit.IsStealth = false;
		}
	}

	public void OnUpdate()
	{
	}

	public void Release()
	{
		Closed();
		_unit = null;
		Destroy(this);
	}
}

//상급 - 이동속도 상승
public class ExpertSkill_MovePct : MonoBehaviour, IExpertBase
{
	private IUnitTargetInfomation _target;
	private ObscuredFloat value1;

	public void Init(params object[] args)
	{
		// args[1] is cast to int and scaled by 0.0001, so 1500 gives 0.15; Closed subtracts this
		// same stored value, so the two cancel.
		value1 = (int)args[1] * 0.0001f;
		_target = transform.GetComponent<IUnitTargetInfomation>();
		Open();
	}

	public void Open()
	{
		_target.Attribute.MOVE_SPEED.PctValue += value1;
		_target.SetMoveAnimationSpeed(_target.Attribute.MOVE_SPEED.NowValue);
	}

	public void Closed()
	{
		_target.Attribute.MOVE_SPEED.PctValue -= value1;
		_target.SetMoveAnimationSpeed(_target.Attribute.MOVE_SPEED.NowValue);
	}

	public void OnUpdate()
	{
	}

	public void Release()
	{
		Closed();
		_target = null;
		Destroy(this);
	}
}

//상급 - 소환시 첫 공격 버프
public class ExpertSkill_MinionSpawnBuff : MonoBehaviour, IExpertBase
{
	private Sample_Unit _unit;

	public void Init(params object[] args)
	{
		_unit = transform.GetComponent<Sample_Unit>();
		Open();
	}

	public void Open()
	{
		if (_unit != null)
		{
			_unit.IsBonusDmg = true;
		}
	}

	public void Closed()
	{
		if (_unit != null)
		{
			_unit.IsBonusDmg = false;
		}
	}

	public void OnUpdate()
	{
	}

	public void Release()
	{
		_unit = null;
		Destroy(this);
	}
}

//상급 - 대상과 가까울때(공격 사거리 안) 이동속도 상승
public class ExpertSkill_MoveSpeedUpNearPct : MonoBehaviour, IExpertBase
{
	protected Sample_Unit _unit;
	protected ObscuredFloat value1;
	/// <summary>
	/// Records whether the bonus is applied now, so Open and Closed run once per crossing of the
	/// range, not every frame.
	/// </summary>
	protected bool isChange;

	public void Init(params object[] args)
	{
		// Init does not call Open here; the bonus waits until OnUpdate finds the target inside the
		// range.
		value1 = (int)args[1] * 0.0001f;
		_unit = transform.GetComponent<Sample_Unit>();
	}

	public void Open()
	{
		_unit.Attribute.MOVE_SPEED.PctValue += value1;
		_unit.SetMoveAnimationSpeed(_unit.Attribute.MOVE_SPEED.NowValue);
	}

	public void Closed()
	{
		_unit.Attribute.MOVE_SPEED.PctValue -= value1;
		_unit.SetMoveAnimationSpeed(_unit.Attribute.MOVE_SPEED.NowValue);
	}

	protected virtual bool IsInside(float sqrDistance, float range)
	{
		// Compares squared values to avoid a square root: with a range of 3, the target is inside
		// when sqrMagnitude is at most 9.
		return sqrDistance <= range * range;
	}

	public void OnUpdate()
	{
		if (_unit == null || _unit.TargetObject == null)
		{
			return;
		}
		float sqr = (_unit.TargetObject.position - _unit.transform.position).sqrMagnitude;
		bool inside = IsInside(sqr, _unit.GetAttribute.Range);
		if (inside && !isChange)
		{
			isChange = true;
			Open();
		}
		else if (!inside && isChange)
		{
			isChange = false;
			Closed();
		}
	}

	public void Release()
	{
		// Undo the bonus only if it is applied now, so PctValue is not lowered twice.
		if (isChange)
		{
			Closed();
		}
		_unit = null;
		Destroy(this);
	}
}

//상급 - 대상과 멀때(공격 사거리 밖) 이동속도 상승
public class ExpertSkill_MoveSpeedUpFarPct : ExpertSkill_MoveSpeedUpNearPct
{
	protected override bool IsInside(float sqrDistance, float range)
	{
		// Inverts the test, so the same toggle in OnUpdate applies the bonus while the target is
		// beyond range.
		return sqrDistance > range * range;
	}
}

/*
 * Self-destructing attack mode. Once the target is alive, this unit has HP and skill 0 is ready,
 * it fires the attack event and state for skill 0, then sets its own HP to -1 after 0.1 seconds.
 * It drops the target when the target's HP reaches 0 or the target goes inactive.
 */
using JalroRio;
using System;
using UnityEngine;

public class UnitMode_ExplosionAttack : UnitMode_Base, IUnitMode_Base
{
	private Global.Unit_Animation_State _unitstate;
	private IUnitTargetInfomation targetinfo;
	public Behaviour trs { get; set; }
	public Global.DEF_UNIT_TYPE unitType { get; set; }
	public Global.Unit_Animation_State unitState
	{
		get
		{
			return this._unitstate;
		}
		set
		{
			this._unitstate = value;
			this.getSampleUnit.UpdateAnimation(this._unitstate);
		}
	}
	public Global.UNIT_MODE mode { get; set; }
	private Transform tr;
	private string resPath = string.Empty;
	private void Awake()
	{
		this.tr = base.transform;
	}
	/// <summary>
	/// Resolves the target info as the other attack modes do, trying ObjectBase before Sample_Unit.
	/// Exceptions are swallowed, so a missing target leaves targetinfo null and ModeUpdate does
	/// nothing.
	/// </summary>
	private void OnEnable()
	{
		try
		{
			this.targetinfo = null;
			ObjectBase component = this.getSampleUnit.TargetObject.GetComponent<ObjectBase>();
			if (component != null)
			{
				this.targetinfo = (component as IUnitTargetInfomation);
			}
			else
			{
				Sample_Unit component2 = this.getSampleUnit.TargetObject.GetComponent<Sample_Unit>();
				if (component2 != null)
				{
					this.targetinfo = component2;
				}
			}
		}
		catch
		{
		}
	}
	public void ModeUpdate()
	{
		if (this.targetinfo != null)
		{
			if (this.unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR && SingletonBase<BulletManager>.Instance.isActionDragSkill)
			{
				return;
			}
			if (this.getSampleUnit.AvailableSkill > -1)
			{
				return;
			}
			if (this.targetinfo.Get_TargetHP() > 0 && (int)this.getSampleUnit.GetAttribute.HP.NowValue > 0 && this.getSampleUnit.GetSkill.GetRemainCooltime(0) <= 0f)
			{
				this.getSampleUnit.OnAttackEvent(0);
				this.getSampleUnit.OnAttackState(0);
				// Death is deferred by 0.1 seconds through Invoke instead of being applied in this
				// frame.
				base.Invoke("delay_Die", 0.1f);
			}
			if (this.targetinfo.Get_TargetHP() <= 0 || !this.targetinfo.trs.gameObject.activeInHierarchy)
			{
				this.targetinfo = null;
				this.getSampleUnit.TargetObject = null;
			}
		}
	}
	private void delay_Die()
	{
		this.getSampleUnit.GetAttribute.Set_HP(-1);
	}
	public void Release()
	{
		this.trs = null;
		this.tr = null;
		this.targetinfo = null;
		UnityEngine.Object.Destroy(this);
	}
}

/*
 * Heal mode for a unit tending one Sample_Unit. On enable it faces the target and records their
 * flat squared distance as a baseline. Each update drops the target if it freezes, moves beyond
 * that baseline, is dead or at full HP, or is inactive; otherwise it starts the heal animation
 * when skill 0 is ready. The target's HealerTargeting count is decremented when freezing or
 * distance causes the drop.
 */
using JalroRio;
using System;
using UnityEngine;

public class UnitMode_HealerAttack : UnitMode_Base, IUnitMode_Base
{
	private Global.Unit_Animation_State _unitstate;
	private Sample_Unit targetData;
	private Transform tr;
	private float correction;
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
	private void Awake()
	{
		this.tr = base.transform;
	}
	private void OnEnable()
	{
		if (this.getSampleUnit.TargetObject != null)
		{
			this.targetData = this.getSampleUnit.TargetObject.GetComponent<Sample_Unit>();
			if (this.targetData != null)
			{
				this.tr.LookAt(this.targetData.transform);
			}
			if (this.targetData != null)
			{
				Vector3 a = VVector3.GetVec3(this.tr.position.x, 0f, this.tr.position.z);
				Vector3 b = VVector3.GetVec3(this.targetData.GetPosition().x, 0f, this.targetData.GetPosition().z);
				// The baseline is measured on the XZ plane only, so height differences do not
				// count.
				this.correction = (a - b).sqrMagnitude;
			}
		}
	}
	public void ModeUpdate()
	{
		if (this.targetData == null)
		{
			this.getSampleUnit.TargetObject = null;
			return;
		}
		if (this.getSampleUnit.AvailableSkill > -1)
		{
			return;
		}
		if (this.targetData.DicBulletCondition != null && this.targetData.DicBulletCondition.ContainsKey(Global.BulletCondition_Type.FREEZING))
		{
			this.targetData.HealerTargeting--;
			this.targetData = null;
			this.getSampleUnit.TargetObject = null;
			return;
		}
		Vector3 a = VVector3.GetVec3(this.tr.position.x, 0f, this.tr.position.z);
		Vector3 b = VVector3.GetVec3(this.targetData.GetPosition().x, 0f, this.targetData.GetPosition().z);
		float num = 0f;
		// Example: a baseline of 9 (3 units) and a current 10.24 (3.2 units) give 1.24, so the
		// target is dropped unless a skill is in use. With a baseline of 0 the raw distance is
		// used, so any separation drops the target.
		if (this.correction > 0f)
		{
			num = (a - b).sqrMagnitude - this.correction;
		}
		else
		{
			num = (a - b).sqrMagnitude;
		}
		if (num > 0f && this.getSampleUnit.GetSkill.usingSkill == -1)
		{
			this.targetData.HealerTargeting--;
			this.targetData = null;
			// Unlike the other drops, this one keeps TargetObject.
			return;
		}
		this.tr.LookAt(this.targetData.transform);
		this.tr.rotation = Quaternion.Euler(0f, this.tr.eulerAngles.y, 0f);
		if ((int)this.targetData.GetAttribute.HP.NowValue <= 0 || (int)this.targetData.GetAttribute.HP.NowValue >= (int)this.targetData.GetAttribute.HP_MAX.NowValue || !this.targetData.trs.gameObject.activeInHierarchy)
		{
			// A target that is dead, fully healed or inactive is taken off the group's heal
			// requests.
			this.getSampleUnit.playerGroup.Remove_RequestHeal(this.targetData);
			this.targetData = null;
			this.getSampleUnit.TargetObject = null;
			return;
		}
		if (this.getSampleUnit.GetSkill.GetRemainCooltime(0) <= 0f)
		{
			if (this.targetData.ThisMode == Global.UNIT_MODE.DIE)
			{
				this.targetData = null;
				this.getSampleUnit.TargetObject = null;
				return;
			}
			this.unitState = Global.Unit_Animation_State.ATTACK;
			this.tr.LookAt(this.getSampleUnit.TargetObject);
			this.tr.rotation = Quaternion.Euler(0f, this.tr.eulerAngles.y, 0f);
		}
	}
	public void Release()
	{
		this.trs = null;
		this.tr = null;
		// Goes through the setter, so UpdateAnimation receives UNKNOWN before the component is
		// destroyed.
		this.unitState = Global.Unit_Animation_State.UNKNOWN;
		this.targetData = null;
		UnityEngine.Object.Destroy(this);
	}
}

/*
 * Minimal attack mode. It keeps a weak reference to the target's ObjectBase and sets ATTACK while
 * the target has HP and no skill is pending. Here unitState is a plain property, so setting it
 * does not call UpdateAnimation.
 */
using JalroRio;
using System;
using UnityEngine;

public class UnitMode_MinionAttack : UnitMode_Base, IUnitMode_Base
{
	public Behaviour trs { get; set; }
	public Global.DEF_UNIT_TYPE unitType { get; set; }
	public Global.Unit_Animation_State unitState { get; set; }
	public Global.UNIT_MODE mode { get; set; }
	private WeakReference targetRoot;
	private IUnitTargetInfomation targetinfo;
	private void OnEnable()
	{
		try
		{
			this.targetRoot = new WeakReference(this.getSampleUnit.TargetObject.GetComponent<ObjectBase>());
			this.targetinfo = (this.targetRoot.Target as IUnitTargetInfomation);
		}
		catch
		{
		}
		if (this.getSampleUnit.TargetObject != null)
		{
			base.transform.LookAt(this.getSampleUnit.TargetObject);
		}
	}
	public void ModeUpdate()
	{
		if (this.getSampleUnit.TargetObject == null)
		{
			// Unity's overloaded == reports a destroyed object as null. Assigning null replaces
			// that stale reference with a real null.
			this.getSampleUnit.TargetObject = null;
			return;
		}
		if (this.targetinfo.Get_TargetHP() > 0 && this.getSampleUnit.AvailableSkill == -1)
		{
			this.unitState = Global.Unit_Animation_State.ATTACK;
		}
	}
	public void Release()
	{
		this.trs = null;
		this.unitState = Global.Unit_Animation_State.UNKNOWN;
		UnityEngine.Object.Destroy(this);
	}
}

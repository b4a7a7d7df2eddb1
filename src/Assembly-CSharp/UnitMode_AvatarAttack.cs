/*
 * Attack mode for a unit chasing one target. On enable it resolves the target's info and records
 * the squared distance as a baseline. Each update drops a lost target, hands back to TARGETMOVE
 * when the target has moved farther than that baseline, or sets the attack animation when skill 0
 * is off cooldown. Setting unitState pushes the state to the unit's animation.
 */
using JalroRio;
using System;
using UnityEngine;

public class UnitMode_AvatarAttack : UnitMode_Base, IUnitMode_Base
{
	private Global.Unit_Animation_State _unitstate;
	private IUnitTargetInfomation targetinfo;
	private Transform trsTransform;
	private float distance;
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
		this.trsTransform = base.transform;
	}
	/// <summary>
	/// Tries ObjectBase first, then Sample_Unit. Any exception, such as one from a missing
	/// TargetObject, is swallowed and leaves targetinfo null, which ModeUpdate treats as having no
	/// target.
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
		if (this.targetinfo != null)
		{
			this.distance = (this.trsTransform.position - this.targetinfo.GetPosition()).sqrMagnitude;
		}
	}
	public void ModeUpdate()
	{
		if (this.targetinfo != null)
		{
			if (!this.targetinfo.trs.gameObject.activeInHierarchy)
			{
				this.targetinfo = null;
				this.getSampleUnit.TargetObject = null;
			}
			else
			{
				if (this.unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR && SingletonBase<BulletManager>.Instance.isActionDragSkill)
				{
					return;
				}
				if (this.getSampleUnit.AvailableSkill > -1)
				{
					return;
				}
				if (this.targetinfo != null)
				{
					Vector3 a = this.trsTransform.position - this.targetinfo.GetPosition();
					// Example: a baseline of 4 (2 units) and a current 6.25 (2.5 units) switches
					// to TARGETMOVE. The switch waits while the Attack, Skill_0 or Skill_1 state
					// is playing, so an attack in progress finishes.
					if (a.sqrMagnitude > this.distance)
					{
						AnimatorStateInfo currentAnimatorStateInfo = this.getSampleUnit.UnitAnimation.getAnimator.GetCurrentAnimatorStateInfo(0);
						if (!currentAnimatorStateInfo.IsName("Base Layer.Attack") && !currentAnimatorStateInfo.IsName("Base Layer.Skill_0") && !currentAnimatorStateInfo.IsName("Base Layer.Skill_1"))
						{
							this.getSampleUnit.SwitMode(Global.UNIT_MODE.TARGETMOVE);
							return;
						}
					}
				}
				if (this.targetinfo.Get_TargetHP() > 0 && (int)this.getSampleUnit.GetAttribute.HP.NowValue > 0 && this.getSampleUnit.GetSkill.GetRemainCooltime(0) <= 0f)
				{
					// Targets above a height of 5 use the air attack animation.
					if (this.getSampleUnit.TargetObject.position.y > 5f)
					{
						this.unitState = Global.Unit_Animation_State.ATTACK_AIR;
					}
					else
					{
						this.unitState = Global.Unit_Animation_State.ATTACK;
					}
					this.trsTransform.LookAt(this.getSampleUnit.TargetObject);
					// Keeps only the yaw so the unit does not tilt toward targets at different
					// heights.
					this.trsTransform.rotation = Quaternion.Euler(0f, this.trsTransform.eulerAngles.y, 0f);
				}
				else if (this.targetinfo.Get_TargetHP() <= 0 || !this.targetinfo.trs.gameObject.activeInHierarchy)
				{
					this.targetinfo = null;
					this.getSampleUnit.TargetObject = null;
				}
			}
		}
		else if (this.targetinfo != null && !this.targetinfo.trs.gameObject.activeInHierarchy)
		{
			this.targetinfo = null;
			this.getSampleUnit.TargetObject = null;
		}
		else
		{
			this.targetinfo = null;
			this.getSampleUnit.TargetObject = null;
		}
	}
	/// <summary>
	/// Returns the squared XZ distance with b's z shifted by half the radius. Example: a (0,0,0), b
	/// (3,0,4) and radius 2 give 3² + 5² = 34.
	/// </summary>
	protected float XZSqrMagnitude(Vector3 a, Vector3 b, float radius)
	{
		float num = b.x - a.x;
		float num2 = b.z - a.z + radius * 0.5f;
		return num * num + num2 * num2;
	}
	public void Release()
	{
		this.trs = null;
		this.targetinfo = null;
		UnityEngine.Object.Destroy(this);
	}
}

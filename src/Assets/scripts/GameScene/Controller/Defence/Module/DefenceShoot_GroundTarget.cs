/*
 * Fires an area attack on the ground under a target through a timed state machine. OnShoot or
 * ForceTarget set the target, and a target that arrives in READY starts EFFECT. After
 * animEffectShootDelay, entering SHOOT damages the units near the target, and after shootDelay it
 * goes back to EFFECT. After shootCount shots it enters RELOAD, and after reloadDelay READY clears
 * the model's target and sends it back to searching. UpdateShoot must run every frame to advance
 * the timers.
 */
using System;
using System.Collections.Generic;
using Bowhead.Library.Context;
using UnityEngine;

using GameSceneData;

public class DefenceShoot_GroundTarget : DefenceShootBase, IDefenceShoot
{
	private ObjectAttribute objectAttribute;

	private BulletConditionBase.ConditionData cdata;

	protected int shootElapsedCount;
	protected float shootElapsedTime;
	protected float effectElapsedTime;
	protected float reloadElapsedTime;

	private List<IUnitTargetInfomation> listCols;

	private Transform messageReceiver;
	private Transform _target;

	private IUnitTargetInfomation _targetInfo;

	private Transform target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
			if (_target != null)
			{
				_targetInfo = _target.GetComponent<IUnitTargetInfomation>();
			}
			else
			{
				_targetInfo = null;
			}
			
			// Only READY is left by setting a target; a new target in any other state just changes
			// what later shots hit.
			if (target != null && state == DEFENCE_SHOOT_STATE.READY)
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
		}
	}

	private IUnitTargetInfomation targetInfo
	{
		get
		{
			return _targetInfo;
		}
	}

#region IDefenceModule

	public void Init(ref ObjectAttribute objectAttribute)
	{
		this.objectAttribute = objectAttribute;
		
		// No condition data is loaded for an index of zero or less, so hits then deal damage only.
		if (objectAttribute.conditionIdx > 0)
		{
			TableConditionList tbConditionList = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();
			cdata = tbConditionList.GetBulletConditionData(objectAttribute.conditionIdx, objectAttribute.level);
		}
		
		listCols = new List<IUnitTargetInfomation>();
		
		SetState(DEFENCE_SHOOT_STATE.READY);
	}

	public void OnShoot(Transform messageReceiver, Transform target)
	{
		this.messageReceiver = messageReceiver;
		this.target = target;
	}

	public void DieUnit(IUnitTargetInfomation trUnit)
	{
		// Clears the target only when the dying unit is the very instance being aimed at.
		if (object.ReferenceEquals(targetInfo, trUnit))
		{
			target = null;
		}
	}

	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		if (trUnit == null)
		{
			target = null;
		}
		else
		{
			target = trUnit.trs;
		}
	}

	public void SetState(DEFENCE_SHOOT_STATE state)
	{
		// Re-entering the current state is ignored, so each state's entry actions run once per
		// change.
		if (this.state == state)
			return;

		_state = state;

		switch (state)
		{
		case DEFENCE_SHOOT_STATE.NONE:
			break;
		case DEFENCE_SHOOT_STATE.READY:
			shootElapsedTime = 0f;
			shootElapsedCount = 0;
			effectElapsedTime = 0f;
			mode.model.target = null;
			mode.model.SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			break;
		case DEFENCE_SHOOT_STATE.RELOAD:
			break;
		case DEFENCE_SHOOT_STATE.EFFECT:
			
			mode.model.defenceController.OnAttackState(target);
			
			break;
		case DEFENCE_SHOOT_STATE.SHOOT:
		{
			shootElapsedCount++;

			mode.model.defenceController.PlayShake();
			OnAttack();
			
			// The shot is fired on entering SHOOT. With shootCount 3, the first two shots wait out
			// shootDelay and go to EFFECT again, while the third goes straight to RELOAD.
			if (shootElapsedCount >= objectAttribute.shootCount)
			{
				shootElapsedCount = 0;
				SetState(DEFENCE_SHOOT_STATE.RELOAD);
			}
			break;
		}
		}
	}

	private void OnAttack()
	{
		// With no target the shot still counts toward shootCount but hits nothing.
		if(target==null)
			return;
		
		if (object.ReferenceEquals(listCols, null))
		{
			listCols = new List<IUnitTargetInfomation>();
		}
		
		listCols.Clear();

		Vector3 v3Center = target.position;
		// Two spheres of attackRadius at the target's x and z, one at height 0.1 and one at height
		// 9, catch units at ground level and units higher up.
		v3Center.y = 0.1f;
		Vector3 v3SecondCenter = v3Center;
		v3SecondCenter.y = 9f;

		Collider[] _Collider = Physics.OverlapSphere(v3Center, objectAttribute.attackRadius, 1 << mode.model.defenceController.TargetLayer);
		
		long _count = _Collider.Length;
		for (int inx = 0; inx < _count; inx++)
		{
			if (_Collider[inx].CompareTag("Minion") || _Collider[inx].CompareTag("Avatar"))
			{
				IUnitTargetInfomation _unit = _Collider[inx].GetComponentInParent<IUnitTargetInfomation>();
				// A unit with several colliders, or one caught by both spheres, is added once and
				// so is hit once.
				if(_unit != null && listCols.Contains(_unit) == false)
					listCols.Add(_unit);
			}
		}

		_Collider = Physics.OverlapSphere(v3SecondCenter, objectAttribute.attackRadius, 1 << mode.model.defenceController.TargetLayer);

		_count = _Collider.Length;
		for (int inx = 0; inx < _count; inx++)
		{
			if (_Collider[inx].CompareTag("Minion") || _Collider[inx].CompareTag("Avatar"))
			{
				IUnitTargetInfomation _unit = _Collider[inx].GetComponentInParent<IUnitTargetInfomation>();
				if(_unit != null && listCols.Contains(_unit) == false)
					listCols.Add(_unit);
			}
		}
		
		_count = listCols.Count;
		for (int inx = 0; inx < _count; inx++)
		{
			if(listCols[inx] != null)
			{
				// AP is truncated to an int for the hit.
				listCols[inx].OnHit((int) objectAttribute.AP, target, true, false);
				
				if (cdata != null)
				{
					BulletConditionManager.instance.Add_BulletCondition(cdata, listCols[inx]);
				}
			}
		}
	}


	public void UpdateShoot()
	{
		switch (state)
		{
		case DEFENCE_SHOOT_STATE.NONE:
			break;
		case DEFENCE_SHOOT_STATE.READY:
			break;
		case DEFENCE_SHOOT_STATE.EFFECT:
			effectElapsedTime += Time.deltaTime;
			if (effectElapsedTime >= animEffectShootDelay)
			{
				effectElapsedTime = 0f;
				SetState(DEFENCE_SHOOT_STATE.SHOOT);
			}

			break;
		case DEFENCE_SHOOT_STATE.SHOOT:
			shootElapsedTime += Time.deltaTime;
			if (shootElapsedTime >= objectAttribute.shootDelay)
			{
				shootElapsedTime = 0f;
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}

			break;
		case DEFENCE_SHOOT_STATE.RELOAD:
			reloadElapsedTime += Time.deltaTime;
			if (reloadElapsedTime >= objectAttribute.reloadDelay)
			{
				reloadElapsedTime = 0f;
				SetState(DEFENCE_SHOOT_STATE.READY);
			}

			break;
		}
	}

#endregion
}

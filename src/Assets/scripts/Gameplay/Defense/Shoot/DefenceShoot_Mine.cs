/*
 * Runs a one-shot mine. Once a target is handed over while READY, it enters the attack state; on
 * SHOOT it deals area damage around the target's position and then destroys its own defence
 * object. The area is covered by two overlap spheres at different heights. Units from both are
 * merged into one list without duplicates and filtered by the trap damage type in
 * CheckHitTrapTarget. Each listed unit takes AP damage with the target as the source and, if Init
 * loaded a condition, also receives that bullet condition. Returning to READY clears the model's
 * target and puts the model back into target search.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceShoot_Mine : DefenceShootBase, IDefenceShoot
{
	private ObjectAttribute objectAttribute;
	/// <summary>
	/// Stays null unless objectAttribute.conditionIdx is above zero, which is how OnAttack knows to
	/// skip conditions.
	/// </summary>
	private BulletConditionBase.ConditionData cdata;

    protected int	shootElapsedCount;
    protected float shootElapsedTime;
    protected float effectElapsedTime;
    protected float reloadElapsedTime;

	/// <summary>
	/// Reused on each attack to collect every unit to hit, each one once.
	/// </summary>
	private List<IUnitTargetInfomation> listCols;

	private	Transform messageReceiver;

	private Transform _target;

	private Transform target
	{
		get{ return(_target); }
		set
		{
			_target = value;
			if(_target != null)
			{
				_targetInfo = _target.GetComponent<IUnitTargetInfomation>();
			}
			else
			{
				_targetInfo = null;
			}

			// Unlike the other shoot types here, any non-null target starts the attack from READY
			// without a CheckTargeting call.
			if(target != null && state == DEFENCE_SHOOT_STATE.READY)
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
		}
	}

	private IUnitTargetInfomation _targetInfo;
	private IUnitTargetInfomation targetInfo{ get{ return(_targetInfo); } }

    #region implement

    public void Init(ref ObjectAttribute objectAttribute)
    {
		this.objectAttribute = objectAttribute;

		// 추가 컨디션 사용 여부 확인 진행, 설정되어 있을 경우 별도로 저장
		if(this.objectAttribute.conditionIdx > 0)
		{
			TableConditionList tableCondition = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();
			// Looked up by condition index together with the object's level.
			cdata = tableCondition.GetBulletConditionData(this.objectAttribute.conditionIdx, this.objectAttribute.level);
		}

		// Created here so OnAttack can clear and refill it. OnAttack still creates one if Init has
		// not run.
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
		if(ReferenceEquals(targetInfo, trUnit))
		{
			target = null;
		}
	}

	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		if(trUnit == null)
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
        if (this.state == state)
        {
            return;
        }
        _state = state;

        switch (state)
        {
        case DEFENCE_SHOOT_STATE.NONE:
                
            break;
        case DEFENCE_SHOOT_STATE.READY:
            shootElapsedTime = 0f;
            shootElapsedCount = 0;
            effectElapsedTime = 0f;

			// With the model's target cleared and the model set to search, this mine stays in
			// READY until a target is assigned again.
			mode.model.target = null;
			mode.model.SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
            break;
        case DEFENCE_SHOOT_STATE.RELOAD:
                
            break;
        case DEFENCE_SHOOT_STATE.EFFECT:
            // Passes the target transform to the controller. NoneTarget passes its own transform
            // here instead.
            mode.model.defenceController.OnAttackState(target);
            break;
        case DEFENCE_SHOOT_STATE.SHOOT:
            shootElapsedCount++;
            mode.model.defenceController.PlayShake();
            OnAttack();
            // Reaching shootCount moves to RELOAD, and UpdateShoot returns from RELOAD to READY
            // after reloadDelay.
            if (shootElapsedCount >= objectAttribute.shootCount)
            {
                shootElapsedCount = 0;
                SetState(DEFENCE_SHOOT_STATE.RELOAD);
            }
            break;
        }
    }

	private void OnAttack()
	{
		// Without a target there is no blast centre, so nothing is hit and the mine is not
		// destroyed.
		if(target == null)
		{
			return;
		}

		if(listCols == null)
		{
			listCols = new List<IUnitTargetInfomation>();
		}
		listCols.Clear();
		
		Vector3 pos = target.position;
		// Both spheres use the target's x and z, one at y 0.1 and one at y 9, each with radius
		// attackRadius. Only colliders on the controller's TargetLayer are tested, passed as a
		// one-bit mask.
		pos.y = 0.1f;
		Vector3 posFly = pos;
		posFly.y = 9f;

		Collider[] cols = Physics.OverlapSphere(pos, objectAttribute.attackRadius, 1 << mode.model.defenceController.TargetLayer);
		int iCount = cols.Length;
		for(int loop = 0;loop < iCount;loop++)
		{
			// Several colliders can belong to one unit. The unit is therefore looked up on the
			// collider's object or its parents, and skipped if it is already listed.
			IUnitTargetInfomation atkTarget = cols[loop].GetComponentInParent<IUnitTargetInfomation>();
			if(atkTarget == null || listCols.Contains(atkTarget) == true)
			{
				continue;
			}

			if(CheckHitTrapTarget(atkTarget) == true)
			{
				listCols.Add(atkTarget);
			}
		}

		// Units the lower sphere already found are not added again when the upper sphere finds
		// them.
		cols = Physics.OverlapSphere(posFly, objectAttribute.attackRadius, 1 << mode.model.defenceController.TargetLayer);
		iCount = cols.Length;
		for(int loop = 0;loop < iCount;loop++)
		{
			IUnitTargetInfomation atkTarget = cols[loop].GetComponentInParent<IUnitTargetInfomation>();
			if(atkTarget == null || listCols.Contains(atkTarget) == true)
			{
				continue;
			}

			if(CheckHitTrapTarget(atkTarget) == true)
			{
				listCols.Add(atkTarget);
			}
		}

		iCount = listCols.Count;
		for(int loop = 0;loop < iCount;loop++)
		{
			IUnitTargetInfomation atkTarget = listCols[loop];
			if(atkTarget != null)
			{
				// 원점에 폭발 데미지를 일으키기 위해 자기 자신이 아닌 target을 데미지 주체로 설정
				atkTarget.OnHit((int)objectAttribute.AP, target, true, false);

				// 몬스터의 해당 Condition을 걸어줌.
				if(cdata != null)
					BulletConditionManager.instance.Add_BulletCondition(cdata, atkTarget);
			}
		}

		// Once Mine has exploded, it must too be destroyed
		mode.model.defenceController.objectBase.OnHit(999999999, null, false, true);
		
	}

	/// <summary>
	/// Returns whether the trap may damage a unit. Each damage type checks the unit type and, for
	/// the air and land variants, also the move type. For example, with
	/// DEF_TRAP_DAMAGE_TYPE_MINION_AIR a flying MODEL_TYPE_MY_MINION passes, while a ground minion
	/// or any hero fails. A damage type with no case here lets every unit through, and NONE blocks
	/// every unit.
	/// </summary>
	private bool CheckHitTrapTarget(IUnitTargetInfomation unitTargetInfo)
	{
		switch(objectAttribute.trapDamageType)
		{
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_ALL:
			if(unitTargetInfo.Get_UnitType() == (int)Global.MODEL_TYPE.MODEL_TYPE_MY)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_AVATAR:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_HERO)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_MINION:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_MINION)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_ALL_AIR:
			if(unitTargetInfo.Get_UnitType() == (int)Global.MODEL_TYPE.MODEL_TYPE_MY
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_FLY)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_ALL_LAND:
			if(unitTargetInfo.Get_UnitType() == (int)Global.MODEL_TYPE.MODEL_TYPE_MY
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_GROUND)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_AVATAR_AIR:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_HERO
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_FLY)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_AVATAR_LAND:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_HERO
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_GROUND)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_MINION_AIR:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_MINION
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_FLY)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_MINION_LAND:
			if(unitTargetInfo.Get_UnitType() != (int)Global.MODEL_TYPE.MODEL_TYPE_MY_MINION
				|| unitTargetInfo.Get_MoveType() != (int)Global.UNIT_MOVE_TYPE.UNIT_MOVE_TYPE_GROUND)
			{
				return(false);
			}
			break;
		case Global.DEF_TRAP_DAMAGE_TYPE.DEF_TRAP_DAMAGE_TYPE_NONE:
			return(false);
		}
		
		return(true);
	}

	/// <summary>
	/// Advances the timed states each frame. EFFECT lasts animEffectShootDelay, SHOOT lasts
	/// shootDelay and RELOAD lasts reloadDelay, while READY and NONE wait for outside calls.
	/// </summary>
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

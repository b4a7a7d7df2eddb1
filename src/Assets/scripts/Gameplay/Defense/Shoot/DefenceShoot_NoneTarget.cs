/*
 * Fires bullets at a fixed point ahead of the defence object instead of at the target. Init places
 * a child transform ATT_DISTANCE forward, and every SHOOT hands that point to BulletManager in
 * place of a target. A target only decides whether firing starts, through CheckTargeting when the
 * target is set or when READY is entered. Each state change also picks the idle or attack
 * animation. The cycle runs EFFECT and SHOOT until shootCount shots, then RELOAD back to READY.
 */
using UnityEngine;

public class DefenceShoot_NoneTarget : DefenceShootBase, IDefenceShoot
{
	public string idleAnimName;
	public string attackAnimName;

	private Transform trNoneTargetPos;

	private ObjectAttribute objectAttribute;
	protected int	shootElapsedCount;
	protected float shootElapsedTime;
	protected float effectElapsedTime;
	protected float reloadElapsedTime;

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

			// A usable target set while READY starts the attack at once; otherwise firing waits
			// for the next READY entry.
			if(state == DEFENCE_SHOOT_STATE.READY && mode.model.defenceController.CheckTargeting(targetInfo))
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

		// add none target pos
		trNoneTargetPos = (new GameObject("NoneTargetPos")).transform;
		trNoneTargetPos.parent = tr;
		trNoneTargetPos.localPosition = Vector3.forward * objectAttribute.ATT_DISTANCE.NowValue;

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
        // Re-entering the current state is ignored, so animations and timers are not reset twice.
        if (this.state == state)
        {
            return;
        }
        _state = state;

        switch (state)
        {
        case DEFENCE_SHOOT_STATE.NONE:
			mode.model.SetAnim(idleAnimName);
            break;
        case DEFENCE_SHOOT_STATE.READY:
            shootElapsedTime = 0f;
            shootElapsedCount = 0;
            effectElapsedTime = 0f;

			mode.model.SetAnim(idleAnimName);
			// Entering READY with a usable target moves on to EFFECT within the same call.
			if (mode.model.defenceController.CheckTargeting(targetInfo))
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
            break;
        case DEFENCE_SHOOT_STATE.RELOAD:
            mode.model.SetAnim(idleAnimName);
            break;
        case DEFENCE_SHOOT_STATE.EFFECT:
			mode.model.SetAnim(attackAnimName);
            // Gives the controller this object's own transform rather than the target.
            mode.model.defenceController.OnAttackState(tr);
            break;
        case DEFENCE_SHOOT_STATE.SHOOT:
            shootElapsedCount++;
            mode.model.defenceController.PlayShake();
            // trNoneTargetPos goes where a target would go, so the shot's destination does not
            // depend on which unit was targeted.
            JalroRio.SingletonBase<BulletManager>.Instance.Spawn(messageReceiver, trNoneTargetPos, (int)objectAttribute.AP, objectAttribute.attackRadius, TargetLayer, objectAttribute.bulletIdx, objectAttribute.limitRange, objectAttribute.buffIdx, objectAttribute.level
			                             ,tr.position, objectAttribute.attackRandomRadius, -1);
            // After shootCount shots the cycle goes to RELOAD, and from there back to READY after
            // reloadDelay.
            if (shootElapsedCount >= objectAttribute.shootCount)
            {
                shootElapsedCount = 0;
                SetState(DEFENCE_SHOOT_STATE.RELOAD);
            }
            break;
        }
    }

	/// <summary>
	/// Advances timers each frame: EFFECT lasts animEffectShootDelay, SHOOT lasts shootDelay and
	/// RELOAD lasts reloadDelay. READY is left only through SetState or the target setter.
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

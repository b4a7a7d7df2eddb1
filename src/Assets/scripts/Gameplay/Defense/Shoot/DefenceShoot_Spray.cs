/*
 * Sprays a cone in front of the defence object. While a usable target exists, it plays the attack
 * animation and shows a spray effect. Each SHOOT hits every unit in the controller's target list
 * that passes CheckTargeting and lies inside the cone. The cone's angle comes from
 * maxAngleInDegrees, turned into a cosine threshold once in Awake. When the target is lost, the
 * idle animation returns and the effect is hidden, both on READY entry and in ForceTarget.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceShoot_Spray : DefenceShootBase, IDefenceShoot
{
	public string idleAnimName;
	public string attackAnimName;

    private ObjectAttribute objectAttribute;
    protected int	shootElapsedCount;
    protected float shootElapsedTime;
    protected float effectElapsedTime;
    protected float reloadElapsedTime;

	public GameObject sprayEffectPrefab;
	private GameObject sprayEffectObj;

	[Range(0, 360f)] public float maxAngleInDegrees;
	/// <summary>
	/// Holds -cos(maxAngleInDegrees / 2). For example, 90 degrees gives about -0.707, which
	/// OnAttack compares against a dot product.
	/// </summary>
	private float maxAngle;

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

			if(state == DEFENCE_SHOOT_STATE.READY && mode.model.defenceController.CheckTargeting(targetInfo))
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
		}
	}

	private IUnitTargetInfomation _targetInfo;
	private IUnitTargetInfomation targetInfo{ get{ return(_targetInfo); } }

	public void Awake()
	{
		// sprayEffectPrefab is assumed to be assigned, since the created object is used without a
		// null check here and in SetState.
		sprayEffectObj = Instantiate(sprayEffectPrefab, tr) as GameObject;
		sprayEffectObj.transform.localPosition = Vector3.zero;
		sprayEffectObj.transform.localRotation = Quaternion.identity;

		// Computed once, so changing maxAngleInDegrees after Awake does not change the cone.
		maxAngle = Mathf.Cos(maxAngleInDegrees * Mathf.Deg2Rad/2) * -1;
	}

    #region implement

    public void Init(ref ObjectAttribute objectAttribute)
    {
        this.objectAttribute = objectAttribute;

        SetState(DEFENCE_SHOOT_STATE.READY);
    }

	public void OnShoot(Transform messageReceiver, Transform target)
	{
		this.messageReceiver = messageReceiver;
		this.target = target;
	}

	private void OnAttack()
	{
		List<IUnitTargetInfomation> listTarget = mode.model.defenceController.listTarget;
		// Every unit inside the cone is hit, not only the chosen target.
		for (int i = listTarget.Count - 1; i >= 0; i--)
		{
			if (mode.model.defenceController.CheckTargeting(listTarget[i]))
			{
				Vector3 l = mode.model.defenceController.tr.position - listTarget[i].trs.position;
				// 타겟의 방어타워에 대한 단위벡터를 구한 후 보유중인 유닛의 방향과 내적을 구해서
				// 결과값이 Cos(해당유닛에 설정된 최대각도 /2) * -1 보다 작을 경우 해당 유닛을 공격한다.
				float dot = Vector3.Dot(tr.forward, l.normalized);
				// Example with maxAngleInDegrees 90: l points from the unit back to the
				// controller, so a unit straight ahead gives dot -1, which is at most -0.707, and
				// is hit. A unit 60 degrees off gives -0.5 and is missed.
				if (dot <= maxAngle)
				{
					if(!ReferenceEquals(listTarget[i], null))
						listTarget[i].OnHit((int)objectAttribute.AP, tr, false, false);
				}
			}
		}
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

		// Losing a usable target here shuts off the spray at once, instead of waiting for READY.
		if (!mode.model.defenceController.CheckTargeting(targetInfo))
		{
			mode.model.SetAnim(idleAnimName);
			sprayEffectObj.SetActive(false);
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
			sprayEffectObj.SetActive(false);
			mode.model.SetAnim(idleAnimName);
			break;
		case DEFENCE_SHOOT_STATE.READY:
			shootElapsedTime = 0f;
			shootElapsedCount = 0;
			effectElapsedTime = 0f;

			// With a usable target, READY moves on to EFFECT within the same call; otherwise the
			// spray is switched off.
			if (mode.model.defenceController.CheckTargeting(targetInfo))
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
			else
			{
				mode.model.SetAnim(idleAnimName);
				sprayEffectObj.SetActive(false);
			}
			break;
		case DEFENCE_SHOOT_STATE.RELOAD:
			break;
		case DEFENCE_SHOOT_STATE.EFFECT:
			mode.model.SetAnim(attackAnimName);
			sprayEffectObj.SetActive(true);
			break;
		case DEFENCE_SHOOT_STATE.SHOOT:
			shootElapsedCount++;
			mode.model.defenceController.PlayShake();
			OnAttack();
			// After shootCount shots the cycle goes to RELOAD. The effect stays visible, since
			// only READY and NONE hide it.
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
	/// RELOAD lasts reloadDelay. READY waits for the target setter or ForceTarget.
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

/*
 * Drives a continuous lightning attack for a defence object. A state machine steps READY → EFFECT
 * → SHOOT → EFFECT until objectAttribute.shootCount shots have landed, then goes to RELOAD and
 * back to READY. UpdateShoot also redraws the bolt every frame, before the state switch. Each
 * hit's damage grows with the time since the target last changed and is capped at a multiple of
 * AP. That same ramp sets how many strands LightningBolt draws. ShowLightning hides the bolt and
 * effect whenever targeting fails or the target is cleared.
 */
using UnityEngine;

public class DefenceShoot_LightningBolt : DefenceShootBase, IDefenceShoot
{
    private ObjectAttribute objectAttribute;
	protected int shootElapsedCount;
	protected float shootElapsedTime;
	protected float effectElapsedTime;
	protected float reloadElapsedTime;

	public GameObject attackEffectPrefab;
	[HideInInspector] public GameObject attackEffectObj;

	public GameObject lineRendererPrefab;
	public GameObject lightRendererPrefab;

	[Header("라이트닝 최대 수")]
	public int lightnings;
	/// <summary>
	/// Number of strands drawn on each redraw. OnAttack recomputes it from the damage, and a target
	/// change resets it to 1.
	/// </summary>
	private int nowLightningCount = 1;

	[Header("라이트닝 진동폭")]
	public float randomValue = 0.1f;
	[Header("라이트닝 꼭지점 길이")]
	public float segmentLength = 0.2f;
	[Header("라이트닝 드로잉 딜레이")]
	public float lightningDrawDelay = 0.1f;
	/// <summary>
	/// Time since the last redraw. DrawLightning redraws only once this reaches lightningDrawDelay,
	/// so the bolt shape changes at that interval rather than every frame.
	/// </summary>
	private float lightningDrawElapsedTime = 0.0f;

	[Header("라이트닝 배경(라이트) 애니메이션")]
	public bool lightningBackgroundAnimation = false;

	[Header("배수 증가 시간 (DEF_SEAR_DAMAGE_INCREASE_TICK)")]
	public float damageIncreasePerTime = 4.0f;
	[Header("배수 증가 시간 당 증가값 (DEF_SEAR_DAMAGE_INCREASE_PCT)")]
	public float damageIncreaseRateStep = 30.0f;
	[Header("최대 증가 배수 (DEF_SEAR_DAMAGE_INCREASE_PCT_MAX)")]
	public float damageIncreaseRateMax = 50.0f;

	private LightningBolt lightningBolt;
	/// <summary>
	/// Seconds since the target last changed. It feeds the damage ramp in OnAttack and, when
	/// lightningBackgroundAnimation is set, the LightningBolt draw call. Only the target setter
	/// resets it.
	/// </summary>
	private float damageIncreaseElapsedTime = 0.0f;

	private Transform messageReceiver;

	private Transform _target;
	private Transform target
	{
		get { return(_target); }
		set
		{
			// A new target restarts the ramp and the strand count. Setting the draw timer to the
			// delay makes the next DrawLightning redraw straight away. Assigning the same target
			// again keeps the ramp going.
			if(value != _target)
			{
				damageIncreaseElapsedTime = 0.0f;
				lightningDrawElapsedTime = lightningDrawDelay;
				nowLightningCount = 1;
			}

			_target = value;
			if(_target != null)
			{
				_targetInfo = _target.GetComponent<IUnitTargetInfomation>();
				// The bolt ends at a child named "body" when one exists, otherwise at the target's
				// own transform.
				Transform trBody = _target.FindChild("body");
				if(trBody != null)
				{
					effectPos = trBody;
				}
				else
				{
					effectPos = _target;
				}
			}
			else
			{
				_targetInfo = null;
				effectPos = null;
				ShowLightning(false);
			}

			// A target picked while READY starts the attack cycle at once, instead of waiting for
			// the next READY entry.
			if(state == DEFENCE_SHOOT_STATE.READY && mode.model.defenceController.CheckTargeting(targetInfo))
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
		}
	}
	private Transform effectPos;

	private IUnitTargetInfomation _targetInfo;
	private IUnitTargetInfomation targetInfo{ get{ return(_targetInfo); } }

	public void Awake()
	{
		// The bolt must exist before any state change, because ShowLightning calls lightningBolt
		// without a null check.
		lightningBolt = new LightningBolt(segmentLength, 0);
		lightningBolt.randomValue = randomValue;
		lightningBolt.Init(lightnings, lineRendererPrefab, lightRendererPrefab, tr);

		// Init repeats this block. The attackEffectObj null check means only the first of the two
		// creates the effect.
		if(attackEffectPrefab != null && attackEffectObj == null)
		{
			attackEffectObj = Instantiate(attackEffectPrefab, tr) as GameObject;
			attackEffectObj.transform.localPosition = Vector3.zero;
			attackEffectObj.transform.localRotation = Quaternion.identity;
			attackEffectObj.AddComponent<SoundComponentSFX>().filename = "SFX_Lightning0";
			attackEffectObj.SetActive(false);
		}
	}

    #region implement

    public void Init(ref ObjectAttribute objectAttribute)
    {
        this.objectAttribute = objectAttribute;

        TableDefineConst tableDefineConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
        if(tableDefineConst != null)
        {
            // 라이트닝 특화 정수 설정
            damageIncreasePerTime = tableDefineConst.GetValue("DEF_SEAR_DAMAGE_INCREASE_TICK") / 1000.0f;
            damageIncreaseRateStep = tableDefineConst.GetValue("DEF_SEAR_DAMAGE_INCREASE_PCT") / 10000.0f;
            damageIncreaseRateMax = tableDefineConst.GetValue("DEF_SEAR_DAMAGE_INCREASE_PCT_MAX") / 10000.0f;
        }

		if(attackEffectPrefab != null && attackEffectObj == null)
		{
			attackEffectObj = Instantiate(attackEffectPrefab, tr) as GameObject;
			attackEffectObj.transform.localPosition = Vector3.zero;
			attackEffectObj.transform.localRotation = Quaternion.identity;
			attackEffectObj.AddComponent<SoundComponentSFX>().filename = "SFX_Lightning0";
			attackEffectObj.SetActive(false);
		}

        SetState(DEFENCE_SHOOT_STATE.READY);
    }

    public void OnShoot(Transform messageReceiver, Transform target)
    {
        this.messageReceiver = messageReceiver;
        this.target = target;
    }

	private void OnAttack()
	{
		if(targetInfo != null)
		{
			Sample_Unit unit = targetInfo as Sample_Unit;
			if(unit != null)
			{
				// 라이트닝은 연속 피해시에 추가 데미지 증가 (DEF_SEAR_DAMAGE_INCREASE_TICK, DEF_SEAR_DAMAGE_INCREASE_PCT, DEF_SEAR_DAMAGE_INCREASE_PCT_MAX)
				int damage = (int)((int)objectAttribute.AP + (int)objectAttribute.AP * (damageIncreaseElapsedTime / damageIncreasePerTime * damageIncreaseRateStep));
				int damageMax = (int)((int)objectAttribute.AP * damageIncreaseRateMax);

				// A negative result, or one above damageMax, is replaced by damageMax.
				if(damage < 0 || damage > damageMax)
				{
					damage = damageMax;
				}

				// The strand count grows with damage. With damageMax 500 and lightnings 5, each
				// strand stands for 100 damage, so 160 damage draws 1 strand and 500 draws 5. The
				// count never drops below 1.
				int damagePerLightning = lightnings > 0 ? damageMax / lightnings : 0;
				nowLightningCount = damagePerLightning > 0 ? damage / damagePerLightning : 1;
				if(nowLightningCount <= 0)
				{
					nowLightningCount = 1;
				}

				unit.OnHit(damage, null, false, false);
			}
		}
	}

    public void DieUnit(IUnitTargetInfomation trUnit)
    {
        // Clears the target only when the dying unit is, by reference, the one being struck.
        if (ReferenceEquals(targetInfo, trUnit))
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
		// Re-entering the current state is ignored, so the entry actions below run once per
		// change.
		if (this.state == state)
		{
			return;
		}
		_state = state;

		switch (state)
		{
		case DEFENCE_SHOOT_STATE.NONE:
			ShowLightning(false);
			break;
		case DEFENCE_SHOOT_STATE.READY:
			shootElapsedTime = 0f;
			shootElapsedCount = 0;
			effectElapsedTime = 0f;
		
			// Entering READY with a usable target moves on to EFFECT within the same call.
			if (mode.model.defenceController.CheckTargeting(targetInfo))
			{
				SetState(DEFENCE_SHOOT_STATE.EFFECT);
			}
			break;
		case DEFENCE_SHOOT_STATE.RELOAD:
			break;
		case DEFENCE_SHOOT_STATE.EFFECT:
			ShowLightning(true);
			break;
		case DEFENCE_SHOOT_STATE.SHOOT:
			// After shootCount hits the cycle goes to RELOAD. Until then, UpdateShoot alternates
			// between SHOOT and EFFECT.
			shootElapsedCount++;
			mode.model.defenceController.PlayShake();
			OnAttack();
			if (shootElapsedCount >= objectAttribute.shootCount)
			{
				shootElapsedCount = 0;
				SetState(DEFENCE_SHOOT_STATE.RELOAD);
			}
			break;
		}
	}

    public void UpdateShoot()
    {
		// Runs every frame in every state, so the ramp timer advances and the bolt is shown or
		// hidden whatever the state is.
		DrawLightning();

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

	private void DrawLightning()
	{
		// 연속 피해 계산 - 타겟에 관계없이 시간을 증가시킴
		damageIncreaseElapsedTime += Time.deltaTime;

		// Drawing needs a usable target, an active bolt and an end point. The bolt becomes active
		// only through ShowLightning(true) on entering EFFECT, and any failed check hides it.
		if(mode.model.defenceController.CheckTargeting(targetInfo) == true && lightningBolt.IsActive && effectPos != null)
		{
			lightningDrawElapsedTime += Time.deltaTime;
			if(lightningDrawElapsedTime >= lightningDrawDelay)
			{
				lightningDrawElapsedTime = 0f;

				if(lightningBackgroundAnimation == true)
				{
					// The ramp time is passed only when lightningBackgroundAnimation is set;
					// otherwise -1 is passed.
					lightningBolt.DrawLightning(tr.position, effectPos.position, nowLightningCount, damageIncreaseElapsedTime);
				}
				else
				{
					lightningBolt.DrawLightning(tr.position, effectPos.position, nowLightningCount, -1f);
				}
			}
		}
		else
		{
			ShowLightning(false);
		}
	}

	private void ShowLightning(bool flag)
	{
		lightningBolt.SetActive(flag);
		if(attackEffectObj != null)
		{
			attackEffectObj.SetActive(flag);
		}
	}

    #endregion
	/// <summary>
	/// Releases the bolt and destroys the effect object created in Awake or Init.
	/// </summary>
	private void OnDestroy()
	{
		if(lightningBolt != null)
		{
			lightningBolt.Release();
		}
		Destroy(attackEffectObj);
		attackEffectObj = null;
	}
}

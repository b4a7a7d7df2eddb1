/*
 * Drives a defence through a timed READY, EFFECT, SHOOT and RELOAD cycle in which each shot spends
 * summon mana to recall a configured unit. The mana pool is copied from objectAttribute on Init
 * and only decreases afterwards. Assigning a target through OnShoot, ForceTarget or DieUnit
 * resolves its info and starts an attack from READY; UpdateShoot advances timers each frame and
 * SetState performs entry actions, including the HUD barrack gauge update.
 */
using System;
using UnityEngine;
using JalroRio;

public class DefenceShoot_SummonMinion : DefenceShootBase, IDefenceShoot
{
	private Transform messageReceiver = null;

	private Transform _target = null;
	private Transform target
	{
		get { return this._target; }
		// Resolves the info component on every assignment and, from READY, starts the attack when
		// the controller accepts the target.
		set
		{
			this._target = value;
			if( this._target != null )
			{
				this._targetInfo = this._target.GetComponent<IUnitTargetInfomation>();
			}
			else
			{
				this._targetInfo = null;
			}

			if( this.state == DEFENCE_SHOOT_STATE.READY && mode.model.defenceController.CheckTargeting( this.targetInfo ) )
			{
				this.SetState( DEFENCE_SHOOT_STATE.EFFECT );
			}
		}
	}

	private IUnitTargetInfomation _targetInfo = null;
	private IUnitTargetInfomation targetInfo { get { return this._targetInfo; } }

	private ObjectAttribute objectAttribute = null;

	public string idleAnimName;
	public string attackAnimName;
	protected int shootElapsedCount = 0;

	protected float shootElapsedTime = 0f;
	protected float effectElapsedTime = 0f;
	protected float reloadElapsedTime = 0f;

	private int summonMana = 0;

	public void Init( ref ObjectAttribute objectAttribute )
	{
		this.summonMana = objectAttribute.summonMana;
		this.objectAttribute = objectAttribute;
		SetState( DEFENCE_SHOOT_STATE.READY );
	}

	public void OnShoot( Transform messageReceiver, Transform target )
	{
		// Once mana cannot pay for a summon, new targets are refused, so a READY defence with no
		// target stays idle.
		if( this.summonMana < this.objectAttribute.targetUnitRecallCost )
		{
			return;
		}

		this.messageReceiver = messageReceiver;
		this.target = target;
	}

	public void DieUnit( IUnitTargetInfomation trUnit )
	{
		// Clears the target only if the dying unit is this exact reference.
		if( object.ReferenceEquals( this.targetInfo, trUnit ) )
		{
			this.target = null;
		}
	}

	public void ForceTarget( IUnitTargetInfomation trUnit )
	{
		if( trUnit == null )
		{
			this.target = null;
		}
		else
		{
			this.target = trUnit.trs;
		}
	}

	public void SetState( DEFENCE_SHOOT_STATE state )
	{
		// Skipping an unchanged state also stops the READY to EFFECT recursion from repeating.
		if( this.state == state ) return;

		this._state = state;

		switch( state )
		{
			case DEFENCE_SHOOT_STATE.NONE:
				{
					mode.model.SetAnim( this.idleAnimName );
				}
				break;
			case DEFENCE_SHOOT_STATE.READY:
				{
					this.shootElapsedTime = 0f;
					this.shootElapsedCount = 0;
					this.effectElapsedTime = 0f;

					mode.model.SetAnim( this.idleAnimName );

					// A target still valid after reload starts the next attack immediately.
					if( mode.model.defenceController.CheckTargeting( this.targetInfo ) )
					{
						this.SetState( DEFENCE_SHOOT_STATE.EFFECT );
					}
				}
				break;
			case DEFENCE_SHOOT_STATE.RELOAD:
				{
					mode.model.SetAnim( this.idleAnimName );
				}
				break;
			case DEFENCE_SHOOT_STATE.EFFECT:
				{
					mode.model.SetAnim( this.attackAnimName );
					mode.model.defenceController.OnAttackState( this.tr );
				}
				break;
			case DEFENCE_SHOOT_STATE.SHOOT:
				{
					++this.shootElapsedCount;

					// Leaving the switch here skips both the summon and the shootCount check below
					// in that scene.
					if( GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY ) break;

					if( this.summonMana >= this.objectAttribute.targetUnitRecallCost )
					{
						// Mana is paid before the index check, so a non-positive targetUnitIdx
						// still consumes the cost.
						this.summonMana -= this.objectAttribute.targetUnitRecallCost;

						if( this.objectAttribute.targetUnitIdx <= 0 ) break;

						int[] attList = null;

						// Extra stats go to the summon only when attrIdx is positive, packed as
						// index, value1, value2.
						if( this.objectAttribute.attrIdx > 0 )
						{
							attList = new int[]
							{
								this.objectAttribute.attrIdx,
								this.objectAttribute.attrValue1,
								this.objectAttribute.attrValue2
							};
						}

						SingletonBase<UnitManager>.Instance.Recall_DefenceAvatar( objectAttribute.targetUnitIdx, LayerMask.NameToLayer( "Defensive" ), this.tr.position, this.objectAttribute.targetUnitLevel, null, true, attList );

						UIHUD uiHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
						if( uiHUD != null )
						{
							// Example: mana 10 and cost 4 leaves 6 after the first summon, so the
							// gauge runs for reloadDelay; 2 after the second, so the gauge is
							// disabled and later shots summon nothing.
							if( this.summonMana >= this.objectAttribute.targetUnitRecallCost )
							{
								uiHUD.SetBarrackBuilding( this.objectAttribute.transform, this.objectAttribute.reloadDelay );
							}
							else
							{
								uiHUD.SetBarrackGaugeEnable( this.objectAttribute.transform, false );
							}
						}

						// The build-done effect is parented to the controller at its local origin.
						ParticleSystem effect = Resources.Load<ParticleSystem>( "Effect/FX_BuildDone" );
						ParticleSystem deployEffect = UnityEngine.Object.Instantiate<ParticleSystem>( effect, Vector3.zero, effect.transform.rotation );
						deployEffect.transform.parent = mode.model.defenceController.transform;
						deployEffect.transform.localPosition = Vector3.zero;
						deployEffect.Play();
					}

					// shootCount is a float compared with the integer counter, so 2.5 reloads
					// after the third shot.
					if( this.shootElapsedCount >= this.objectAttribute.shootCount )
					{
						this.shootElapsedCount = 0;
						this.SetState( DEFENCE_SHOOT_STATE.RELOAD );
					}
				}
				break;
		}
	}

	public void UpdateShoot()
	{
		switch( this.state )
		{
			case DEFENCE_SHOOT_STATE.NONE:
				{
				}
				break;
			case DEFENCE_SHOOT_STATE.READY:
				{
				}
				break;
			case DEFENCE_SHOOT_STATE.EFFECT:
				{
					this.effectElapsedTime += Time.deltaTime;
					// The shot comes animEffectShootDelay after the attack animation starts.
					if( this.effectElapsedTime >= this.animEffectShootDelay )
					{
						this.effectElapsedTime = 0f;
						this.SetState( DEFENCE_SHOOT_STATE.SHOOT );
					}
				}
				break;
			case DEFENCE_SHOOT_STATE.SHOOT:
				{
					this.shootElapsedTime += Time.deltaTime;
					// Returns to EFFECT between shots in a burst.
					if( this.shootElapsedTime >= this.objectAttribute.shootDelay )
					{
						this.shootElapsedTime = 0f;

						this.SetState( DEFENCE_SHOOT_STATE.EFFECT );
					}
				}
				break;
			case DEFENCE_SHOOT_STATE.RELOAD:
				{
					this.reloadElapsedTime += Time.deltaTime;
					// reloadDelay adds targetUnitRecallTime to the base delay and scales the sum
					// by ATT_SPEED's reverse value.
					if( this.reloadElapsedTime >= this.objectAttribute.reloadDelay )
					{
						this.reloadElapsedTime = 0f;
						this.SetState( DEFENCE_SHOOT_STATE.READY );
					}
				}
				break;
		}
	}
}

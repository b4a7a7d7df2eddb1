/*
 * Runs one defence building's targeting and per-frame logic. Init points the inbound and outbound
 * trigger colliders at OnEnter and OnExit, sizes them from the ObjectAttribute and initialises
 * every child IDefenceModel. The state setter switches the colliders and pushes a matching model
 * state to each model. UpdateController, called by DefenceManager, runs conditions and models only
 * while the building is idle with HP above zero. listTarget is shared: the collider callbacks fill
 * and prune it, and the models read it. Awake must run before Init and before state is set,
 * because it is what collects the models.
 */
using UnityEngine;
using System.Collections.Generic;
using Ot;

public class DefenceController : MonoBehaviour, IConditionInfomation
{
	public ObjectAttribute objectAttribute;
	public Transform tr;
	public Transform messageReceiver;
	public DefenceCollider inbound;
	public DefenceCollider outbound;

	private ObjectBase _objectBase;
	public ObjectBase objectBase { get { return _objectBase; } }

	/// <summary>
	/// Units that passed OnEnter's layer, tag and attackability checks, with no duplicates; pruned
	/// by OnExit and DieUnit, and emptied by Init.
	/// </summary>
	public List<IUnitTargetInfomation> listTarget = new List<IUnitTargetInfomation>();
	/// <summary>
	/// Stays null until Awake; while it is null, any state assignment becomes NONE.
	/// </summary>
	private IDefenceModel[] models;

	#region 조건. 스킬 / bullet 
	
	private readonly BulletConditionGroup _bulletConditionGroup;
	public BulletConditionGroup BulletConditionGroup { get { return _bulletConditionGroup;} }
	
	private readonly SkillConditionGroup _skillConditionGroup;
	public SkillConditionGroup SkillConditionGroup { get { return _skillConditionGroup; } }

	public DefenceController()
	{
		// Built in the constructor with this controller as owner, so both groups exist before
		// Awake and Init and the getters never return null.
		this._bulletConditionGroup = new BulletConditionGroup(this);
		this._skillConditionGroup = new SkillConditionGroup(this);
	}

	public Dictionary<Global.BulletCondition_Type, BulletConditionBase> DicBulletCondition
	{
		get; set;
	}

	public Dictionary<Global.SkillCondition_BuffType, SkillConditionBase> DicSkillCondition
	{
		get; set;
	}

	public bool IsAction
	{
		get;set;
	}

	public IUnitTargetInfomation UnitTargetInfo
	{
		// Null before Init sets objectBase, or when that ObjectBase does not implement
		// IUnitTargetInfomation.
		get { return this.objectBase as IUnitTargetInfomation; }
	}


	#endregion


	private DEFENCE_STATE _state;
	public DEFENCE_STATE state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			
			// The value is stored first and then overridden, so assigning a state before Awake
			// ends in the default branch and only hides the colliders.
			if(models == null)
				_state = DEFENCE_STATE.NONE;
			
			switch(_state)
			{
				case DEFENCE_STATE.BATTLE :
					if(inbound != null)
						inbound.gameObject.SetActive(true);
					
					if(outbound != null)
						outbound.gameObject.SetActive(outbound.radius > 0);
					
					if(models != null)
					{
						for(int i=0;i<models.Length;++i)
							models[i].SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
					}
					break;
				case DEFENCE_STATE.LOBBY_IDLE :
					if(inbound != null)
						inbound.gameObject.SetActive(false);
					
					if(outbound != null)
						outbound.gameObject.SetActive(false);
					
					if(models != null)
					{
						for(int i=0;i<models.Length;++i)
						{
							// In the lobby, a building under construction or upgrade puts its
							// models in CONSTRUCT; before Init has set objectBase, every model
							// gets LOBBY_IDLE.
							if(objectBase != null)
							{
								if(objectBase.State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT || objectBase.State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE)
									models[i].SetState(DEFENCE_MODEL_STATE.CONSTRUCT);
								else
									models[i].SetState(DEFENCE_MODEL_STATE.LOBBY_IDLE);
							}
							else
								models[i].SetState(DEFENCE_MODEL_STATE.LOBBY_IDLE);
						}
					}					
					break;
				case DEFENCE_STATE.DESTROY :
					// Unlike BATTLE_END, destruction also removes every bullet and skill condition
					// before the colliders and models are switched off.
					this.BulletConditionGroup.Remove_AllBulletCondition();
					this.SkillConditionGroup.Remove_AllSkilltCondition();

					if(inbound != null)
						inbound.gameObject.SetActive(false);
					
					if(outbound != null)
						outbound.gameObject.SetActive(false);
					
					if(models != null)
					{
						for(int i=0;i<models.Length;++i)
							models[i].SetState(DEFENCE_MODEL_STATE.DESTROY);
					}					
					break;
				
				case DEFENCE_STATE.BATTLE_END :
					if(inbound != null)
						inbound.gameObject.SetActive(false);
					
					if(outbound != null)
						outbound.gameObject.SetActive(false);
					
					if(models != null)
					{
						for(int i=0;i<models.Length;++i)
							models[i].SetState(DEFENCE_MODEL_STATE.BATTLE_END);
					}
					break;
					
				default :
					if(inbound != null)
						inbound.gameObject.SetActive(false);
					
					if(outbound != null)
						outbound.gameObject.SetActive(false);
					break;
			}
		}
	}
	
	public DefenceModule_SelectAnimation SelectAnimation;
	private int targetlayer = -1;
	public int TargetLayer
	{
		get
		{
			// -1 means the layer has not been read yet: the first get copies
			// objectBase.TargetLayer, so reading it before Init throws on the null objectBase, and
			// a value set here is never re-read.
			if(targetlayer == -1)
			{
				targetlayer = this.objectBase.TargetLayer;
			}
			return targetlayer;
		}
		set
		{
			targetlayer = value;
		}
	}
	
	void Awake()
	{
		tr = transform;

		// Also searches this object itself; models added after Awake are never picked up.
		models = transform.GetComponentsInChildren<IDefenceModel>();
		if(SelectAnimation == null)
		{
			SelectAnimation = transform.GetComponentInChildren<DefenceModule_SelectAnimation>();
		}
	}
	
	public float GetInboundRadius()
	{
		if(inbound != null)
			return inbound.radius;
		
		return 0;
	}
	
	public float GetOutboundRadius()
	{
		if(outbound != null)
			return outbound.radius;
		
		return 0;
	}
	
	// Called once
	public void Init(Transform MessageReceiver, ObjectAttribute objectAttribute)
	{
		messageReceiver = MessageReceiver;
		// objectBase comes from the receiver, not from this object; TargetLayer, UpdateController
		// and the lobby state all depend on it.
		_objectBase = messageReceiver.GetComponent<ObjectBase>();
		
		this.objectAttribute = objectAttribute;
		
		if(inbound != null)
		{
			// Inbound entry adds a unit and exit drops it; the outbound handlers below are
			// swapped, so a unit entering the outbound sphere is dropped and one leaving it is
			// re-added, if it still passes OnEnter's checks.
			inbound.onEnter = OnEnter;
			inbound.onExit = OnExit;
			inbound.radius = objectAttribute.ATT_DISTANCE.NowValue;
			// Both colliders start disabled; only setting state to BATTLE turns them on.
			inbound.gameObject.SetActive(false);
		}
		
		if(outbound != null)
		{
			outbound.onEnter = OnExit;
			outbound.onExit = OnEnter;
			outbound.radius = (float)objectAttribute.attackDistanceNon;
			outbound.gameObject.SetActive(false);
		}
		
		listTarget.Clear();
		
		if(models != null)
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				// Each model gets the parameter by ref; the field was assigned above, so a model
				// that reassigns it changes only what later models see, not this.objectAttribute.
				models[i].Init(ref objectAttribute);	
			}
		}

		// Conditions added before Init do not survive it.
		SkillConditionGroup.Destroy_AllSkillCondition();
		BulletConditionGroup.Destroy_AllSkillCondition();
	}
	
	public void DieUnit(IUnitTargetInfomation trUnit)
	{
		// Removed from listTarget when present, but forwarded to every model either way.
		if(listTarget.Contains(trUnit))
			listTarget.Remove(trUnit);
		
		if(models != null)
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				models[i].DieUnit(trUnit);
			}
		}
	}
	
	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		if(models != null)
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				models[i].ForceTarget(trUnit);
			}
		}
	}
	
	// Called By Defence Manager
	public void UpdateController()
	{
		if(state == DEFENCE_STATE.NONE) return;
		if(ReferenceEquals(objectBase, null)) return;
		// A building that is not in the IDLE status, or has HP of 0 or less, skips the whole
		// update, conditions included.
		if(objectBase.State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE || objectBase.Attr.HP.NowValue <= 0) return;
		
		// FREEZING is checked first: when both FREEZING and STUN are present, only the freezing
		// condition ticks this frame, and the return skips the other conditions and all models.
		if(!ReferenceEquals(DicBulletCondition, null) && DicBulletCondition.ContainsKey(Global.BulletCondition_Type.FREEZING))
		{
			DicBulletCondition[Global.BulletCondition_Type.FREEZING].OnUpdate();
			return;
		}
		
		if(DicBulletCondition != null && DicBulletCondition.ContainsKey(Global.BulletCondition_Type.STUN))
		{
			DicBulletCondition[Global.BulletCondition_Type.STUN].OnUpdate();
			return;
		}
		
		// Skill conditions tick before bullet conditions, and both tick before the models act.
		this.SkillConditionGroup.SkillCondition_Update();
		this.BulletConditionGroup.BulletCondition_Update();
		
		if(models != null)
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				models[i].UpdateModel();
			}
		}
	}
	
	protected void OnEnter(Collider other)
	{
		if(other.gameObject.layer == TargetLayer)
		{
			if(other.CompareTag("Minion") || other.CompareTag("Avatar"))
			{
				// The unit component is looked up on the collider's transform and its parents, so
				// child colliders of one unit resolve to the same target and the Contains check
				// stops double entries.
				IUnitTargetInfomation _target = other.transform.GetComponentInParent<IUnitTargetInfomation>();
				
				if(!ReferenceEquals(_target, null))
				{
					if(CheckAttackable(_target.Get_UnitType(), _target.Get_MoveType()) && !listTarget.Contains(_target))
						listTarget.Add(_target);
				}				
			}
		}
	}
	
	protected void OnExit(Collider other)
	{
		if(other.gameObject.layer == TargetLayer)
		{
			if(other.CompareTag("Minion") || other.CompareTag("Avatar"))
			{
				IUnitTargetInfomation _target = other.transform.GetComponentInParent<IUnitTargetInfomation>();
				// Models drop the unit as their target before it leaves listTarget; a unit that is
				// not in the list is ignored.
				if(listTarget.Contains(_target))
				{
					if(!ReferenceEquals(models, null))
					{
						for(int i=0,n=models.Length;i<n;++i)
						{
							models[i].DieUnit(_target);
						}
					}
					listTarget.Remove(_target);
				}
			}
		}
	}
	
	private bool CheckAttackable(byte unitType, byte moveType)
	{
		bool returnValue = false;
		// target_type 1 accepts all; 2 needs moveType 1; 3 needs moveType 2; 4 needs unitType 1;
		// any other value rejects all. For example, target_type 2 with a unit of moveType 2
		// returns false.
		switch(objectAttribute.target_type)
		{
			case 1 : returnValue = true; break;
			case 2 :
				if(moveType == 1)
					returnValue = true;
				break;
			case 3 :
				if(moveType == 2)
					returnValue = true;
				break;
			case 4 :
				if(unitType == 1)
					returnValue = true;
				break;
		}
		
		return returnValue;
	}

	public void PlayShake()
	{
		if(objectBase.matRenderer != null)
		{
			// Shows objectBase.rimColor, then after objectBase.delayRimlight seconds LeanTween
			// resets it to black; skipped when no matRenderer is set.
			objectBase.matRenderer.material.SetColor("_RimColor", objectBase.rimColor);
			LeanTween.delayedCall(objectBase.delayRimlight, () =>
			{
				objectBase.matRenderer.material.SetColor("_RimColor", Color.black);
			});
		}
	}
	
	public void OnAttackState(Transform target)
	{
		if(objectBase.stateEffect != null)
		{
			objectBase.stateEffect.OnAttackState(DEFENCE_ATTACK_STATE_TYPE.ATTACK_STATE, target);
		}
		
		// The select animation plays after the state effect, or alone when stateEffect is null.
		if(!ReferenceEquals(SelectAnimation, null))
		{
			SelectAnimation.Play();
		}
	}

	public bool CheckDuplicateTarget(IDefenceModel fromModel, IUnitTargetInfomation targetInfo)
	{
		if(!ReferenceEquals(models, null))
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				// The calling model is skipped, so its own target never counts; the match is by
				// reference, so a null targetInfo returns true whenever another model has no
				// target.
				if(!ReferenceEquals(models[i], fromModel))
				{
					if(ReferenceEquals(models[i].target, targetInfo))
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public void Release()
	{
		// Clears conditions and releases models, but leaves listTarget, the colliders and state as
		// they are.
		this.BulletConditionGroup.Remove_AllBulletCondition();
		this.SkillConditionGroup.Remove_AllSkilltCondition();
	
		if(!ReferenceEquals(models, null))
		{
			for(int i=0,n=models.Length;i<n;++i)
			{
				models[i].Release();
			}
		}
	}
	
	// For Trap
	public bool CheckTargeting(IUnitTargetInfomation checkUnit)
	{
		// Null units and units with HP of 0 or less are rejected before the reaction type is
		// checked.
		if(ReferenceEquals(checkUnit, null) || checkUnit.Get_TargetHP() <= 0)
			return false;
		
		// Each reaction type filters on unit type (1 or 2, with 0 rejected by the ALL_AIR and
		// ALL_LAND cases) and move type (2 for AIR, 1 for LAND); NONE and ALL pass everything. For
		// example, MINION_AIR rejects unitType 2 with moveType 1.
		switch(objectAttribute.trapReactionType)
		{
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_AVATAR : 
			if(checkUnit.Get_UnitType() != 1) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_MINION : 
			if(checkUnit.Get_UnitType() != 2) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_ALL_AIR : 
			if(checkUnit.Get_UnitType() == 0 || checkUnit.Get_MoveType() != 2) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_ALL_LAND : 
			if(checkUnit.Get_UnitType() == 0 || checkUnit.Get_MoveType() != 1) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_AVATAR_AIR : 
			if(checkUnit.Get_UnitType() != 1 || checkUnit.Get_MoveType() != 2) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_AVATAR_LAND : 
			if(checkUnit.Get_UnitType() != 1 || checkUnit.Get_MoveType() != 1) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_MINION_AIR : 
			if(checkUnit.Get_UnitType() != 2 || checkUnit.Get_MoveType() != 2) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_MINION_LAND : 
			if(checkUnit.Get_UnitType() != 2 || checkUnit.Get_MoveType() != 1) return false;
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_NONE :
			break;
		case Global.DEF_TRAP_REACTION_TYPE.DEF_TRAP_REACTION_TYPE_ALL :
			break;
		}
		// A unit that passes the filter still needs IsTargetable to be true.
		return checkUnit.IsTargetable();
	}
}

/*
 * Sample_Unit joins a unit's stats, its targeting and its per-frame behaviour. It keeps a table of
 * mode components keyed by UNIT_MODE. Only the current mode is enabled, except SHADOW, which stays
 * on and is updated next to it. Each switch pushes the previous mode onto StackMode.
 * Set_Infomation, Add_Condition for every mode and Add_AnimationType must come before Spawn,
 * because SwitMode ignores modes that are not registered. After Spawn, Unit_Update runs once per
 * frame, and Release tears everything down. Unit_Animation turns an animation state into an
 * Animator state path.
 */
using System.Collections.Generic;
using Assets.Script.Unit.Mode.ExpertSkill;
using UnityEngine;

/// <summary>
/// 전투 유닛 (아바타 / 미니언) : 능력치, 목표, 컨디션, 그리고 매 프레임 유닛을 움직이는 모드들.
/// The modes (search, move, attack, die) are components added by UnitCreate through Add_Condition; one is enabled at a
/// time. Setting a target, reaching it, losing it and dying switch the mode. The attack fires its skill when the attack
/// mode plays the attack state and skill 0 is ready (the stand-in has no animation events: the hit comes at once).
/// </summary>
public class Sample_Unit : UnitInfo, IUnitTargetInfomation, IConditionInfomation
{
	/// <summary>
	/// Holds one mode per key, and Add_Condition overwrites an earlier entry for the same mode.
	/// Release empties it.
	/// </summary>
	private Dictionary<Global.UNIT_MODE, IUnitMode_Base> m_modes = new Dictionary<Global.UNIT_MODE, IUnitMode_Base>();
	/// <summary>
	/// Stays null until the first SwitMode after Spawn. While it is null, Unit_Update skips the
	/// mode step.
	/// </summary>
	private IUnitMode_Base m_currentMode;
	private Global.UNIT_MODE m_thisMode = Global.UNIT_MODE.TOWN;
	private int m_attakerCount;
	private IUnit_Animation m_animation;
	private DragHit_Event m_dragHit;
	private BulletConditionGroup m_bulletConditionGroup;
	private SkillConditionGroup m_skillConditionGroup;
	private Vector3 m_dragSkillPoint;

	public Transform _targetobject;
	public IUnitTargetInfomation _targetInfo;
	public Vector3 TargetPoint;
	public bool IsBonusDmg;
	public float BonusPercent;
	public bool IsStealth;
	/// <summary>
	/// -1 means no skill is in use. It is set only while an attack or a triggered skill is firing,
	/// then reset to -1.
	/// </summary>
	public int AvailableSkill = -1;
	public int HealerTargeting;
	public bool firstArrowEffect;
	/// <summary>
	/// Returned by conditionInfo. It defaults to the unit itself and is set back to it in
	/// Set_Infomation.
	/// </summary>
	public IConditionInfomation RefCondition;
	/// <summary>
	/// Receives the old mode on every switch that replaces an active mode. Spawn and Release clear
	/// it.
	/// </summary>
	public Stack<Global.UNIT_MODE> StackMode = new Stack<Global.UNIT_MODE>();
	public Dictionary<Global.MINION_ATTR_TYPE, IExpertBase> DicExpertBases;

	public Sample_Unit()
	{
		m_bulletConditionGroup = new BulletConditionGroup(this);
		m_skillConditionGroup = new SkillConditionGroup(this);
		RefCondition = this;
	}

	#region IUnitTargetInfomation

	public string uIdx { get; set; }

	public Transform trs
	{
		get { return transform; }
	}

	public AttributeBase Attribute
	{
		get { return unitAttribute; }
	}

	public IConditionInfomation conditionInfo
	{
		get { return RefCondition; }
	}

	public int attakerCount
	{
		get { return m_attakerCount; }
		// Negative counts are clamped, so setting -1 stores 0.
		set { m_attakerCount = value >= 0 ? value : 0; }
	}

	public int Get_TargetHP()
	{
		// The cast to int truncates, so 0.6 HP reads as 0. The unit then counts as dead in
		// IsTargetable and in the death check of Unit_Update.
		return unitAttribute == null ? 0 : (int)unitAttribute.HP.NowValue;
	}

	// 유닛은 건물 종류가 없다 (-1)
	public int Get_Category()
	{
		return -1;
	}

	public byte Get_UnitType()
	{
		return unitAttribute.UnitType;
	}

	public byte Get_MoveType()
	{
		return unitAttribute.MoveType;
	}

	public int Get_Idx()
	{
		return unitAttribute.ID;
	}

	public float Get_EndReachedDistance()
	{
		return 0.4f;
	}

	public bool IsTargetable()
	{
		// Stealth hides the unit even while it still has HP.
		if (IsStealth)
		{
			return false;
		}
		return Get_TargetHP() > 0;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public void SetMoveAnimationSpeed(float speed)
	{
		if (UnitAnimation != null)
		{
			UnitAnimation.SpeedUp(speed);
		}
	}

	public void AnimationPause(bool state)
	{
		if (UnitAnimation != null)
		{
			UnitAnimation.Paused(state);
		}
	}

	public void OnHit(int damage, Transform trBoomPos = null, bool isMultiBoom = false, bool isForce = false)
	{
		// Hits on a unit with no attribute or with 0 HP are ignored, so damage never lands twice
		// on a dead unit.
		if (unitAttribute == null || Get_TargetHP() <= 0)
		{
			return;
		}
		unitAttribute.OnHit(damage);
	}

	#endregion

	#region IConditionInfomation

	public BulletConditionGroup BulletConditionGroup
	{
		get { return m_bulletConditionGroup; }
	}

	public SkillConditionGroup SkillConditionGroup
	{
		get { return m_skillConditionGroup; }
	}

	public Dictionary<Global.BulletCondition_Type, BulletConditionBase> DicBulletCondition { get; set; }

	public Dictionary<Global.SkillCondition_BuffType, SkillConditionBase> DicSkillCondition { get; set; }

	private bool m_isAction = true;
	public bool IsAction
	{
		get { return m_isAction; }
		// Also copies the flag onto UnitSkill.isAction when a skill exists. When it is false,
		// Unit_Update still updates conditions, experts and the death check, but stops before the
		// current mode.
		set
		{
			m_isAction = value;
			if (GetSkill != null)
			{
				GetSkill.isAction = value;
			}
		}
	}

	public IUnitTargetInfomation UnitTargetInfo
	{
		get { return this; }
	}

	#endregion

	#region Parts

	public UnitAttribute GetAttribute
	{
		get { return unitAttribute; }
	}

	public UnitSkill GetSkill
	{
		get { return unitSkill; }
	}

	public StateEffect GetStateEffect
	{
		get { return stateEffect; }
	}

	public Unit_Hit GetUnitHit
	{
		get { return UnitHit; }
	}

	public IUnit_Animation UnitAnimation
	{
		get { return m_animation; }
	}

	public DragHit_Event GetDragHit()
	{
		// Looked up once and cached. If no child has one, the result stays null and the search
		// runs again on the next call.
		if (m_dragHit == null)
		{
			m_dragHit = GetComponentInChildren<DragHit_Event>();
		}
		return m_dragHit;
	}

	public Transform trHeadEffectPos
	{
		// The hierarchy is searched on every read. When no "head" child exists, the unit's own
		// transform is returned.
		get { return GlobalFunction.RecursiveFindChildTransform(transform, "head") ?? transform; }
	}

	public Transform trBodyEffectPos
	{
		get { return GlobalFunction.RecursiveFindChildTransform(transform, "body") ?? transform; }
	}

	public float conditionEffectScale
	{
		get { return stateEffect == null ? 1f : stateEffect.conditinoEffectScale; }
	}

	#endregion

	#region Target

	public Transform TargetObject
	{
		get { return _targetobject; }
		set
		{
			_targetobject = value;
			// Stays null when the new transform has no IUnitTargetInfomation component.
			_targetInfo = value == null ? null : value.GetComponent<IUnitTargetInfomation>();
			// Clearing the target while moving or attacking drops the unit back to searching.
			// Setting a target while searching starts the move. In any other mode, only the target
			// is stored.
			if (value == null)
			{
				if (m_thisMode == Global.UNIT_MODE.TARGETMOVE || m_thisMode == Global.UNIT_MODE.ATTACK)
				{
					SwitMode(Global.UNIT_MODE.TARGETSEARCH);
				}
			}
			else if (m_thisMode == Global.UNIT_MODE.TARGETSEARCH)
			{
				SwitMode(Global.UNIT_MODE.TARGETMOVE);
			}
		}
	}

	public IUnitTargetInfomation targetInfo
	{
		get { return _targetInfo; }
	}

	// 이동 모드가 목표에 닿았다 : 목표가 있으면 공격, 지점 이동이면 다시 검색
	public bool onTargetReached
	{
		get { return m_thisMode == Global.UNIT_MODE.ATTACK; }
		set
		{
			// Only true has an effect. TARGETMOVE with a target becomes ATTACK, POINTMOVE clears
			// the target and searches again, and every other mode is left unchanged.
			if (!value)
			{
				return;
			}
			if (m_thisMode == Global.UNIT_MODE.TARGETMOVE && _targetobject != null)
			{
				SwitMode(Global.UNIT_MODE.ATTACK);
			}
			else if (m_thisMode == Global.UNIT_MODE.POINTMOVE)
			{
				_targetobject = null;
				_targetInfo = null;
				SwitMode(Global.UNIT_MODE.TARGETSEARCH);
			}
		}
	}

	// 플레이어의 이동 명령 : 목표가 있으면 목표로, 없으면 지점으로
	public void OnTargetClick(ref Vector3 pos, ref Transform targetTrs)
	{
		// Dead units ignore commands. A point move needs a registered POINTMOVE mode; without one,
		// only TargetPoint changes.
		if (Get_TargetHP() <= 0)
		{
			return;
		}
		TargetPoint = pos;
		if (targetTrs != null)
		{
			_targetobject = targetTrs;
			_targetInfo = targetTrs.GetComponent<IUnitTargetInfomation>();
			SwitMode(Global.UNIT_MODE.TARGETMOVE);
		}
		else if (m_modes.ContainsKey(Global.UNIT_MODE.POINTMOVE))
		{
			_targetobject = null;
			_targetInfo = null;
			SwitMode(Global.UNIT_MODE.POINTMOVE);
		}
	}

	#endregion

	#region Modes

	public Dictionary<Global.UNIT_MODE, IUnitMode_Base> getDicCondition
	{
		get { return m_modes; }
	}

	public Global.UNIT_MODE ThisMode
	{
		get { return m_thisMode; }
	}

	public void Set_Infomation(ref UnitAttribute attribute)
	{
		unitAttribute = attribute;
		unitSkill = attribute.unitSkill != null ? attribute.unitSkill : GetComponent<UnitSkill>();
		// Units on the "Offensive" layer aim at "Defensive", and a unit on any other layer aims at
		// "Offensive". The skill gets the same layer.
		TargetLayer = gameObject.layer == LayerMask.NameToLayer("Offensive") ? LayerMask.NameToLayer("Defensive") : LayerMask.NameToLayer("Offensive");
		if (unitSkill != null)
		{
			unitSkill.TargetLayer = TargetLayer;
		}
		// Per-battle state is reset here so that a reused object starts clean. Setting IsAction
		// also re-enables the skill.
		WeakGroup = null;
		AvailableSkill = -1;
		HealerTargeting = 0;
		RefCondition = this;
		IsAction = true;
	}

	public void Add_Condition(Global.UNIT_MODE mode, IUnitMode_Base unitMode, Global.DEF_UNIT_TYPE unitType)
	{
		// The mode itself is stored as its Behaviour, or null if it is not one. Every mode except
		// SHADOW starts disabled, so only SwitMode turns it on.
		unitMode.trs = unitMode as Behaviour;
		unitMode.unitType = unitType;
		unitMode.mode = mode;
		if (mode != Global.UNIT_MODE.SHADOW && unitMode.trs != null)
		{
			unitMode.trs.enabled = false;
		}
		m_modes[mode] = unitMode;
	}

	public void Add_AnimationType(Global.DEF_UNIT_TYPE unitType)
	{
		Animator animator = GetComponentInChildren<Animator>();
		if (animator == null)
		{
			animator = gameObject.AddComponent<Animator>();
		}
		m_animation = new Unit_Animation(animator, unitType);
	}

	public void Add_ExpertSkill(Global.MINION_ATTR_TYPE type, IExpertBase expert)
	{
		if (DicExpertBases == null)
		{
			DicExpertBases = new Dictionary<Global.MINION_ATTR_TYPE, IExpertBase>();
		}
		DicExpertBases[type] = expert;
	}

	public void Spawn(Global.UNIT_MODE mode)
	{
		// Resetting the current mode here means the first SwitMode neither disables a previous
		// mode nor pushes onto StackMode.
		m_thisMode = Global.UNIT_MODE.TOWN;
		m_currentMode = null;
		StackMode.Clear();
		SwitMode(mode);
	}

	public void SwitMode(Global.UNIT_MODE mode)
	{
		IUnitMode_Base next;
		// An unregistered mode is a no-op.
		if (!m_modes.TryGetValue(mode, out next))
		{
			return;
		}
		if (m_currentMode != null && m_currentMode.trs != null)
		{
			// Switching to the mode that is already active does nothing. For example,
			// TARGETSEARCH→TARGETMOVE disables search, pushes TARGETSEARCH and enables move.
			if (m_currentMode == next)
			{
				return;
			}
			m_currentMode.trs.enabled = false;
			StackMode.Push(m_thisMode);
		}
		m_thisMode = mode;
		m_currentMode = next;
		if (next.trs != null)
		{
			next.trs.enabled = true;
		}
	}

	public void UpdateAnimation(Global.Unit_Animation_State state)
	{
		if (m_animation != null)
		{
			m_animation.UpdateAnimation(state);
		}
	}

	// 매 프레임 : 컨디션, 상급 스킬, 현재 모드, 그리고 공격
	public void Unit_Update(float timer)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		m_bulletConditionGroup.BulletCondition_Update();
		m_skillConditionGroup.SkillCondition_Update();
		if (DicExpertBases != null)
		{
			// A copy is iterated, so an expert that changes DicExpertBases during OnUpdate does
			// not break the loop.
			foreach (IExpertBase expert in new List<IExpertBase>(DicExpertBases.Values))
			{
				expert.OnUpdate();
			}
		}
		// This check comes before the IsAction check, so a paused unit whose HP hits 0 still
		// switches to DIE.
		if (m_thisMode != Global.UNIT_MODE.DIE && Get_TargetHP() <= 0 && m_modes.ContainsKey(Global.UNIT_MODE.DIE))
		{
			SwitMode(Global.UNIT_MODE.DIE);
		}
		if (!IsAction || m_currentMode == null)
		{
			return;
		}
		m_currentMode.ModeUpdate();
		if (m_modes.ContainsKey(Global.UNIT_MODE.SHADOW))
		{
			m_modes[Global.UNIT_MODE.SHADOW].ModeUpdate();
		}
		// The skill fires only while the attack mode reports an attack state. Attack then checks
		// the cooldown of skill 0, so it fires at most once per cooldown.
		if (m_thisMode == Global.UNIT_MODE.ATTACK && (m_currentMode.unitState == Global.Unit_Animation_State.ATTACK || m_currentMode.unitState == Global.Unit_Animation_State.ATTACK_AIR))
		{
			Attack();
		}
	}

	// 공격 애니메이션의 타격 시점 : 스킬 0 이 준비되었고 목표가 살아 있으면 친다.
	private void Attack()
	{
		// A target without an info component is attacked whatever its HP.
		if (unitSkill == null || _targetobject == null || (_targetInfo != null && _targetInfo.Get_TargetHP() <= 0))
		{
			return;
		}
		// Any remaining cooldown on skill 0 skips the hit for this frame.
		if (unitSkill.GetRemainCooltime(0) > 0f)
		{
			return;
		}
		OnAttackState(0);
		OnAttackEvent(0);
	}

	public void OnAttackState(int skillNum)
	{
		AvailableSkill = skillNum;
		unitSkill.OnAttackState(skillNum);
	}

	public void OnAttackEvent(int skillNum)
	{
		// BonusPercent is passed on only when IsBonusDmg is set, otherwise 0.
		float bonus = IsBonusDmg ? BonusPercent : 0f;
		unitSkill.OnAttack(skillNum, 0, _targetobject, bonus);
		// Clears the skill in use so that the next attack starts fresh.
		unitSkill.usingSkill = -1;
		AvailableSkill = -1;
	}

	// UnitAttribute 가 HP 0 이 되면 보낸다
	private void OnDie()
	{
		SwitMode(Global.UNIT_MODE.DIE);
	}

	#endregion

	#region Avatar skill / town

	public void Set_DragSkillPoint(Vector3 position)
	{
		m_dragSkillPoint = position;
		if (unitSkill != null)
		{
			unitSkill.dragskill_Position = position;
		}
	}

	public void SetSkillTrigger(int skillNum)
	{
		if (unitSkill == null)
		{
			return;
		}
		// Fires at once toward the stored drag point, with no cooldown check and no bonus damage.
		AvailableSkill = skillNum;
		unitSkill.OnAttackState(skillNum);
		unitSkill.OnAttack(skillNum, 0, _targetobject, 0f, m_dragSkillPoint);
		unitSkill.usingSkill = -1;
		AvailableSkill = -1;
	}

	public void onClicked_AvatarTown()
	{
		UnitMode_TownRoam roam = GetComponent<UnitMode_TownRoam>();
		// The lobby reaction runs as a coroutine on the roam mode, and only while that mode is
		// active and enabled.
		if (roam != null && roam.isActiveAndEnabled)
		{
			roam.StartCoroutine(roam.lobbyTouchAvatar());
		}
	}

	public void OutLine_Rendering(bool value)
	{
		if (UnitHit != null)
		{
			if (value)
			{
				UnitHit.Set_DragSkillColor(Color.white);
			}
			else
			{
				UnitHit.Clear();
			}
		}
	}

	#endregion

	public void Release()
	{
		// A copy is iterated because each mode's Release destroys its component. The table is
		// emptied afterwards.
		foreach (IUnitMode_Base mode in new List<IUnitMode_Base>(m_modes.Values))
		{
			mode.Release();
		}
		m_modes.Clear();
		m_currentMode = null;
		if (DicExpertBases != null)
		{
			foreach (IExpertBase expert in new List<IExpertBase>(DicExpertBases.Values))
			{
				expert.Release();
			}
			DicExpertBases = null;
		}
		StackMode.Clear();
		_targetobject = null;
		_targetInfo = null;
		m_attakerCount = 0;
	}
}

/// <summary>
/// 유닛 애니메이션 : 상태에 맞는 Animator 상태를 튼다 (the stand-in Animator only keeps the state name).
/// </summary>
public class Unit_Animation : IUnit_Animation
{
	private Animator m_animator;
	private Global.DEF_UNIT_TYPE m_unitType;
	/// <summary>
	/// Records the last state asked for, including states that play nothing.
	/// </summary>
	private Global.Unit_Animation_State m_state = Global.Unit_Animation_State.IDLE;
	private float m_speed = 1f;
	private bool m_paused;

	public Unit_Animation(Animator animator, Global.DEF_UNIT_TYPE unitType)
	{
		m_animator = animator;
		m_unitType = unitType;
	}

	public void UpdateAnimation(Global.Unit_Animation_State state)
	{
		m_state = state;
		// States not listed here are recorded but leave the Animator unchanged.
		switch (state)
		{
			case Global.Unit_Animation_State.IDLE:
				m_animator.Play("Base Layer.Idle");
				break;
			case Global.Unit_Animation_State.WALK:
				m_animator.Play("Base Layer.Walk");
				break;
			case Global.Unit_Animation_State.ATTACK:
			case Global.Unit_Animation_State.ATTACK_AIR:
				m_animator.Play("Base Layer.Attack");
				break;
			case Global.Unit_Animation_State.DIE:
				m_animator.Play("Base Layer.Die");
				break;
			case Global.Unit_Animation_State.VICTORY:
				m_animator.Play("Base Layer.Victory");
				break;
			case Global.Unit_Animation_State.DEFEAT:
				m_animator.Play("Base Layer.Defeat");
				break;
		}
	}

	/// <summary>
	/// Only stored; the Animator speed is not touched.
	/// </summary>
	public void SpeedUp(float speed)
	{
		m_speed = speed;
	}

	public void Paused(bool state)
	{
		m_paused = state;
	}

	public void Update_ChangeTime()
	{
	}

	// 죽는 애니메이션 길이 : 아바타 2초, 미니언 1초
	public float Get_DieTime()
	{
		return m_unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR ? 2f : 1f;
	}

	public float Get_ChangeTime
	{
		get { return 0f; }
	}

	public Animator getAnimator
	{
		get { return m_animator; }
	}

	public Global.Unit_Animation_State Get_State
	{
		get { return m_state; }
	}
}

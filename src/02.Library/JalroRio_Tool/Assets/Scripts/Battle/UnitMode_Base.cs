using System;
using System.Collections;
using Pathfinding;
using UnityEngine;

/// <summary>
/// 유닛 모드의 기본형 : 모드가 붙어 있는 유닛, 그리고 모드의 기본 속성들 (the sky modes override them; the others
/// declare their own and implement IUnitMode_Base again).
/// </summary>
public class UnitMode_Base : MonoBehaviour, IUnitMode_Base
{
	private WeakReference m_unitRoot;

	public virtual Behaviour trs { get; set; }
	public virtual Global.DEF_UNIT_TYPE unitType { get; set; }
	public virtual Global.Unit_Animation_State unitState { get; set; }
	public virtual Global.UNIT_MODE mode { get; set; }

	public virtual void ModeUpdate()
	{
	}

	public void Release()
	{
		trs = null;
		Destroy(this);
	}

	protected Sample_Unit getSampleUnit
	{
		get
		{
			if (m_unitRoot == null || m_unitRoot.Target == null)
			{
				m_unitRoot = new WeakReference(GetComponent<Sample_Unit>());
			}
			return m_unitRoot.Target as Sample_Unit;
		}
	}
}

/// <summary>
/// 길을 따라 움직이는 모드의 기본형 : Seeker 가 준 길 (axl) 의 점들을 차례로 따라 목표 지점까지 간다.
/// The stand-in Seeker answers at once with the straight segment to the goal.
/// </summary>
public class AIPath_Clone : MonoBehaviour
{
	public Transform target;
	public bool canSearch = true;
	public bool canMove = true;
	public float endReachedDistance = 0.2f;
	public float pickNextWaypointDist = 0.5f;
	public float turningSpeed = 10f;

	protected Seeker seeker;
	protected Path axl;
	protected int currentWaypointIndex;
	protected bool targetReached;
	protected Vector3 targetPoint;
	protected Vector3 targetDirection;
	protected Vector3 targetPosition;

	// 마지막 구간에 들어섰는지 (길의 끝이 가깝다)
	protected bool closestOnPathCheck
	{
		get { return axl == null || currentWaypointIndex >= axl.vectorPath.Count - 1; }
	}

	protected virtual void Awake()
	{
		seeker = GetComponent<Seeker>();
		if (seeker == null)
		{
			seeker = gameObject.AddComponent<Seeker>();
		}
	}

	// 길 찾기의 결과를 이 모드로 받는다
	protected void OnStart()
	{
		if (seeker == null)
		{
			Awake();
		}
		seeker.pathCallback = OnPathComplete;
	}

	protected void Enable()
	{
		OnStart();
		targetReached = false;
	}

	protected void OnDisable()
	{
		if (seeker != null && seeker.pathCallback == (OnPathDelegate)OnPathComplete)
		{
			seeker.pathCallback = null;
		}
		axl = null;
	}

	public virtual Vector3 GetFeetPosition()
	{
		return transform.position;
	}

	public virtual void SearchPath()
	{
		Vector3 goal = target != null ? target.position : targetPosition;
		targetPoint = goal;
		StartPath(GetFeetPosition(), goal);
	}

	protected void StartPath(Vector3 start, Vector3 end)
	{
		if (seeker == null)
		{
			Awake();
		}
		seeker.StartPath(start, end, OnPathComplete);
	}

	public virtual void OnPathComplete(Path _p)
	{
		if (_p.error)
		{
			return;
		}
		axl = _p;
		currentWaypointIndex = Mathf.Min(1, axl.vectorPath.Count - 1);
		targetReached = false;
	}

	public virtual void OnTargetReached()
	{
	}

	// p 에서 a-b 선분 위로 내린 점을 조금 앞으로 당긴 곳 : 다음에 향할 곳
	protected Vector3 CalculateTargetPoint(Vector3 p, Vector3 a, Vector3 b)
	{
		a.y = p.y;
		b.y = p.y;
		Vector3 segment = b - a;
		float length = segment.magnitude;
		if (length < 0.0001f)
		{
			return b;
		}
		Vector3 dir = segment / length;
		float along = Mathf.Clamp(Vector3.Dot(p - a, dir) + pickNextWaypointDist, 0f, length);
		return a + dir * along;
	}

	protected float Speed
	{
		get
		{
			Sample_Unit unit = GetComponent<Sample_Unit>();
			float speed = unit != null && unit.GetAttribute != null ? (float)unit.GetAttribute.MOVE_SPEED.NowValue : 1f;
			return speed * CommanderManager.instance.AllUnitSpeed;
		}
	}

	// 지금 있는 곳에서 가야 할 속도 : 길의 다음 점으로, 끝에 닿으면 0
	protected virtual Vector3 CalculateVelocity(Vector3 currentPosition)
	{
		if (axl == null || axl.vectorPath.Count == 0)
		{
			return Vector3.zero;
		}
		int last = axl.vectorPath.Count - 1;
		while (currentWaypointIndex < last && XZDistance(currentPosition, axl.vectorPath[currentWaypointIndex]) < pickNextWaypointDist)
		{
			currentWaypointIndex++;
		}
		Vector3 waypoint = axl.vectorPath[currentWaypointIndex];
		Vector3 dir = waypoint - currentPosition;
		dir.y = 0f;
		targetDirection = dir;
		float distance = dir.magnitude;
		if (currentWaypointIndex == last && distance <= endReachedDistance)
		{
			if (!targetReached)
			{
				targetReached = true;
				OnTargetReached();
			}
			return Vector3.zero;
		}
		if (distance < 0.0001f)
		{
			return Vector3.zero;
		}
		float speed = Speed;
		if (Time.deltaTime > 0f)
		{
			speed = Mathf.Min(speed, distance / Time.deltaTime);
		}
		return dir / distance * speed;
	}

	private static float XZDistance(Vector3 a, Vector3 b)
	{
		a.y = 0f;
		b.y = 0f;
		return Vector3.Distance(a, b);
	}

	protected void RotateTowards(Vector3 dir)
	{
		if (dir == Vector3.zero)
		{
			return;
		}
		Quaternion rot = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
		transform.rotation = Quaternion.Euler(0f, rot.eulerAngles.y, 0f);
	}

	// 한 프레임 이동
	protected void AIPathUpdate()
	{
		if (!canMove)
		{
			return;
		}
		Vector3 velocity = CalculateVelocity(GetFeetPosition());
		RotateTowards(targetDirection);
		transform.position += velocity * Time.deltaTime;
	}
}

/// <summary>
/// 떨어지는 유닛의 이동 : 높이 떠서 목표 위로 날아간 다음 내려앉는다. 내려앉으면 공격.
/// </summary>
public class UnitMode_DropdownMove : UnitMode_Base, IUnitMode_Base
{
	private Global.Unit_Animation_State _unitstate;
	private Transform tr;

	public Behaviour trs { get; set; }
	public Global.DEF_UNIT_TYPE unitType { get; set; }
	public Global.UNIT_MODE mode { get; set; }

	public Global.Unit_Animation_State unitState
	{
		get { return _unitstate; }
		set
		{
			_unitstate = value;
			getSampleUnit.UpdateAnimation(_unitstate);
		}
	}

	private void OnEnable()
	{
		tr = transform;
	}

	public void ModeUpdate()
	{
		if (getSampleUnit.TargetObject == null)
		{
			IUnitTargetInfomation found = CommanderManager.instance.Get_SearchTarget(tr, Global.SearchType.NEARBY, getSampleUnit.TargetLayer);
			if (found == null)
			{
				return;
			}
			getSampleUnit.TargetPoint = found.GetPosition();
			getSampleUnit.TargetObject = found.trs;
		}
		Vector3 goal = getSampleUnit.TargetObject.position;
		Vector3 flat = VVector3.GetVec3(goal.x - tr.position.x, 0f, goal.z - tr.position.z);
		float step = (float)getSampleUnit.GetAttribute.MOVE_SPEED.NowValue * CommanderManager.instance.AllUnitSpeed * Time.deltaTime;
		if (flat.magnitude > getSampleUnit.GetAttribute.Range)
		{
			unitState = Global.Unit_Animation_State.WALK;
			tr.position += flat.normalized * Mathf.Min(step, flat.magnitude);
			return;
		}
		if (tr.position.y > 0f)
		{
			tr.position = VVector3.GetVec3(tr.position.x, Mathf.Max(0f, tr.position.y - step * 4f), tr.position.z);
			return;
		}
		unitState = Global.Unit_Animation_State.IDLE;
		getSampleUnit.onTargetReached = true;
	}

	public void Release()
	{
		trs = null;
		tr = null;
		Destroy(this);
	}
}

/// <summary>
/// 예전 방식의 유닛 AI (tk2d 스프라이트 유닛, MinionAI 의 바탕) : 상태와 목표, 공격 시작/멈춤 자리.
/// </summary>
public class UnitAI : MonoBehaviour
{
	public enum State
	{
		IDLE,
		MOVE,
		ATTACK,
		DEATH,
	}

	public State state;
	public Transform targetTransform;
	public bool canMove = true;
	public bool targetReached;
	public Path pathNode;

	protected Transform tr;
	protected UnitSkill unitSkill;

	protected virtual void OnEnable()
	{
		tr = transform;
		unitSkill = GetComponent<UnitSkill>();
	}

	public virtual void OnDisable()
	{
		StopAttack();
	}

	public virtual void Update()
	{
	}

	protected virtual void StartAttack()
	{
	}

	protected virtual void StopAttack()
	{
	}
}

/// <summary>
/// 로비의 아바타 : 이것이 붙은 아바타는 로비에서 눌리면 반응한다 (UnitManager 가 찾는다).
/// </summary>
public class AvatarAI : MonoBehaviour
{
}

/*
 * Animates a defence model with Unity's legacy Animation component and turns it about its vertical
 * axis. UpdateModule picks lobby or battle behaviour from the model's state. In battle it turns
 * toward the target on the ground plane and moves the model itself: to SEARCH_TARGET when the
 * target is invalid, and to ATTACK once facing is close enough. In the lobby it waits a hold time,
 * then turns to a random yaw. needTurn lets models ask whether to go back to ANIM.
 */
using JalroRio;
using UnityEngine;

public class DefenceModule_LegacyAnim : DefenceModuleBase, IDefenceAnimModule, IDefenceModule
{
	public bool turnable;

	public DefenceModule_SelectAnimation ShootAnimation;

	public float turnSpeed = 1f;

	private float turnStep;

	private bool isTurning;

	private Transform _tr;

	private Animation animator;

	private Quaternion lobbyAngle;

	private float idleHoldDelay;

	private float idleHoldElapsedTime;

	private bool _needTurn;

	public Transform tr
	{
		get
		{
			if (_tr == null)
			{
				_tr = base.transform;
			}
			return _tr;
		}
	}

	public bool needTurn
	{
		get
		{
			// Returns false for non-turnable models or when there is no target.
			if (!turnable || model.target == null)
			{
				return false;
			}
			Vector3 vector = (targetCorrectionPos - modelCorrectionPos).normalized;
			float num = Vector3.Dot(tr.forward, vector);
			// A dot product below 0.99 means the facing is more than about 8 degrees off the
			// target direction.
			if (num < 0.99f)
			{
				return true;
			}
			return false;
		}
	}

	private Vector3 modelCorrectionPos
	{
		get
		{
			// Height is dropped so that only the horizontal direction counts when facing a target.
			Vector3 position = tr.position;
			position.y = 0f;
			return position;
		}
	}

	private Vector3 targetCorrectionPos
	{
		get
		{
			Vector3 position = model.target.trs.position;
			position.y = 0f;
			return position;
		}
	}

	private void Awake()
	{
		idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
		// Reset clears animator, so it must run before GetComponent, or the component found here
		// would be lost.
		Reset();
		animator = GetComponent<Animation>();
	}

	private void Start()
	{
		ShootAnimation = GetComponent<DefenceModule_SelectAnimation>();
	}

	public void Init(ref ObjectAttribute objectAttribute)
	{
	}

	public void Reset()
	{
		animator = null;
		isTurning = false;
	}

	public void SetAnimState(string animName)
	{
		if (animator != null)
		{
			animator.Play(animName);
		}
	}

	public void UpdateModule()
	{
		if (model.state == DEFENCE_MODEL_STATE.LOBBY_IDLE)
		{
			UpdateLobby();
		}
		else
		{
			UpdateBattle();
		}
	}

	private void UpdateBattle()
	{
		// Non-turnable models leave ANIM on their first tick, to ATTACK or SEARCH_TARGET depending
		// on the target.
		if (!turnable)
		{
			if (!model.defenceController.CheckTargeting(model.target))
			{
				model.SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			}
			else
			{
				model.SetState(DEFENCE_MODEL_STATE.ATTACK);
			}
			return;
		}
		if (!model.defenceController.CheckTargeting(model.target))
		{
			turnStep = 0f;
			isTurning = false;
			model.SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			return;
		}
		Vector3 vector = (targetCorrectionPos - modelCorrectionPos).normalized;
		Quaternion quaternion = Quaternion.LookRotation(vector);
		float num = Vector3.Dot(tr.forward, vector);
		if (num < 0.99f)
		{
			// turnStep grows every frame, so the lerp fraction rises and the turn speeds up. At
			// turnSpeed 1 and 60 fps it goes 0.017, 0.033, and so on, until the facing check
			// passes.
			turnStep += Time.deltaTime * turnSpeed;
			Quaternion rotation = tr.rotation;
			quaternion.x = rotation.x;
			quaternion.z = tr.rotation.z;
			tr.rotation = Quaternion.Lerp(tr.rotation, quaternion, turnStep);
			return;
		}
		turnStep = 0f;
		isTurning = false;
		model.SetState(DEFENCE_MODEL_STATE.ATTACK);
	}

	private void UpdateLobby()
	{
		if (!turnable)
		{
			return;
		}
		if (isTurning)
		{
			// A lobby turn lasts until turnStep passes 1, which is about 1/turnSpeed seconds. Then
			// the hold timer restarts.
			if (turnStep <= 1f)
			{
				turnStep += Time.deltaTime * turnSpeed;
				tr.rotation = Quaternion.Lerp(tr.rotation, lobbyAngle, turnStep);
				return;
			}
			turnStep = 0f;
			idleHoldElapsedTime = 0f;
			isTurning = false;
			return;
		}
		idleHoldElapsedTime += Time.deltaTime;
		if (idleHoldElapsedTime >= idleHoldDelay)
		{
			// A new hold time is drawn for each idle cycle, so the pauses between turns vary.
			idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
			lobbyAngle = Quaternion.Euler(tr.rotation.x, Random.Range(0f, 360f), tr.rotation.z);
			isTurning = true;
		}
	}

	public void Release()
	{
	}
}

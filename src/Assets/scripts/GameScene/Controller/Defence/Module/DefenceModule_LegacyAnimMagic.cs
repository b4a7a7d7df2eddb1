/*
 * Rotates a defence model that plays legacy Animation clips. In the lobby state it idles by
 * turning to a random yaw, holding for a random delay and repeating. Otherwise it turns toward the
 * model's target while the defence controller still accepts that target. Nothing turns when
 * turnable is off.
 */
using System;
using UnityEngine;

using Bowhead.Library.Context;

public class DefenceModule_LegacyAnimMagic :  DefenceModuleBase, IDefenceAnimModule
{
	public bool turnable;
	public float turnSpeed = 1f;

	private float turnStep;

	private bool isTurning;
	private Transform _tr;
	private Animation animator;

	public Transform tr { get { if (_tr == null) _tr = transform; return _tr; } }

	private Quaternion lobbyAngle;
	private float idleHoldDelay;
	private float idleHoldElapsedTime;
	private bool _needTurn;

	public bool needTurn
	{
		get
		{
			// Any misalignment at all pushes the dot product below 1 and counts as needing a turn.
			if (turnable == false || model.target == null)
				return false;
			
			Vector3 lookDirection = (model.target.trs.position - tr.position).normalized;
			float dotValue = Vector3.Dot(transform.forward, lookDirection);
			if (dotValue < 1f)
				return true;
			else
				return false;
		}
	}

	void Awake()
	{
		idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
		// Reset nulls the animator, so it has to run before GetComponent assigns it.
		Reset();
		animator = GetComponent<Animation>();
	}

	void Start()
	{
	}

#region IDefenceModule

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
			animator.Play(animName);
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
		if (turnable == false)
			return;

		// Losing the target ends any turn and restarts the Lerp weight at zero.
		if (model.defenceController.CheckTargeting(model.target) == false) {
			turnStep = 0f;
			isTurning = false;
			return;
		}

		Vector3 lookDirection;
		Vector3 diffPosition = model.target.trs.position - tr.position;
		lookDirection = diffPosition.normalized;

		Quaternion targetRotation = Quaternion.LookRotation(lookDirection);

		float dotValue = Vector3.Dot(transform.forward, lookDirection);
		if (dotValue < 1f)
		{
			// turnStep is the Lerp weight and grows every frame, so the turn speeds up until the
			// weight reaches 1 and the rotation lands on the target.
			turnStep += Time.deltaTime * turnSpeed;
			targetRotation.x = 0f;
			targetRotation.z = 0f;
			
			tr.rotation = Quaternion.Lerp(tr.rotation, targetRotation, turnStep);
		}
		else
		{
			turnStep = 0f;
			isTurning = false;
		}
	}

	private void UpdateLobby()
	{
		if (turnable == false)
			return;
		
		if (isTurning)
		{
			// At turnSpeed 1 the weight passes 1 after about one second of frames; the next frame
			// then ends the turn and restarts the hold timer.
			if (turnStep <= 1f)
			{
				turnStep += Time.deltaTime * turnSpeed;
				tr.rotation = Quaternion.Lerp(tr.rotation, lobbyAngle, turnStep);
			}
			else
			{
				turnStep = 0f;
				idleHoldElapsedTime = 0f;
				
				isTurning = false;
			}
		}
		else
		{
			idleHoldElapsedTime += Time.deltaTime;
			if (idleHoldElapsedTime >= idleHoldDelay)
			{
				idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
				lobbyAngle = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
				isTurning = true;
			}
		}
	}

	public void Release()
	{
	}

#endregion
}

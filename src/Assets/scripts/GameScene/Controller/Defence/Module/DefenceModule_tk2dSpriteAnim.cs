/*
 * Turns a tk2d sprite tower by showing one of 16 direction frames, each covering 22.5 degrees, one
 * step every 1/16 second. In battle it steps toward the frame facing the target, then sets the
 * model to ATTACK, or to SEARCH_TARGET when there is no target. In the lobby it swings between its
 * start frame and random frames with random holds. isSpriteAnimOnly disables all turning.
 */
using UnityEngine;

using Bowhead.Library.Context;

public class DefenceModule_tk2dSpriteAnim : DefenceModuleBase, IDefenceAnimModule
{
	[Header("[ tk2d sprite anim만 사용할경우 체크 ]")]
	public bool isSpriteAnimOnly = false;

	private float turningDelay;
	private int turningCount = 16;
	private float turningAngle;
	
	private int turningFrame;
	private float turningElapsedTime;
	
	private int idleOriginFrame;
	private int idleTargetFrame;
	private float idleHoldDelay;
	private float idleHoldElapsedTime;
	
	private bool isTurning;

	private tk2dSpriteAnimator animator;

	private bool _needTurn;

	public bool needTurn
	{
		get
		{
			if (isSpriteAnimOnly)
				return false;
			
			if (model.target == null)
				return false;
			
			// True when the target's direction maps to a different frame than the one shown.
			int turningFrame = this.CalculateTurningFrame(model.target.trs.position - model.defenceController.tr.position);
			if (this.turningFrame != turningFrame)
				return true;
			else
				return false;
		}
	}

	void Awake()
	{
		Reset();

		animator = GetComponent<tk2dSpriteAnimator>();

		turningDelay = 1f / turningCount;

		turningAngle = 360f / turningCount;

		// The start frame faces a point half a cell width along -z from the world origin, and it
		// also serves as the lobby's resting frame.
		turningFrame = CalculateTurningFrame(Vector3.back * JalroRio.SingletonBase<CellManager>.Instance.CellSizeX / 2f - model.defenceController.tr.position);

		idleOriginFrame = turningFrame;
		idleTargetFrame = turningFrame;
		idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
	}

	void Start()
	{
		animator.PlayFromFrame(turningFrame);
		animator.Stop();
	}

#region IDefenceModule

	public void Init(ref ObjectAttribute objectAttribute)
	{
	}

	public void Reset()
	{
		animator = null;
		turningElapsedTime = 0f;
		isTurning = false;
		turningFrame = 0;
	}

	public void SetAnimState(string animName)
	{
		if (animator != null && animator.GetClipByName(animName) != null)
		{
			animator.Stop();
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
		if (isSpriteAnimOnly)
			return;
		
		if (model.target == null)
		{
			isTurning = false;
			model.SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			return;
		}
		
		if (animator == null)
		{
			isTurning = false;
			return;
		}

		int targetFrame = CalculateTurningFrame(model.target.trs.position - model.defenceController.tr.position);

		if (turningFrame != targetFrame)
		{
			if (isTurning == false)
			{
				isTurning = true;
				turningElapsedTime = 0f;
			}

			turningElapsedTime += Time.deltaTime;
			if (turningElapsedTime >= turningDelay)
			{
				turningElapsedTime = 0f;
				
				// Counts the steps both ways round the ring and moves the shorter way, going
				// upward on a tie. From frame 2 to frame 14 the upward count is 12 and the
				// downward count is 4, so the frame becomes 1.
				int resultAdd = targetFrame - turningFrame;
				if (resultAdd < 0)
					resultAdd += turningCount;
				int resultSub = turningFrame - targetFrame;
				if (resultSub < 0)
					resultSub += turningCount;
				
				if (resultAdd <= resultSub)
				{
					turningFrame = (turningFrame + 1) % turningCount;
				}
				else
				{
					turningFrame = (turningCount + turningFrame - 1) % turningCount;
				}
				
				animator.PlayFromFrame(turningFrame);
				
				animator.Stop();
			}
		}
		else
		{
			isTurning = false;
			// ATTACK is set only once the shown frame matches the target's frame.
			model.SetState(DEFENCE_MODEL_STATE.ATTACK);
		}


	}

	private void UpdateLobby()
	{
		if (isSpriteAnimOnly)
			return;
		
		if (turningFrame == idleTargetFrame)
		{
			idleHoldElapsedTime += Time.deltaTime;
			if (idleHoldElapsedTime >= idleHoldDelay)
			{
				idleHoldDelay = GlobalFunction.GetModelIdleHoldTime();
				idleHoldElapsedTime = 0f;

				// Holds alternate between a random frame and the start frame, and the random frame
				// may equal the start frame.
				if (idleTargetFrame == idleOriginFrame)
				{
					idleTargetFrame = UnityEngine.Random.Range(0, turningCount);
				}
				else
				{
					idleTargetFrame = idleOriginFrame;
				}
			}
		}

		if (turningFrame != idleTargetFrame)
		{
			if (isTurning == false)
			{
				isTurning = true;
				turningElapsedTime = 0f;
			}
			
			turningElapsedTime += Time.deltaTime;
			if (turningElapsedTime >= turningDelay)
			{
				turningElapsedTime = 0f;
				
				int resultAdd = idleTargetFrame - turningFrame;
				if (resultAdd < 0)
					resultAdd += turningCount;
				int resultSub = turningFrame - idleTargetFrame;
				if (resultSub < 0)
					resultSub += turningCount;

				if (resultAdd <= resultSub)
				{
					turningFrame = (turningFrame + 1) % turningCount;
				}
				else
				{
					turningFrame = (turningCount + turningFrame - 1) % turningCount;
				}

				animator.PlayFromFrame(turningFrame);
				
				animator.Stop();
			}
		}
		else
		{
			isTurning = false;
		}
	}

	

	private int CalculateTurningFrame(Vector3 targetPosition)
	{
		// Measures the angle from -z around the y axis to the direction, from 0 to 360, then adds
		// half a sector so frame 0 is centred on -z. A direction of +x gives 90 + 11.25 = 101.25,
		// which is frame 4, and -x gives 281.25, which is frame 12.
		float forwardAngle = Vector3.Angle(Vector3.back, targetPosition);

		if (Vector3.Cross(Vector3.back, targetPosition).y > 0)
			forwardAngle = 360f - forwardAngle;

		forwardAngle += turningAngle / 2f;
		if (forwardAngle >= 360f)
			forwardAngle -= 360f;

		return Mathf.FloorToInt(forwardAngle / turningAngle);
	}

	public void Release()
	{
	}

#endregion
}

/*
 * Drives a tk2d-animated minion from its movement and attack flags. Each frame it picks an action
 * prefix (idle_, run_, atk_) and an eight-way facing suffix, plays that clip if it is not already
 * playing, and runs state exit and entry actions on the change. A coroutine paces attacks: it
 * waits for an available skill, sets attacking, and waits until the attack clip's completion
 * callback clears it. Clip frames tagged "OnAttack" apply the skill's effect.
 */
using JalroRio;
using System;
using System.Collections;
using UnityEngine;

public class MinionAI : UnitAI
{
	public enum Direction
	{
		NE,
		N,
		NW,
		W,
		SW,
		S,
		SE,
		E
	}
	public MinionAI.Direction UnitDirection;
	protected tk2dSpriteAnimator animator;
	protected bool attacking;
	protected int availableSkill = -1;
	protected override void OnEnable()
	{
		base.OnEnable();
		if (this.animator == null)
		{
			this.animator = base.GetComponentInChildren<tk2dSpriteAnimator>();
		}
		if (this.animator != null)
		{
			// The handler is added on enable and removed on disable, so repeated enable/disable
			// cycles do not stack handlers.
			this.animator.AnimationEventTriggered +=  new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.AnimationEventHandler);
		}
	}
	public override void OnDisable()
	{
		base.OnDisable();
		if (this.animator != null)
		{
			this.animator.AnimationEventTriggered -= new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.AnimationEventHandler);
		}
	}
	public override void Update()
	{
		base.Update();
		this.SetAnimation();
	}
	/// <summary>
	/// Runs only when a new clip starts, so exit and entry actions fire once per actual state
	/// change. Entering ATTACK spends the chosen skill and hooks EndAttack to clip completion.
	/// Leaving ATTACK unhooks it.
	/// </summary>
	private void UpdateState(UnitAI.State newState)
	{
		if (this.state == newState)
		{
			return;
		}
		switch (this.state)
		{
		case UnitAI.State.IDLE:
			break;
		case UnitAI.State.MOVE:
			this.tr.SendMessage("OnMoveStateExit", SendMessageOptions.DontRequireReceiver);
			break;
		case UnitAI.State.ATTACK:
			this.animator.AnimationCompleted = null;
			break;
		case UnitAI.State.DEATH:
			break;
		}
		this.state = newState;
		switch (this.state)
		{
		case UnitAI.State.IDLE:
			break;
		case UnitAI.State.MOVE:
			this.tr.SendMessage("OnMoveStateEnter", SendMessageOptions.DontRequireReceiver);
			break;
		case UnitAI.State.ATTACK:
			this.tr.SendMessage("OnAttackState", 0, SendMessageOptions.DontRequireReceiver);
			this.unitSkill.Use(this.targetTransform, this.availableSkill);
			this.animator.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.EndAttack);
			break;
		case UnitAI.State.DEATH:
			break;
		}
	}
	private void SetAnimation()
	{
		string text = string.Empty;
		UnitAI.State newState = UnitAI.State.IDLE;
		if (this.targetReached || this.pathNode == null)
		{
			if (this.attacking)
			{
				text = "atk_";
				newState = UnitAI.State.ATTACK;
			}
			else
			{
				text = "idle_";
				newState = UnitAI.State.IDLE;
			}
		}
		else if (this.canMove)
		{
			text = "run_";
			newState = UnitAI.State.MOVE;
		}
		else
		{
			text = "idle_";
			newState = UnitAI.State.IDLE;
		}
		bool flipX = false;
		text += this.SetDirection(ref flipX);
		this.animator.Sprite.FlipX = flipX;
		// Returning here keeps the running clip from restarting and skips UpdateState while the
		// state is unchanged.
		if (this.animator.IsPlaying(text))
		{
			return;
		}
		this.animator.Play(text);
		this.UpdateState(newState);
	}
	/// <summary>
	/// Maps the facing to a sector from 0 to 7 by adding 22.5° and dividing by 45°. The facing is
	/// the unit's own forward while moving, otherwise the direction to the target. Example: forward
	/// along +X gives an angle of 90, the cross product's y is positive so it becomes 270, plus
	/// 22.5 is 292.5, which is sector 6, clip "se" unflipped. Sectors 2 to 4 reuse the ne/e/se
	/// clips with FlipX, so each action needs only five directional clips.
	/// </summary>
	private string SetDirection(ref bool flipX)
	{
		int num = 0;
		if (!this.targetReached || this.targetTransform == null)
		{
			float num2 = Vector3.Angle(Vector3.forward, this.tr.forward);
			Vector3 vector = Vector3.Cross(Vector3.forward, base.transform.forward);
			if (vector.y > 0f)
			{
				num2 = 360f - num2;
			}
			num2 += 22.5f;
			if (num2 >= 360f)
			{
				num2 -= 360f;
			}
			num = Mathf.FloorToInt(num2 / 45f);
			// Enum.Parse on the numeric string yields the member with that value, so UnitDirection
			// follows the sector order NE to E.
			this.UnitDirection = (MinionAI.Direction)Enum.Parse(typeof(MinionAI.Direction), num.ToString());
		}
		else
		{
			Vector3 a = this.targetTransform.position - this.tr.position;
			Vector3 normalized = a.normalized;
			float num3 = Vector3.Angle(Vector3.forward, normalized);
			if (Vector3.Cross(Vector3.forward, normalized).y > 0f)
			{
				num3 = 360f - num3;
			}
			num3 += 22.5f;
			if (num3 >= 360f)
			{
				num3 -= 360f;
			}
			num = Mathf.FloorToInt(num3 / 45f);
			this.UnitDirection = (MinionAI.Direction)Enum.Parse(typeof(MinionAI.Direction), num.ToString());
		}
		switch (num)
		{
		case 0:
			flipX = false;
			return "ne";
		case 1:
			flipX = false;
			return "n";
		case 2:
			flipX = true;
			return "ne";
		case 3:
			flipX = true;
			return "e";
		case 4:
			flipX = true;
			return "se";
		case 5:
			flipX = false;
			return "s";
		case 6:
			flipX = false;
			return "se";
		case 7:
			flipX = false;
			return "e";
		default:
			return string.Empty;
		}
	}
	private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
	{
		// Only frames tagged "OnAttack" trigger the skill effect. Other tagged frames and untagged
		// frames are ignored.
		string eventInfo = clip.GetFrame(frameNum).eventInfo;
		if (eventInfo != null)
		{
			if (!(eventInfo == "OnAttack"))
			{
				return;
			}
			this.unitSkill.OnAttack(this.availableSkill, 0, null, 0f, null);
		}
	}
	private void EndAttack(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		this.attacking = false;
		this.availableSkill = -1;
	}
	protected override void StartAttack()
	{
		base.StartAttack();
		// The coroutine is started by name so that StopAttack can stop it with the same string.
		base.StartCoroutine("AttackCoroutine");
	}
	protected override void StopAttack()
	{
		base.StopAttack();
		this.attacking = false;
		this.availableSkill = -1;
		base.StopCoroutine("AttackCoroutine");
	}
	/// <summary>
	/// Polls GetAvailableSkill once per frame until it returns a non-negative index, then holds
	/// while attacking is true. EndAttack or StopAttack clears the flag, which starts the next
	/// round.
	/// </summary>
	private IEnumerator AttackCoroutine()
	{
		for (;;)
		{
			this.availableSkill = this.unitSkill.GetAvailableSkill();
			while (this.availableSkill < 0)
			{
				yield return null;
				this.availableSkill = this.unitSkill.GetAvailableSkill();
			}
			this.attacking = true;
			while (this.attacking)
			{
				yield return null;
			}
		}
	}
	private void OnDie()
	{
		SingletonBase<UnitManager>.Instance.Despawn(this.tr);
	}
}

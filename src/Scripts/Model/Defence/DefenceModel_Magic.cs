/*
 * Runs a defence model's state machine that plays timed idle, targeting and attack animation
 * stages as coroutines before firing. SetState stores the new state and starts that state's work,
 * and UpdateModel runs each tick to drive the search, attack or anim module for the current state.
 * Entering ANIM starts three coroutines side by side: an on-screen countdown, the targeting effect
 * placed on the target, and the attack stage, which switches to ATTACK when its delays run out.
 * ATTACK fires only while the targeting effect is still shown, then goes back to NONE through the
 * idle stage. Init must run first, because it prepares the four stage data with the model's
 * transform.
 */
using System.Collections;
using JalroRio;

public class DefenceModel_Magic : DefenceModelBase, IDefenceModel
{
	public int alertTimerMsgIndex;

	public int alertTimerEndMsgIndex;

	public DefenceAnimStateData targetingStateData;

	public DefenceAnimStateData idleStateData;

	public DefenceAnimStateData attackStateData;

	public DefenceAnimStateData lobbyIdleStateData;

	/// <summary>
	/// Only the targeting stage is initialised with true. If the state is already NONE, the guard
	/// in SetState turns the final call into a no-op.
	/// </summary>
	public override void Init(ref ObjectAttribute objectAttribute)
	{
		base.Init(ref objectAttribute);
		targetingStateData.init(true, tr);
		idleStateData.init(false, tr);
		attackStateData.init(false, tr);
		lobbyIdleStateData.init(false, tr);
		SetState(DEFENCE_MODEL_STATE.NONE);
	}

	/// <summary>
	/// PlayAnim exits at once when there is no anim module, so a model without one shows no idle
	/// stage here.
	/// </summary>
	private void Start()
	{
		StartCoroutine(PlayAnim(idleStateData));
	}

	public void DieUnit(IUnitTargetInfomation trUnit)
	{
		// The cast to object forces a reference comparison with the dying unit.
		if ((object)target == trUnit)
		{
			target = null;
		}
		attackModule.DieUnit(trUnit);
	}

	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		target = trUnit;
		attackModule.ForceTarget(trUnit);
	}

	/// <summary>
	/// The early return means re-entering the current state starts no new coroutines. Some cases
	/// call SetState again (ANIM to ATTACK, ATTACK to SEARCH_TARGET), so one call can pass through
	/// several states.
	/// </summary>
	public void SetState(DEFENCE_MODEL_STATE state)
	{
		if (this.state == state)
		{
			return;
		}
		_state = state;
		switch (state)
		{
		case DEFENCE_MODEL_STATE.NONE:
			if (destroyDisableModel)
			{
				base.gameObject.SetActive(true);
			}
			targetingStateData.ShowEffect(false);
			// Unity refuses to start a coroutine on an inactive object, so the idle stage is only
			// started while the object is active in the hierarchy.
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(PlayAnim(idleStateData));
			}
			break;
		case DEFENCE_MODEL_STATE.CONSTRUCT:
			if (destroyDisableModel)
			{
				base.gameObject.SetActive(false);
			}
			break;
		case DEFENCE_MODEL_STATE.LOBBY_IDLE:
			base.gameObject.SetActive(true);
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(PlayAnim(lobbyIdleStateData));
			}
			break;
		case DEFENCE_MODEL_STATE.SEARCH_TARGET:
			StartCoroutine(PlayAnim(idleStateData));
			break;
		case DEFENCE_MODEL_STATE.ANIM:
			if (animModule == null)
			{
				SetState(DEFENCE_MODEL_STATE.ATTACK);
				break;
			}
			StartCoroutine(AlertMessage());
			// The targeting effect is placed at the target's transform, so target must be set
			// before entering ANIM.
			StartCoroutine(PlayAnim(targetingStateData, target.trs));
			// This stage waits its pre delay, plays, waits its after delay and then calls
			// SetState(ATTACK). The targeting and countdown coroutines run at the same time.
			StartCoroutine(PlayAnim(attackStateData, null, true, DEFENCE_MODEL_STATE.ATTACK));
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			// The shot goes to the targeting effect's transform, not to the target. If NONE or
			// DESTROY has already hidden the effect, the model searches again instead.
			if (targetingStateData.effectObj != null && targetingStateData.effectObj.activeInHierarchy)
			{
				targetingStateData.ShowEffect(false);
				attackModule.OnShoot(defenceController.tr, targetingStateData.effectObj.transform);
				// Returns to NONE after 1 second plus the idle stage's delays. For example, with
				// idle pre 0.5 and after 0.2, the idle animation starts at 1.5 s and NONE follows
				// at 1.7 s.
				StartCoroutine(PlayAnim(idleStateData, null, false, DEFENCE_MODEL_STATE.NONE, 1f));
			}
			else
			{
				SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			}
			break;
		case DEFENCE_MODEL_STATE.DESTROY:
			if (destroyDisableModel)
			{
				base.gameObject.SetActive(false);
			}
			targetingStateData.ShowEffect(false);
			ForceTarget(null);
			if (destroyModule != null)
			{
				destroyModule.OnDefenceDestroy();
			}
			// Stops any pending PlayAnim so it cannot later call SetState(ATTACK) or
			// SetState(NONE) on a destroyed model. It also stops the countdown.
			StopAllCoroutines();
			break;
		case DEFENCE_MODEL_STATE.BATTLE_END:
			ForceTarget(null);
			StopAllCoroutines();
			break;
		}
	}

	public void UpdateModel()
	{
		// In ANIM and ATTACK only modules are ticked; leaving those states is driven by the
		// PlayAnim coroutines started in SetState.
		switch (state)
		{
		case DEFENCE_MODEL_STATE.NONE:
			break;
		case DEFENCE_MODEL_STATE.LOBBY_IDLE:
			if (animModule != null)
			{
				animModule.UpdateModule();
			}
			break;
		case DEFENCE_MODEL_STATE.SEARCH_TARGET:
			attackModule.UpdateModule();
			searchModule.UpdateModule();
			break;
		case DEFENCE_MODEL_STATE.ANIM:
			if (animModule != null)
			{
				animModule.UpdateModule();
			}
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			attackModule.UpdateModule();
			break;
		}
	}

	/// <summary>
	/// Waits delay, then the stage's preEffectDelay, plays its animation and shows its effect,
	/// waits afterEffectDelay, and finally switches to state when nextState is true. Example: delay
	/// 0, pre 2, after 0.5 switches the state at 2.5 s.
	/// </summary>
	private IEnumerator PlayAnim(DefenceAnimStateData defenceAnimStateData, UnityEngine.Transform effectPos = null, bool nextState = false, DEFENCE_MODEL_STATE state = DEFENCE_MODEL_STATE.NONE, float delay = 0f)
	{
		if (animModule == null)
		{
			yield break;
		}
		if (defenceAnimStateData != null)
		{
			yield return YieldInsturctionCache.WaitForSeconds(delay);
			yield return YieldInsturctionCache.WaitForSeconds(defenceAnimStateData.preEffectDelay);
			if (!string.IsNullOrEmpty(defenceAnimStateData.animName))
			{
				animModule.SetAnimState(defenceAnimStateData.animName);
			}
			defenceAnimStateData.ShowEffect(true, effectPos);
			// Showing the attack stage hides the idle effect and the reverse, so these two effects
			// are not left on together.
			if ((object)defenceAnimStateData == attackStateData)
			{
				idleStateData.ShowEffect(false);
			}
			if ((object)defenceAnimStateData == idleStateData)
			{
				attackStateData.ShowEffect(false);
			}
			yield return YieldInsturctionCache.WaitForSeconds(defenceAnimStateData.afterEffectDelay);
		}
		if (nextState)
		{
			SetState(state);
		}
	}

	private IEnumerator AlertMessage()
	{
		// The countdown length matches the attack stage's total wait. Example: pre 2.0 and after
		// 0.5 give 2.5 s, which prints 3, 2 and 1 as the ceiling drops, then the end message.
		float msgTime = attackStateData.preEffectDelay + attackStateData.afterEffectDelay;
		// Nothing is shown when the wait is zero or negative, or when neither message index is
		// above zero.
		if (!(msgTime <= 0f) && (alertTimerMsgIndex > 0 || alertTimerEndMsgIndex > 0))
		{
			UISystemMessage sysMsg = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
			if (!(sysMsg == null))
			{
				float msgElapsedTime = 0f;
				int showedTimer = 0;
				while (true)
				{
					msgElapsedTime += UnityEngine.Time.deltaTime;
					int remainTimer = UnityEngine.Mathf.CeilToInt(msgTime - msgElapsedTime);
					if (remainTimer <= 0)
					{
						break;
					}
					// A message is printed only when the rounded-up seconds change, so each number
					// appears once.
					if (showedTimer != remainTimer)
					{
						showedTimer = remainTimer;
						if (alertTimerMsgIndex > 0)
						{
							sysMsg.PrintText(string.Format(GlobalFunction.GetString(alertTimerMsgIndex), remainTimer));
						}
					}
					// deltaTime is added once per frame, so elapsed time follows frame time.
					yield return YieldInsturctionCache.WaitForEndOfFrame;
				}
				if (alertTimerEndMsgIndex > 0)
				{
					sysMsg.PrintText(GlobalFunction.GetString(alertTimerEndMsgIndex));
				}
			}
		}
	}

	public void SetAnim(string animName)
	{
		if (!(animModule == null) && !string.IsNullOrEmpty(animName))
		{
			animModule.SetAnimState(animName);
		}
	}

	public void Release()
	{
		// Coroutines are stopped before the stage data are released, so no running stage touches
		// released data.
		StopAllCoroutines();
		targetingStateData.Release();
		idleStateData.Release();
		attackStateData.Release();
		lobbyIdleStateData.Release();
	}
}

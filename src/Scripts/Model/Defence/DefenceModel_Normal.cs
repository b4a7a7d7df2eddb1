/*
 * Runs a defence model that has no coroutines and re-checks its target through the controller at
 * each step. With a valid target, ANIM hands control to the anim module, which moves the model to
 * ATTACK or SEARCH_TARGET itself (as in DefenceModule_LegacyAnim.cs). ATTACK fires at the target
 * when it is entered. Each tick, UpdateModel falls back to search when the target is lost, and
 * returns to ANIM when the anim module reports needTurn.
 */
using JalroRio;
using UnityEngine;

public class DefenceModel_Normal : DefenceModelBase, IDefenceModel
{
	public override void Init(ref ObjectAttribute objectAttribute)
	{
		base.Init(ref objectAttribute);
		SetState(DEFENCE_MODEL_STATE.NONE);
	}

	public void DieUnit(IUnitTargetInfomation trUnit)
	{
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
			break;
		case DEFENCE_MODEL_STATE.CONSTRUCT:
			if (destroyDisableModel)
			{
				base.gameObject.SetActive(false);
			}
			break;
		case DEFENCE_MODEL_STATE.LOBBY_IDLE:
			base.gameObject.SetActive(true);
			break;
		case DEFENCE_MODEL_STATE.ANIM:
			// Losing the target sends the model back to search. With a target but no anim module,
			// it skips turning and attacks at once.
			if (!defenceController.CheckTargeting(target))
			{
				SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			}
			else if (animModule == null)
			{
				SetState(DEFENCE_MODEL_STATE.ATTACK);
			}
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			if (defenceController.CheckTargeting(target))
			{
				// OnShoot runs once on entering ATTACK. After that, UpdateModel keeps ticking the
				// attack module while the target stays valid and no turn is needed.
				attackModule.OnShoot(defenceController.tr, target.trs);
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
			ForceTarget(null);
			if (destroyModule != null)
			{
				destroyModule.OnDefenceDestroy();
			}
			break;
		case DEFENCE_MODEL_STATE.BATTLE_END:
			ForceTarget(null);
			StopAllCoroutines();
			break;
		}
	}

	public void UpdateModel()
	{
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
			// While turning, the attack module is ticked only when the target is no longer valid.
			if (!defenceController.CheckTargeting(target))
			{
				attackModule.UpdateModule();
			}
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			if (!defenceController.CheckTargeting(target))
			{
				SetState(DEFENCE_MODEL_STATE.SEARCH_TARGET);
			}
			else if (animModule != null && animModule.needTurn)
			{
				SetState(DEFENCE_MODEL_STATE.ANIM);
			}
			else
			{
				attackModule.UpdateModule();
			}
			break;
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
	}
}

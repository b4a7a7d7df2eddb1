/*
 * Runs a defence model that summons the user's chosen avatar once instead of shooting; it has no
 * attack-module calls. Entering ATTACK starts the SummonAvatar coroutine unless the current scene
 * is RECORD_PLAY. isSummoned allows a single summon until Init or Release clears it. The coroutine
 * spawns an effect on the model, waits effectDelay, recalls the avatar at the model's position on
 * the "Defensive" layer, and runs the avatar skill effect when one is set.
 */
using System.Collections;
using JalroRio;
using UnityEngine;

public class DefenceModel_SummonAvatar : DefenceModelBase, IDefenceModel
{
	public GameObject effectPrefab;

	public float effectDelay;

	/// <summary>
	/// Set at the start of a summon attempt and cleared only by Init and Release.
	/// </summary>
	private bool isSummoned;

	public override void Init(ref ObjectAttribute objectAttribute)
	{
		base.Init(ref objectAttribute);
		isSummoned = false;
		SetState(DEFENCE_MODEL_STATE.NONE);
	}

	public void DieUnit(IUnitTargetInfomation trUnit)
	{
		if ((object)target == trUnit)
		{
			target = null;
		}
	}

	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		target = trUnit;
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
			if (animModule == null)
			{
				// Without an anim module the model goes straight to summoning.
				SetState(DEFENCE_MODEL_STATE.ATTACK);
			}
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			// In the RECORD_PLAY scene the state still becomes ATTACK, but nothing is summoned.
			if (GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.RECORD_PLAY)
			{
				StartCoroutine(SummonAvatar());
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
			// Cancels a summon still waiting on effectDelay. Because isSummoned is already true,
			// the summon is not retried until Release or Init.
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
			searchModule.UpdateModule();
			break;
		case DEFENCE_MODEL_STATE.ANIM:
			if (animModule != null)
			{
				animModule.UpdateModule();
			}
			break;
		case DEFENCE_MODEL_STATE.ATTACK:
			// ATTACK has no per-tick work, so the model stays in this state after summoning.
			break;
		}
	}

	private IEnumerator SummonAvatar()
	{
		if (!isSummoned)
		{
			// The flag is set before the index check, so an avatar index of zero or below still
			// uses up the single attempt.
			isSummoned = true;
			if (GlobalBase<UserDataManager>.Instance.targetAvatarIdx <= 0)
			{
				yield break;
			}
			GameObject obj = UnityEngine.Object.Instantiate(effectPrefab);
			// Parenting with a zero local position puts the effect at the model's origin, and it
			// moves with the model.
			obj.transform.parent = tr;
			obj.transform.localPosition = Vector3.zero;
			yield return YieldInsturctionCache.WaitForSeconds(effectDelay);
			// Position is read after the wait, so it uses where the model is when the avatar is
			// recalled.
			SingletonBase<UnitManager>.Instance.Recall_DefenceAvatar(GlobalBase<UserDataManager>.Instance.targetAvatarIdx, LayerMask.NameToLayer("Defensive"), tr.position, GlobalBase<UserDataManager>.Instance.targetAvatarLevel);
			if (GlobalBase<UserDataManager>.Instance.targetAvatarSkill != null)
			{
				StartCoroutine(SingletonBase<ObjectManager>.Instance.RunDefeceAvatarEffect(GlobalBase<UserDataManager>.Instance.targetAvatarSkill));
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
		isSummoned = false;
	}
}

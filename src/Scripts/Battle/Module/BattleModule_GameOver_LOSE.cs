/*
 * Ends a battle as a loss when opened. It stores the remaining time on BattleManager, plays
 * victory on the offensive avatar and defeat on the defensive one, then tears down according to
 * the battle type set by Initalize.
 */
using UnityEngine;

public class BattleModule_GameOver_LOSE : BattleModule_Base, IBattle_Module
{
	
	#region unity
	void Awake ()
	{
	}
	#endregion
	
	#region IBattle
	public void Initalize(BattleType btype)
	{
		Battletype = btype;
	}

	public void Open()
	{
		JalroRio.GlobalBase<BattleManager>.Instance.remainTime = GetTimer.GetRemainTime;
		CommanderManager.instance.OffensivePlayer.AvatarMotion(Global.Unit_Animation_State.VICTORY);
		CommanderManager.instance.DefensivePlayer.AvatarMotion(Global.Unit_Animation_State.DEFEAT);

		// PVE, PVP, CLAN and REVENGE share one path. PVP and REVENGE also add an over record
		// stamped with the elapsed time. The clan or PVE/PVP UI manager loses its touch module and
		// RESULT flag. Then all commanders are removed and the finish request is sent with false.
		switch(Battletype)
		{
		case BattleType.PVE:
		case BattleType.PVP:
		case BattleType.CLAN:
		case BattleType.REVENGE:
			if(Battletype == BattleType.PVP || Battletype == BattleType.REVENGE)
				CommanderManager.instance.recordManager.Add_Over(new RecordOver(GetTimer.GetFlowTime));
			if(Battletype == BattleType.CLAN)
			{
				UIBattleClan_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
				UIBattleClan_Manager.instance.eventTouchModule = null;
			}
			else
			{
				UIBattlePVEP_Manager.instance.eventTouchModule = null;
				UIBattlePVEP_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
			}

			CommanderManager.instance.RemoveAll();

			JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(false);
			break;
		// Replays send no finish request: they free the minion pool and bullets, end and reset the
		// defence state, and return to the lobby.
		case BattleType.RECORD:
			UIBattleRecordPlay2_Manager.instance.eventTouchModule = null;
			JalroRio.SingletonBase<UnitPool>.Instance.DestroyMinionPool();
			JalroRio.SingletonBase<BulletManager>.Instance.Unload();
			JalroRio.GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE_END;
			JalroRio.GlobalBase<DefenceManager>.Instance.Reset();
			CommanderManager.instance.RemoveAll();
			JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
			break;
		case BattleType.DAILY:
			UIBattleDaily_Manager.instance.eventTouchModule = null;
			CommanderManager.instance.RemoveAll();
			JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(false);
			break;
		case BattleType.DEFENCE:
			UIBattleDefence_Manager.instance.eventTouchModule = null;
			CommanderManager.instance.RemoveAll();
			JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(false);
			break;
		}
	}

	public void Reset()
	{
	}

	public void Closed()
	{
	}
	
	public void OnUpdate()
	{
	}

	public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
	}

	public void OnRelease()
	{
	}
	#endregion


}

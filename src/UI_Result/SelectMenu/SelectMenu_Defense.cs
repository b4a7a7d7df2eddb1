/*
 * Result menu for defence battles. Init looks up the current stage row by BattleManager's
 * stageIdx. The lobby button always shows, retry shows when the row exists, and next stage shows
 * only after a win when next_idx resolves to a row. Retry and next stage both go through
 * TryDefenceWar, which checks the stage, the player's progress and the wing cost before it
 * requests a start.
 */
using UnityEngine;


namespace UI_Result.SelectMenu
{
	public class SelectMenu_Defence : SelectMenu_Base
	{
		GameObject m_objDefenceLobby;
		GameObject m_objDefenceRetry;
		GameObject m_objDefenceNextStage;

		public override void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
		{
			base.Init(mode, result);

			bool canNextStage = false;
			// A missing row hides both retry and next stage.
			TableDefenceBattle.Data curr_stage_data = TableManager.Instance.Get<TableDefenceBattle>().GetData(BattleManager.Instance.stageIdx);

			if (result == UIResult_Manager.BattleResult.WIN)
			{
				TableDefenceBattle.Data data = null;
				if (curr_stage_data != null)
					data = TableManager.Instance.Get<TableDefenceBattle>().GetData(curr_stage_data.next_idx);
				
				canNextStage = data != null;
			}

			m_objDefenceLobby.SetActive(true);
			m_objDefenceRetry.SetActive(curr_stage_data != null);
			m_objDefenceNextStage.SetActive(canNextStage);
		}

		protected override void LoadButtons()
		{
			m_objDefenceLobby = LoadButton(ButtonType.Common, "btnDefenceLobby", new EventDelegate(this.onClicked_DefenceLobby), IconType.Map, 10000094);
			m_objDefenceRetry = LoadButton(ButtonType.Common, "btnDefenceRetry", new EventDelegate(this.onClicked_DefenceRetry), IconType.Retry, 10000028);
			m_objDefenceNextStage = LoadButton(ButtonType.Common, "btnDefenceNextStage", new EventDelegate(this.onClicked_DefenceNextStage), IconType.Next, 170273);
		}

		private void onClicked_DefenceLobby()
		{
			ChangeScene(GameMain.SCENE.DEFENCE_LOBBY);
		}

		private void onClicked_DefenceRetry()
		{
			TableDefenceBattle.Data curr_stage_data = TableManager.Instance.Get<TableDefenceBattle>().
				GetData(BattleManager.Instance.stageIdx);
			TryDefenceWar(curr_stage_data);
		}

		private void onClicked_DefenceNextStage()
		{
			// The rows are read again at click time rather than kept from Init.
			TableDefenceBattle.Data curr_stage_data = TableManager.Instance.Get<TableDefenceBattle>().GetData(BattleManager.Instance.stageIdx);
			TableDefenceBattle.Data data = null;
			if (curr_stage_data != null)
				data = TableManager.Instance.Get<TableDefenceBattle>().GetData(curr_stage_data.next_idx);

			TryDefenceWar(data);
		}

		private void TryDefenceWar(TableDefenceBattle.Data stage_data)
		{
			if (stage_data == null)
				return;

			// Only stages at or below DefenceIdx can be entered. With DefenceIdx 12, stage 13 is
			// refused here without a message.
			int clear_stage_idx = UserDataManager.Instance.users.DefenceIdx;
			if (stage_data.idx > clear_stage_idx)
				return;												// 입장할수 있는 스테이지가 아님

			// The start request goes out only when this check returns true for need_wing wings;
			// otherwise nothing is requested here.
			if (GlobalFunction.CheckUserResourceAndLinkShopPopup ( 
					Global.EDEF_ITEM_TYPE.WING, stage_data.need_wing, UIBackgroundControl.EBackground_Type.COMMON))
			{
				BattleManager.Instance.RequestDefenceStart(stage_data.idx, null);
			}
			return;
		}
	}
}

/*
 * Result menu for stage battles, with act, retry and next-stage buttons. Init always shows act,
 * shows retry when the current stage row exists, and shows next stage after a win when
 * next_stage_idx resolves to a row. Retry and next stage both go to the RECON scene with a stage
 * index. Next stage calls GameMain.ChangeScene directly instead of the menu's ChangeScene.
 */
using UnityEngine;


namespace UI_Result.SelectMenu
{
	public class SelectMenu_PVE : SelectMenu_Base
	{
		GameObject m_objPVEAct;
		GameObject m_objPVERetry;
		GameObject m_objPVENextStage;

		public override void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
		{
			base.Init(mode, result);

			bool canNextStage = false;
			TableStage.Data curr_stage_data = TableManager.Instance.Get<TableStage>().GetData(BattleManager.Instance.stageIdx);

			if( result == UIResult_Manager.BattleResult.WIN )
			{
				TableStage.Data data = null;
				if( curr_stage_data != null )
					data = TableManager.Instance.Get<TableStage>().GetData(curr_stage_data.next_stage_idx);
				
				canNextStage = data != null;
			}

			// Each button is null-checked, so a button that failed to load is simply skipped.
			if (m_objPVEAct != null) m_objPVEAct.gameObject.SetActive(true);
			if (m_objPVERetry != null) m_objPVERetry.gameObject.SetActive (curr_stage_data != null);
			if (m_objPVENextStage != null) m_objPVENextStage.gameObject.SetActive (canNextStage);
		}

		protected override void LoadButtons()
		{
			m_objPVEAct = LoadButton(ButtonType.Common, "btnPVEAct", new EventDelegate(this.OnClickAct), IconType.Map, 170079);
			m_objPVERetry = LoadButton(ButtonType.Common, "btnPVERetry", new EventDelegate(this.OnClickRetry), IconType.Retry, 10000028);
			m_objPVENextStage = LoadButton(ButtonType.Common, "btnPVENextStage", new EventDelegate(this.OnClickNextStage), IconType.Next, 170273);
		}

		private void OnClickAct()
		{
			if ( GlobalFunction.IsTutorial ) return;

			ChangeScene(GameMain.SCENE.STAGE);
		}

		private void OnClickRetry()
		{
			// Every button is ignored during the tutorial.
			if ( GlobalFunction.IsTutorial ) return;

			TableStage.Data data = TableManager.Instance.Get<TableStage>().GetData(BattleManager.Instance.stageIdx);
			if( data != null )
			{
				ChangeScene(GameMain.SCENE.RECON, BattleManager.Instance.stageIdx);
			}
		}

		private void OnClickNextStage()
		{
			if ( GlobalFunction.IsTutorial ) return;
			
			TableStage.Data data = TableManager.Instance.Get<TableStage>().GetData(BattleManager.Instance.stageIdx);

			// A missing row, or a next_stage_idx of 0 or below, shows an OK popup built from two
			// looked-up strings instead of moving on.
			if(data == null || data.next_stage_idx <= 0)
			{
				string noMsg = GlobalFunction.GetString(181001);
				string okMsg = GlobalFunction.GetString(10130010);
				
				PopupManager.instance.AddPopup (noMsg, okMsg, PopupManager.POPUPTYPE.OK, null, null,true, UIBackgroundControl.EBackground_Type.COMMON);
				return;
			}
		
			GameMain.Instance.ChangeScene(GameMain.SCENE.RECON, data.next_stage_idx);
		}
	}

}

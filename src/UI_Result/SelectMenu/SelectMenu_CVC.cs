/*
 * Result menu for clan war. The lobby button always shows; the next-stage button shows only after
 * a win when the war is not at its last stage. The lobby button changes scene straight to the clan
 * war page. The next-stage button sends a clan war start request instead, and a successful reply
 * only hides the result avatar.
 */
using UnityEngine;


namespace UI_Result.SelectMenu
{
	public class SelectMenu_CVC : SelectMenu_Base
	{
		GameObject m_objCVCLobby;
		GameObject m_objCVCNextStage;

		public override void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
		{
			base.Init(mode, result);

			bool canNextWar = false;
			if( result == UIResult_Manager.BattleResult.WIN )
			{
				canNextWar = !Clan.ClanFunction.GetWar_IsLastStage(-1);
			}

			m_objCVCLobby.SetActive(true);
			m_objCVCNextStage.SetActive(canNextWar);
		}

		protected override void LoadButtons()
		{
			m_objCVCLobby = LoadButton(ButtonType.Common, "btnCVCLobby", new EventDelegate(this.onClicked_ClanWarLobby), IconType.Map, 10050127);
			m_objCVCNextStage = LoadButton(ButtonType.Common, "btnCVCNextStage", new EventDelegate(this.onClicked_ClanWarNextStage), IconType.Next, 170273);
		}

		private void onClicked_ClanWarLobby()
		{
			// Both buttons do nothing while the tutorial is running.
			if ( GlobalFunction.IsTutorial ) return;

			ChangeScene(GameMain.SCENE.CLAN, UIClan.ECLAN_PAGE.CLAN_WAR);
		}

		private void onClicked_ClanWarNextStage()
		{
			if ( GlobalFunction.IsTutorial ) return;

			// 클랜전 요청
			ClanManager.Instance.RequestClanWarStart(OnResponseClanWarStart);
		}

		private void OnResponseClanWarStart(LitJson.JsonData jsonData, int errorCode)
		{
			//실패시 에러처리가 되므로
			if(GlobalFunction.IsSuccess(jsonData, errorCode))
			{
				UIManager.Instance.Get<UIResult_Manager>().UI.avatarOnOff(false);
			}
		}
	}

}

/*
 * Result menu for league PVP and revenge. In revenge mode each Init raises the shared static
 * RevengeCount and shows only the revenge-again button, and only after a loss while the count is
 * below 2. Other modes show the lobby and search buttons and set the search price to the league's
 * Search_Gold in gold. Lobby and revenge hide the avatar and then send a request; search hides it
 * only when its request call returns true.
 */
using UnityEngine;

namespace UI_Result.SelectMenu
{
	using UICard;
	public class SelectMenu_PVP : SelectMenu_Base
	{
		GameObject m_objPVPLobby;
		GameObject m_objPVPTargetSerch;
		GameObject m_objRevengeAgain;

		public override void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
		{
			base.Init(mode, result);

			if (mode == UIResult_Manager.BattleMode.REVENGE)
			{
				// The count rises on every revenge result, wins included. A first loss makes it 1
				// and the button shows; a second loss makes it 2 and the button hides.
				UIBattleRecord_Model.RevengeCount++;
				bool visible = false;
				if( result != UIResult_Manager.BattleResult.WIN )
				{
					visible = (UIBattleRecord_Model.RevengeCount < 2);				//2번 더 싸운 다음에 부터는 다시 도전할 수 없다.
				}
				m_objRevengeAgain.SetActive(visible);
			}
			else
			{
				// In revenge mode this Init does not touch the lobby and search buttons.
				m_objPVPLobby.SetActive(true);
				m_objPVPTargetSerch.SetActive(true);

				UIItemInfo Price = JalroRio.UITool.FindComponent<UIItemInfo>(m_objPVPTargetSerch, "Price");
				Price.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, UserDataManager.Instance.users_league.Search_Gold, true);
			}
		}

		protected override void LoadButtons()
		{
			m_objPVPLobby = LoadButton(ButtonType.Common, "btnPVPLobby", new EventDelegate(this.onClicked_PVPLobby), IconType.PVP, 170095);
            m_objPVPTargetSerch = LoadButton(ButtonType.Price, "btnPVPSearch", new EventDelegate(this.onClicked_PVPTargetSearch), IconType.Search, 170096);
			m_objRevengeAgain = LoadButton(ButtonType.Common, "btnRevengeAgain", new EventDelegate(this.onClicked_AgainRevenge), IconType.Retry, 10120019);
		}

		private void onClicked_PVPLobby()
		{
			if ( GlobalFunction.IsTutorial ) return;
			
			UIManager.Instance.Get<UIResult_Manager>().UI.avatarOnOff(false);
			BattleManager.Instance.RequestPVPLeagueInfo();
		}

		private void onClicked_PVPTargetSearch()
		{
			// The avatar is hidden only when the call returns true. This handler has no tutorial
			// check.
			if ( BattleManager.Instance.RequestPVPTargetSearch() )
			{
				UIManager.Instance.Get<UIResult_Manager>().UI.avatarOnOff(false);
			}
		}

		// 다시 한번 복수하기
		private void onClicked_AgainRevenge()
		{
			if (GlobalFunction.IsTutorial) return;

			UIManager.Instance.Get<UIResult_Manager>().UI.avatarOnOff(false);
			BattleManager.Instance.Request_RevengeSearch(null);
		}
	}
}

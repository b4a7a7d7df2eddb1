/*
 * Result menu for daily dungeons, with a single lobby button that is always shown and returns to
 * the world map with the daily dungeon battle type.
 */
using UnityEngine;


namespace UI_Result.SelectMenu
{
	public class SelectMenu_Daily : SelectMenu_Base
	{
		GameObject m_objDungeonLobby;

		public override void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
		{
			base.Init(mode, result);
			m_objDungeonLobby.SetActive(true);
		}

		protected override void LoadButtons()
		{
			// 토벌 던전 로비
			m_objDungeonLobby = LoadButton(ButtonType.Common, "btnDungeonLobby", new EventDelegate(this.onClicked_DungeonLobby), IconType.Map, 10180026);
		}

		private void onClicked_DungeonLobby()
		{
			if ( GlobalFunction.IsTutorial ) return;

			// The click only acts while the result manager's mode is still DAILY, and never during
			// the tutorial.
			if (UIResult_Manager.instance.battleMode == UIResult_Manager.BattleMode.DAILY)
			{
	            ChangeScene(GameMain.SCENE.WORLD_MAP, Global.EBATTLE_TYPE.DUNGEON_DAILY);
	        }
		}
	}

}

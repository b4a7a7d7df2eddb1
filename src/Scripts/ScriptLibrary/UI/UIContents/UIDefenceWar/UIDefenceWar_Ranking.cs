/*
 * Ranking popup list. Opening it refreshes its rows, and back runs the base handling and then
 * closes it.
 */
using UnityEngine;

namespace UIDefenceWar
{
	public class UIDefenceWar_Ranking : UIListBase<UIDefenceWar_RankingData>
	{
		protected override void Init()
		{
			base.Init();
		}

		public override void Open(bool waitAnim = true)
		{
			base.Open(waitAnim);

			Refresh();
		}

		public override void OnClickBack()
		{
			base.OnClickBack();

			Close();
		}
	}
}

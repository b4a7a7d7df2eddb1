/*
 * Shows one rank value. Ranks 1 to 3 show the TopRank medal object with a gold, silver or bronze
 * sprite and disable the number label. Other ranks hide the medal and show the number with group
 * separators, so 1234 becomes "1,234" where the culture uses commas.
 */
using UnityEngine;

namespace UIComponent
{
	public class UIRankSlot : UIComponentSlotBase
	{
		GameObject m_objTopRank;
		UISprite m_imgRankBack;
		UILabel m_lblRank;
		
		public override void Init(Transform target)
		{
			base.Init(target);

			m_objTopRank = JalroRio.UITool.FindGameObject(m_target, "TopRank");
			// The medal sprite is searched under the TopRank object, not under the slot root.
			m_imgRankBack = JalroRio.UITool.FindComponent<UISprite>(m_objTopRank, "imgMedal");
			m_lblRank = JalroRio.UITool.FindComponent<UILabel>(m_target, "lblRank");
		}

		public void SetData(int ranking)
		{
			bool isTopRank = ranking <= 3;
			if(ranking == 1)
			{
				m_imgRankBack.spriteName = "Icon_Rank_Gold";
			}
			else if(ranking == 2)
			{
				m_imgRankBack.spriteName = "Icon_Rank_Silver";
			}
			else if(ranking == 3)
			{
				m_imgRankBack.spriteName = "Icon_Rank_Bronze";
			}

			m_lblRank.text = ranking.ToString("#,0");

			m_objTopRank.SetActive(isTopRank);
			m_lblRank.enabled = isTopRank == false;

		}
	}
}

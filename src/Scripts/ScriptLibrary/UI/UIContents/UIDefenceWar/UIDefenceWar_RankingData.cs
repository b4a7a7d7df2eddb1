/*
 * Holds one ranking row built from a single JSON entry. The same object supplies the user fields
 * to UserData and the rank, stage, clear time and win or loss counts.
 */
using LitJson;

namespace UIDefenceWar
{
	public class UIDefenceWar_RankingData
	{
		UserDataBase m_userData = null;
		int ranking;
		int defence_idx;
		int clear_time;
		int win_cnt;
		int lose_cnt;

		public UIDefenceWar_RankingData(JsonData jsonData)
		{
			UpdateData(jsonData);
		}

		public UserDataBase UserData
		{
			get 
			{
				// Created lazily, so UserData is never null.
				if(m_userData == null)
				{
					m_userData = new UserDataBase();
				}

				return m_userData;
			}
		}

		public int Ranking
		{
			get { return ranking; }
		}
		public int DefenceIdx
		{
			get { return defence_idx; }
		}
		public int ClearTime
		{
			get { return clear_time; }
		}
		public int WinCount
		{
			get { return win_cnt; }
		}
		public int LoseCount
		{
			get { return lose_cnt; }
		}

		public void UpdateData(JsonData jsonData)
		{
			// The user fields are read from the same JSON object as the ranking numbers.
			UserData.UpdateData(jsonData);

			ConvertJson.To(jsonData, "ranking", ref ranking);
			ConvertJson.To(jsonData, "defence_idx", ref defence_idx);
			ConvertJson.To(jsonData, "clear_time", ref clear_time);
			ConvertJson.To(jsonData, "win_cnt", ref win_cnt);
			ConvertJson.To(jsonData, "lose_cnt", ref lose_cnt);
		}
	}
}

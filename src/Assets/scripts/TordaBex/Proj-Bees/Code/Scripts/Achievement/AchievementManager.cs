using System.Collections.Generic;
using Achievement;

/// <summary>
/// 구글 플레이의 게임 서비스 관리 스크립트
/// </summary>
public class AchievementManager : JalroRio.GlobalBase<AchievementManager>
{
	private List<AchievementBase> m_achievements;
	
	/// <summary>
	/// Builds the backend list once on first use. Only GPGSAchievement is registered.
	/// </summary>
	private void Init()
	{
		if(m_achievements == null)
		{
			m_achievements = new List<AchievementBase>();
			m_achievements.Add(new GPGSAchievement());
		}
	}
	
	public void AllUpdateAchievement()
	{
		Init();
		// The byte counter works only while the list holds fewer than 256 entries.
		for(byte i=0; i < m_achievements.Count; ++i)
		{
			m_achievements[i].AllUpdateAchievement();
		}
	}
	
	/// <summary>
	/// 업적 갱신
	/// </summary>
	/// <param name="achiType">업적 종류</param>
	/// <param name="value">갱신할 값</param>
	public void UpdateAchievement(ACHIEVEMENT_TYPE achiType, int value)
	{
		Init();
		for(byte i=0; i < m_achievements.Count; ++i)
		{
			m_achievements[i].UpdateAchievement(achiType, value);
		}
	}
}

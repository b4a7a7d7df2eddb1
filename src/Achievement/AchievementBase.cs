/*
 * Abstract contract for achievement backends: a bulk refresh and a single typed progress update.
 */
namespace Achievement
{
	public abstract class AchievementBase
	{
		public abstract void AllUpdateAchievement();

		public abstract void UpdateAchievement(ACHIEVEMENT_TYPE achiType, int value);
	}
}

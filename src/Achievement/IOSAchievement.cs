/*
 * Achievement backend whose overrides do nothing, so every call on it is ignored.
 */
namespace Achievement
{
	public class IOSAchievement : AchievementBase
	{
		#region Interface Implementation
		public override void AllUpdateAchievement()
		{
		}
		public override void UpdateAchievement(ACHIEVEMENT_TYPE achiType, int value)
		{
		}
		#endregion // Interface Implementation
	}
}

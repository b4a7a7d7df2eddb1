/*
 * Enumerates achievement categories, numbered upward from zero in declaration order.
 */
namespace Achievement
{
	public enum ACHIEVEMENT_TYPE
	{
		TOWN_HALL_UPGRADE = 0, // 마을회관 업그레이드
		AVATA_COLLECTION,
		TOWN_EXPANSION,
		PVP_LEAGUE,
		ACT_CONQUEST,
	}
}

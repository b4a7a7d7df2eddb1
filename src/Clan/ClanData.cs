using Global;

namespace Clan
{
	/// <summary>
	/// 클랜 연구 타입
	/// </summary>
	public enum EResearch_Type : int
	{
		NONE = -1,
		GOLD_BONUS = 0,
		LIME_BONUS,
		RUBY_BONUS,
		MEMBER_COUNT,
		SHOP_RESET_TIME,
		/// <summary>
		/// NUM is 5, the count of the research types above; later members lie beyond it.
		/// </summary>
		NUM,
		CLAN_SKILL,
		OPERATION,
		BUNKER,
	};

	/// <summary>
	/// 크랜 축복 타입
	/// </summary>
	public enum EBless_Type : int
	{
		NONE = -1,
		GOLD_BLESS = 0,
		LIME_BLESS,
		NUM,
	};
}

/*
 * Board list: a UIListBase over ClanManager.ClanBoardData with no added behavior.
 */
using JalroRio;

namespace UIClan
{
	public class UIClanBoardList : UIListBase<ClanManager.ClanBoardData>
	{
	}
}

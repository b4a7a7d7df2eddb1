/*
 * Binds the generic list base to ClanWarScheduleData; it adds no members.
 */
namespace UIClan
{
	using UIComponent;
	using UnityEngine;

	public class UIClan_ClanWar_ScheduleList : UIListBase<ClanWarScheduleData>
	{
		public UIClan_ClanWar_ScheduleList() : base () { }
	}
}

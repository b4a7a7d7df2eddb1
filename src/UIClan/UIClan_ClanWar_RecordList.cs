/*
 * Binds the generic list base to ClanWarRecordData rows; it adds no members.
 */
namespace UIClan
{
	using UIComponent;
	using LitJson;
	using UnityEngine;

	public class UIClan_ClanWar_RecordList : UIListBase<ClanWarRecordData>
	{
		public UIClan_ClanWar_RecordList() : base () { }
	}
}

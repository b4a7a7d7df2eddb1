/*
 * Search lists hold clan indices. Each slot looks up cached clan info and ranking from ClanManager
 * by its index. The list forwards slot clicks to OnSelectClan, and a slot's members button calls
 * its controller's OnClanMembers.
 */
using UnityEngine;
using JalroRio;

namespace UIClan.Search
{
	public class UIClan_Search_List : UIListBase<int>
	{
		public System.Action<int> OnSelectClan;
		public System.Action<int> OnClanMembers;
		
		protected override void Init ()
		{
			if (IsInit.Equals(false))
			{
				base.Init ();
			}
		}

		public override void OnClick_Slot (int data, GameObject go)
		{
			base.OnClick_Slot (data, go);

			// Base selection handling runs first; the callback is optional.
			if (OnSelectClan != null)
			{
				OnSelectClan (data);
			}
		}
	}

	public class UIClan_Search_Slot : UIListSlotBase<int>
	{
		private Module.UIClanInfo m_clanInfo;
		private UILabel m_lblRank;
		private UIButton m_btnMembers;

		public override void Init ()
		{
			if(IsInit.Equals(false))
			{
				base.Init ();

				Transform tran = transform;
				m_lblRank = tran.FindChild("Info/ClanRank/lblRank").FindComponent<UILabel>();
				m_clanInfo = tran.FindChild ("Info").FindComponent<Module.UIClanInfo> ();
				m_clanInfo.SetData (null);

				m_btnMembers = tran.FindChild ("btnClanMember").FindComponent<UIButton>();
				EventDelegate.Add (m_btnMembers.onClick, OnClickClanMembers);
			}
		}

		protected override void UpdateUI ()
		{
			Init ();

			m_clanInfo.SetData (GlobalBase<ClanManager>.Instance.GetClanInfo (Data));

			// The rank label is optional, so a slot without it shows only the clan info.
			if(null != m_lblRank)
				m_lblRank.text = GlobalBase<ClanManager>.Instance.GetClanRanking(Data).ToString();
		}
			
		private void OnClickClanMembers()
		{
			// The controller is cast to UIClan_Search_List, and the members callback fires only
			// when it is set.
			if ((m_controller as UIClan_Search_List).OnClanMembers != null)
			{
				(m_controller as UIClan_Search_List).OnClanMembers (Data);
			}
		}
	}
}

/*
 * Member list for another clan's page. On open, reset and refresh, it rewrites a member count
 * label from ClanManager's clan info for the index that OnGetClanIdx returns. Slots reach the
 * owning page only through Request_VisitTown, which forwards the request when a handler is set.
 */
using UnityEngine;
using JalroRio;
using System;

namespace UIClan.OtherMembers
{
	public class UIClan_OtherMembers_List : UIListBase<ClanMemberData>
	{
		public Func<int> OnGetClanIdx;
		public Action<string> OnRequest_VisitTown;
		UILabel	m_lblClanMemberCount;

		protected override void Init()
		{
			if (IsInit == false)
			{
				base.Init();

				m_lblClanMemberCount = transform.FindChild("lblClanMemberCount").GetComponent<UILabel>();
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();
			UpdateUI();
		}

		public override void Reset()
		{
			base.Reset();
			UpdateUI();
		}

		public override void Refresh()
		{
			base.Refresh();
			UpdateUI();
		}

		void UpdateUI()
		{
			// OnGetClanIdx must be assigned, and ClanManager must already hold info for that clan,
			// because the result is used directly.
			int clanIdx = OnGetClanIdx();
			UsersClanData.ClanInfoBase clan = ClanManager.Instance.GetClanInfo(clanIdx);
			int memberCount = clan.MemberCount;
			int memberCountMax = clan.MemberCountMax;
			m_lblClanMemberCount.text = string.Format(GlobalFunction.GetString(10050072),memberCount, memberCountMax);
		}

		public override void OnClickBack()
		{
			base.OnClickBack();
			Close();
		}

		public void Request_VisitTown(string user_idx)
		{
			if (OnRequest_VisitTown != null)
			{
				OnRequest_VisitTown(user_idx);
			}
		}
	}
}

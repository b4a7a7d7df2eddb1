/*
 * Clan member list screen built on UIListBase of ClanMemberData. Whenever it is opened, reset or
 * refreshed, it updates a label with the clan's member count and capacity. Back closes the list
 * after the base handling.
 */
using UnityEngine;
using JalroRio;

namespace UIClan
{
    // =========================================================================
    // [클랜 멤버 목록] - UIClanMemberList
    // =========================================================================
    public class UIClanMemberList : UIListBase<ClanMemberData>
    {

        private UILabel m_lblClanMemberCount;


        protected override void Init()
        {

            if (IsInit == false)
            {
                base.Init();

                m_lblClanMemberCount = transform.FindChild("lblClanMemberCount").GetComponent<UILabel>();

             
            }

        }


        protected override void PrevOpen() {
            base.PrevOpen();
            UpdateUI();

        }

        public override void Reset() {
            base.Reset();
            UpdateUI();
        }

        public override void Refresh() {
            base.Refresh();
            UpdateUI();
        }



        // =========================================================================
        //
        // =========================================================================
        private void UpdateUI()
        {
			// The counts come from the stored clan info, not from the list's item count, so they
			// show the clan totals even while the list is partly loaded.
			int memberCount = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.MemberCount;
			int memberCountMax = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.MemberCountMax;
			m_lblClanMemberCount.text = string.Format(GlobalFunction.GetString(10050072), memberCount, memberCountMax);
		}


        public override void OnClickBack()
        {
            base.OnClickBack();

            Close();
        }

    }
}

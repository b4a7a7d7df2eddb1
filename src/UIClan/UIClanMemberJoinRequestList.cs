/*
 * Join-request list screen built on UIListBase of ClanMemberData. It refreshes a count label from
 * the list's item count whenever it is opened, reset or refreshed. Removing a request also updates
 * the new-request mark on the member list page, which is looked up through UIClanManager.
 */
using UnityEngine;
using JalroRio;

namespace UIClan
{
    // =========================================================================
    // [가입요청목록] - UIClanMemberJoinRequestList
    // =========================================================================
    public class UIClanMemberJoinRequestList : UIListBase<ClanMemberData>
    {

        private UILabel m_lblJoinRequestCount;


        private UIClanMembers m_clanMembers;

        /// <summary>
        /// Looked up lazily and cached. It stays null, and the mark update is skipped, while the
        /// MEMBER_LIST page has not been loaded.
        /// </summary>
        UIClanMembers ClanMembers
        {
            get
            {
                if (m_clanMembers == null)
                {
                    m_clanMembers = (UIClanMembers)SingletonBase<UIManager>.Instance.Get<UIClanManager>().GetPage(ECLAN_PAGE.MEMBER_LIST);
                }
                return m_clanMembers;
            }
        }

        protected override void Init()
        {

            if (IsInit == false)
            {
                base.Init();

                m_lblJoinRequestCount = transform.FindChild("lblJoinRequestCount").GetComponent<UILabel>();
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

        /// <summary>
        /// Called by the slots once an allow or cancel succeeds, after the item is removed.
        /// </summary>
        public override void RemoveData(ClanMemberData data)
        {
            base.RemoveData(data);
            if (ClanMembers != null)
            {
                ClanMembers.SetNewMark();
            }
        }

        // =========================================================================
        //
        // =========================================================================
        private void UpdateUI()
        {

            // The count reflects the items currently in this list, not the clan's stored request
            // total.
            m_lblJoinRequestCount.text = string.Format(GlobalFunction.GetString(10050073), GetItemCount() );
        }


        public override void OnClickBack()
        {
            base.OnClickBack();

            Close();
        }

    }
}

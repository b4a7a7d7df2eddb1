#region using

using UnityEngine;
using LitJson;

#endregion

namespace MailBox
{
    public class UIMailBoxList_Mail : UIListBase<int>
    {
        /// <summary>
        /// 데이터 요청 델리게이트
        /// </summary>
        public System.Action<int> RequestGiftList;
        //-----------------------------------------------------------
        /// <summary>
        /// 데이터 재요청 체크
        /// </summary>
        bool m_isWaitRefresh = false;
        /// <summary>
        /// 데이터 갱신
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Clears the pending flag so the next scroll to the bottom can ask for another page.
            m_isWaitRefresh = false;
        }
        /// <summary>
        /// 오픈 이후 처리
        /// </summary>
        protected override void PostOpen()
        {
            base.PostOpen();

            Reset();
        }
        /// <summary>
        /// 업데이트
        /// </summary>
        void Update()
        {
            // A page is requested only while dragging past 95% of the content with no request
            // pending.
            if (m_ListView.IsDragging &&
                m_ListView.GetContentViewPercent() > 0.95f &&
                m_isWaitRefresh.Equals(false))
            {
                // 15 items gives 15/15+1 = 2; 20 items gives 1+1 = 2; 14 items gives 0+1 = 1.
                int nextPage = GetItemCount() / UIMailBox.kMailCountPerPage + 1;
                //다음 페이지 요청
                m_isWaitRefresh = true;
                RequestGiftList(nextPage);
            }
        }
    }
}

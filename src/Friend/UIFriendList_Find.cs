/*
 * Friend-search tab of the friend list. The player types a name and submits it or presses Find. An
 * empty name shows a popup; otherwise SocialManager runs the search, and OnResponse_FindList shows
 * the results or a not-found popup. The recommend button requests the base friend list only when
 * SocialManager's recommend wait timer allows it, and OnResponse_FriendList sorts the category's
 * list before showing it.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using JalroRio;

namespace Friend
{
    public class UIFriendList_Find : UIFriendList_Base
    {
        private UIInput             m_inputFriendName;
        private UIButton            m_btnFind;
        private UIButton            m_btnRecommend;

        protected override void Init()
        {
            base.Init();

            // The null check on the input field makes widget lookup and handler binding run only
            // once, while base.Init runs on every call.
            if (null == m_inputFriendName)
            {
                Transform tr = transform;

                this.m_inputFriendName = UITool.FindComponent<UIInput>(tr.FindChild("Find/inputFriendName"));
                this.m_btnFind = UITool.FindComponent<UIButton>(tr.FindChild("Find/btnFindFriend"));
                this.m_btnRecommend = UITool.FindComponent<UIButton>(tr.FindChild("Find/btnRecommendFriend"));

                EventDelegate.Set(m_inputFriendName.onSubmit, new EventDelegate(OnSubmitInput));
                EventDelegate.Set(m_btnFind.onClick, new EventDelegate(OnClickFind));
                EventDelegate.Set(m_btnRecommend.onClick, new EventDelegate(OnClickRecommend));

                m_inputFriendName.defaultText = GlobalFunction.GetString(10100026);
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // UpdateLabel redraws the label, so the default hint appears again after the value is
            // cleared.
            m_inputFriendName.value = string.Empty;
            m_inputFriendName.UpdateLabel();
        }

        /// <summary>
        /// This tab has no count label, so the count step does nothing.
        /// </summary>
        protected override void SetCount()
        {
        }

        public override void Reset()
        {
            base.Reset();

            m_inputFriendName.value = string.Empty;
        }

        /// <summary>
        /// Submitting the field follows the same path as the Find button.
        /// </summary>
        private void OnSubmitInput()
        {
            OnClickFind();
        }

        private void OnClickFind()
        {
            string strName = m_inputFriendName.value;

            // An empty name is rejected before any request is sent.
            if (string.IsNullOrEmpty(strName))
            {
                string strTitle		= GlobalFunction.GetString(10100005);
                string strExplain	= GlobalFunction.GetString(10100030);
                PopupManager.instance.AddPopup(strTitle, strExplain, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);

                return;
            }

            GlobalBase<SocialManager>.Instance.Request_FriendSearch(m_inputFriendName.value, OnResponse_FindList);
        }

        private void OnClickRecommend()
        {
            if(GlobalBase<SocialManager>.Instance.WaitRequester_FriendRecommend.IsCanRequest)
            {
                Request_FriendList();
            }
            else
            {
                // When the timer blocks a request, message 170332 is shown with the remaining wait
                // time.
                UISystemMessage.ShowText(170332, GlobalBase<SocialManager>.Instance.WaitRequester_FriendRecommend.RemainTime);
            }
        }

        //=======================================================================

        #region JobCallback

        private void OnResponse_FindList(JsonData jsonData, int errorCode)
        {
            List<FriendData> lstData = null;

            // A failed response leaves lstData null, so errors and empty results get the same
            // popup.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                lstData = SocialManager.ConvertFriendList(jsonData);
            }

            if (null == lstData || 0 == lstData.Count)
            {
                string strTitle		= GlobalFunction.GetString(10100005);
                string strExplain	= GlobalFunction.GetString(10100030);
                PopupManager.instance.AddPopup(strTitle, strExplain, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);

                return;
            }

            SetData(lstData);
            // Reset runs after SetData and clears the search field; a failed search keeps the
            // typed text so it can be edited.
            Reset();
            SetEmpty();
        }

        protected override void OnResponse_FriendList(JsonData jsonData, int errorCode)
        {
            // jsonData and errorCode are not read; the list comes from SocialManager for this
            // tab's CategoryType.
            List<FriendData> equalList = GlobalBase<SocialManager>.Instance.GetDataList(CategoryType);
           
            List<Sort.SSortValue> sortValue = new List<Sort.SSortValue>(2);

            // A single sort key, 0, is applied with flag false.
            sortValue.Add(new Sort.SSortValue(0, false));

            List<Sort.SortFriendData.SortData> sortList = new List<Sort.SortFriendData.SortData>(2);

            for (int i = 0; i < equalList.Count; ++i)
            {
                sortList.Add(new Sort.SortFriendData.SortData(equalList[i]));
            }

            sortList = Sort.SortFriendData.Sort(sortList, sortValue);

            // The sorted items are written back into the same list object before SetData and
            // Refresh.
            equalList.Clear();

            for (int i = 0; i < sortList.Count; ++i)
            {
                equalList.Add(sortList[i].target_data);
            }
                
            SetData(equalList);
            Refresh();
        }



        #endregion
    }
}

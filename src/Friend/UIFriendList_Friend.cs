/*
 * Friend tab of the friend list, with a sort menu and a button that sends friend points to
 * everyone. Init binds the widgets once, maps each sort type to its Select and Unselect toggle
 * objects and selects LastLogin, which requests the list. Each sort choice updates the toggles and
 * requests the list again. OnResponse_FriendList sorts SocialManager's list for this category,
 * with keys ordered by the current sort type, before showing it. Send-all is requested only when
 * CheckSendFP finds a friend who is ready, and a successful reply disables every listed friend and
 * refreshes.
 */
using UnityEngine;
using LitJson;
using JalroRio;
using System.Collections.Generic;

namespace Friend
{
    public class UIFriendList_Friend : UIFriendList_Base
    {
        private enum SortType
        {
            LastLogin,
            Minigame,
        }
        
        private UILabel                                         m_lblFriendCount;
        private UIButton                                        m_btnFriendListSort;
        private NguiAnim                                        m_sortAnim;
        private UIButton                                        m_btnFriendPointSendAll;
        private Dictionary<SortType, GameObject>                m_dicTglSelect;
        private Dictionary<SortType, GameObject>                m_dicTglUnselect;
        private SortType                                        m_sortType;

        protected override void Init()
        {
            base.Init();

            // m_lblFriendCount also acts as the run-once flag: lookups, bindings and the first
            // list request happen only while it is null.
            if (null == m_lblFriendCount)
            {
                m_lblFriendCount = UITool.FindComponent<UILabel>(this, "Top/FriendCount/count");
                m_btnFriendListSort = UITool.FindComponent<UIButton>(this, "Top/btnSort");
                m_btnFriendPointSendAll = UITool.FindComponent<UIButton>(this, "Top/btnAllSend");

                EventDelegate.Set(m_btnFriendListSort.onClick, new EventDelegate(OnClickSort));
                EventDelegate.Set(m_btnFriendPointSendAll.onClick, new EventDelegate(OnClickAllSend));

                // The sort menu animation and its two option buttons live under the sort button's
                // "widget" child.
                m_sortAnim = UITool.FindComponent<NguiAnim>(m_btnFriendListSort, "widget");

                if (null == m_dicTglSelect)
                {
                    m_dicTglSelect = new Dictionary<SortType, GameObject>();
                }

                if (null == m_dicTglUnselect)
                {
                    m_dicTglUnselect = new Dictionary<SortType, GameObject>();
                }

                m_dicTglSelect.Clear();
                m_dicTglUnselect.Clear();

                UIButton lastLogin = UITool.FindComponent<UIButton>(m_sortAnim, "Panel/Grid/LoginTime");
                UIButton minigame = UITool.FindComponent<UIButton>(m_sortAnim, "Panel/Grid/Minigame");

                m_dicTglSelect.Add(SortType.LastLogin, UITool.FindGameObject(lastLogin, "Select"));
                m_dicTglSelect.Add(SortType.Minigame, UITool.FindGameObject(minigame, "Select"));

                m_dicTglUnselect.Add(SortType.LastLogin, UITool.FindGameObject(lastLogin, "Unselect"));
                m_dicTglUnselect.Add(SortType.Minigame, UITool.FindGameObject(minigame, "Unselect"));

                EventDelegate.Set(lastLogin.onClick, OnSelectLastLogin);
                EventDelegate.Set(minigame.onClick, OnSelectMinigame);

                // Selecting LastLogin here also issues the first list request through
                // SelectSortType.
                SelectSortType(SortType.LastLogin);
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // The menu is reset on each opening: when isState is true it plays in reverse,
            // otherwise it is placed on the first forward frame.
            if(m_sortAnim.isState)
            {
                m_sortAnim.PlayReverse();
            }
            else
            {
                m_sortAnim.PlayForwardFirstFrame();
            }
        }

        private void SelectSortType(SortType sort_type)
        {
            // Only the chosen type shows its Select object, and every other type shows its
            // Unselect object instead.
            m_sortType = sort_type;

            foreach (var pair in m_dicTglSelect)
            {
                pair.Value.SetActive(pair.Key == sort_type);
            }

            foreach (var pair in m_dicTglUnselect)
            {
                pair.Value.SetActive(!(pair.Key == sort_type));
            }

            // The list is requested again on every selection, even when the type is unchanged.
            Request_FriendList();
        }

        /// <summary>
        /// Returns true if any friend is enabled and the server time has reached that friend's
        /// SendTime; an empty list returns false without looping.
        /// </summary>
        private bool CheckSendFP()
        {
            if (0 == GetItemCount())
            {
                return false;
            }

            for (int i = 0; i < GetItemCount(); ++i)
            {
               if (DataList[i].IsEnable && (GlobalBase<TimeManager>.Instance.ServerTime >= DataList[i].SendTime))
               {
                   return true;
               }
            }

            return false;
        }

        #region Event

        public void OnClickSort()
        {
            // The sort button toggles the menu: it plays in reverse when isState is true and
            // forward otherwise.
            if(m_sortAnim.isState)
            {
                m_sortAnim.PlayReverse();
            }
            else
            {
                m_sortAnim.PlayForward();
            }
        }

        private void OnSelectLastLogin()
        {
            SelectSortType(SortType.LastLogin);
        }

        private void OnSelectMinigame()
        {
            SelectSortType(SortType.Minigame);
        }

        public void OnClickAllSend()
        {
            // When no friend is ready to receive, a popup is shown and no request is sent.
            if (CheckSendFP())
            {
                GlobalBase<SocialManager>.Instance.Request_FriendPointSendAll(OnResponse_SendAll);
            }
            else
            {
                string strTitle = GlobalFunction.GetString(10100031);
                string strContent = GlobalFunction.GetString(10100043);
                PopupManager.instance.AddPopup(strTitle, strContent, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
            }
        }

        #endregion

        protected override void SetCount()
        {
            // Shows the number of listed friends against SocialManager.FriendMaxCount through
            // format string 10040110.
            m_lblFriendCount.text = string.Format(GlobalFunction.GetString(10040110), GetItemCount(), SocialManager.FriendMaxCount);
        }

        #region JobCallback

        private void OnResponse_SendAll(JsonData jsonData, int errorCode)
        {
            // Only errorCode 0 changes local state; any other code leaves the list as it was.
            if (0 == errorCode)
            {
                for (int i = 0; i < DataList.Count; ++i)
                {
                    // Every listed friend gets ChangeEnable(false) before Refresh redraws the
                    // list.
                    DataList[i].ChangeEnable(false);
                }

                Refresh();
            }
        }

        protected override void OnResponse_FriendList(JsonData jsonData, int errorCode)
        {
            List<FriendData> equalList = GlobalBase<SocialManager>.Instance.GetDataList(CategoryType);

            List<Sort.SSortValue> sortValue = new List<Sort.SSortValue>(2);

            // The sort keys are ordered by type: LastLogin uses key 0 then key 1, and Minigame
            // uses key 1 then key 0, both with flag false.
            switch (m_sortType)
            {
                case SortType.LastLogin:
                    {
                        sortValue.Add(new Sort.SSortValue(0, false));
                        sortValue.Add(new Sort.SSortValue(1, false));
                        break;
                    }
                case SortType.Minigame:
                    {
                        sortValue.Add(new Sort.SSortValue(1, false));
                        sortValue.Add(new Sort.SSortValue(0, false));
                        break;
                    }
            }
            
            List<Sort.SortFriendData.SortData> sortList = new List<Sort.SortFriendData.SortData>(2);

            for (int i = 0; i < equalList.Count; ++i)
            {
                sortList.Add(new Sort.SortFriendData.SortData(equalList[i]));
            }

            sortList = Sort.SortFriendData.Sort(sortList, sortValue);

            // The sorted items replace the contents of the same list object before SetData and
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

/*
 * Hosts a friend screen that switches between friend lists by category through toggle buttons.
 * Init wires each toggle to onClicked_Category and closes every list. Activate opens either the
 * friend list or the list shown last, since m_currentList survives Deactivate. SetCategory closes
 * the current list before opening the next. Each UIFriendList_Base resets, shows its empty and
 * count state, and then requests its data from SocialManager, leaving the response to its
 * subclass.
 */
using JalroRio;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class UIFriendManager : UIBase
{
    #region Variable
    private UIToggle[] m_toggleList;
    private Friend.UIFriendList_Base[] m_friendList;

    private Friend.UIFriendList_Base m_currentList;

    private GameObject m_receiveCount;
    #endregion

    #region Base
    protected override void Init()
    {
        // The IsInit check keeps the lookups and click handlers from being set up more than once
        // when Init is called again.
        if (IsInit.Equals(false))
        {
            base.Init();

            m_toggleList = base.transform.FindChild("Anim/Content/Top").GetComponentsInChildren<UIToggle>();
            // Passing true includes inactive objects, so lists hidden in the hierarchy are still
            // found.
            m_friendList = base.transform.FindChild("Anim/Content").GetComponentsInChildren<Friend.UIFriendList_Base>(true);
            m_receiveCount = base.transform.FindChild("Anim/Content/Top/Buttons/button 3/cnt").gameObject;

            for (int i = 0; i < m_toggleList.Length; i++)
            {
                EventDelegate eventDelegate = new EventDelegate(this, "onClicked_Category");
                // The toggle's index is passed as the handler argument and later cast to
                // Category_Type, so the toggle order under Top must match the enum values.
                eventDelegate.parameters[0] = new EventDelegate.Parameter(i);
                m_toggleList[i].GetComponent<UIButton>().onClick.Add(eventDelegate);
            }

            for (int i = 0; i < m_friendList.Length; i++)
            {
                m_friendList[i].Close(true);
            }
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        SetReceiveCount();

        // Open Friend List
        if (m_currentList == null)
        {
            // The first opening selects toggle 0 and the friend list; later openings reuse the
            // last chosen list.
            m_toggleList[0].Set(true, true);
            SetCategory(SocialManager.Category_Type.FRIEND_LIST);
        }
        else
        {
            OpenCurrentCategory();
        }

        PlayAnim(true, true);

        SingletonBase<GuideManager>.Instance.EndCheck();
    }

    protected override void CloseAction()
    {
        base.CloseAction();

        for (int i = 0; i < m_friendList.Length; i++)
        {
            m_friendList[i].Close(true);
        }
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        // Release Resource
        for(int i = 0; i < m_friendList.Length; i++)
            m_friendList[i].Release();
    }

    public override void OnClickBack()
    {
        //Lobby Request
        if (SingletonBase<UIManager>.Instance.Get<UILobby>().gameObject.activeInHierarchy)
            SingletonBase<UIManager>.Instance.Get<UILobby>().RequestLobby();

        Close<UIFriendManager>(null);
    }
    #endregion

    #region Custom_Func
    private void onClicked_Category(int _category)
    {
        SetCategory((SocialManager.Category_Type)_category);
    }

    /// <summary>
    /// Set Category Type when event
    /// </summary>
    /// <param name="type"> Category type</param>
    private void SetCategory(SocialManager.Category_Type type)
    {
        // Choosing the category already open does nothing. If no list has the type, the previous
        // list still closes, m_currentList becomes null and nothing opens.
        if (m_currentList == null || m_currentList.categoryType != type)
        {
            Friend.UIFriendList_Base nextList = GetCategoryList(type);

            if (m_currentList != null)
            {
                m_currentList.Close(true);
            }

            m_currentList = nextList;

            OpenCurrentCategory();
        }
    }

    private void OpenCurrentCategory()
    {
        if (m_currentList != null)
        {
            m_currentList.Open(true);
        }
    }

    /// <summary>
    /// Get Category Friend List
    /// </summary>
    /// <param name="type"> Category type</param>
    private Friend.UIFriendList_Base GetCategoryList(SocialManager.Category_Type type)
    {
        Friend.UIFriendList_Base result = null;

        for (int i = 0; i < m_friendList.Length; i++)
        {
            if (m_friendList[i].categoryType == type)
            {
                // The first list with a matching type wins; null is returned when none matches.
                return m_friendList[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Set Friend Receive Count
    /// </summary>
    public void SetReceiveCount()
    {
        // Any nonzero count, including a negative one, shows the badge.
        if (GlobalBase<SocialManager>.Instance.Friend_Receive_Cnt == 0)
            m_receiveCount.SetActive(false);
        else
            m_receiveCount.SetActive(true);

    }
    #endregion
}

namespace Friend
{
    public abstract class UIFriendList_Base : UIListBase<FriendData>
    {
        #region Variable
        public SocialManager.Category_Type categoryType;

        private GameObject m_objEmpty;      // 비어있는 경우
        #endregion

        #region Property
        public SocialManager.Category_Type CategoryType
        {
            get
            {
                return categoryType;
            }
        }
        #endregion

        #region Base
        protected override void Init()
        {
            base.Init();

            if (m_objEmpty == null)
            {
                // The lookup runs only while m_objEmpty is unset, so repeated Init calls find it
                // once.
                m_objEmpty = base.transform.FindChild("Content/Empty").gameObject;
            }

        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // The list is cleared, and its empty message and count reflect the cleared state,
            // before the request goes out; OnResponse_FriendList fills it in later.
            Reset();
            SetEmpty();
            SetCount();
            Request_FriendList();
        }

        public override void Refresh()
        {
            base.Refresh();
            SetEmpty();
            SetCount();
        }
        #endregion

        #region Function
        /// <summary>
        /// Set Empty Message
        /// </summary>
        protected void SetEmpty()
        {
            if (GetItemCount() == 0)
            {
                m_objEmpty.SetActive(true);
            }
            else
            {
                m_objEmpty.SetActive(false);
            }
        }

        /// <summary>
        /// Set Count List
        /// </summary>
        protected abstract void SetCount();

        /// <summary>
        /// Request Friend List
        /// </summary>
        protected void Request_FriendList()
        {
            // Init runs again before the request; its m_objEmpty lookup is skipped once the object
            // has been found.
            Init();
            JalroRio.GlobalBase<SocialManager>.Instance.Request_FriendList(CategoryType, OnResponse_FriendList);
        }

        /// <summary>
        /// Response Friend List
        /// </summary>
        protected abstract void OnResponse_FriendList(JsonData jsonData, int errorCode);
        #endregion
    }
}

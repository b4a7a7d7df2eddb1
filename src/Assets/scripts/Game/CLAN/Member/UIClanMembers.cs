/*
 * Runs the clan member page, which has three tabs: member list, join requests and management, each
 * backed by a child view. A toggle change reaches SetTab, which closes the previous view, records
 * the new tab and view, and sends that tab's server request. The response handler passes the JSON
 * to OpenCurrentView, which fills and opens the recorded view and ends page loading. A failed
 * request ends loading and returns to the main lobby.
 */
using System.Collections.Generic;
using System.Linq;
using UIClan.MainLobby;
using UnityEngine;
using System.Xml.Serialization;
using Clan;

namespace UIClan
{
    public class UIClanMembers : UIClanBase
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static UIClanMembers Instance;

        UIToggle[] tabs;
        JalroRio.UIObjectBase[] tabViews;
        UISprite m_requestMemberNewMark;

        /// <summary>
        /// SIZE is not a selectable tab, so the first real selection always passes SetTab's change
        /// test.
        /// </summary>
        ECLAN_MEMBERS_TAB_TYPE currentTabType = ECLAN_MEMBERS_TAB_TYPE.SIZE;
        JalroRio.UIObjectBase currentTabView;

        UIClanMemberList memberList;
        UIClanMemberJoinRequestList memberJoinRequestList;
        UIClanMemberManage memberManage;

        void Awake()
        {
            Instance = this;
        }
        protected override void Init()
        {
            if(IsInit == false)
            {
                base.Init();

                m_pageType = ECLAN_PAGE.MEMBER_LIST;
                m_titleIdx = 10050002;

                tabs = transform.FindChild("Anim/Content/Top/Tab").GetComponentsInChildren<UIToggle>();

                for(int i = 0; i < tabs.Length; ++i)
                {
                    // The two parameters are, in order, the toggle and a tab type taken from the
                    // toggle's child order. The toggles under Top/Tab must therefore follow the
                    // enum order.
                    EventDelegate callback = new EventDelegate(this, "OnClickTab");
                    callback.parameters[0] = new EventDelegate.Parameter(tabs[i]);
                    callback.parameters[1] = new EventDelegate.Parameter((ECLAN_MEMBERS_TAB_TYPE)i);

                    tabs[i].onChange.Add(callback);
                }

                // The new-request mark is a child of the join-request tab toggle.
                m_requestMemberNewMark = JalroRio.UITool.FindComponent<UISprite>(tabs[(int)ECLAN_MEMBERS_TAB_TYPE.JOIN_REQUEST], "imgNewMark");

                tabViews = new JalroRio.UIObjectBase[(int)ECLAN_MEMBERS_TAB_TYPE.SIZE];

                memberList = GetComponentInChildren<UIClanMemberList>();
                memberJoinRequestList = GetComponentInChildren<UIClanMemberJoinRequestList>();
                memberManage = GetComponentInChildren<UIClanMemberManage>();

                tabViews[(int)ECLAN_MEMBERS_TAB_TYPE.MEMBER] = memberList;
                tabViews[(int)ECLAN_MEMBERS_TAB_TYPE.JOIN_REQUEST] = memberJoinRequestList;
                tabViews[(int)ECLAN_MEMBERS_TAB_TYPE.MANAGE] = memberManage;

                // All views start closed. The null check covers any view GetComponentInChildren
                // did not find.
                for(int i = 0; i < tabViews.Length; ++i)
                {
                    if (tabViews[i] != null)
                    {
                        tabViews[i].Close(false);
                    }
                }
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            SetNewMark();

            // If the member toggle is already on, setting it again is not a change, so the tab is
            // reloaded directly with force. Otherwise, switching the toggle on reaches SetTab
            // through OnClickTab.
            if (tabs[(int)ECLAN_MEMBERS_TAB_TYPE.MEMBER].value)
            {
                SetTab(ECLAN_MEMBERS_TAB_TYPE.MEMBER, true);
            }
            else
            {
                tabs[(int)ECLAN_MEMBERS_TAB_TYPE.MEMBER].Set(true, true);
            }

            // The management tab is shown only to masters and submasters.
            if (JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade == Global.USER_CLAN_GRADE.MASTER ||
                JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade == Global.USER_CLAN_GRADE.SUBMASTER)
            {
                tabs[(int)ECLAN_MEMBERS_TAB_TYPE.MANAGE].gameObject.SetActive(true);
            }
            else
            {
                tabs[(int)ECLAN_MEMBERS_TAB_TYPE.MANAGE].gameObject.SetActive(false);
            }

            // Repositioning closes the gap left when the management tab is hidden.
            tabs[0].GetComponentInParent<UIGrid>().Reposition();
        }

        protected override void PrevClose()
        {
            base.PrevClose();

            // The open view is closed and cleared so that the next SetTab does not close it a
            // second time.
            if(currentTabView != null)
            {
                currentTabView.Close(true);
                currentTabView = null;
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // Forcing the call re-requests data for the tab that is already selected.
            SetTab(currentTabType, true);
        }

        void SetTab(ECLAN_MEMBERS_TAB_TYPE tabType, bool force = false)
        {
            // With force, the view is closed and its data requested again even when the tab has
            // not changed. PrevOpen and Refresh use this.
            if (currentTabType != tabType || force)
            {
                if (currentTabView != null)
                {
                    currentTabView.Close(true);
                }

                currentTabType = tabType;

                int tabIndex = (int)currentTabType;

                // The view is recorded before the request so that the response handler knows which
                // view to fill.
                currentTabView = tabViews[tabIndex];

                switch (currentTabType)
                {
                case ECLAN_MEMBERS_TAB_TYPE.MEMBER:
                    Request_ClanUser();
                    break;
                case ECLAN_MEMBERS_TAB_TYPE.JOIN_REQUEST:
                    Request_ClanJoinRequest();
                    break;
                case ECLAN_MEMBERS_TAB_TYPE.MANAGE:
                    Request_ClanJoinInfo();
                    break;
                }
            }
        }

        public void SetNewMark()
        {
            if (m_requestMemberNewMark != null)
            {
                UsersClanData.ClanData clanData = JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanData;

                UsersClanData.ClanInfo cInfo = clanData.m_clanInfo;
                Global.USER_CLAN_GRADE uGrade = clanData.m_clanUsers.Grade;

                // The mark shows only for a master or submaster with pending requests. A
                // JoinRequestCount of 2 shows it, and 0 hides it.
                if (uGrade == Global.USER_CLAN_GRADE.MASTER || uGrade == Global.USER_CLAN_GRADE.SUBMASTER)
                {
                    m_requestMemberNewMark.gameObject.SetActive(cInfo.JoinRequestCount > 0);
                }
                else
                {
                    m_requestMemberNewMark.gameObject.SetActive(false);
                }
            }
        }

        void OpenCurrentView(LitJson.JsonData jsonData)
        {
            switch (currentTabType)
            {
            case ECLAN_MEMBERS_TAB_TYPE.MEMBER:
                    List<ClanMemberData> list = GetMemberList(jsonData["clan_user"]);

                    // Members are sorted by grade ascending, then by townhall level highest first,
                    // then by login_time ascending. Two members of the same grade at levels 10 and
                    // 8 list the level-10 member first.
                    list = list.OrderBy(o => o.grade).ThenByDescending(o => o.townhall_level).ThenBy(o => o.login_time).ToList();
                    
                    ((UIListBase<ClanMemberData>)currentTabView).SetData(list);
                    currentTabView.Open(true);
                break;
            case ECLAN_MEMBERS_TAB_TYPE.JOIN_REQUEST:
                ((UIListBase<ClanMemberData>)currentTabView).SetData(GetMemberList(jsonData["clan_join_request"]));
                    currentTabView.Open(true);
                break;
            case ECLAN_MEMBERS_TAB_TYPE.MANAGE:
                // The management view opens without data passed in; its response was already
                // merged into UserDataManager.
                currentTabView.Open(true);
                break;
            }

            EndPageLoad();
        }

        List<ClanMemberData> GetMemberList(LitJson.JsonData jsonData)
        {
            List<ClanMemberData> list = new List<ClanMemberData>();

            // A value that is not an array yields an empty list, so the view is filled with no
            // rows.
            if (jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    var item = new ClanMemberData();

                    item.UpdateData(jsonData[i]);
                    list.Add(item);
                }
            }

            return list;
        }

        public void Request_ClanUser()
        {
            var packet = GlobalFunction.GetBasePackget();

            packet.Add("clan_idx", JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

            JalroRio.SingletonBase<RequestHandler>.Instance.Request("/clan/user", packet, OnResponce_ClanUser);
        }

        void OnResponce_ClanUser(LitJson.JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                OpenCurrentView(jsonData);
            }
            else
            {
                // Loading is ended before leaving, so the load state is not left open when the
                // page goes back.
                EndPageLoad();
                OnClickBack();
            }
        }

        public void Request_ClanJoinRequest()
        {
            var packet = GlobalFunction.GetBasePackget();

            packet.Add("clan_idx", JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

            JalroRio.SingletonBase<RequestHandler>.Instance.Request("/clan/user/request", packet, OnResponce_ClanJoinRequest);
        }

        void OnResponce_ClanJoinRequest(LitJson.JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                OpenCurrentView(jsonData);
            }
            else
            {
                EndPageLoad();
                OnClickBack();
            }
        }

        public void Request_ClanJoinInfo()
        {
            var packet = GlobalFunction.GetBasePackget();

            packet.Add("clan_idx", JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);

            JalroRio.SingletonBase<RequestHandler>.Instance.Request("/clan/join/info", packet, OnResponce_ClanJoinInfo);
        }

        void OnResponce_ClanJoinInfo(LitJson.JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                // The join info is merged into user data before the view opens, so the management
                // view reads the updated values.
                JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

                OpenCurrentView(jsonData);
            }
            else
            {
                EndPageLoad();
                OnClickBack();
            }
        }

        void OnClickTab(UIToggle toggle, ECLAN_MEMBERS_TAB_TYPE tabType)
        {
            // onChange also fires for the toggle that turns off; only the toggle switched on
            // changes the tab.
            if (toggle.value)
            {
                SetTab(tabType);
            }
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        public override void SetData(params object[] args)
        {
        }
    }
}

/*
 * Runs the clan donation page, which holds two tabs: a resource list and a minion list. Tab
 * toggles route to SetTab, which keeps at most one list view open and updates the
 * remaining-donation slider from UserDataManager's DonationCount, capped at 3. Each list calls
 * back the page's Refresh after a donation, and that re-runs SetTab on the current tab with force.
 * The minion list collects chosen unit indices, previews the table reward for their count, sends
 * them in one request and plays a per-slot effect before clearing. The resource list shows each
 * non-minion table row, confirms the cost and requests that single donation.
 */
using JalroRio;
using LitJson;
using System;
using System.Collections.Generic;
namespace UIClan
{
    /// <summary>
    /// 기부 페이지
    /// </summary>
    public class UIClan_Donation : UIClanBase
    {
        #region Variable
        /// <summary>
        /// The enum values double as indexes. Toggle i gets tab type i, and the tab type indexes
        /// tabViews. SIZE means no tab is open.
        /// </summary>
        private enum ECLAN_DONATION_TAB_TYPE { RESOURCE, MINION, SIZE }

        UIToggle[]                          tabs;
        UISliderInfo                        m_count;
        UIObjectBase[]                      tabViews;

        UIClan.Donation.UIClan_Donation_ResourceList    m_tabResource;
        UIClan.Donation.UIClan_Donation_MinionList      m_tabMinion;

        /// <summary>
        /// Starting at SIZE makes the first SetTab(RESOURCE) take the switch branch, which opens a
        /// view.
        /// </summary>
        ECLAN_DONATION_TAB_TYPE             currentTabType  = ECLAN_DONATION_TAB_TYPE.SIZE;
        UIObjectBase                        currentTabView;
        #endregion

        #region UIClanBase - function
        override protected void Init()
        {
            if (IsInit == false)
            {
                base.Init();
                m_pageType = ECLAN_PAGE.DONATION;
                
                m_titleIdx = 10050013;      //기부하기
                m_sound = "BGM_CLAN_LOBBY";

                UnityEngine.Transform tContent = transform.FindChild("Anim/Content");

                // The toggles' child order decides their type: the first toggle is RESOURCE and
                // the second is MINION.
                tabs = tContent.FindChild("Top/Tab").GetComponentsInChildren<UIToggle>();
                for (int i = 0; i < tabs.Length; ++i)
                {
                    // The delegate is bound by method name and carries the toggle and its tab
                    // type. onChange also fires when a toggle turns off, so OnClickTab acts only
                    // on the toggle that is now on.
                    EventDelegate tDelegate = new EventDelegate(this, "OnClickTab");
                    tDelegate.parameters[0] = new EventDelegate.Parameter(tabs[i]);
                    tDelegate.parameters[1] = new EventDelegate.Parameter((ECLAN_DONATION_TAB_TYPE)i);
                    tabs[i].onChange.Add(tDelegate);
                }

                m_count = tContent.FindChild("DonationCount").GetComponent<UISliderInfo>();
                // Shows 0 of 0 until the first SetTab sets the real remaining count.
                m_count.Set(0, 0);

                m_tabResource   = tContent.FindChild("Resource").GetComponent<UIClan.Donation.UIClan_Donation_ResourceList>();
                // Both lists call the page's Refresh after a donation. This refreshes the open tab
                // and the remaining-count slider together.
                m_tabResource.OnRefresh = Refresh;
                m_tabMinion     = tContent.FindChild("Minion").GetComponent<UIClan.Donation.UIClan_Donation_MinionList>();
                m_tabMinion.OnRefresh   = Refresh;

                // The array order must match the enum: index 0 is RESOURCE and index 1 is MINION.
                tabViews                = new UIObjectBase[2];
                tabViews[0]             = m_tabResource;
                tabViews[1]             = m_tabMinion;

                // Both views start closed, so only SetTab opens one.
                for (int i = 0; i < tabViews.Length; ++i)
                {
                    if (tabViews[i] != null)
                    {
                        tabViews[i].Close(false);
                    }
                }
            }
        }

        override public void SetData(params object[] args)
        {
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            // If the first toggle is already on, setting it again raises no change event, so
            // SetTab is called directly. Otherwise, turning it on fires OnClickTab, which calls
            // SetTab(RESOURCE).
            if(tabs[0].value == true)
            {
                SetTab(ECLAN_DONATION_TAB_TYPE.RESOURCE, true);
            }
            else
            {
                tabs[0].Set(true, true);
            }

            tabs[0].GetComponentInParent<UIGrid>().Reposition();
        }

        protected override void PostOpen()
        {
            base.PostOpen();
            
            EndPageLoad();
        }

        protected override void PrevClose()
        {
            base.PrevClose();

            // Closing the page closes the open view and resets the tab to SIZE. The next PrevOpen
            // then opens the resource view again instead of treating it as already shown.
            if (currentTabView != null)
            {
                currentTabView.Close(true);
                currentTabView = null;
            }
            currentTabType = ECLAN_DONATION_TAB_TYPE.SIZE;
        }

        ///<summary> 타입별로 리스트를 갱신 </summary>
        override public void Refresh()
        {
            // Uses force with the current tab, so the open view refreshes without being closed and
            // reopened.
            SetTab(currentTabType, true);
        }
        #endregion

        #region UIClan - Function
        void SetTab(ECLAN_DONATION_TAB_TYPE tabType, bool force = false)
        {
            // The slider shows donations left out of 3. For example, DonationCount 1 gives 2 of 3.
            m_count.Set(3 - GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.DonationCount, 3);
            
            // Selecting the tab that is already open only refreshes its view, and only when
            // forced.
            if (currentTabType == tabType)
            {
                if (force == true)
                {
                    if (currentTabView != null)
                    {
                        currentTabView.Refresh();
                    }
                }
            }
            else if (currentTabType != tabType || force == true)
            {
                // Switching tabs closes the old view before opening the new one, so only one list
                // is ever open.
                if (currentTabView != null)
                {
                    currentTabView.Close(true);
                }

                currentTabType = tabType;
                int tabIndex = (int)currentTabType;
                
                currentTabView = tabViews[tabIndex];
                currentTabView.Open(true);
            }
        }

        #endregion

        #region UIEventListener - callback
        override public void OnClickBack()
        {
            // Back is ignored while the minion donation effect plays. This keeps the coroutine
            // from running against a closed page.
            if (m_tabMinion.IsActive == true && m_tabMinion.IsEvent == true)
                return;
            
            base.OnClickBack();
            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        /// <summary>
        /// 탭 컨트롤
        /// </summary>
        void OnClickTab(UIToggle toggle, ECLAN_DONATION_TAB_TYPE tabType)
        {
            if (toggle.value == true)
                SetTab(tabType);
        }
        #endregion
    }
}

namespace UIClan.Donation
{
    /// <summary>
    /// 건 아이템/자원 기부하기 창
    /// </summary>
    public class UIClan_Donation_Minion : UIObjectBase
    {
        /// <summary>
        /// This is a plain callback slot. Refresh only defers to the base class.
        /// </summary>
        public System.Action        OnRefresh;

        public override void Refresh()
        {
            base.Refresh();
        }
    }
    public class UIClan_Donation_MinionList : UIListBase<int>
    {
        /// <summary>
        /// Caps the registered entries at 10. It is also the number of slot objects built in the
        /// registered grid.
        /// </summary>
        const int               Donation_Minion_Max = 10;
        #region variable
        public System.Action        OnRefresh;

        UnityEngine.GameObject  m_objEmpty;
        UIGrid                  m_gridDonationMinion;
        UICard.UIItemInfo       m_infoReward01;
        UICard.UIItemInfo       m_infoReward02;
        UIButton                m_btnReset;
        UIButton                m_btnDonation;
        UnityEngine.GameObject  m_objBlock;

        /// <summary>
        /// m_slotDonationMinions holds the registered-grid slots. m_lstRegist holds the chosen unit
        /// indices in click order, and one unit can appear once per available copy.
        /// </summary>
        List<UIMinionSlot>      m_slotDonationMinions       = new List<UIMinionSlot>(2);
        List<int>               m_lstRegist                 = new List<int>(2);
        /// <summary>
        /// Set only while Coroutine_DonationEffect runs. Read through IsEvent by the page's
        /// OnClickBack.
        /// </summary>
        bool                    m_isEvent;
        #endregion

        #region property
        public bool             IsEvent
        {
            get { return m_isEvent; }
        }
        #endregion


        #region UIListBase - function
        protected override void Init()
        {
            if (IsInit == false)
            {
                base.Init();

                UnityEngine.Transform tContent  = this.transform;
                m_objEmpty = tContent.FindChild("DonationInfo/RegistMinions/Empty").gameObject;

                m_gridDonationMinion            = tContent.FindChild("DonationInfo/RegistMinions/Grid").GetComponent<UIGrid>();
                // The existing Slot child becomes entry 0. The loop clones it until there are 10
                // slots.
                UnityEngine.GameObject tMinion  = m_gridDonationMinion.transform.FindChild("Slot").gameObject;
                m_slotDonationMinions.Add(tMinion.GetComponent<UIMinionSlot>());

                for (int i = 0; i < Donation_Minion_Max; ++i)
                {
                    UnityEngine.GameObject go;
                    // Clones only when the list is still shorter than i + 1, so index 0 reuses the
                    // template.
                    if (m_slotDonationMinions.Count <= i)
                    {
                        go = NGUITools.AddChild(m_gridDonationMinion.gameObject, tMinion);
                        m_slotDonationMinions.Add(go.GetComponent<UIMinionSlot>());
                    }
                    UIButton btnSlot = m_slotDonationMinions[i].GetComponent<UIButton>();

                    // Each slot's click cancels the entry at its own index. EventDelegate.Set
                    // replaces any earlier handler instead of adding a second one.
                    EventDelegate tDelegate = new EventDelegate(this, "OnClick_DonationCancel");
                    tDelegate.parameters[0] = new EventDelegate.Parameter(i);
                    EventDelegate.Set(btnSlot.onClick, tDelegate);
                }

                m_infoReward01          = tContent.FindChild("DonationInfo/Reward/Reward01").GetComponent<UICard.UIItemInfo>();
                m_infoReward02          = tContent.FindChild("DonationInfo/Reward/Reward02").GetComponent<UICard.UIItemInfo>();
                m_btnReset              = tContent.FindChild("DonationInfo/Buttons/btnReset").GetComponent<UIButton>();
                m_btnDonation           = tContent.FindChild("DonationInfo/Buttons/btnDonation").GetComponent<UIButton>();
                
                EventDelegate.Set(m_btnReset.onClick, new EventDelegate(OnClick_DonationReset));
                EventDelegate.Set(m_btnDonation.onClick, new EventDelegate(OnClick_Donation));

                m_objBlock = UITool.FindGameObject(tContent, "Block");
            }
        }
        protected override void PrevOpen()
        {
            base.PrevOpen();
            // Rebuilds the pick list from the user's current minions on every open. Then it syncs
            // the registered slots and the reward preview.
            UpdateGetList();

            SetDonationMinions();
            SetReward();

            m_objBlock.SetActive(false);
        }
        protected override void PrevClose()
        {
            base.PrevClose();

            // Clears the selection on close so the next open starts with nothing registered.
            m_lstRegist.Clear();
            m_objBlock.SetActive(false);
        }
        void UpdateGetList()
        {
            List<UserDataManager.Users_Minion>  dataList = new List<UserDataManager.Users_Minion>();
            
            Dictionary<int, UserDataManager.Users_Minion>.Enumerator  iter = GlobalBase<UserDataManager>.Instance.users_minions.GetEnumerator();
            while(iter.MoveNext())
            {
                KeyValuePair<int, UserDataManager.Users_Minion>  t = iter.Current;
                // Only minions with Unit_EXP above 0 are offered. This code treats Unit_EXP as the
                // number of copies that can be registered.
                if(t.Value.Unit_EXP > 0)
                {
                    dataList.Add(iter.Current.Value);
                }
            }
            
            // The list is sorted in place, then reduced to unit indices, which are the list's data
            // type.
            SortList(dataList);

            List<int>   tmpDataList = new List<int>(2);
            for(int i = 0; i < dataList.Count; ++i)
            {
                tmpDataList.Add(dataList[i].Unit_IDX);
            }

            SetData(tmpDataList);
        }
        /// <summary>
        /// 현재 선택된 유닛 리스트를 갱신
        /// </summary>
        override public void Refresh()
        {
            // After the base refresh, the registered slots and reward preview are re-synced from
            // m_lstRegist.
            base.Refresh();
            
            SetDonationMinions();
            SetReward();
        }

        void SetDonationMinions()
        {
            // The empty marker shows only when nothing is registered. Slot i shows m_lstRegist[i].
            // For example, 3 entries show slots 0 to 2 and hide slots 3 to 9.
            m_objEmpty.SetActive((m_lstRegist.Count == 0));
            for (int i=0; i<m_slotDonationMinions.Count; ++i)
            {
                if (m_lstRegist.Count <= i)
                {
                    m_slotDonationMinions[i].SetActive(false);
                }
                else
                {
                    m_slotDonationMinions[i].SetActive(true);
                    m_slotDonationMinions[i].SetData(m_lstRegist[i], false, 1, 0);
                }
            }
        }
        void SetReward()
        {
            // The reward row is keyed by MINION and the number of registered entries, counting
            // duplicates. If the table has no row for that count, the rewards show 0 and both
            // Reset and Donate are disabled.
            TableClanDonation.Data donationData = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetData(Global.EDEF_ITEM_TYPE.MINION, m_lstRegist.Count);
            if (donationData != null)
            {
                m_infoReward01.SetData(Global.EDEF_ITEM_TYPE.CCP, 0, donationData.GetCCP);
                m_infoReward02.SetData(Global.EDEF_ITEM_TYPE.CAP, 0, donationData.GetCAP);

                UITool.SetButtonEnable(m_btnReset, true);
                UITool.SetButtonEnable(m_btnDonation, true);
            }
            else
            {
                m_infoReward01.SetData(Global.EDEF_ITEM_TYPE.CCP, 0, 0);
                m_infoReward02.SetData(Global.EDEF_ITEM_TYPE.CAP, 0, 0);

                UITool.SetButtonEnable(m_btnReset, false);
                UITool.SetButtonEnable(m_btnDonation, false);
            }
        }
        /// <summary>
        /// 리스트 정렬
        /// </summary>
        void SortList(List<UserDataManager.Users_Minion> dataList)
        {
            // There are three sort keys in priority order: LEVE, then RATE, then RARE. Only RARE
            // gets the true flag.
            List<Sort.SSortValue> rules = new List<Sort.SSortValue>(2);

            rules.Add(new Sort.SSortValue((int)Sort.SORT_USER_UNIT_ATTR.LEVE, false));
            rules.Add(new Sort.SSortValue((int)Sort.SORT_USER_UNIT_ATTR.RATE, false));
            rules.Add(new Sort.SSortValue((int)Sort.SORT_USER_UNIT_ATTR.RARE, true));

            List<Sort.SortUsersMinion.SortData> mList = new List<Sort.SortUsersMinion.SortData>(2);
            for (int i = 0; i < dataList.Count; ++i)
            {
                mList.Add(new Sort.SortUsersMinion.SortData(dataList[i]));
            }

            // Sort returns a new list, so dataList is cleared and refilled. The caller's list
            // reference then holds the sorted order.
            mList = Sort.SortUsersMinion.Sort(mList, rules);

            dataList.Clear();
            for (int i = 0; i < mList.Count; ++i)
            {
                dataList.Add(mList[i].usersMinion);
            }
        }
        #endregion

        #region button click
        void OnClick_DonationReset()
        {
            m_lstRegist.Clear();
            Refresh();
        }

        /// <summary>
        /// 건 아이템 기부하기 버튼 클릭
        /// </summary>
        void OnClick_Donation()
        {
            // The daily cap is checked before the empty selection. Each failure shows its own
            // message and sends nothing.
            if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.DonationCount >= 3)
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10040136));
                return;
            }
            if (m_lstRegist.Count == 0)
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10050085));
                return;
            }

            RequestClanDonationMinions();
        }

        /// <summary>
        /// 기부할 유닛 하나를 제거한다 (리스트에 등록된 순서로 제거)
        /// </summary>
        void OnClick_DonationCancel(int slot_num)
        {
            // Clicks on hidden slots past the registered count are ignored.
            if (m_lstRegist.Count <= slot_num)
                return;
            
            // Removing an entry shifts later ones down. After Refresh, slot i shows what was in
            // slot i + 1.
            m_lstRegist.RemoveAt(slot_num);

            Refresh();
        }

        /// <summary>
        /// 기부할 수 있는 건 아이템 목록 리스트
        /// </summary>
        public override void OnClick_Slot(int data, UnityEngine.GameObject go)
        {
            base.OnClick_Slot(data, go);

            // The per-unit count from IsCanActivate is not needed here.
            byte tDonationCount = 0;
            // Adds one copy only when allowed. Refresh runs either way so remaining counts stay
            // current.
            if (IsCanActivate(data, ref tDonationCount) == true)
            {
                m_lstRegist.Add(data);
            }
            Refresh();
        }

        #endregion

        #region UIClan_Donation_MinionList function
        public bool IsCanActivate(int unit_idx, ref byte count)
        {
            // Once the cap of 3 is reached this returns early, and count keeps the caller's value,
            // which both callers set to 0.
            if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.DonationCount >= 3)
                return false;

            count = 0;
            // count becomes how many times unit_idx is already registered.
            for (int i = 0; i < m_lstRegist.Count; i++)
            {
                if (m_lstRegist[i] == unit_idx)
                    count++;
            }

            // A unit can be added while fewer than 10 entries exist and it has more copies than
            // are registered. For example, Unit_EXP 2 with 2 already registered fails because 2 >
            // 2 is false, while Unit_EXP 3 passes.
            if (m_lstRegist.Count < Donation_Minion_Max)
            {
                UserDataManager.Users_Minion UserMinion = GlobalBase<UserDataManager>.Instance.GetMinion(unit_idx);
                if (UserMinion != null && UserMinion.Unit_EXP > count)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region request
        void RequestClanDonationMinions()
        {
            // Sends the whole registered list, duplicates included, which is one index per donated
            // copy.
            GlobalBase<ClanManager>.Instance.RequestClanDonationMinion(m_lstRegist, OnResponceClanDonationMinions);
        }
        /// <summary>
        /// 건 아이템 기부하기 응답
        /// </summary>
        void OnResponceClanDonationMinions(JsonData jsonData, int errorCode)
        {
            // On success the coroutine clears the selection after the effect. On failure the
            // selection is cleared at once and the page refreshes.
            if (GlobalFunction.IsSuccess(jsonData, errorCode) == true)
            {
                StartCoroutine(Coroutine_DonationEffect());
            }
            else
            {
                m_lstRegist.Clear();
                if (OnRefresh != null)
                    OnRefresh();
            }
        }
        #endregion

        #region enumerator
        System.Collections.IEnumerator Coroutine_DonationEffect()
        {
            // The flag stops back navigation, and Block is shown until the coroutine ends.
            m_isEvent = true;
            m_objBlock.SetActive(true);
            
            // The reward is read while m_lstRegist still holds the donated entries. The list is
            // cleared only at the end of the coroutine.
            TableClanDonation.Data donationData = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetData(Global.EDEF_ITEM_TYPE.MINION, m_lstRegist.Count);
            if (donationData != null)
            {
                List<UnityEngine.GameObject> effList = new List<UnityEngine.GameObject>(2);
                
                // One effect instance is loaded and hidden as a template. It is cloned under each
                // registered slot, and the template and all clones are destroyed afterwards.
                UnityEngine.GameObject effAbsorb = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, "FX_UI_donation");
                effAbsorb.SetActive(false);

                // Each entry gets an effect, a sound and a 0.1 s wait, and then its slot is
                // hidden. For example, 4 entries take about 0.4 s before the extra 1 s pause.
                for (int i = 0; i < m_lstRegist.Count; i++)
                {
                    effList.Add(NGUITools.AddChild(m_slotDonationMinions[i].gameObject, effAbsorb));
                    effList[i].SetActive(true);

                    SoundManager.PlaySFX("UI_Alert_Popup", false, 0f, 0.5f, float.MaxValue, default(UnityEngine.Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    yield return YieldInsturctionCache.WaitForSeconds(0.1f);
                    
                    m_slotDonationMinions[i].SetActive(false);
                }

                yield return YieldInsturctionCache.WaitForSeconds(1.0f);

                UnityEngine.GameObject.Destroy(effAbsorb);
                for (int i = 0; i < effList.Count; i++)
                {
                    UnityEngine.GameObject.Destroy(effList[i]);
                }
                effList.Clear();

                PopupManager.instance.AddResourceGetPopup(GlobalFunction.GetString(10130032), GlobalFunction.GetString(10050183), Global.EDEF_ITEM_TYPE.CCP, 0, donationData.GetCCP, Global.EDEF_ITEM_TYPE.CAP, 0, donationData.GetCAP);
            }
            // Runs even when no reward row exists, so the selection is always cleared and the page
            // always refreshed.
            yield return YieldInsturctionCache.WaitForEndOfFrame;

            m_lstRegist.Clear();
            // OnRefresh leads to the page's Refresh and a forced SetTab, which refreshes this list
            // with the new DonationCount and owned minions.
            if (OnRefresh != null)
                OnRefresh();

            m_objBlock.SetActive(false);
            m_isEvent = false;
        }

        #endregion
    }

    public class UIClan_Donation_MinionSlot : UIListSlotBase<int>
    {
        UIMinionSlot        m_slotMinion;
        UILabel             m_lblCount;

        override public void Init()
        {
            if (IsInit == false)
            {
                base.Init();
                UnityEngine.Transform tTrans = this.transform;
                m_slotMinion = tTrans.FindChild("Minion").GetComponent<UIMinionSlot>();
                m_slotMinion.SetDefault();
                
                m_lblCount = tTrans.FindChild("lblCount").GetComponent<UILabel>();
            }
        }

        override protected void UpdateUI()
        {
            Init();

            // Counts below come from this minion's Unit_EXP.
            UserDataManager.Users_Minion userMinion = GlobalBase<UserDataManager>.Instance.GetMinion(Data);

            // tDonationCount receives how many copies of this unit are already registered.
            byte tDonationCount = 0;
            m_slotMinion.SetData(Data, false, 1, 0);
            // Shows the active tween state only when another copy can still be added.
            if (IsCanActivate(ref tDonationCount) == true)
            {
                m_slotMinion.SetTweenWidgetValue(true);
            }
            else
            {
                m_slotMinion.SetTweenWidgetValue(false);
            }

            // Shows copies left to register. For example, Unit_EXP 5 with 2 registered shows 3.
            // When the daily cap is reached the count stays 0, so the full Unit_EXP is shown.
            m_lblCount.text = (userMinion.Unit_EXP - tDonationCount).ToString("#,0");
        }

        /// <summary>
        /// 현재 슬룻이 기부할 수 있는 건 아이템인가에 대한 여부
        /// </summary>
        bool IsCanActivate(ref byte count)
        {
            // The cast assumes this slot belongs to a UIClan_Donation_MinionList, which holds the
            // registration list.
            return (m_controller as UIClan_Donation_MinionList).IsCanActivate(Data, ref count);
        }
    }

    /// <summary>
    /// 자원기부 리스트
    /// </summary>
    public class UIClan_Donation_ResourceList : UIListBase<int>
    {
        public System.Action        OnRefresh;
        /// <summary>
        /// Holds the table key of the clicked resource from the click until the server answers, and
        /// is reset to 0 afterwards.
        /// </summary>
        int         donationIDX;

        protected override void Init()
        {
            if (IsInit == false)
            {
                base.Init();

                List<int> lstItemID = new List<int>();
                // Builds the list once from every donation table row whose item type is not
                // MINION, using each row's key as the slot data. The order follows the
                // dictionary's enumeration.
                Dictionary<int, TableClanDonation.Data>.Enumerator iter = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetDataEnumerator();
                while(iter.MoveNext())
                {
                    KeyValuePair<int, TableClanDonation.Data>  t = iter.Current;
                    if(t.Value.ItemType != Global.EDEF_ITEM_TYPE.MINION)
                    {
                        lstItemID.Add(iter.Current.Key);
                    }
                }

                SetData(lstItemID);
            }
        }

        /// <summary>
        /// 클릭한 슬룻에 대한 자원을 소모하여 기부합니다.
        /// </summary>
        public override void OnClick_Slot(int data, UnityEngine.GameObject go)
        {
            base.OnClick_Slot(data, go);

            // Stored before the checks because the confirm callback and the response both read it.
            donationIDX = data;

            if (GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.DonationCount >= 3)
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10040136));
                return;
            }

            TableClanDonation.Data donationData = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetData(donationIDX);
            // The user must hold the row's ItemCount of its ItemType; otherwise a not-enough
            // message for that type is shown.
            if (GlobalBase<UserDataManager>.Instance.CheckUserResource(donationData.ItemType, donationData.ItemCount) == false)
            {
                UISystemMessage.ShowText(GlobalFunction.GetNotEnoughString(donationData.ItemType));
                return;
            }

            string itemName = GlobalFunction.GetString(10050013);
            string itemDesc = string.Format(GlobalFunction.GetString(10050171), donationData.Name, donationData.GetCCP, donationData.GetCAP);
            // The confirm popup invokes RequestClanDonationResource by method name, which sends
            // the stored donationIDX.
            EventDelegate eClick = new EventDelegate(this, "RequestClanDonationResource");
            PopupManager.instance.AddUseResourcePopup(itemName, itemDesc, GlobalFunction.ConvertCashType_ToItemType(donationData.ItemType), donationData.ItemCount, eClick);
        }

        void RequestClanDonationResource()
        {
            // Closes the confirm popup before sending the request.
            PopupManager.instance.Close(false);
            GlobalBase<ClanManager>.Instance.RequestClanDonationResource(donationIDX, OnResponceClanDonationResource);
        }
        void OnResponceClanDonationResource(JsonData jsonData, int errorCode)
        {
            // The row is read again from donationIDX. The reward popup shows only on success with
            // a row, and the key reset and page refresh happen either way.
            TableClanDonation.Data donationData = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetData(donationIDX);
            if(donationData != null && GlobalFunction.IsSuccess(jsonData, errorCode, false) == true)
            {
                PopupManager.instance.AddResourceGetPopup(GlobalFunction.GetString(10130032), GlobalFunction.GetString(10050183), Global.EDEF_ITEM_TYPE.CCP, 0, donationData.GetCCP, Global.EDEF_ITEM_TYPE.CAP, 0, donationData.GetCAP);
            }
            donationIDX = 0;
            if (OnRefresh != null)
                OnRefresh();
        }
    }

    /// <summary>
    /// 자원기부 리스트의 슬룻
    /// </summary>
    public class UIClan_Donation_ResourceSlot : UIListSlotBase<int>
    {
        TweenTargetWidget           m_tween;
        UILabel                     m_lblSlotName;
        UISprite                    m_imgItem;

        UICard.UIItemInfo           m_infoReward01;
        UICard.UIItemInfo           m_infoReward02;
        UICard.UIItemInfo           m_infoNeedPrice;

        override public void Init()
        {
            if (IsInit == false)
            {
                base.Init();
                UnityEngine.Transform tTrans = this.transform;
                
                m_tween         = GetComponent<TweenTargetWidget>();
                m_lblSlotName   = UITool.FindComponent<UILabel>(tTrans.FindChild("lblName"));
                m_imgItem       = UITool.FindComponent<UISprite>(tTrans.FindChild("imgItem"));

                m_infoReward01  = UITool.FindComponent<UICard.UIItemInfo>(tTrans.FindChild("Reward/Reward01"));
                m_infoReward02  = UITool.FindComponent<UICard.UIItemInfo>(tTrans.FindChild("Reward/Reward02"));
                m_infoNeedPrice = UITool.FindComponent<UICard.UIItemInfo>(tTrans.FindChild("Price"));
            }
        }

        override protected void UpdateUI()
        {
            Init();

            // A missing table row hides the name, icon, rewards and price.
            TableClanDonation.Data donationData = SingletonBase<TableManager>.Instance.Get<TableClanDonation>().GetData(Data);
            
            m_lblSlotName.enabled           = (donationData != null);
            m_imgItem.enabled               = (donationData != null);
            m_infoReward01.gameObject.SetActive(donationData != null);
            m_infoReward02.gameObject.SetActive(donationData != null);
            m_infoNeedPrice.gameObject.SetActive(donationData != null);

            if (donationData != null)
            {
                m_lblSlotName.text = donationData.Name;
                m_imgItem.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(donationData.Atlas);
                m_imgItem.spriteName = donationData.SpriteName;

                m_infoReward01.SetData(Global.EDEF_ITEM_TYPE.CCP, 0, donationData.GetCCP);
                m_infoReward02.SetData(Global.EDEF_ITEM_TYPE.CAP, 0, donationData.GetCAP);

                m_infoNeedPrice.SetData_Price(donationData.ItemType, donationData.ItemCount);
            }

            // bEnable is true once DonationCount reaches 3. The slot then tweens to Disabled and
            // its collider is turned off, so it can't be clicked.
            bool bEnable = (GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.DonationCount >= 3);
            m_tween.SetState(bEnable == false ? TweenTargetWidget.State.Normal : TweenTargetWidget.State.Disabled, false);
            GetComponent<UnityEngine.Collider>().enabled = (bEnable == false);
        }
    }
}

/*
 * Hosts the clan screens, loading each page or popup prefab from "Clan/<path>" the first time it
 * is requested and keeping it as a child for reuse. Pages and popups live in separate
 * dictionaries, chosen by the isPopup flag in the path table. At most one page and one popup are
 * current at a time. ChangePage is the single entry point for navigation and is called both from
 * outside and through the callbacks wired into every loaded child. A change sets PageChanging and
 * blocks further changes until the opened child reports back through EndPageLoad. Back presses go
 * to the current popup first, then to the current page, and with neither one open they leave to
 * the lobby scene.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

using UIClan;
using JalroRio.Table;

/// <summary>
/// Clan Page
/// 계속해서 활용하므로 해당 컴포넌트는 참조를 유지하며, 씬 체인지를 낸다.
/// 씬 체인치 할때 뒤로가기(Back), OnHide 처리를 가능하게 하여 뒤로가기 버튼 처리
/// </summary>
public class UIClanManager : UICommonBase
{
    //===================================================
    //DATA
    //===================================================
    struct PageData
    {
        /// <summary>
        /// Resource path relative to the "Clan/" folder, and whether the prefab is stored as a
        /// popup (overlaying the current page) or as a full page.
        /// </summary>
        public string path;
        public bool isPopup;

        public PageData(string _path,bool _isPopup)
        {
            this.path = _path;
            this.isPopup = _isPopup;
        }
    }
    //===================================================
    //LOCAL_VAR
    //===================================================
    BoxCollider m_block;
    /// <summary>
    /// Fixed table from page type to prefab path, filled once in Init. Types missing from it can
    /// never be loaded, so ChangePage reports them as not found.
    /// </summary>
    Dictionary<ECLAN_PAGE, PageData> m_dicPagePath = null;
    /// <summary>
    /// Loaded children keyed by the PageType their own component reports, not by the key used to
    /// request them. Both dictionaries are destroyed and set to null by Release.
    /// </summary>
    Dictionary<ECLAN_PAGE, UIClanBase> m_clanPages = null;
    Dictionary<ECLAN_PAGE, UIClanBase> m_clanPopups = null;
    /// <summary>
    /// Navigation lock stored in the Block collider's enabled state. While it is true, ChangePage
    /// ignores every call. It is cleared by EndPageLoad, by a same-page request, by an unknown
    /// page, by Activate and by Deactivate.
    /// </summary>
    bool PageChanging
    {
        get
        {
            return m_block.enabled;
        }
        set
        {
            m_block.enabled = value;
        }
    }

    /// <summary>
    /// Page type that was current before the last real page switch. Children read it through the
    /// getPrevPage callback.
    /// </summary>
    ECLAN_PAGE m_prevPageType = ECLAN_PAGE.NONE;

    UIClanBase m_currentPage = null;
    UIClanBase m_currentPopup = null;
    /// <summary>
    /// Last layer type and title index pushed through ChangeLayerType, kept so repeated identical
    /// requests from children skip the CommonLayer call. Deactivate resets them so the next session
    /// always pushes its first request.
    /// </summary>
    UICommonLayer.Layer_Type m_commonLayerType = UICommonLayer.Layer_Type.NONE;
    int m_commonTitleIndex = 0;

    public ECLAN_PAGE PrevPageType()
    {
        return m_prevPageType;
    }
    //===================================================
    //Imple - Base
    //===================================================
    protected override void Init()
    {
        // Runs once per init cycle. The path table is cleared before it is filled, so a repeated
        // pass cannot throw on duplicate keys.
        if (IsInit.Equals(false))
        {
            base.Init();

            if (m_dicPagePath == null)
                m_dicPagePath = new Dictionary<ECLAN_PAGE, PageData>(new FastEnumIntEqualityComparer<ECLAN_PAGE>());
            m_dicPagePath.Clear();

            Transform t = transform;
            // Throws if the prefab has no "Block" child with a BoxCollider, because PageChanging
            // depends on it.
            m_block = t.FindChild("Block").GetComponent<BoxCollider>();
            m_block.enabled = false;


            if (m_clanPages == null)
                m_clanPages = new Dictionary<ECLAN_PAGE, UIClanBase>(2);

            if (m_clanPopups == null)
                m_clanPopups = new Dictionary<ECLAN_PAGE, UIClanBase>(2);

            // Only BUFF and the clan war record, users and schedule entries are popups. Every
            // other entry replaces the current page.
            m_dicPagePath.Add(ECLAN_PAGE.MAIN_LOBBY, new PageData("MainLobby",false));
            m_dicPagePath.Add(ECLAN_PAGE.SEARCH, new PageData("Search",false));
            m_dicPagePath.Add(ECLAN_PAGE.OTHER_CLAN_MEMBER_LIST, new PageData("Members_Other",false));
            m_dicPagePath.Add(ECLAN_PAGE.CREATE, new PageData("Create",false));
            m_dicPagePath.Add(ECLAN_PAGE.MARK_SET, new PageData("MarkSet",false));
            m_dicPagePath.Add(ECLAN_PAGE.INFO, new PageData("MyClanInfo",false));
            m_dicPagePath.Add(ECLAN_PAGE.MEMBER_LIST, new PageData("Members",false));
            m_dicPagePath.Add(ECLAN_PAGE.BOARD, new PageData("Board",false));
            m_dicPagePath.Add(ECLAN_PAGE.LAB, new PageData("Lab",false));
            m_dicPagePath.Add(ECLAN_PAGE.SHOP, new PageData("Shop",false));
            m_dicPagePath.Add(ECLAN_PAGE.DONATION, new PageData("Donation",false));
            m_dicPagePath.Add(ECLAN_PAGE.BUFF, new PageData("Buff",true));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR, new PageData("ClanWar/ClanWar",false));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR_RECORD, new PageData("ClanWar/ClanWarRecord",true));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR_USERS, new PageData("ClanWar/ClanWarUsers",true));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR_SCHEDULE, new PageData("ClanWar/ClanWarSchedule",true));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR_DECLARATION, new PageData("ClanWar/ClanWarDeclaration",false));
            m_dicPagePath.Add(ECLAN_PAGE.CLAN_WAR_RESULT, new PageData("ClanWar/ClanWarResult",false));
        }
    }

    /// <summary>
    /// Loads the prefab for a type on first request only. If the prefab's component reports a
    /// different PageType, it is stored under that type instead, and the GetPage or GetPopup lookup
    /// that follows still misses.
    /// </summary>
    void InitCheck(ECLAN_PAGE clan_page)
    {
        if (m_dicPagePath.ContainsKey(clan_page))
        {
            PageData data = m_dicPagePath[clan_page];

            if (data.isPopup)
            {
                if (!m_clanPopups.ContainsKey(clan_page))
                    AddPopup(m_dicPagePath[clan_page].path);
            }
            else
            {
                if (!m_clanPages.ContainsKey(clan_page))
                    AddPage(m_dicPagePath[clan_page].path);
            }
        }
    }

    /// <summary>
    /// Resets the navigation state each time the screen is shown, then opens the page type passed
    /// as the first argument, or MAIN_LOBBY when there are no arguments. Previously loaded children
    /// survive unless Release ran.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER, 10050001, false);
        CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.CLAN);
        CommonLayer.onClickBack = OnClickBack;

        m_prevPageType = ECLAN_PAGE.NONE;
        m_currentPage = null;
        m_currentPopup = null;
        PageChanging = false;

        PlayAnim(true, true);

        // args[0] must be an ECLAN_PAGE. Any other type throws an InvalidCastException here.
        if (args.Length > 0)
            ChangePage((ECLAN_PAGE)args[0]);
        else
            ChangePage(ECLAN_PAGE.MAIN_LOBBY);

        SingletonBase<GuideManager>.Instance.EndCheck();
    }

    /// <summary>
    /// Closes the current page and popup, then Release destroys every loaded child. The next
    /// Activate reloads prefabs on demand.
    /// </summary>
    internal override void Deactivate()
    {
        base.Deactivate();

        if (m_currentPage != null)
            m_currentPage.Close();
        m_currentPage = null;


        if (m_currentPopup != null)
            m_currentPopup.Close();
        m_currentPopup = null;

        PageChanging = false;

        Release();

        m_commonLayerType = UICommonLayer.Layer_Type.NONE;
        m_commonTitleIndex = 0;
    }
    /// <summary>
    /// Closes every loaded page and popup with Close(true), not just the current ones.
    /// </summary>
    protected override void CloseAction()
    {
        base.CloseAction();

        var iter = m_clanPages.GetEnumerator();
        while (iter.MoveNext())
        {
            var data = iter.Current;
            var page = data.Value;
            page.Close(true);
        }

        var iter2 = m_clanPopups.GetEnumerator();
        while (iter2.MoveNext())
        {
            var data = iter2.Current;
            var popup = data.Value;
            popup.Close(true);
        }
    }

    /// <summary>
    /// Destroys each child's GameObject and nulls both dictionaries. GetPage and GetPopup check for
    /// null so they return null afterwards instead of throwing.
    /// </summary>
    public override void Release()
    {
        if (IsInit)
        {
            if (m_clanPages != null)
            {
                var iter = m_clanPages.GetEnumerator();
                while (iter.MoveNext())
                {
                    iter.Current.Value.Release();
                    Destroy(iter.Current.Value.gameObject);
                }

                m_clanPages.Clear();
                m_clanPages = null;
            }

            if (m_clanPopups != null)
            {
                var iter = m_clanPopups.GetEnumerator();
                while (iter.MoveNext())
                {
                    iter.Current.Value.Release();
                    Destroy(iter.Current.Value.gameObject);
                }

                m_clanPopups.Clear();
                m_clanPopups = null;
            }
        }

        base.Release();
    }
	/// <summary>버튼 처리</summary>
	public override void OnClickBack()
    {
		if (isDisableBackButton == true)
			return;

        //현재 팝업을 닫고, 
        if (m_currentPopup != null)
        {
            //팝업을 닿는 버튼에 처리를 넘김
            m_currentPopup.OnClickBack();
        }
        else
        {
            if (m_currentPage != null)
            {
                m_currentPage.OnClickBack();
            }
            else
            {
                //최종 경우일때~ 나가기
                ChangePage(ECLAN_PAGE.EXIT);
            }
        }
    }

    /// <summary>팝업을 닫을 때, 현재 팝업과 요청한 팝업이 같은지 확인하고 닫음</summary>
    /// <param name="pageType"></param>
    public void ClosePopup(ECLAN_PAGE pageType = ECLAN_PAGE.NONE)
    {
        // With the default NONE, any open popup is closed. With a specific type, a child can close
        // the popup only if it is the one currently shown.
        if (m_currentPopup != null)
        {
            //즉 무조건 닫는 경우, 혹은 지장된 페이지와 맞는 경우 팝업을 닫음
            if (pageType == ECLAN_PAGE.NONE || m_currentPopup.PageType == pageType)
            {
                m_currentPopup.Close(true);
                m_currentPopup = null;
            }
        }
    }

    /// <summary>페이지 전환</summary>
    /// <param name="pageType"></param>
    public void ChangePage(ECLAN_PAGE pageType, params object[] args)
    {
        // Example: current MAIN_LOBBY, request SEARCH. Search is loaded if needed, prev becomes
        // MAIN_LOBBY, the lobby and any popup close, Search opens, and the lock stays on until
        // Search calls EndPageLoad(SEARCH).
        if (PageChanging.Equals(false))
        {
            PageChanging = true;

            //나가기.
            if (pageType == ECLAN_PAGE.EXIT)
            {
                // The lock is left set and the back button disabled, because the scene is
                // switching to the lobby.
                isDisableBackButton = true;

                // 클랜 관련 정보가 바뀔수있으니 갱신
				SingletonBase<UIManager>.Instance.Get<UILobby>().RequestLobby();

                SoundManager.PlayBGM(Global.SOUND_BGM.BGM_TOWN);
                GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);

                return;
            }

            //다른 페이지로 전환.
            InitCheck(pageType);
            // Pages are checked first. A type stored as a popup falls through to the popup branch,
            // which leaves the current page open underneath.
            UIClanBase newPage = GetPage(pageType);
            if (newPage == null)
            {
                //다른 페이지인가?
                UIClanBase newPopup = GetPopup(pageType);
                if (newPopup == null)
                {
					UISystemMessage.ShowText(GlobalFunction.GetString(181002));
					PageChanging = false;
                }
                else
                {
                    //이전 팝업을 닫고
                    ClosePopup();

                    m_currentPopup = newPopup;

                    if (m_currentPopup != null)
                    {
                        m_currentPopup.SetData(args);
                        m_currentPopup.Open();
                    }
                }

                return;
            }

            //같은 페이지?
            if (newPage == m_currentPage)
            {
                PageChanging = false;
                return;
            }

            //이전 페이지를 닫고
            if (m_currentPage != null)
            {
                // Recorded only on a real page switch, so opening popups or repeated requests
                // leave the previous page type unchanged.
                m_prevPageType = m_currentPage.PageType;
                m_currentPage.Close();
            }

            //이전 팝업을 닫고
            ClosePopup();

            //다음 페이지 셋팅~
            m_currentPage = newPage;

            if (m_currentPage != null)
            {
                m_currentPage.SetData(args);
                m_currentPage.Open();
            }
        }
    }

    //개방
    public void Refresh()
    {
        // Re-opens only the current page. An open popup is not refreshed.
        if (m_currentPage != null)
        {
            m_currentPage.Open();
        }
    }

    /// <summary>페이지 갱신 끝남.</summary>
    ///<param name="pageType"></param>
    public void EndPageLoad(ECLAN_PAGE pageType)
    {
        // The lock is released only when the reporting type matches the current page or popup, so
        // a late report from a closed child leaves it set.
        if (PageChanging)
        {
            if (m_currentPage != null)
            {
                if (m_currentPage.PageType == pageType)
                {
                    PageChanging = false;
                }
            }

            if (m_currentPopup != null)
            {
                if (m_currentPopup.PageType == pageType)
                {
                    PageChanging = false;
                }
            }
        }
    }

    //컨텐츠 박스를 나누기, 기본, 미니 박스가 있다
    private void ChangeLayerType(UICommonLayer.Layer_Type layerType, int index)
    {
        // Skips the call when both values match the last push. Activate's own call bypasses this
        // cache.
        if (m_commonLayerType.Equals(layerType) && m_commonTitleIndex.Equals(index))
            return;

        m_commonLayerType = layerType;
        m_commonTitleIndex = index;
        CommonLayer.ChangeLayerType(layerType, index, false);
    }

    //[백그라운드 이미지 선택]
    private void SetBackground(UIBackgroundControl.EBackground_Type backType)
    {
        CommonLayer.SetBackground(backType);
    }

    public UIClanBase GetPage(ECLAN_PAGE page_type)
    {
        if (m_clanPages == null)
            return null;
        if (m_clanPages.ContainsKey(page_type))
            return m_clanPages[page_type];
        return null;
    }

    UIClanBase GetPopup(ECLAN_PAGE page_type)
    {
        if (m_clanPopups == null)
            return null;
        if (m_clanPopups.ContainsKey(page_type))
            return m_clanPopups[page_type];
        return null;
    }

    void AddPage(string prefabName)
    {
        // The loaded instance is destroyed again when it lacks a UIClanBase or its PageType is
        // already registered.
        GameObject page = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, string.Format("Clan/{0}", prefabName));

        if(page != null)
        {
            bool isDestroy = false;

            UIClanBase uiPage = page.GetComponent<UIClanBase>();

            if (uiPage == null)
            {
                isDestroy = true;
            }
            else if (m_clanPages.ContainsKey(uiPage.PageType))
            {
                isDestroy = true;
            }
            else
            {
                page.transform.parent = transform;
                page.transform.localPosition = Vector3.zero;
                page.transform.localRotation = Quaternion.identity;
                page.transform.localScale = Vector3.one;

                // Every child gets the same set of callbacks into this manager, so children
                // navigate only through ChangePage, ClosePopup, EndPageLoad and the layer and
                // background setters.
                uiPage.onRefresh = Refresh;
                uiPage.onClosePopup = ClosePopup;
                uiPage.onChangePage = ChangePage;
                uiPage.onEndPageLoad = EndPageLoad;
                uiPage.onChangeLayerType = ChangeLayerType;
                uiPage.onChangeBackground = SetBackground;
                uiPage.getPrevPage = PrevPageType;

                // New children start closed. They are shown only when ChangePage calls Open.
                uiPage.Close(false);

                m_clanPages.Add(uiPage.PageType, uiPage);
            }

            if(isDestroy == true)
            {
                Destroy(page);
            }
        }
    }

    void AddPopup(string prefabName)
    {
        GameObject popup = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, string.Format("Clan/{0}", prefabName));

        if (popup != null)
        {
            bool isDestroy = false;

            UIClanBase uiPopup = popup.GetComponent<UIClanBase>();

            if (uiPopup == null)
            {
                isDestroy = true;
            }
            else if (m_clanPopups.ContainsKey(uiPopup.PageType))
            {
                isDestroy = true;
            }
            else
            {
                popup.transform.parent = transform;
                popup.transform.localPosition = Vector3.zero;
                popup.transform.localRotation = Quaternion.identity;
                popup.transform.localScale = Vector3.one;

                uiPopup.onRefresh = Refresh;
                uiPopup.onClosePopup = ClosePopup;
                uiPopup.onChangePage = ChangePage;
                uiPopup.onEndPageLoad = EndPageLoad;
                uiPopup.onChangeLayerType = ChangeLayerType;
                uiPopup.onChangeBackground = SetBackground;
                uiPopup.getPrevPage = PrevPageType;

                uiPopup.Close(false);

                m_clanPopups.Add(uiPopup.PageType, uiPopup);
            }

            if (isDestroy == true)
            {
                Destroy(popup);
            }
        }
    }
}

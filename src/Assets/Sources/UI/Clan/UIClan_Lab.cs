/*
 * Runs the clan lab page, which is built from a clan-action-point display, a bless list, a
 * research list and a research detail panel. All three child panels call the page's Refresh as
 * their callback, so a change in one updates the CAP display and every panel. A research slot
 * click passes its research type to the detail panel. On open, the page opens the panels, resets
 * the detail panel, refreshes from the data already held, and then requests the lab data. Success
 * refreshes again, and failure returns to the main lobby.
 */
using JalroRio;
using LitJson;
namespace UIClan
{
    /// <summary>
    /// 실험실 페이지
    /// </summary>
    public class UIClan_Lab : UIClanBase
    {
        #region Variable
        UICard.UIItemInfo                           m_CAPInfo;
        UIClan.Lab.UIClan_Lab_BlessList             m_blessList;
        UIClan.Lab.UIClan_Lab_ResearchList          m_researchList;
        UIClan.Lab.UIClan_Lab_ResearchDetailInfo    m_researchDetailInfo;
        #endregion

        #region UIClanBase - function
        override protected void Init()
        {
            if (IsInit == false)
            {
                base.Init();
                m_pageType = ECLAN_PAGE.LAB;

                m_titleIdx = 10050074;      //실험실
                m_sound = "BGM_CLAN_LOBBY";
                
                UnityEngine.Transform tContent  = transform.FindChild("Anim/Content");

                m_CAPInfo                       = tContent.FindChild("ClanActionPoint").GetComponent<UICard.UIItemInfo>();
                m_blessList                     = tContent.FindChild("Left").GetComponent<UIClan.Lab.UIClan_Lab_BlessList>();
                // Any child's refresh callback runs the whole page Refresh, so CAP and all three
                // panels stay in sync.
                m_blessList.OnDelRefresh        = Refresh;
                m_researchList                  = tContent.FindChild("Center").GetComponent<UIClan.Lab.UIClan_Lab_ResearchList>();
                m_researchList.OnDelRefresh     = Refresh;
                m_researchList.OnClickSlot      = OnClick_ResearchSlot;

                m_researchDetailInfo            = tContent.FindChild("Right").GetComponent<UIClan.Lab.UIClan_Lab_ResearchDetailInfo>();
                m_researchDetailInfo.OnDelRefresh = Refresh;
            }
        }

        override public void SetData(params object[] args)
        {
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            m_blessList.Open(true);
            m_researchList.Open(true);

            // Starts the detail panel with Clan.EResearch_Type.NUM until a research slot is
            // clicked.
            m_researchDetailInfo.SetData(Clan.EResearch_Type.NUM);
            m_researchDetailInfo.Open(true);

            // Refreshes from the data already held before the request, then again when the
            // response arrives.
            Refresh();
            RequestClanLab();
        }

        override public void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.MAIN_LOBBY);
        }

        /// <summary>
        /// 해당 컨트롤을 리프레시 한다.
        /// </summary>
        override public void Refresh()
        {
            // Reads CAP from the user's clan data on each refresh, so a spend made in any panel is
            // reflected here.
            m_CAPInfo.SetData_Price(Global.EDEF_ITEM_TYPE.CAP, GlobalBase<UserDataManager>.Instance.UsersClan.CAP, false);
            
            m_blessList.Refresh();
            m_researchList.Refresh();
            m_researchDetailInfo.Refresh();
        }
        #endregion

        #region UIClan_Lab callback
        void OnClick_ResearchSlot(Clan.EResearch_Type research_type)
        {
            m_researchDetailInfo.SetData(research_type);
        }
        #endregion

        #region request
        void RequestClanLab()
        {
            GlobalBase<ClanManager>.Instance.RequestClanLab(OnResponceClanLab);
        }
        void OnResponceClanLab(JsonData jsonData, int errorCode)
        {
            // On failure, EndPageLoad runs before OnClickBack sends the user to the main lobby.
            if (GlobalFunction.IsSuccess(jsonData, errorCode) == true)
            {
                Refresh();
                EndPageLoad();
            }
            else
            {
                EndPageLoad();
                OnClickBack();
            }
        }
        #endregion
    }
}

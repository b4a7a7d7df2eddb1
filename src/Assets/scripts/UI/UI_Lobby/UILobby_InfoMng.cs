/*
 * Coordinates the lobby's quest, package and guide info panels behind a flip button and a set of
 * toggles. Refresh refreshes each panel and lights the flip badge if any panel reports something
 * new. It then picks a toggle: a new guide forces the second toggle on and opens the flip.
 * Otherwise the first toggle is chosen when neither of the first two is on. PostClose turns every
 * toggle off, so the next Refresh falls back to the first toggle unless the guide is new.
 */
using UnityEngine;
using JalroRio;
using UI_Lobby.LobbyInfo;

namespace UI_Lobby
{
    public class UILobby_InfoMng : UIObjectBase
    {
        /// <summary>
        /// 새로운 정보 인지 오브젝트.
        /// </summary>
        private GameObject m_imgNew;

        /// <summary>
        /// 정보 탭.
        /// </summary>
        private UIToggle [] m_tglInfo;

        /// <summary>
        /// 정보 Flip 버튼.
        /// </summary>
        private UINguiFlip m_flip;

        /// <summary>
        /// 퀘스트 정보 스크립트.
        /// </summary>
        private UILobby_QuestInfo m_lobbyQuestInfo;

        /// <summary>
        /// 패키지 정보 스크립트.
        /// </summary>
        private UILobby_PackageInfo m_lobbyPackageInfo;

        /// <summary>
        /// 가이드 정보 스크립트.
        /// </summary>
        private UILobby_GuideInfo m_lobbyGuideInfo;

        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                var anim = transform.Find("Anim");
                m_flip = UITool.FindComponent<UINguiFlip>(anim, "Top/btnFlip");
                m_imgNew = UITool.FindGameObject(m_flip, "imgNew");
                // Inactive children are included. Refresh indexes elements 0 and 1, so at least
                // two toggles must exist under Anim.
                m_tglInfo = UITool.GetComponentsInChildren<UIToggle>(anim, true);
                m_lobbyQuestInfo = UITool.FindComponent<UILobby_QuestInfo>(anim, "Quest");
                m_lobbyPackageInfo = UITool.FindComponent<UILobby_PackageInfo>(anim, "Package");
                m_lobbyGuideInfo = UITool.FindComponent<UILobby_GuideInfo>(anim, "Guide");
            }
        }

        /// <summary>
        /// 모든 자식들에 대해서 후처리. (주로 Close에 대한 후 처리 목적)
        /// </summary>
        protected override void PostClose()
        {
            base.PostClose();

            // Clearing every toggle on close makes the next Refresh re-run its default selection.
            for (int i = 0; i < m_tglInfo.Length; ++i)
            {
                m_tglInfo[i].Set(false, true);
            }
        }

        /// <summary>
        /// 데이터 갱신.
        /// </summary>
        public override void Refresh()
        {
            Init();
            base.Refresh();

            m_lobbyQuestInfo.Refresh();
            m_lobbyPackageInfo.Refresh();
            m_lobbyGuideInfo.Refresh();

            if (m_imgNew != null)
            {
                // The || short-circuits, so once one panel reports new, the later panels'
                // IsViewNew is not called for the badge.
                bool isNew =
                    m_lobbyQuestInfo.IsViewNew() ||
                    m_lobbyPackageInfo.IsViewNew() ||
                    m_lobbyGuideInfo.IsViewNew()
                    ;

                m_imgNew.SetActive(isNew);
            }

            // The guide is checked again here regardless of the badge branch, because it also
            // decides the selected toggle and opens the flip.
            if (m_lobbyGuideInfo.IsViewNew())
            {
                m_tglInfo[1].Set(true, true);
                FlipOpen();
            }
            else
            {
                bool isSelect = m_tglInfo[0].value || m_tglInfo[1].value;
                if (isSelect.Equals(false))
                {
                    m_tglInfo[0].Set(true, true);
                }
            }
        }

        /// <summary>
        /// 정보 활성화.
        /// </summary>
        public void FlipOpen()
        {
            // OnClick toggles the flip, so the State check keeps FlipOpen and FlipClose from
            // reversing an already matching state.
            if (m_flip.State.Equals(false))
            {
                m_flip.OnClick();
            }
        }

        /// <summary>
        /// 정보 비활성화.
        /// </summary>
        public void FlipClose()
        {
            if (m_flip.State.Equals(true))
            {
                m_flip.OnClick();
            }
        }
    }
}

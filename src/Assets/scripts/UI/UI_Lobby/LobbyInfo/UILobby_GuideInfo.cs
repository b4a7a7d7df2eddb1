using UnityEngine;
using JalroRio;

namespace UI_Lobby.LobbyInfo
{
    /// <summary>
    /// 안내 정보.
    /// </summary>
    public class UILobby_GuideInfo : UILobby_InfoBase
    {
        /// <summary>
        /// 가이드 이미지.
        /// </summary>
        private UISprite m_imgGuide;

        /// <summary>
        /// 메세지.
        /// </summary>
        private UILabel m_lblGuideMessage;

        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_imgGuide = UITool.FindComponent<UISprite>(this, "imgGuide");
                m_lblGuideMessage = UITool.FindComponent<UILabel>(this, "lblMessage");
            }
        }

        /// <summary>
        /// 데이터 설정.
        /// </summary>
        protected override void SetData()
        {
            // 안내 정보.
            m_lblGuideMessage.text = SingletonBase<GuideManager>.Instance.GetGuideDescript();
        }

        /// <summary>
        /// 정보 클릭시.
        /// </summary>
        protected override void OnClickInfo() { }

        /// <summary>
        /// 새로운 정보인가.
        /// 가이드가 "미션"으로 활성화된 경우 "New" 표시.
        /// </summary>
        /// <returns></returns>
        public override bool IsViewNew()
        {
            // UILobby_InfoMng also uses this flag to switch to tab 1 and open the info flip.
            return SingletonBase<GuideManager>.Instance.MainActivate;
        }
    }
}

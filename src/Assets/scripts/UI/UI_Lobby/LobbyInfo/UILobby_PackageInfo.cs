/*
 * Describes the level-up package in the lobby info area. It shows whether the package is bought,
 * the next reward's level and item count, or a completed mark once nothing remains. Init finds the
 * widgets under the Data child once. SetData, OnClickInfo and IsViewNew override UILobby_InfoBase
 * and read currentView and UIPackageManager's static queries.
 */
using UnityEngine;
using JalroRio;

namespace UI_Lobby.LobbyInfo
{
    /// <summary>
    /// 패키지 정보.
    /// </summary>
    public class UILobby_PackageInfo : UILobby_InfoBase
    {
        /// <summary>
        /// 패키지 이미지.
        /// </summary>
        private UISprite m_imgShop;

        /// <summary>
        /// 패키지 이름.
        /// </summary>
        private UILabel m_lblTitle;

        /// <summary>
        /// 패키지 설명.
        /// </summary>
        private UILabel m_lblExplain;

        /// <summary>
        /// 패키지 완료.
        /// </summary>
        private GameObject m_objComplete;

        /// <summary>
        /// 현재 보여질 패키지.
        /// </summary>
        private UIPackageManager.Package_Type currentView = UIPackageManager.Package_Type.LEVEL_UP;

        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                var root = this.transform.FindChild("Data");
                m_imgShop = UITool.FindComponent<UISprite>(root, "imgShop");
                m_lblTitle = UITool.FindComponent<UILabel>(root, "lblTitle");
                m_lblExplain = UITool.FindComponent<UILabel>(root, "lblExplain");
                m_objComplete = UITool.FindGameObject(root, "Complete");
            }
        }

        /// <summary>
        /// 데이터 셋팅.
        /// </summary>
        protected override void SetData()
        {
            // NONE is mapped back to LEVEL_UP. Only LEVEL_UP has a case, so any other value leaves
            // the widgets as they were.
            if (currentView == UIPackageManager.Package_Type.NONE)
            {
                currentView = UIPackageManager.Package_Type.LEVEL_UP;
            }

            switch (currentView)
            {
                case UIPackageManager.Package_Type.LEVEL_UP:
                    {
                        m_imgShop.atlas = AtlasManager.Instance.GetAtlas("shop_icon");
                        m_imgShop.spriteName = "Shop_Packgage_levelup";
                        m_lblTitle.text = GlobalFunction.GetString(120166);

                        // Not bought yet shows the purchase text and hides the completed mark.
                        if (UIPackageManager.IsBuy(UIPackageManager.Package_Type.LEVEL_UP).Equals(false))
                        {   
                            m_lblExplain.text = GlobalFunction.GetString(120167);
                            m_objComplete.SetActive(false);
                        }
                        else
                        {
                            // GetLowRewardData returns the next reward entry; null means no entry
                            // remains, which shows the completed mark with empty text.
                            var level = UIPackageManager.GetLowRewardData(UIPackageManager.Package_Type.LEVEL_UP);
                            if (level != null)
                            {
                                // Whether the reward can be received picks one of two localized
                                // formats, both filled with Need_Level and the reward's ItemCount.
                                if (UIPackageManager.IsCanReceive(level))
                                {
                                    m_lblExplain.text = string.Format(GlobalFunction.GetString(120168), level.Need_Level, level.Reward.ItemCount);
                                }
                                else
                                {
                                    m_lblExplain.text = string.Format(GlobalFunction.GetString(120169), level.Need_Level, level.Reward.ItemCount);
                                }
                                
                                m_objComplete.SetActive(false);
                            }
                            else
                            {
                                m_lblExplain.text = string.Empty; // "최종 업그래이드로 완료되었습니다.";
                                m_objComplete.SetActive(true);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 정보 클릭시.
        /// </summary>
        protected override void OnClickInfo()
        {
            // Opens the package UI, passing the view currently shown so it can open on the same
            // package.
            SingletonBase<UIManager>.Instance.Activate<UIPackageManager>(currentView);
        }

        /// <summary>
        /// 새로운 정보인가.
        /// 패키지 수령을 할 수 있다면 "New" 표시.
        /// </summary>
        /// <returns></returns>
        public override bool IsViewNew()
        {
            // Checks only the LEVEL_UP package, whatever currentView holds.
            return UIPackageManager.IsCanReceive(UIPackageManager.Package_Type.LEVEL_UP);
        }
    }
}

/*
 * Draws one clan war stage slot. SetData stores a zero-based stage index and redraws the slot.
 * Refresh compares that index with GetWar_ClearStage and shows one of the Clear, Play, Fail or
 * Lock children. The ground and crystal sprites are grayed except for the current stage. The Play
 * child holds the button that sends the war-start request, and a price display filled with the
 * wing cost that the stage table returns for this index.
 */
using UnityEngine;

namespace UIClan.ClanWar
{
    /// <summary>
    /// 클랜전 스테이지를 표현합니다.
    /// </summary>
    public class UIClan_ClanWar_StageSlot : JalroRio.UIObjectBase
    {
        // ------------------------------------------------------------------------

        /// <summary>
        /// 배경 이미지
        /// </summary>
        private UISprite m_imgGround = null;
        /// <summary>
        /// 크리스탈
        /// </summary>
        private UISprite m_imgCrystal = null;
        /// <summary>
        /// 스테이지 번호
        /// </summary>
        private UILabel m_lblStage = null;

        /// <summary>
        /// 클리어
        /// </summary>
        private GameObject m_objClear = null;
        /// <summary>
        /// 도전
        /// </summary>
        private GameObject m_objPlay = null;
        /// <summary>
        /// 실패
        /// </summary>
        private GameObject m_objFail = null;
        /// <summary>
        /// 잠금
        /// </summary>
        private GameObject m_objLock = null;

        /// <summary>
        /// Found under the Play child, so the wing price is visible only while Play is shown.
        /// </summary>
        private UICard.UIItemInfo m_infoPrice = null;

        /// <summary>
        /// 스태이지
        /// </summary>
        private int Data = 0;

        // ------------------------------------------------------------------------
        public void SetData(int data)
        {
            // Data is zero-based: index 0 is labelled as stage 1 by Refresh.
            Data = data;
            Refresh();
        }

        protected override void Init()
        {
            // The child lookups and the Play click wiring run only on the first call.
            if (IsInit.Equals(false))
            {
                base.Init();

                Transform cacheTransform = this.transform;

                m_imgGround = JalroRio.UITool.FindComponent<UISprite>(cacheTransform, "imgGround");
                m_imgCrystal = JalroRio.UITool.FindComponent<UISprite>(cacheTransform, "imgCrystal");
                m_lblStage = JalroRio.UITool.FindComponent<UILabel>(cacheTransform, "lblStage");

                m_objClear = JalroRio.UITool.FindGameObject(cacheTransform, "Clear");
                m_objPlay = JalroRio.UITool.FindGameObject(cacheTransform, "Play");
                m_objFail = JalroRio.UITool.FindGameObject(cacheTransform, "Fail");
                m_objLock = JalroRio.UITool.FindGameObject(cacheTransform, "Lock");
                // The Play object itself carries the button, and its click starts the war stage.
                UIButton btn = m_objPlay.GetComponent<UIButton>();
                if (btn != null)
                {
                    EventDelegate.Add(btn.onClick, new EventDelegate(this.OnClick_Play));
                }

                m_infoPrice = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(m_objPlay, "Price");
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // Used as the index of the current stage: lower indices are cleared and higher ones
            // are locked.
            int nowStage = Clan.ClanFunction.GetWar_ClearStage();

            // All four state children are hidden first, so exactly one ends up active after the
            // branches below.
            m_objClear.SetActive(false);
            m_objPlay.SetActive(false);
            m_objFail.SetActive(false);
            m_objLock.SetActive(false);

            // The stage number is Data + 1 formatted with "#,0", so index 0 shows 1 and index 1233
            // shows 1,234 under a comma-grouping culture.
            m_lblStage.text = string.Format(GlobalFunction.GetString(10050135), (Data + 1).ToString("#,0"));

            if (Clan.ClanFunction.GetWar_IsTodaySchedule())
            {
                // ------------------------------------------------------------------------
                // 오늘 클랜전이다.
                if (Data < nowStage)
                {
                    // 클리어
                    m_objClear.SetActive(true);
                    m_imgGround.GrayScale();
                    m_imgCrystal.GrayScale();
                    m_lblStage.color = Color.gray;
                }
                else if (Data == nowStage)
                {
                    // GetWar_Stageing decides the current slot: true shows the playable state with
                    // its wing price, and false shows the failed state with the sprites left in
                    // colour.
                    if (Clan.ClanFunction.GetWar_Stageing())
                    {
                        // 도전
                        m_objPlay.SetActive(true);
                        m_imgGround.GrayScale(false);
                        m_imgCrystal.GrayScale(false);
                        m_lblStage.color = Color.white;
                        m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.WING, TableManager.Instance.TableClanWarStage.GetNeedWing(Data));
                    }
                    else
                    {
                        // 실패
                        m_objFail.SetActive(true);
                        m_imgGround.GrayScale(false);
                        m_imgCrystal.GrayScale(false);
                        m_lblStage.color = Color.gray;
                    }
                }
                else
                {
                    // 잠금
                    m_objLock.SetActive(true);
                    m_imgGround.GrayScale();
                    m_imgCrystal.GrayScale();
                    m_lblStage.color = Color.gray;
                }
            }
            else
            {
                // 클랜전 x
                // 잠금
                m_objLock.SetActive(true);
                m_imgGround.GrayScale();
                m_imgCrystal.GrayScale();
                m_lblStage.color = Color.gray;
            }
        }

        /// <summary>
        /// 도전
        /// </summary>
        private void OnClick_Play()
        {
            // A null callback is passed, so this slot takes no action on the response.
            ClanManager.Instance.RequestClanWarStart(null);
        }
    }
}

/*
 * Fills one side of the clan war panel: clan mark, name and level, total score, and a gauge
 * showing this side's share of the two scores, plus a row of buff slots. SetData chooses whether
 * this side shows the user's own clan or the target clan, then redraws through UpdateUI, which
 * runs Init on first use. Init clones the Buff/Slot template under the Buff grid. UpdateBuffSlot
 * fills each slot by buff-type index and records whether any buff is in use. While one is in use,
 * FixedUpdate refreshes the slots on every fixed step.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UIClan.ClanWar
{
    public class UIClan_ClanWar_TeamInfo : MonoBehaviour
    {
        // ------------------------------------------------------------------------

        private UIComponent.UIClanSlot m_clan = null;
        private UILabel m_lblPoint = null;
        private UISlider m_gagePoint = null;

        private UIGrid m_gridBuff = null;
        private List<UIClan.MainLobby.UIClan_MainLobby_BuffSlot> m_buffSlot = null;

        // ------------------------------------------------------------------------

        private bool m_isInit = false;
        /// <summary>
        /// Chooses the data source: UsersClan fields and the user's own buffs when true, the war
        /// data's Target fields and TargetClanBuff when false.
        /// </summary>
        private bool m_isMyClan = false;
        /// <summary>
        /// True while any slot's buff is in use; it keeps FixedUpdate refreshing the buff slots.
        /// </summary>
        private bool m_isUsing = false;

        private void Init()
        {
            // Runs once, so the buff template is cloned only on the first call.
            if (m_isInit.Equals(false))
            {
                m_isInit = true;

                Transform cacheTransform = transform;

                if (m_clan == null)
                {
                    m_clan = new UIComponent.UIClanSlot();
                }
                m_clan.Init(cacheTransform);

                m_lblPoint = JalroRio.UITool.FindComponent<UILabel>(cacheTransform.FindChild("lblPoint"));
                m_gagePoint = JalroRio.UITool.FindComponent<UISlider>(cacheTransform.FindChild("PointGage"));

                m_gridBuff = JalroRio.UITool.FindComponent<UIGrid>(cacheTransform.FindChild("Buff"));
                if (m_gridBuff != null)
                {
                    if (m_buffSlot == null)
                    {
                        m_buffSlot = new List<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>();
                    }

                    // The template slot itself becomes the first entry in the list.
                    GameObject obj = JalroRio.UITool.FindGameObject(cacheTransform.FindChild("Buff/Slot"));
                    m_buffSlot.Add(JalroRio.UITool.FindComponent<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>(obj));
                    // The list starts with one entry, the template, so i = 0 is skipped and i = 1,
                    // 2 and 3 each add a clone, giving four slots whose indices match buff types 0
                    // to 3.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (m_buffSlot.Count <= i)
                        {
                            GameObject buffSlotObj = NGUITools.AddChild(m_gridBuff.gameObject, obj.gameObject);
                            m_buffSlot.Add(JalroRio.UITool.FindComponent<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>(buffSlotObj));
                        }
                    }
                    // The grid is enabled and repositioned so the new clones are laid out
                    // alongside the template.
                    m_gridBuff.enabled = true;
                    m_gridBuff.Reposition();
                }
            }
        }

        public void SetData(bool isMyClan)
        {
            m_isMyClan = isMyClan;
            UpdateUI();
        }

        public void UpdateUI()
        {
            Init();

            UsersClanData.ClanWar data = UserDataManager.Instance.UsersClan.ClanData.ClanWar;
            // Without war data the slot is released, the score text is cleared and the gauge is
            // centred at 0.5, and m_isUsing is cleared so FixedUpdate stops updating the buffs.
            if (data == null)
            {
                m_isUsing = false;
                m_clan.Release();
                if (m_lblPoint != null)
                {
                    m_lblPoint.text = string.Empty;
                }
                if (m_gagePoint != null)
                {
                    m_gagePoint.value = 0.5f;
                }
            }
            else
            {
                if (m_clan != null)
                {
                    // The user's own clan comes from UsersClan, and the opponent comes from the
                    // war data's target fields.
                    if (m_isMyClan)
                    {
                        m_clan.SetData(UserDataManager.Instance.UsersClan.ClanMark, UserDataManager.Instance.UsersClan.ClanName, UserDataManager.Instance.UsersClan.ClanLevel);
                    }
                    else
                    {
                        m_clan.SetData(data.TargetClanMark, data.TargetClanName, data.TargetClanLevel);
                    }
                }

                if (m_lblPoint != null)
                {
                    if (m_isMyClan)
                    {
                        // Formatted with "#,0", so 12345 shows as 12,345 under a comma-grouping
                        // culture.
                        m_lblPoint.text = data.TotalScore.ToString("#,0");
                    }
                    else
                    {
                        m_lblPoint.text = data.TargetTotalScore.ToString("#,0");
                    }
                }
                if (m_gagePoint != null)
                {
                    // The gauge shows this side's share of the combined score. For example, my 300
                    // against the target's 100 gives 0.75 on my side and 0.25 on the target side.
                    // Equal scores, including 0 against 0, keep 0.5, so the sum is never zero when
                    // the division runs.
                    float value = 0.5f;

                    if (data.TotalScore != data.TargetTotalScore)
                    {
                        if (m_isMyClan)
                        {
                            value = (float)data.TotalScore / ((float)data.TotalScore + (float)data.TargetTotalScore);
                        }
                        else
                        {
                            value = (float)data.TargetTotalScore / ((float)data.TotalScore + (float)data.TargetTotalScore);
                        }
                    }

                    m_gagePoint.value = value;
                }
                UpdateBuffSlot();
            }
        }

        private void FixedUpdate()
        {
            if (m_isUsing)
            {
                UpdateBuffSlot();
            }
        }

        private void UpdateBuffSlot()
        {
            // Cleared first so the flag reflects only the current pass; if no slot is in use,
            // FixedUpdate stops calling this method.
            m_isUsing = false;
            if (m_buffSlot != null)
            {
                bool isUsing = false;
                for (int i = 0; i < m_buffSlot.Count; ++i)
                {
                    isUsing = false;
                    // The slot index is cast to a buff type, so slot 0 shows the buff whose type
                    // value is 0, and so on.
                    Global.ECLAN_BUFF_TYPE buffType = (Global.ECLAN_BUFF_TYPE)i;
                    if (m_isMyClan)
                    {
                        // The user's own clan passes only the buff type and checks with a null
                        // buff source; the target clan passes TargetClanBuff to both calls.
                        m_buffSlot[i].SetData((Global.ECLAN_BUFF_TYPE)i);
                        isUsing = Clan.ClanFunction.GetBuff_IsUsing(buffType, null);
                    }
                    else
                    {
                        m_buffSlot[i].SetData((Global.ECLAN_BUFF_TYPE)i, UserDataManager.Instance.UsersClan.ClanData.ClanWar.TargetClanBuff);
                        isUsing = Clan.ClanFunction.GetBuff_IsUsing(buffType, UserDataManager.Instance.UsersClan.ClanData.ClanWar.TargetClanBuff);
                    }
                    // OR-ing the results means a single buff in use on any slot keeps m_isUsing
                    // true for the whole panel.
                    m_isUsing = isUsing || m_isUsing;
                }
            }
        }
    }
}

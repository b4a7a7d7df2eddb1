/*
 * Holds one stat row's numbers and draws them into a slot. StatSlotData is a read-only bundle of
 * base, buff, added and maximum values plus a bar sprite name. UILobbyDetail_StatSlot.UpdateUI
 * writes these into whichever labels, bars and objects are assigned, skipping any left null.
 */
namespace LobbyDetail
{
    using UnityEngine;

    public class StatSlotData
    {
        #region Data member
        private int m_statNameKey;

        private int m_baseStat;
        private int m_buffStat;
        private int m_addStat;
        private int m_maxStat;

        private string m_spriteName;
        #endregion Data member


        #region Public
        public StatSlotData(int statNameKey, int baseStat, int buffStat, int addStat, int maxStat, string spriteName)
        {
            m_statNameKey = statNameKey;

            m_baseStat = baseStat;
            m_buffStat = buffStat;
            m_addStat = addStat;
            m_maxStat = maxStat;

            m_spriteName = spriteName;
        }

        public int StatNameKey { get { return m_statNameKey; } }
        public int BaseStat { get { return m_baseStat; } }
        public int BuffStat { get { return m_buffStat; } }
        public int AddStat { get { return m_addStat; } }
        /// <summary>
        /// Value after the added amount is applied; the buff is not part of it.
        /// </summary>
        public int NextStat { get { return BaseStat + AddStat; } }
        public int MaxStat { get { return m_maxStat; } }
        public string BarSpriteName { get { return m_spriteName; } }
        #endregion Public
    }

    public class UILobbyDetail_StatSlot : UIListSlotBase<StatSlotData>
    {
        #region Data member
        public UILabel m_lblStatName;

        public UILabel m_lblBaseStat;
        public UILabel m_lblBuffStat;
        public UILabel m_lblAddStat;
        public UILabel m_lblNextStat;
        public UILabel m_lblMaxStat;

        public UISprite m_barBaseStat; 
        public UISprite m_barAddStat;

        public GameObject m_objNormal; 
        public GameObject m_objUpgrade;
        #endregion Data member


        #region Public
        /// <summary>
        /// Example: base 120, buff 0, add 30, max 200 shows 120, an empty buff label, +30 and 150.
        /// It fills the base bar to 120 of 200 and the added bar to 150 of 200, and turns the
        /// upgrade object on. With add 0 the added and next labels are empty and the upgrade object
        /// is off, while the base and max values still show.
        /// </summary>
        protected override void UpdateUI()
        {
            Init();

            if (null != m_lblStatName)
            {
                m_lblStatName.text = GlobalFunction.GetString(Data.StatNameKey);
            }

            if (null != m_lblBaseStat)
            {
                m_lblBaseStat.text = JalroRio.UITool.ConvertNumberValue(Data.BaseStat);
            }

            if (null != m_lblBuffStat)
            {
                // The buff is wrapped as (+N) and blanked when zero; the added value below follows
                // the same zero rule without parentheses.
                m_lblBuffStat.text = (0 != Data.BuffStat) ? string.Format("(+{0})", JalroRio.UITool.ConvertNumberValue(Data.BuffStat)) : string.Empty;
            }

            if (null != m_lblAddStat)
            {
                m_lblAddStat.text = (0 != Data.AddStat) ? string.Format("+{0}", JalroRio.UITool.ConvertNumberValue(Data.AddStat)) : string.Empty;
            }

            if (null != m_lblNextStat)
            {
                m_lblNextStat.text = (0 != Data.AddStat) ? JalroRio.UITool.ConvertNumberValue(Data.NextStat) : string.Empty;
            }

            if (null != m_lblMaxStat)
            {
                m_lblMaxStat.text = JalroRio.UITool.ConvertNumberValue(Data.MaxStat);
            }

            if (null != m_barBaseStat)
            {
                // Both bars measure against MaxStat and take the same sprite name from the data.
                JalroRio.UITool.SetValue(m_barBaseStat.GetComponent<UIProgressBar>(), Data.BaseStat, Data.MaxStat);
                m_barBaseStat.spriteName = Data.BarSpriteName;
                m_barBaseStat.enabled = true;
            }

            if (null != m_barAddStat)
            {
                // Filled to the total after the addition rather than to the added part alone; its
                // alpha tween, if present, is rewound to its start on every refresh.
                JalroRio.UITool.SetValue(m_barAddStat.GetComponent<UIProgressBar>(), Data.BaseStat + Data.AddStat, Data.MaxStat);
                if (m_barAddStat.GetComponent<TweenAlpha>())
                {
                    m_barAddStat.GetComponent<TweenAlpha>().ResetToBeginning();
                }
                m_barAddStat.spriteName = Data.BarSpriteName;
                m_barAddStat.enabled = true;
            }

            if (null != m_objUpgrade)
            {
                m_objUpgrade.SetActive(0 != Data.AddStat);
            }
        }
        #endregion Public
    }
}

/*
 * Runs the clan mark editor. A mark slot holds the mark being edited, two icon lists pick the
 * shield pattern and the symbol, and three color pickers set the shield, pattern and symbol
 * colors. Every pick writes into the mark slot. A color pick also refreshes the affected icon
 * list, which reads the current colors back through the getter callbacks to draw its icons. Back
 * returns the mark code received in SetData unchanged, while confirm returns the edited code.
 */
using UnityEngine;
using System;
using LitJson;
using JalroRio;
using UICard;

namespace UIClan
{
    public class UIClan_MarkSet : UIClanBase
    {
        private UIClanMarkSlot   m_clanMark;
        private Module.UIClanMarkList   m_shieldPattern;
        private Module.UIClanMarkColor  m_shieldColor;
        private Module.UIClanMarkColor  m_patternColor;
        private Module.UIClanMarkList   m_symbol;
        private Module.UIClanMarkColor  m_symbolColor;

        /// <summary>
        /// Holds the mark code received in SetData. OnClickBack sends it back, so leaving without
        /// confirming discards the edits.
        /// </summary>
        private int m_prevMark;

        #region UIClanBase

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_pageType		= ECLAN_PAGE.MARK_SET;
                m_titleIdx		= 10050028;
                m_sound			= "BGM_CLAN_LOBBY";

                Transform traContent	= transform.FindChild("Anim/Content");

                m_clanMark				= traContent.FindChild("Mark/Mark").FindComponent<UIClanMarkSlot>();
                m_clanMark.SetDefault();

                m_shieldPattern			= traContent.FindChild("Shield/IconList").FindComponent<Module.UIClanMarkList>();
                // Both icon lists get all three color getters, so their icons can be drawn with
                // the colors currently picked.
                m_shieldPattern.m_viewFrame = true;
                m_shieldPattern.m_dataType	= TableClanMark.EMarkDataType.pattern;
                m_shieldPattern.onChangeData	= OnChangePattern;
                m_shieldPattern.onGetShieldColor	= OnGetShieldColor;
                m_shieldPattern.onGetPatternColor	= OnGetPatternColor;
                m_shieldPattern.onGetSymbolColor	= OnGetSymbolColor;

                m_symbol				= traContent.FindChild("Symbol/IconList").FindComponent<Module.UIClanMarkList>();
                m_symbol.m_viewFrame	= true;
                m_symbol.m_dataType		= TableClanMark.EMarkDataType.symbol;
                m_symbol.onChangeData	= OnChangeSymbol;
                m_symbol.onGetShieldColor	= OnGetShieldColor;
                m_symbol.onGetPatternColor	= OnGetPatternColor;
                m_symbol.onGetSymbolColor	= OnGetSymbolColor;

                Transform traShiedlColor01	= traContent.FindChild("Shield/Color01List");
                Transform traShiedlColor02	= traContent.FindChild("Shield/Color02List");
                Transform traSymbolColor01	= traContent.FindChild("Symbol/Color01List");
                
                // The color pickers are added as components at runtime; keeping Init one-shot
                // stops them being added twice.
                m_shieldColor               = traShiedlColor01.gameObject.AddComponent<Module.UIClanMarkColor>();
                m_shieldColor.onChangeColor = OnChangeShieldColor;
                // Each picker is bound to its own color group index from UIClanMarkInfo.
                m_shieldColor.SetColorGroup(UICard.UIClanMarkInfo.ShieldColorGroupIdx);

                m_patternColor				= traShiedlColor02.gameObject.AddComponent<Module.UIClanMarkColor>();
                m_patternColor.onChangeColor = OnChangePatternColor;
                m_patternColor.SetColorGroup(UICard.UIClanMarkInfo.PatternColorGroupIdx);

                m_symbolColor				= traSymbolColor01.gameObject.AddComponent<Module.UIClanMarkColor>();
                m_symbolColor.onChangeColor = OnChangeSymbolColor;
                m_symbolColor.SetColorGroup(UICard.UIClanMarkInfo.SymbolColorGroupIdx);
            }
        }

        /// <summary>
        /// The components are opened first, then SetList copies the mark slot's current parts into
        /// them.
        /// </summary>
        protected override void PrevOpen()
        {
            base.PrevOpen();

            m_shieldColor.Open(true);
            m_patternColor.Open(true);
            m_symbolColor.Open(true);
            m_shieldPattern.Open(true);
            m_symbol.Open(true);
            SetList();
        }

        protected override void PostOpen()
        {
            base.PostOpen();
            EndPageLoad();
        }

        /// <summary>
        /// Pattern and symbol indices are selected before Refresh. The three pickers then take the
        /// mark's ShieldColor01, ShieldColor02 and SymbolColor.
        /// </summary>
        private void SetList()
        {
            m_shieldPattern.ChangeSelectIndex(m_clanMark.ShieldPattern);
            m_symbol.ChangeSelectIndex(m_clanMark.SymbolPattern);

            m_shieldPattern.Refresh();
            m_symbol.Refresh();

            m_shieldColor.SetSelectColor(m_clanMark.ShieldColor01);
            m_patternColor.SetSelectColor(m_clanMark.ShieldColor02);
            m_symbolColor.SetSelectColor(m_clanMark.SymbolColor);
        }

        /// <summary>
        /// Requires args[0] as a boxed int. Null or empty args throw here, unlike the create page,
        /// which falls back to a random mark.
        /// </summary>
        public override void SetData(params object[] args)
        {
            m_prevMark = (int)args[0];
			m_clanMark.SetData (m_prevMark);
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            ChangePage(ECLAN_PAGE.CREATE, m_prevMark);
        }

        /// <summary>
        /// Randomizes the mark, then resyncs every control to it.
        /// </summary>
        public void OnClickRandom()
        { 
            m_clanMark.SetRandom();
            SetList();
        }
        public void OnClickConfirm()
        {
            ChangePage(ECLAN_PAGE.CREATE, m_clanMark.Value);
        }

        #endregion // UIClanBase

        #region Event

        /// <summary>
        /// Pattern and symbol picks write straight into the mark slot.
        /// </summary>
        private void OnChangePattern(byte shieldPattern)
        { 
            m_clanMark.SetData_ShieldPattern(shieldPattern);
        }
        private void OnChangeSymbol(byte symbol)
        { 
            m_clanMark.SetData_SymbolPattern(symbol);
        }

        /// <summary>
        /// Shield and pattern color changes both refresh the shield pattern list; a symbol color
        /// change refreshes only the symbol list.
        /// </summary>
        private void OnChangeShieldColor()
        {
            m_shieldPattern.Refresh();

            m_clanMark.SetData_ShieldColor(OnGetShieldColor());
        }
        private void OnChangePatternColor()
        {
            m_shieldPattern.Refresh();

            m_clanMark.SetData_PatternColor(OnGetPatternColor());
        }
        private void OnChangeSymbolColor()
        {
            m_symbol.Refresh();

            m_clanMark.SetData_SymbolColor(OnGetSymbolColor());
        }

        /// <summary>
        /// Each getter reads its picker's current Value. The icon lists call them through the
        /// delegates set in Init.
        /// </summary>
        private byte OnGetShieldColor()
        {
            return m_shieldColor.Value;
        }
        private byte OnGetPatternColor()
        {
            return m_patternColor.Value;
        }
        private byte OnGetSymbolColor()
        {
            return m_symbolColor.Value;
        }
        #endregion Event
    }
}

/*
 * Collapsible clan tip panel. The first Init fills a text list once with a single string and
 * closes the panel. Opening the page and the back action both close it again. OnClickTip toggles
 * it, and opening always scrolls the text back to the top.
 */
using JalroRio;
using System;
using UnityEngine;

namespace UIClan
{
    public class UIClan_MainLobby_Tip : UIObjectBase
    {
        private GameObject m_objTip;
        private UITextList m_textClanTip;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_objTip = UITool.FindGameObject(this, "View");
                m_textClanTip = UITool.FindComponent<UITextList>(m_objTip, "Base/ClanTipScroll/ClanTipTextList");
                m_textClanTip.Clear();
                m_textClanTip.Add(GlobalFunction.GetString(10050195));

                // Init calls OnClickBack, which runs base.OnClickBack as well as CloseView. The
                // Init call inside CloseView does nothing here because IsInit is already set.
                OnClickBack();
            }
        }

        public bool IsOpen
        {
            get
            {
                // Returns false before Init, since m_objTip is still null then.
                return m_objTip != null && m_objTip.activeSelf;
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            OnClickBack();
        }

        private void OpenView()
        {
            Init();

            // Resets the scroll to the start each time the panel opens.
            m_textClanTip.scrollValue = 0f;

            m_objTip.SetActive(true);
        }

        private void CloseView()
        {
            Init();

            m_objTip.SetActive(false);
        }

        public void OnClickTip()
        {
            if (IsOpen == true)
            {
                OnClickBack();
            }
            else
            {
                OpenView();
            }
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            CloseView();
        }
    }
}

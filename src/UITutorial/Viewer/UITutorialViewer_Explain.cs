/*
 * Shows a step's explanation: a character sprite and text typed out by a TypewriterEffect. It also
 * shows an optional skip button and a Next object that holds the reward list. SetData stores the
 * data and opens the panel; PostOpen starts a coroutine that fills the widgets at the end of the
 * frame. PostClose stops that coroutine and clears everything, including the typewriter's finish
 * callback, which the coroutine registers again each time.
 */
using JalroRio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace UITutorial.Viewer
{
    public class UITutorialViewer_Explain : UIObjectBase
    {
        public UITutorialViewer_PopupSkip m_popupSkip;

        private UISprite m_imgExplain;
        private UILabel m_lblExplain;
        private TypewriterEffect m_typerEff;
        private GameObject m_objSkip;
        private GameObject m_objNext;
        private UITutorialViewer_Reward m_reward;

        private TableTutorial.ExplainData e_data;
        private List<ItemData> r_data;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_imgExplain = UITool.FindComponent<UISprite>(this, "imgCharacter");
                m_lblExplain = UITool.FindComponent<UILabel>(this, "lblExplain");
                // The typewriter is looked up on the label itself, so lblExplain must carry one.
                m_typerEff = UITool.FindComponent<TypewriterEffect>(m_lblExplain);
                m_objSkip = UITool.FindGameObject(this, "btnSkip");
                UIButton btnSkip = UITool.FindComponent<UIButton>( m_objSkip );
                if (btnSkip != null)
                {
                    EventDelegate.Set(btnSkip.onClick, OnClickSkip);
                }
                m_objNext = UITool.FindGameObject(this, "Next");

                m_reward = UITool.FindComponent<UITutorialViewer_Reward>( m_objNext, "Reward");

                EventDelegate.Set(m_typerEff.onFinished, ExplainEffFinish);
            }
        }

        protected override void PostOpen()
        {
            base.PostOpen();

            StartCoroutine(SetExplain());
        }

        protected override void PostClose()
        {
            base.PostClose();

            // Stopping coroutines first keeps a pending SetExplain from refilling the panel after
            // it has closed.
            StopAllCoroutines();
            m_imgExplain.enabled = false;
            m_lblExplain.text = string.Empty;
            m_reward.SetData(null);
            m_objNext.SetActive(false);

            m_typerEff.onFinished.Clear();

            if( m_popupSkip != null )
            {
                m_popupSkip.Close(true);
            }
        }


        public void SetData(TableTutorial.ExplainData eData, List<ItemData> rData)
        {
            // If GlobalFunction.IsGetString reports false for desc_idx, nothing is stored and the
            // panel is not opened.
            if (GlobalFunction.IsGetString(eData.desc_idx) == false)
                return;

            e_data = eData;
            r_data = rData;
            Open(true);
        }

        IEnumerator SetExplain()
        {
            if (m_popupSkip != null)
            {
                m_popupSkip.Close(true);
            }

            yield return YieldInsturctionCache.WaitForEndOfFrame;

            m_imgExplain.enabled = true;
            m_imgExplain.spriteName = e_data.desc_spritename;
            m_lblExplain.text = GlobalFunction.GetString(e_data.desc_idx);
            m_reward.SetData(r_data);

            bool setSkip = false;
            if (m_popupSkip != null)
            {
                // The skip button shows only when a skip popup is assigned and its IsCanSkip check
                // passes.
                setSkip = m_popupSkip.IsCanSkip();
            }
            if (m_objSkip != null)
                m_objSkip.SetActive(setSkip);

            m_typerEff.ResetToBeginning();
            // If the typewriter is not running after the reset, Next appears at once. Otherwise
            // ExplainEffFinish shows it when typing ends.
            m_objNext.SetActive(!m_typerEff.isActive);

            // Registered again here because PostClose clears onFinished.
            EventDelegate.Set(m_typerEff.onFinished, ExplainEffFinish);
        }

        void ExplainEffFinish()
        {
            m_objNext.SetActive(true);
        }

        void OnClickSkip()
        {
            if (m_popupSkip != null)
            {
                m_popupSkip.Open(true);
            }
        }

        void OnClick()
        {
            // A click while the text is typing completes it. A click after that ends the
            // explanation through UITutorialManager.
            if (m_typerEff.isActive)
            {
                m_typerEff.Finish();
            }
            else
            {
                UITutorialManager.EndExplain();
            }
        }
    }
}

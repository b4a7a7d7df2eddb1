/*
 * Confirmation popup for skipping the rest of the tutorial. It opens only while IsCanSkip holds.
 * It shows the rewards from TableTutorial between the current step's server_step and step 700. On
 * confirm it asks UITutorialManager to skip all tutorials and closes itself.
 */
using JalroRio;
using UnityEngine;
namespace UITutorial.Viewer
{
    public class UITutorialViewer_PopupSkip : UIObjectBase
    {
        private UITutorialViewer_Reward m_reward;
        /// <summary>
        /// Highest user tutorial step at which skipping is offered; it is also the end of the
        /// reward range shown.
        /// </summary>
        private const int skipEndStep = 700;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                m_reward = UITool.FindComponent<UITutorialViewer_Reward>(this, "Anim/Reward");
            }
        }

        public override void Open(bool waitAnim = true)
        {
            // Open does nothing when skipping is not allowed, so callers need not check first.
            if( IsCanSkip() )
            {
                base.Open(waitAnim);
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            UITutorialManager tutorial_ui = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();
            if (tutorial_ui != null)
            {
                var tmodel = (UITutorialModel)tutorial_ui.Model();
                if (tmodel != null && tmodel.NowTutorial != null)
                {
                    TableTutorial table = SingletonBase<TableManager>.Instance.Get<TableTutorial>();

                    var items = table.GetRewardData(tmodel.NowTutorial.server_step, skipEndStep);

                    m_reward.SetData(items);
                }
            }

        }

        protected override void PostClose()
        {
            base.PostClose();

            m_reward.SetData(null);
        }

        public bool IsCanSkip()
        {
            if (GlobalBase<UserDataManager>.Instance.tutorial_step <= skipEndStep)
            {
                UITutorialManager tutorial_ui = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();
                if (tutorial_ui != null)
                {
                    var tmodel = (UITutorialModel)tutorial_ui.Model();
                    if (tmodel != null && tmodel.NowTutorial != null)
                    {
                        // Skipping requires tutorial_step of at most 700 and server_step equal to
                        // server_step_next. For example, step 650 with both values at 12 passes,
                        // while step 701 fails.
                        if (tmodel.NowTutorial.server_step == tmodel.NowTutorial.server_step_next)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void OnClickConfirm()
        {
            // The skip request goes out first; OnClickBack then closes the popup.
            UITutorialManager.AllSkipTutorial();

            OnClickBack();
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            Close(true);
        }
    }
}

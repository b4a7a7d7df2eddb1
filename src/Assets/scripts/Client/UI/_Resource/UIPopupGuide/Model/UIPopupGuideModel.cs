/*
 * Holds the popup guide entry being shown and acts on the guide's buttons. RunPopupGuide stores
 * the entry and opens this object, and PostOpen then opens the viewer, reached through the
 * controller. Move clears the controller's queued events and posts event code 2 with the button
 * index. It then either changes to the lobby scene with the button's type and value, or opens the
 * deck change for EditDeck. SetController must be called before any of these, since each one uses
 * the controller.
 */
namespace UIPopupGuide
{
    using JalroRio;
    using Smooth.Slinq;
    using System.Collections;

    public class UIPopupGuideModel : UIObjectBase, IModel
    {
        private TablePopupGuide.Data m_nowPopupGuideData;
        private IController m_controller;

        /// <summary>
        /// UIPopupGuideViewer reads this through the controller's Model(); Release clears it.
        /// </summary>
        public TablePopupGuide.Data NowPopupGuideData
        {
            get
            {
                return this.m_nowPopupGuideData;
            }
            set
            {
                this.m_nowPopupGuideData = value;
            }
        }

        private IController Controller
        {
            get
            {
                return this.m_controller;
            }
        }

        public void SetController(IController controller)
        {
            this.m_controller = controller;
        }

        public override void Release()
        {
            this.NowPopupGuideData = null;
        }

        public void RunPopupGuide(TablePopupGuide.Data data)
        {
            this.NowPopupGuideData = data;
            this.Open(true);
            this.Controller.RemoveEvent();
        }

        protected override void PostOpen()
        {
            ((UIPopupGuideViewer) this.Controller.Viewer()).Open(true);
        }

        public void Move(int idx)
        {
            base.StartCoroutine(this.RunMove(idx));
        }

        /// <summary>
        /// The body has no yield before its work, so the scene change or deck action happens during
        /// the Move call itself; only the final yield resumes later. idx indexes button_type and
        /// button_value together.
        /// </summary>
        private IEnumerator RunMove(int idx)
        {
            this.Controller.RemoveEvent();
            this.Controller.AddEvent(new EventData(2, new object[] { idx }));
            // Any button type not listed only posts the event.
            switch (this.NowPopupGuideData.button_type[idx])
            {
                case EButton_Type.AvatarManagement:
                case EButton_Type.ComposeRandom:
                case EButton_Type.GachaShop:
                    // Set only for these three types before the scene change; Build and
                    // TownhallUpgrade change scene without it.
                    GlobalBase<GameMain>.Instance.dontDeactiveLoadingScene = true;
                    GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY, new object[] { false, this.NowPopupGuideData.button_type[idx], this.NowPopupGuideData.button_value[idx] });
                    break;

                case EButton_Type.Build:
                case EButton_Type.TownhallUpgrade:
                    GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY, new object[] { false, this.NowPopupGuideData.button_type[idx], this.NowPopupGuideData.button_value[idx] });
                    break;

                case EButton_Type.EditDeck:
                    SingletonBase<UIManager>.Instance.Get<UIStageRecon>().m_deckInfo.OnClick_Change();
                    break;
            }
            yield return null;
        }
    }
}

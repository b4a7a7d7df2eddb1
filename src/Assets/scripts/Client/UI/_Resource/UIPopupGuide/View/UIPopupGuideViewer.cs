/*
 * Displays the popup guide entry held by UIPopupGuideModel: background dimming, icon, title,
 * description and up to three labelled buttons. It reads the entry through the controller on every
 * access, so SetController must come before Open. The viewer handles no clicks itself: each
 * numbered button posts event code 1 with its index, and the OK button posts code 2 with no
 * arguments.
 */
namespace UIPopupGuide
{
    using JalroRio;
    using UnityEngine;

    public class UIPopupGuideViewer : UIObjectBase, IViewer
    {
        /// <summary>
        /// Fixed button count. Refresh reads button_type and button_idx at indices 0 to 2, so each
        /// entry needs at least three of each.
        /// </summary>
        private static int btnCnt = 3;
        private UISprite m_imgBlack;
        private UISprite m_imgIcon;
        private UILabel m_lblTitle;
        private UILabel m_lblDesc;
        private UIButton m_btnOK;
        private UIButton[] m_btns;
        private UIGrid m_gridButton;
        private IController m_controller;

        /// <summary>
        /// Fetched from the model on every access, so Refresh always shows the model's current
        /// entry.
        /// </summary>
        private TablePopupGuide.Data PopupGuideData
        {
            get
            {
                return ((UIPopupGuideModel) this.Controller.Model()).NowPopupGuideData;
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

        public override void OnClickBack()
        {
            base.OnClickBack();
        }

        protected override void Init()
        {
            // Widget lookups and click bindings run once; later Init calls skip them.
            if (!base.IsInit)
            {
                base.Init();
                this.m_imgBlack = UITool.FindComponent<UISprite>(this, "Background/imgBlack");
                this.m_imgIcon = UITool.FindComponent<UISprite>(this, "Content/imgIcon");
                this.m_lblTitle = UITool.FindComponent<UILabel>(this, "Content/lblTitle");
                this.m_lblDesc = UITool.FindComponent<UILabel>(this, "Content/lblDesc");
                GameObject obj2 = UITool.FindGameObject(base.gameObject, "Content/Buttons");
                this.m_btnOK = UITool.FindComponent<UIButton>(obj2.transform, "btnOK");
                this.m_btnOK.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnClickOK)));
                this.m_gridButton = UITool.FindComponent<UIGrid>(obj2.transform, "gridButton");
                this.m_btns = new UIButton[btnCnt];
                for (int i = 0; i < btnCnt; i++)
                {
                    this.m_btns[i] = UITool.FindComponent<UIButton>(this.m_gridButton.transform, string.Format("btn{0}", i));
                    // Bound by method name, with the loop index stored as its first parameter, so
                    // button i calls OnClickButton(i).
                    EventDelegate item = new EventDelegate(this, "OnClickButton");
                    item.parameters[0] = new EventDelegate.Parameter(i);
                    this.m_btns[i].onClick.Add(item);
                }
            }
        }

        protected override void PostOpen()
        {
            base.PostOpen();
            // The content is redrawn each time the viewer opens.
            this.Refresh();
        }

        public override void Release()
        {
        }

        public override void Refresh()
        {
            Color color = this.m_imgBlack.color;
            // Act and StageSearch use a fully opaque background; other types use alpha 0.8, and
            // the rest of the color is kept.
            switch (this.PopupGuideData.popup_guide_type)
            {
                case EPopupGuide_Type.Act:
                case EPopupGuide_Type.StageSearch:
                    color.a = 1f;
                    break;

                default:
                    color.a = 0.8f;
                    break;
            }
            this.m_imgBlack.color = color;
            this.m_imgIcon.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(this.PopupGuideData.atlas);
            this.m_imgIcon.spriteName = this.PopupGuideData.sprite_name;
            this.m_lblTitle.text = this.PopupGuideData.title;
            this.m_lblDesc.text = this.PopupGuideData.desc;
            for (int i = 0; i < btnCnt; i++)
            {
                // Buttons of type None are hidden; the others take their label from the string id
                // in button_idx.
                if (this.PopupGuideData.button_type[i] != EButton_Type.None)
                {
                    this.m_btns[i].gameObject.SetActive(true);
                    UITool.GetComponentInChildren<UILabel>(this.m_btns[i].transform, "lblPush", false).text = GlobalFunction.GetString(this.PopupGuideData.button_idx[i]);
                }
                else
                {
                    this.m_btns[i].gameObject.SetActive(false);
                }
            }
            // Runs after the visibility changes, so the grid positions match the buttons now
            // shown.
            this.m_gridButton.Reposition();
        }

        private void OnClickButton(int idx)
        {
            this.Controller.AddEvent(new EventData(1, new object[] { idx }));
        }

        private void OnClickOK()
        {
            this.Controller.AddEvent(new EventData(2, new object[0]));
        }
    }
}

/*
 * Coordinating view for one tutorial step. It finds four child panels by name: background, finger,
 * camera and explanation. SetTutorial reads the current step from the controller's model and gives
 * each panel its part of the table data. Each panel opens itself only when its data is not of type
 * NONE. Closing this view closes every child. SetController must be called before SetTutorial,
 * which uses the controller without a null check.
 */
using JalroRio;
using UITutorial.Viewer;
using UnityEngine;
namespace UITutorial
{
    public class UITutorialViewer : UIObjectBase, IViewer
    {
        #region Component
        private UITutorialViewer_Background m_background;
        private UITutorialViewer_Finger m_finger;
        private UITutorialViewer_Camera m_camera;
        private UITutorialViewer_Explain m_explain;
        #endregion

        private IController m_controller;
        private IController Controller { get { return m_controller; } }

        public void SetController(IController controller) { m_controller = controller; }

        public override void OnClickBack()
        {
            base.OnClickBack();

        }

        #region Function

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {


                base.Init();

                m_background = UITool.FindComponent<UITutorialViewer_Background>(this, "Background");
                m_finger = UITool.FindComponent<UITutorialViewer_Finger>(this, "Finger");

                m_camera = UITool.FindComponent<UITutorialViewer_Camera>(this, "Camera");
                // If there is no Camera child, one is created and given the component. So after
                // Init, m_camera is always set, unlike the other three panels.
                if (m_camera == null)
                {
                    GameObject camera_obj = NGUITools.AddChild(gameObject);
                    camera_obj.name = "Camera";
                    m_camera = camera_obj.AddComponent<UITutorialViewer_Camera>();
                }

                m_explain = UITool.FindComponent<UITutorialViewer_Explain>( this, "Explain" ) ;
            }
        }

        protected override void PostClose()
        {
            base.PostClose();

            UIClose();
        }

        public void UIClose()
        {
            // Init runs first so UIClose also works when called before the view was ever opened.
            Init();

            if (m_background != null) m_background.Close(false);
            if (m_finger != null) m_finger.Close(false);
            if (m_camera != null) m_camera.Close(false);

            if (m_explain != null) m_explain.Close(false);
        }

        public override void Release()
        {
            base.Release();
        }

        public void SetTutorial(Transform follow_target)
        {
            // The view opens before the null check, so with no current tutorial it stays open with
            // no child content.
            Open(true);

            TableTutorial.Data tutorial_data = ((UITutorialModel)Controller.Model()).NowTutorial;
            if (tutorial_data == null)
                return;

            if (m_background != null)
            {
                m_background.SetData(tutorial_data.b_data, follow_target);
            }

            if (m_finger != null)
            {
                m_finger.SetData(tutorial_data.f_data, follow_target);
            }

            if (m_camera != null)
            {
                m_camera.SetData(tutorial_data.c_data, follow_target);
            }

            if (m_explain != null)
            {
                // The explanation panel also receives r_data, the reward list it shows under Next.
                m_explain.SetData(tutorial_data.e_data, tutorial_data.r_data);
            }
        }
        #endregion
    }
}

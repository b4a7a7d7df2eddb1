/*
 * Shows the tutorial hand as either a touch marker or a drag marker. Two TargetControllers, bound
 * to the StartAnchor and EndAnchor children, position them. SetData stores the step's finger data
 * and target and opens the panel. PrevOpen picks the positions and marker from the finger type,
 * and PostClose hides both markers.
 */
using JalroRio;
using UnityEngine;
namespace UITutorial.Viewer
{
    public class UITutorialViewer_Finger : UIObjectBase
    {
        private TargetController m_StartTarget;
        private TargetController m_EndTarget;
        private GameObject m_objTouch;
        private GameObject m_objDrag;

        private TableTutorial.FingerData f_data;
        private Transform trTarget;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();
                if (m_StartTarget == null)
                    m_StartTarget = new TargetController();

                if (m_EndTarget == null)
                    m_EndTarget = new TargetController();

                // StartAnchor and EndAnchor are expected to exist; their transforms are read
                // without a null check.
                m_StartTarget.Init(UITool.FindGameObject(this, "StartAnchor").transform);
                m_EndTarget.Init(UITool.FindGameObject(this, "EndAnchor").transform);

                m_objTouch = UITool.FindGameObject(this, "Touch");
                m_objDrag = UITool.FindGameObject(this, "Drag");
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            switch (f_data.f_type)
            {
                case TableTutorial.FingerData.F_Type.TOUCH:
                    // TOUCH uses only the start anchor, placed at an offset from the s_anchor
                    // pivot.
                    m_StartTarget.SetPos(f_data.s_anchor, f_data.f_s_pos_x, f_data.f_s_pos_y);
                    SetEnable(m_objTouch);
                    break;
                case TableTutorial.FingerData.F_Type.DRAG:
                    // DRAG places both ends; no other type uses the end controller.
                    m_StartTarget.SetPos(f_data.s_anchor, f_data.f_s_pos_x, f_data.f_s_pos_y);
                    m_EndTarget.SetPos(f_data.e_anchor, f_data.f_e_pos_x, f_data.f_e_pos_y);
                    SetEnable( m_objDrag );
                    break;
                // TARGET tracks a world transform with the start offsets. With no target, no
                // marker is shown.
                case TableTutorial.FingerData.F_Type.TARGET:
                    if (trTarget != null)
                    {
                        m_StartTarget.SetTarget(trTarget, f_data.f_s_pos_x, f_data.f_s_pos_y);
                        SetEnable(m_objTouch);
                    }
                    break;
                case TableTutorial.FingerData.F_Type.UI_TARGET:
                    if (trTarget != null)
                    {
                        // UI_TARGET places the start point once on a UI transform instead of
                        // tracking it.
                        m_StartTarget.SetUITarget(trTarget, f_data.f_s_pos_x, f_data.f_s_pos_y);
                        SetEnable(m_objTouch);
                    }
                    break;
                case TableTutorial.FingerData.F_Type.SPAWN_AREA:
                    {
                        Transform target = null;
                        // SPAWN_AREA ignores the passed target and uses the avatar's spawn area
                        // from UnitManager, when present.
                        if (SingletonBase<UnitManager>.Instance.SpawnAreaAroundAvatar != null)
                        {
                            target = SingletonBase<UnitManager>.Instance.SpawnAreaAroundAvatar.transform;
                        }

                        if( target != null )
                        {
                            m_StartTarget.SetTarget(target, f_data.f_s_pos_x, f_data.f_s_pos_y);
                            SetEnable(m_objTouch);
                        }
                    }
                    break;
            }
        }

        protected override void PostClose()
        {
            base.PostClose();

            // Both markers are hidden, whichever one was shown.
            if (m_objTouch != null) m_objTouch.SetActive(false);
            if (m_objDrag != null) m_objDrag.SetActive(false);
        }

        public void SetData( TableTutorial.FingerData fData, Transform target )
        {
            // A NONE type leaves the panel closed and keeps the previous data.
            if (fData.f_type == TableTutorial.FingerData.F_Type.NONE)
                return;

            f_data = fData;
            trTarget = target;

            Open(true);
        }

        private void SetEnable( GameObject target )
        {
            if ( target != null )
            {
                target.SetActive(true);
                // If the marker has an NguiAnimGroup, it is played forward after activation.
                if (target.GetComponent<NguiAnimGroup>())
                    target.GetComponent<NguiAnimGroup>().PlayForward();
            }
        }
    }
}

/*
 * Tutorial backdrop and camera panels for a step, plus TargetController, which positions a
 * highlight widget. The background panel shows a white or black cover, or a hole that its
 * TargetController places on a world object, a UI transform, the avatar's spawn area or a fixed
 * box. The camera panel fixes, follows or moves the game camera. SetData stores the data and opens
 * a panel; PrevOpen then applies the stored data, and PostClose undoes it.
 */
using JalroRio;
using UnityEngine;
namespace UITutorial.Viewer
{
    public class UITutorialViewer_Background : UIObjectBase
    {
        private GameObject m_objWhite;
        private GameObject m_objBlack;
        private GameObject m_objHole;
        private TargetController m_BackTarget;

        private TableTutorial.BackgroundData b_data;
        private Transform trTarget;

        protected override void Init()
        {
            if ( IsInit.Equals(false) )
            {
                base.Init();
                m_objWhite = UITool.FindGameObject(this, "imgWhite");
                m_objBlack = UITool.FindGameObject(this, "imgBlack");
                m_objHole = UITool.FindGameObject(this, "Hole");

                // The controller is a plain object created once and bound to the Hole object. Hole
                // must carry a UIWidget and a child named Target.
                if (m_BackTarget == null)
                    m_BackTarget = new TargetController();

                m_BackTarget.Init( m_objHole.transform );
            }
        }

        protected override void PrevOpen()
        {
            base.PostOpen();

            PlayAnim(true, true);

            // Only one cover is activated per open, and only PostClose hides them. If the type
            // changes between opens without a close, the earlier cover stays active.
            switch (b_data.b_type)
            {
                case TableTutorial.BackgroundData.B_Type.WHITE: m_objWhite.SetActive(true); break;
                case TableTutorial.BackgroundData.B_Type.BLACK: m_objBlack.SetActive(true); break;
                // TARGET and UI_TARGET need a target transform; without one, nothing is shown.
                case TableTutorial.BackgroundData.B_Type.TARGET:
                    if (trTarget != null)
                    {
                        m_objHole.SetActive(true);
                        m_BackTarget.SetTarget( trTarget, b_data.b_pos_x, b_data.b_pos_y);
                        m_BackTarget.SetSize(b_data.b_size_x, b_data.b_size_y);
                    }
                    break;
                case TableTutorial.BackgroundData.B_Type.UI_TARGET:
                    if (trTarget != null)
                    {
                        m_objHole.SetActive(true);
                        m_BackTarget.SetUITarget( trTarget, b_data.b_pos_x, b_data.b_pos_y);
                        m_BackTarget.SetSize(b_data.b_size_x, b_data.b_size_y);
                    }
                    break;
                case TableTutorial.BackgroundData.B_Type.SPAWN_AREA:
                    {
                        Transform area = null;

                        // SPAWN_AREA ignores the passed target and uses the avatar's spawn area
                        // from UnitManager, when there is one.
                        if (SingletonBase<UnitManager>.Instance.SpawnAreaAroundAvatar != null)
                            area = SingletonBase<UnitManager>.Instance.SpawnAreaAroundAvatar.transform;

                        if( area != null )
                        {
                            m_objHole.SetActive(true);
                            m_BackTarget.SetTarget(area, b_data.b_pos_x, b_data.b_pos_y);
                            m_BackTarget.SetSize(b_data.b_size_x, b_data.b_size_y);
                        }
                    }
                    break;
                case TableTutorial.BackgroundData.B_Type.BOX:
                    {
                        m_objHole.SetActive(true);
                        // BOX places the hole at an offset from the chosen pivot instead of
                        // following anything.
                        m_BackTarget.SetPos(b_data.b_anchor, b_data.b_pos_x, b_data.b_pos_y);
                        m_BackTarget.SetSize(b_data.b_size_x, b_data.b_size_y);
                    }
                    break;
            }
        }

        protected override void PostClose()
        {
            base.PrevClose();

            PlayAnim(false, true) ;

            if (m_objWhite != null) m_objWhite.SetActive(false);
            if (m_objBlack != null) m_objBlack.SetActive(false);
            if (m_objHole != null) m_objHole.SetActive(false);
        }

        public void SetData( TableTutorial.BackgroundData bData, Transform target)
        {
            // A NONE type leaves the panel closed and keeps any earlier b_data and target.
            if (bData.b_type == TableTutorial.BackgroundData.B_Type.NONE)
                return;

            b_data = bData;
            trTarget = target;

            Open(true);
        }
    }

    /// <summary>
    /// Applies a tutorial camera instruction when opened. On close it re-enables CameraMove and
    /// clears the CameraFollow target, whatever type was applied.
    /// </summary>
    public class UITutorialViewer_Camera : UIObjectBase
    {
        private TableTutorial.CameraData c_data;

        private Transform trTarget;

        protected override void PrevOpen()
        {
            base.PrevOpen();

            switch (c_data.c_type)
            {
                // FIXED disables CameraMove until PostClose turns it back on.
                case TableTutorial.CameraData.C_Type.FIXED: SingletonBase<CameraMove>.Instance.enabled = false; break;
                case TableTutorial.CameraData.C_Type.FOLLOW:
                    {
                        // For FOLLOW, c_s_pos_x also serves as a building index, truncated by the
                        // cast (3.9 becomes 3). It is used only when no target was passed.
                        int connect_bldg_idx = (int)c_data.c_s_pos_x;

                        if (trTarget == null)
                        {
                            trTarget = UITutorialModel.GetBLDGTransform(connect_bldg_idx);
                        }

                        if (trTarget != null)
                        {
                            CameraFollow.instance.SetTarget(trTarget.gameObject, true, c_data.c_time);
                        }
                    }
                    break;
                case TableTutorial.CameraData.C_Type.MOVE:
                    {
                        // MOVE passes the start position and c_time to CameraMove.Direction.
                        SingletonBase<CameraMove>.Instance.Direction( c_data.c_s_pos_x, c_data.c_s_pos_y, c_data.c_time);
                    }
                    break;
            }
        }

        protected override void PostClose()
        {
            base.PostClose();

            SingletonBase<CameraMove>.Instance.enabled = true;
            CameraFollow.instance.SetTarget(null, false, 0);
        }

        public void SetData(TableTutorial.CameraData cData, Transform target)
        {
            if (cData.c_type == TableTutorial.CameraData.C_Type.NONE)
                return;

            c_data = cData;
            trTarget = target;

            Open(true);
        }
    }

    /// <summary>
    /// Positions the Target widget under an anchor widget. It either tracks a transform through a
    /// FollowTarget component or places the widget directly; SetSize sets its width and height.
    /// </summary>
    public class TargetController
    {
        private UIWidget m_anchor;
        private UIWidget m_target;

        private FollowTarget m_followTarget;

        public TargetController() { }

        public void Init(Transform anchor)
        {
            m_anchor = anchor.GetComponent<UIWidget>();
            m_target = UITool.FindComponent<UIWidget>( anchor, "Target");
        }

        public void SetTarget(Transform trTarget, float revisionPosX, float revisionPosY)
        {
            if (trTarget == null)
                return;

            // FollowTarget is fetched or added once per controller, and its cameras are captured
            // only then. They are Camera.main and the UI camera current at that moment.
            if( m_followTarget == null )
            {
                m_followTarget = m_target.gameObject.GetComponent<FollowTarget>();
                if (m_followTarget == null)
                    m_followTarget = m_target.gameObject.AddComponent<FollowTarget>();

                m_followTarget.gameCamera = Camera.main;
                m_followTarget.uiCamera = UICamera.currentCamera;
            }
            // A descendant named UI is preferred as the tracked point; otherwise the transform
            // itself is used.
            m_followTarget.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");
            if (m_followTarget.target == null)
                m_followTarget.target = trTarget;

            m_followTarget.revisionPosX = revisionPosX;
            m_followTarget.revisionPosY = revisionPosY;

            m_followTarget.enabled = true;
        }

        public void SetUITarget(Transform trTarget, float revisionPosX, float revisionPosY)
        {
            // Any tracking left from an earlier SetTarget is disabled so only this placement
            // applies.
            if (m_followTarget != null)
            {
                m_followTarget.enabled = false;
            }

            if (trTarget == null)
                return;

            m_target.transform.position = trTarget.transform.position;
            // The world position is copied first, then the offsets are added in local space. For
            // example, local (10, 20, 0) with offsets 5 and -5 ends at (15, 15, 0).
            m_target.transform.localPosition = VVector3.GetVec3(m_target.transform.localPosition.x + revisionPosX, m_target.transform.localPosition.y + revisionPosY, m_target.transform.localPosition.z);
        }

        public void SetPos(UIWidget.Pivot pivot, float pos_x, float pos_y)
        {
            if (m_followTarget != null)
            {
                m_followTarget.enabled = false;
            }

            // The pivot is set on the anchor widget. The Target's local position is set outright,
            // replacing its previous value rather than adding to it.
            m_anchor.pivot = pivot;
            m_target.transform.localPosition = VVector3.GetVec3(pos_x, pos_y, m_target.transform.localPosition.z);
        }

        public void SetSize(int size_x, int size_y)
        {
            m_target.width = size_x;
            m_target.height = size_y;
        }
    }
}

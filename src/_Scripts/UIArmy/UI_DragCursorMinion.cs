/*
 * Keeps a minion slot in step with a drag cursor. When the UIDragCursor under this transform
 * raises onDrag, this object's UIMinionSlot shows the dragged unit index.
 */
using UnityEngine;


namespace UIArmy
{
    public class UIArmy_DragCursorMinion : MonoBehaviour
    {
        UIDragCursor m_dragCursor;
        UIDragCursor DragCursor
        {
            get
            {
                if (m_dragCursor == null)
                {
                    m_dragCursor = JalroRio.UITool.FindComponent<UIDragCursor>(transform);
                    // The null check is shared with Start, so the handler is added only when the
                    // cursor is first looked up.
                    EventDelegate.Add(m_dragCursor.onDrag, OnDragCursor);
                }
                return m_dragCursor;
            }
        }

        UIMinionSlot m_minionSlot;
        UIMinionSlot MinionInfo
        {
            get
            {
                if (m_minionSlot == null)
                { m_minionSlot = gameObject.GetComponent<UIMinionSlot>(); }
                return m_minionSlot;
            }
        }


        void Start()
        {
            if (m_dragCursor == null)
            {
                m_dragCursor = JalroRio.UITool.FindComponent<UIDragCursor>(transform);
                EventDelegate.Add(m_dragCursor.onDrag, OnDragCursor);
            }

            // After hooking the cursor, the object deactivates itself.
            gameObject.SetActive(false);
        }

        public void OnDragCursor()
        {
            // GetData must return a boxed int, because the unboxing cast throws for any other
            // type.
            int unitIndex = (int)DragCursor.GetData();
            MinionInfo.SetData(unitIndex, true, 1);
        }
    }
}

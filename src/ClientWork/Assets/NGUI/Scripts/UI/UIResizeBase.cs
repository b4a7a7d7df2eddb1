/*
 * Abstract base for the resize components, holding a minimum and a maximum size that CheckSize
 * keeps consistent by raising the maximum to the minimum on each axis. Subclasses supply Init,
 * their own CheckSize and UpdateUI.
 */
using UnityEngine;

namespace Resize
{
    abstract public class UIResizeBase : MonoBehaviour
    {
        public Vector2 m_MinSize;
        public Vector2 m_MaxSize;

        /// <summary>
        /// Static, so one scratch vector is shared by every resize component.
        /// </summary>
        protected static Vector2 vecImgSize = new Vector2();

        public Vector2 MinSize { get { return m_MinSize; } }
        public Vector2 MaxSize { get { return m_MaxSize; } }

        public void SetMaxSize(float x, float y)
        {
            SetMaxSize(new Vector2(x, y));
        }

        public void SetMaxSize(Vector2 size)
        {
            m_MaxSize = size;
        }

        public virtual void Init()
        {

        }

        public virtual void CheckSize()
        {
            if (MaxSize.x < MinSize.x)
            {
                m_MaxSize.x = MinSize.x;
            }

            if (MaxSize.y < MinSize.y)
            {
                m_MaxSize.y = MinSize.y;
            }
        }

        abstract public void UpdateUI();
    }
}

/*
 * Coordinates one UIResizeSprite and a set of UIResizeLabels under a target so that the labels fit
 * inside the sprite's limits. Init finds any components not yet assigned and initialises them. It
 * then copies the sprite's min and max into the group and caps each label's maximum at the group
 * maximum minus m_gab. UpdateUI lays out the labels before the sprite, because the sprite measures
 * the widgets under the target to size itself.
 */
using UnityEngine;

namespace Resize
{
    public class UIResizeGroup : UIResizeBase
    {
        public Transform m_target;
        public UIResizeSprite m_sprite;
        public UIResizeLabel[] m_labels;

        public Vector2 m_gab;

        public Vector2 MaxLabelSize { get { return MaxSize - m_gab; } }

        Transform Target
        {
            get
            {
                if (m_target == null)
                {
                    m_target = transform;
                }

                return m_target;
            }
        }

        void OnEnable()
        {
            UpdateUI();
        }

        /// <summary>
        /// 컴포넌트를 찾아 연결해줌
        /// </summary>
        public void Reset()
        {
            // Unlike Init, this always searches again and replaces any assigned components; the
            // sprite search skips inactive objects while the label search includes them.
            m_sprite = Target.GetComponentInChildren<UIResizeSprite>();
            m_labels = Target.GetComponentsInChildren<UIResizeLabel>(true);

            Init();
        }

        public override void Init()
        {
            if (m_sprite == null)
            {
                m_sprite = Target.GetComponentInChildren<UIResizeSprite>();
            }

            if (m_labels == null)
            {
                m_labels = Target.GetComponentsInChildren<UIResizeLabel>(true);
            }

            if (m_labels != null)
            {
                for (int i = 0; i < m_labels.Length; ++i)
                {
                    m_labels[i].Init();
                }
            }

            if (m_sprite != null)
            {
                // The sprite measures its bounds over the group's target.
                m_sprite.m_target = Target;
                m_sprite.Init();
            }

            CheckSize();
        }

        public override void CheckSize()
        {
            if (m_sprite != null)
            {
                // The sprite's limits override the group's own values.
                m_MinSize = m_sprite.MinSize;
                m_MaxSize = m_sprite.MaxSize;
            }

            base.CheckSize();
            ComputeSize();
        }

        public void ComputeSize()
        {
            if (m_labels != null)
            {
                for (int i = 0; i < m_labels.Length; ++i)
                {
                    // Example: MaxSize (300,80) and m_gab (20,10) cap each label at 280 by 70;
                    // label limits that are already smaller are kept.
                    if (m_labels[i].MaxSize.x > MaxLabelSize.x)
                    {
                        m_labels[i].m_MaxSize.x = MaxLabelSize.x;
                    }

                    if (m_labels[i].MaxSize.y > MaxLabelSize.y)
                    {
                        m_labels[i].m_MaxSize.y = MaxLabelSize.y;
                    }
                }
            }

            if (m_sprite != null)
            {
                m_sprite.m_gab = m_gab;
            }
        }

        public override void UpdateUI()
        {
            Init();

            if (m_labels != null)
            {
                for (int i = 0; i < m_labels.Length; ++i)
                {
                    m_labels[i].UpdateUI();
                }
            }
            
            if (m_sprite != null)
            {
                m_sprite.UpdateUI();
            }
        }
    }
}

/*
 * Fits a single UILabel inside a maximum size by tightening its letter spacing, or, when that
 * would go below m_minSpacing, by switching it to shrink its content. The first Init records the
 * label's default font size and spacing. CheckSize then derives the size limits from the label's
 * current overflow mode and dimensions. Each UpdateUI restores the recorded font size and spacing,
 * forces ResizeFreely so the label sizes itself, and squeezes it if it came out wider than the
 * maximum.
 */
using UnityEngine;

namespace Resize
{
    [RequireComponent(typeof(UILabel))]
    public class UIResizeLabel : UIResizeBase
    {
        struct LabelBasic
        {
            UILabel m_target;
            int m_fontSize;
            UILabel.Overflow m_overflow;
            Vector2 m_spacing;

            public LabelBasic(UILabel targetLabel)
            {
                m_target = targetLabel;
                m_fontSize = m_target.defaultFontSize;
                // The overflow to restore is always ResizeFreely, whatever mode the label had, so
                // each update lets the text size itself before it is measured.
                m_overflow = UILabel.Overflow.ResizeFreely;
                m_spacing.x = (!m_target.useFloatSpacing) ? m_target.spacingX : m_target.floatSpacingX;
                m_spacing.y = (!m_target.useFloatSpacing) ? m_target.spacingY : m_target.floatSpacingY;
            }

            public UILabel TargetLabel { get { return m_target; } }
            public int FontSize { get { return m_fontSize; } }
            public UILabel.Overflow OverflowMethod { get { return m_overflow; } }
            public Vector2 Spacing { get { return m_spacing; } }
        }

        /// <summary>
        /// A null TargetLabel means Init has not yet run.
        /// </summary>
        LabelBasic m_lbl;

        public float m_minSpacing = -1f;

        public override void Init()
        {
            if (m_lbl.TargetLabel == null)
            {
                UILabel target = GetComponent<UILabel>();
                // m_lbl is set before CheckSize, so CheckSize's own call to Init returns at once
                // instead of recursing.
                m_lbl = new LabelBasic(target);
                CheckSize();
            }
        }
        
        public override void CheckSize()
        {
            Init();
            // The minimum height is always one line at the default font size.
            m_MinSize.y = m_lbl.TargetLabel.defaultFontSize;

            // Zero maximum axes mean unset: ResizeFreely takes the current width and height,
            // ResizeHeight takes the current width and one line of height, and any other mode
            // always uses the current size.
            if (m_lbl.TargetLabel.overflowMethod == UILabel.Overflow.ResizeFreely)
            {
                if (m_MaxSize.x == 0)
                {
                    m_MaxSize.x = m_lbl.TargetLabel.width;
                }

                if (m_MaxSize.y == 0)
                {
                    m_MaxSize.y = m_lbl.TargetLabel.height;
                }
            }
            else if (m_lbl.TargetLabel.overflowMethod == UILabel.Overflow.ResizeHeight)
            {
                if (m_MaxSize.x == 0)
                {
                    m_MaxSize.x = m_lbl.TargetLabel.width;
                }

                if (m_MaxSize.y == 0)
                {
                    m_MaxSize.y = m_lbl.TargetLabel.defaultFontSize;
                }
            }
            else
            {
                m_MaxSize.x = m_lbl.TargetLabel.width;
                m_MaxSize.y = m_lbl.TargetLabel.height;
            }

            base.CheckSize();
        }

        public override void UpdateUI()
        {
            Init();
            ResetLabel();
            ComputeLabelSpacing();
        }

        void ResetLabel()
        {
            m_lbl.TargetLabel.fontSize = m_lbl.FontSize;
            m_lbl.TargetLabel.overflowMethod = m_lbl.OverflowMethod;

            if (m_lbl.TargetLabel.useFloatSpacing)
            {
                m_lbl.TargetLabel.floatSpacingX = m_lbl.Spacing.x;
                m_lbl.TargetLabel.floatSpacingY = m_lbl.Spacing.y;
            }
            else
            {
                m_lbl.TargetLabel.spacingX = (int)m_lbl.Spacing.x;
                m_lbl.TargetLabel.spacingY = (int)m_lbl.Spacing.y;
            }

            m_lbl.TargetLabel.MakePixelPerfect();
        }

        void ComputeLabelSpacing()
        {
            if (m_lbl.TargetLabel.width > MaxSize.x)
            {
                if (m_lbl.TargetLabel.overflowMethod == UILabel.Overflow.ResizeFreely)
                {
                    int LabelCount = m_lbl.TargetLabel.text.Length;
                    float fSpacing = 0f;
                    // Example: maximum 200, width 240 and 21 characters give (200-240)/20 = -2;
                    // one character divides by zero and gives negative infinity, which falls below
                    // m_minSpacing.
                    fSpacing = (MaxSize.x - m_lbl.TargetLabel.width) / (LabelCount - 1);

                    if (fSpacing < m_minSpacing)
                    {
                        // Printed heights before and after the switch show whether shrinking
                        // changed the layout; only then is the minimum spacing applied.
                        Vector2 vecBeforePrint = m_lbl.TargetLabel.printedSize;
                        ChangeLabelOverflow(m_lbl.TargetLabel);
                        Vector2 vecAfterPrint = m_lbl.TargetLabel.printedSize;

                        if (vecBeforePrint.y > vecAfterPrint.y)
                        {
                            SetLabelSpacing(m_lbl.TargetLabel, m_minSpacing);
                        }
                    }
                    else
                    {
                        SetLabelSpacing(m_lbl.TargetLabel, fSpacing);
                    }
                }
                else
                {
                    m_lbl.TargetLabel.width = (int)MaxSize.x;
                    m_lbl.TargetLabel.height = (int)MaxSize.y;
                }
            }
        }

        void SetLabelSpacing(UILabel label, float spacing)
        {
            label.useFloatSpacing = true;
            label.floatSpacingX = spacing;
        }

        void ChangeLabelOverflow(UILabel label)
        {
            // ShrinkContent keeps the text inside the box by reducing the font, with the box set
            // to the maximum size.
            label.overflowMethod = UILabel.Overflow.ShrinkContent;
            label.width = (int)MaxSize.x;
            label.height = (int)MaxSize.y;
        }
    }
}

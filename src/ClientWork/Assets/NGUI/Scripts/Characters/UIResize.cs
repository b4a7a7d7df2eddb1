/*
 * Fits a set of NGUI labels within a maximum width and sizes a background sprite around them. On
 * enable, UpdateUI gathers the UILabels under m_target once, recording each one's default font
 * size, overflow mode and spacing. It restores those values, then tightens letter spacing or
 * switches to shrinking for any label wider than the maximum label width. The sprite is then sized
 * to the text bounds plus m_gab, clamped between the minimum and maximum image sizes. UpdateResize
 * runs UpdateUI on every UIResize and Resize.UIResizeBase beneath a transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIResize : MonoBehaviour
{
    public Transform m_target;
    public UISprite m_imgResize = null;
    /// <summary>
    /// Floor for the letter spacing computed to squeeze a label; below it the label is shrunk
    /// instead.
    /// </summary>
    public float m_minSpacing = -1f;

    public Vector2 m_MinImageSize;
    public Vector2 m_MaxImageSize;

    /// <summary>
    /// Padding between text and sprite; the label limits are the image limits minus this.
    /// </summary>
    public Vector2 m_gab;        

    /// <summary>
    /// Snapshots of the labels under m_target, gathered the first time Init runs; labels added
    /// later are not picked up.
    /// </summary>
    List<LabelBasic> m_lbl = null;

    Vector2 vecImgSize = new Vector2();

    Vector2 MinImageSize { get { return m_MinImageSize; } }
    Vector2 MaxImageSize { get { return m_MaxImageSize; } }
    float MinLabelSizeX { get { return MinImageSize.x - m_gab.x; } }
    float MinLabelSizeY { get { return MinImageSize.y - m_gab.y; } }
    float MaxLabelSizeX { get { return MaxImageSize.x - m_gab.x; } }
    float MaxLabelSizeY { get { return MaxImageSize.y - m_gab.y; } }

    /// <summary>
    /// Original settings of one label, restored before every fit so that repeated updates start
    /// from the same state.
    /// </summary>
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
            m_overflow = m_target.overflowMethod;
            // Spacing is read from whichever mode the label uses, so ResetLabel can write it back
            // the same way.
            m_spacing.x = (!m_target.useFloatSpacing) ? m_target.spacingX : m_target.floatSpacingX;
            m_spacing.y = (!m_target.useFloatSpacing) ? m_target.spacingY : m_target.floatSpacingY;
        }

        public UILabel TargetLabel { get { return m_target; } }
        public int FontSize { get { return m_fontSize; } }
        public UILabel.Overflow OverflowMethod { get { return m_overflow;  } }
        public Vector2 Spacing { get { return m_spacing; } }
    }
    
    void OnEnable()
    {
        UpdateUI();
    }

    /// <summary>
    /// 초기화
    /// </summary>
    void Init()
    {
        if (m_target == null)
        {
            m_target = gameObject.transform;
        }

        if (m_lbl == null)
        {
            m_lbl = new List<LabelBasic>();
            m_lbl.Clear();

            UILabel[] temp_label;
            temp_label = m_target.GetComponentsInChildren<UILabel>( true );
            for ( int i = 0; i < temp_label.Length; i ++ )
            {
                m_lbl.Add( new LabelBasic(temp_label[i]) );
            }                        
        }

        // A zero axis in the minimum image size means unset, and the minimum then takes the
        // sprite's current size.
        if (m_imgResize != null)
        {
            if (m_MinImageSize.x == 0 || m_MinImageSize.y == 0)
            {
                m_MinImageSize = m_imgResize.localSize;
            }
        }
        else
        {
            // Without a sprite, a label on this object gets its default font size as the minimum
            // height and is forced to ResizeFreely.
            UILabel target_label = GetComponent<UILabel>();
            if (target_label != null)
            {
                if (m_MinImageSize.y == 0)
                {
                    m_MinImageSize.y = target_label.defaultFontSize;
                }

                if (target_label.overflowMethod != UILabel.Overflow.ResizeFreely)
                {
                    target_label.overflowMethod = UILabel.Overflow.ResizeFreely;
                }
            }
        }

        // The maximum is raised to the minimum on each axis, so the clamp in UpdateUI always has
        // max at least min.
        if(m_MaxImageSize.x < m_MinImageSize.x)
        {
            m_MaxImageSize.x = m_MinImageSize.x;
        }
        
        if (m_MaxImageSize.y < m_MinImageSize.y)
        {
            m_MaxImageSize.y = m_MinImageSize.y;
        }
    }

    public void UpdateUI()
    {
        Init();
        ResetLabel();
        ComputeLabelSpacing();    
    
        if (m_imgResize != null)
        {
            // The sprite is first shrunk so that a larger previous size cannot widen the bounds
            // measured next.
            m_imgResize.SetDimensions((int)(this.MinImageSize.x - this.m_gab.x), (int)(this.MinImageSize.y - this.m_gab.y));
            
            Bounds textBounds = NGUIMath.CalculateRelativeWidgetBounds(m_target, true);
            // Example: min (100,40), max (300,40), m_gab (20,10) and text bounds of 150 by 30 give
            // a sprite of 170 by 40.
            vecImgSize.x = Mathf.Min(MaxImageSize.x, Mathf.Max(MinImageSize.x, textBounds.size.x + m_gab.x));
            vecImgSize.y = Mathf.Min(MaxImageSize.y, Mathf.Max(MinImageSize.y, textBounds.size.y + m_gab.y));
            m_imgResize.SetDimensions((int)vecImgSize.x, (int)vecImgSize.y);
        }
    }

    void ResetLabel()
    {
        for (int i = 0; i < m_lbl.Count; ++i)
        {
            m_lbl[i].TargetLabel.fontSize = m_lbl[i].FontSize;
            m_lbl[i].TargetLabel.overflowMethod = m_lbl[i].OverflowMethod;

            if (m_lbl[i].TargetLabel.useFloatSpacing)
            {
                m_lbl[i].TargetLabel.floatSpacingX = m_lbl[i].Spacing.x;
                m_lbl[i].TargetLabel.floatSpacingY = m_lbl[i].Spacing.y;
            }
            else
            {
                m_lbl[i].TargetLabel.spacingX = (int)m_lbl[i].Spacing.x;
                m_lbl[i].TargetLabel.spacingY = (int)m_lbl[i].Spacing.y;
            }

            m_lbl[i].TargetLabel.MakePixelPerfect();
        }
    }

    void ComputeLabelSpacing()
    {
        for (int i = 0; i < m_lbl.Count; ++i)
        {
            // Only labels wider than the maximum label width are adjusted.
            if (m_lbl[i].TargetLabel.width > MaxLabelSizeX)
            {
                if (m_lbl[i].TargetLabel.overflowMethod == UILabel.Overflow.ResizeFreely)
                {
                    int LabelCount = m_lbl[i].TargetLabel.text.Length;
                    // Spacing that would pull the text back to the limit, spread over the gaps
                    // between characters: width 240, limit 200 and 21 characters give -2. A
                    // one-character text divides by zero and yields negative infinity, which takes
                    // the shrink path.
                    float fSpacing = (float)(MaxLabelSizeX - m_lbl[i].TargetLabel.width) / (LabelCount - 1);

                    // When this is too tight, the label switches to ShrinkContent at the maximum
                    // size; if that lowered its printed height, the minimum spacing is also
                    // applied.
                    if (fSpacing < m_minSpacing)
                    {
                        Vector2 vecBeforePrint = m_lbl[i].TargetLabel.printedSize;
                        ChangeLabelOverflow(m_lbl[i].TargetLabel);
                        Vector2 vecAfterPrint = m_lbl[i].TargetLabel.printedSize;                            

                        if (vecBeforePrint.y > vecAfterPrint.y)
                        {
                            SetLabelSpacing(m_lbl[i].TargetLabel, m_minSpacing);
                        }
                    }
                    else
                    {
                        SetLabelSpacing(m_lbl[i].TargetLabel, fSpacing);
                    }
                }
                else
                {
                    // Other overflow modes are simply boxed to the maximum label size.
                    m_lbl[i].TargetLabel.width = (int)MaxLabelSizeX;
                    m_lbl[i].TargetLabel.height = (int)MaxLabelSizeY;
                } 
            }
        }
    }

    void SetLabelSpacing(UILabel label, float spacing)
    {
        // Switching to float spacing keeps the fractional value; only the horizontal spacing
        // changes.
        label.useFloatSpacing = true;
        label.floatSpacingX = spacing;
    }

    void ChangeLabelOverflow(UILabel label)
    {
        label.overflowMethod = UILabel.Overflow.ShrinkContent;
        label.width = (int)MaxLabelSizeX;
        label.height = (int)MaxLabelSizeY;
    }

    /// <summary>
    /// 새로운 형식에 맞게 UIResize를 적용해줌
    /// </summary>
    /// <param name="target">적용당할 target</param>
    public static void UpdateResize(Transform target)
    {
        // UIResize components are updated first, then every UIResizeBase; inactive children are
        // included in both searches.
        UIResize[] temp_UIResizes;
        temp_UIResizes = target.GetComponentsInChildren<UIResize>(true);
        for ( int i = 0; i < temp_UIResizes.Length; i ++ )
        {
            temp_UIResizes[i].UpdateUI();
        }
        
        Resize.UIResizeBase[] ResizeBases;
        ResizeBases = target.GetComponentsInChildren<Resize.UIResizeBase>(true);
        for ( int i = 0; i < ResizeBases.Length; i ++ )
        {
            ResizeBases[i].UpdateUI();
        }
    }
}

/*
 * Sizes a UISprite around the other widgets under its target, clamped between a minimum and a
 * maximum size. The first Init fetches the sprite and runs CheckSize. CheckSize takes the sprite's
 * current size as the maximum and, when no minimum is set, derives one from the sprite's current
 * size or its atlas borders.
 */
using UnityEngine;

namespace Resize
{
    [RequireComponent(typeof(UISprite))]
    public class UIResizeSprite : UIResizeBase
    {
        public Transform m_target;
        public Vector2 m_gab;

        UISprite m_targetImg;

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

        public override void Init()
        {
            base.Init();

            if (m_targetImg == null)
            {
                m_targetImg = GetComponent<UISprite>();
                CheckSize();
            }
        }

        public override void CheckSize()
        {
            Init();
            // The maximum is reset to the sprite's current size each time, so the size the sprite
            // has when checked is the largest it will grow to.
            m_MaxSize = m_targetImg.localSize;

            if (m_MinSize.x == 0 || m_MinSize.y == 0)
            {
                if (m_targetImg.type == UISprite.Type.Simple)
                {
                    m_MinSize = m_targetImg.localSize;
                }
                else
                {
                    // For non-simple sprites, the minimum on each axis is the sum of the atlas
                    // borders on that axis, or the current size when that axis has no borders.
                    UISpriteData atlasSprite = m_targetImg.GetAtlasSprite();
                    
                    if (atlasSprite.borderLeft + atlasSprite.borderRight == 0)
                    {
                        m_MinSize.x = m_targetImg.localSize.x;
                    }
                    else
                    {
                        m_MinSize.x = atlasSprite.borderLeft + atlasSprite.borderRight;
                    }

                    if (atlasSprite.borderTop + atlasSprite.borderBottom == 0)
                    {
                        m_MinSize.y = m_targetImg.localSize.y;
                    }
                    else
                    {
                        m_MinSize.y = atlasSprite.borderTop + atlasSprite.borderBottom;
                    }
                }
            }

            base.CheckSize();
        }

        public override void UpdateUI()
        {
            Init();

            // The sprite is hidden while bounds are measured with inactive widgets left out, so
            // only the other visible widgets set its size; it is shown again after resizing.
            m_targetImg.gameObject.SetActive(false);
            Bounds textBounds = NGUIMath.CalculateRelativeWidgetBounds(Target, false);
            vecImgSize.x = Mathf.Min(MaxSize.x, Mathf.Max(MinSize.x, textBounds.size.x + m_gab.x));
            vecImgSize.y = Mathf.Min(MaxSize.y, Mathf.Max(MinSize.y, textBounds.size.y + m_gab.y));
            m_targetImg.SetDimensions((int)vecImgSize.x, (int)vecImgSize.y);
            m_targetImg.gameObject.SetActive(true);            
        }
    }
}

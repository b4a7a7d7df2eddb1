/*
 * Base class for card widgets that show a frame sprite, an icon sprite, a name label and an
 * explain label. Init finds those references once and sets the init flag. Subclasses supply
 * ResetData to clear their own state and UpdateData to push that state onto the widgets.
 * SetDefault runs the two in that order, and Start runs UpdateData once if nothing has initialised
 * the card yet. OnRelease drops every reference and the flag, so the next Init searches again.
 */
using UnityEngine;

namespace UICard
{
    public abstract class UICardInfo : MonoBehaviour
    {
        // ItemCard 정보 표시타입 ---------------------------------------//
        public enum INFOTYPE
        {
            [Tooltip("[?,???] 방식으로 노출할때")]
            NORMAL,

            [Tooltip("[?? / ??] 방식으로 노출할때")]
            DOUBLE,

            [Tooltip("[??%] 방식으로 노출할때")]
            PERCENT,

            [Tooltip("[+?,???] 방식으로 노출할때")]
            PLUS,

            [Tooltip("[x?,???] 방식으로 노출할때")]
            MULTIPLY,

            [Tooltip("숨김")]
            HIDE,
        };
        // -------------------------------------------------------------//

        public int m_frameSize = 0;
        /// <summary>
        /// Root widget found on this object by Init; UpdateFrameState resizes it in preference to
        /// the frame sprite.
        /// </summary>
        private UIWidget m_slot = null;
        public UISprite m_imgFrame = null;
        public UISprite m_imgIcon = null;
        public UILabel m_lblName = null;
        public UILabel m_lblExplain = null;
        /// <summary>
        /// Copied onto the frame sprite's enabled flag by UpdateFrameState, whatever m_frameSize
        /// is.
        /// </summary>
        public bool m_viewFrame = true;

        /// <summary>
        /// Set by Init and cleared by OnRelease; it gates both the child lookups and the refresh in
        /// Start.
        /// </summary>
        private bool m_isInit = false;

        public void SetActive(bool activate)
        {
            gameObject.SetActive(activate);
        }

        public bool GetActive()
        {
            return gameObject.activeSelf;
        }

        protected bool IsInit
        {
            get { return m_isInit; }
        }

        private void Start()
        {
            // If a caller already drove the card through Init, the first-frame refresh is skipped
            // so the shown data is not redrawn.
            if (IsInit.Equals(false))
            {
                UpdateData();
            }
        }

        protected virtual void Init()
        {
            if (m_isInit.Equals(false))
            {
                Transform trans = transform;
                m_slot = JalroRio.UITool.FindComponent<UIWidget>(trans);

                // Fields assigned in the inspector are kept. Each field tries the direct child
                // first and the nested path only if the first lookup left it null.
                if (m_imgFrame == null) m_imgFrame = JalroRio.UITool.FindComponent<UISprite>(trans.FindChild("imgFrame"));
                if (m_imgFrame == null) m_imgFrame = JalroRio.UITool.FindComponent<UISprite>(trans.FindChild("Frame/imgFrame"));

                if (m_imgIcon == null) m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(trans.FindChild("imgIcon"));
                if (m_imgIcon == null) m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(trans.FindChild("Frame/imgIcon"));

                if (m_lblName == null) m_lblName = JalroRio.UITool.FindComponent<UILabel>(trans.FindChild("lblName"));
                if (m_lblName == null) m_lblName = JalroRio.UITool.FindComponent<UILabel>(trans.FindChild("Name/lblName"));

                if (m_lblExplain == null) m_lblExplain = JalroRio.UITool.FindComponent<UILabel>(trans.FindChild("lblExplain"));
                if (m_lblExplain == null) m_lblExplain = JalroRio.UITool.FindComponent<UILabel>(trans.FindChild("Explain/lblExplain"));

                // Subclasses call SetDefault right after this, and their UpdateData calls Init
                // again; the flag being true here is what makes that second call return at once.
                m_isInit = true;
            }
        }
        public abstract void ResetData();
        protected abstract void UpdateData();

        public virtual void SetTweenWidgetValue(bool tweenValue)
        {
            if(gameObject.GetComponent<TweenTargetWidget>())
            {
                TweenTargetWidget widget = gameObject.GetComponent<TweenTargetWidget>();
                // True maps to the Normal tween state and false to Disabled; without a
                // TweenTargetWidget on this object nothing happens.
                widget.SetState((tweenValue == true) ? TweenTargetWidget.State.Normal : TweenTargetWidget.State.Disabled, false);
            }
        }

        public void SetDefault()
        {
            // Reset must come first so UpdateData draws the cleared state.
            ResetData();
            UpdateData();
        }

        protected void UpdateFrameState()
        {
            // A frame size of 0 leaves the size alone. Otherwise only the side that
            // keepAspectRatio is based on is set, so m_frameSize 80 with BasedOnWidth sets width
            // to 80; with any other setting neither case matches and only the anchors are
            // refreshed.
            if (m_frameSize != 0)
            {
                UIWidget slot = null;
                if (m_slot != null) slot = m_slot;
                else slot = m_imgFrame;

                if (slot != null)
                {
                    // Anchors are reset before the size change and updated after it, so the new
                    // width or height goes through the anchor layout.
                    slot.ResetAnchors();
                    switch (slot.keepAspectRatio)
                    {
                        case UIWidget.AspectRatioSource.BasedOnWidth:
                            slot.width = m_frameSize;
                            break;
                        case UIWidget.AspectRatioSource.BasedOnHeight:
                            slot.height = m_frameSize;
                            break;
                    }

                    slot.UpdateAnchors();
                }
            }

            if (m_imgFrame != null)
                m_imgFrame.enabled = m_viewFrame;
        }

        protected void SetFrame(string spriteName)
        {
            if (m_imgFrame != null)
            {
                // Frame size and visibility are refreshed before the sprite swap; without a frame
                // sprite nothing changes.
                UpdateFrameState();
                m_imgFrame.spriteName = spriteName;
            }
        }

        protected void SetIconEnable(bool isEnable)
        {
            if (m_imgIcon != null)
                m_imgIcon.enabled = isEnable;
        }

        protected void SetIcon(string spriteName)
        {
            if (m_imgIcon != null)
            {
                m_imgIcon.spriteName = spriteName;
            }
        }

        public void SetIcon(string atlasName, string spriteName)
        {
            if (m_imgIcon != null)
            {
                // The atlas is fetched by name and swapped before the sprite name is set, so the
                // name is looked up in the new atlas.
                m_imgIcon.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(atlasName);
                m_imgIcon.spriteName = spriteName;
            }
        }

        protected void SetName(string strName)
        {
            if (m_lblName != null)
                m_lblName.text = strName;
        }

        protected void SetExplain(string strExplain)
        {
            if (m_lblExplain != null)
                m_lblExplain.text = strExplain;
        }


        public virtual void OnRelease()
        {
            // Clearing the flag with the references makes the next Init search the children again
            // instead of using the dropped ones.
            m_isInit = false;
            m_slot = null;
            m_imgFrame = null;
            m_imgIcon = null;
            m_lblName = null;
            m_lblExplain = null;
        }
    }
}

/*
 * Builds the language tab: one button for each LANGUAGE value except NONE, with the current
 * language disabled and drawn larger. Slots are cloned from a hidden template on each open and
 * destroyed on close. Choosing a language asks for confirmation, then sets it, reloads the font
 * and logs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Option
{
    public class UIOption_Language : JalroRio.UIObjectBase, IOption
    {
        private UIGrid m_grid;

        private GameObject m_objOrigin;

        private List<GameObject> m_lstSlot;

        protected override void Init()
        {
            if (IsInit == false)
            {
                base.Init();
                m_grid = JalroRio.UITool.FindComponent<UIGrid>(transform, "Grid");
                // The btnSlot child serves only as a template for cloning, so it is hidden.
                m_objOrigin = JalroRio.UITool.FindGameObject(m_grid.transform, "btnSlot");
                m_objOrigin.SetActive(false);
            }
        }

        public override void Open(bool waitAnim = true)
        {
            base.Open(waitAnim);
        }

        public override void Close(bool waitAnim = true)
        {
            base.Close(waitAnim);
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            SetSlot();
        }

        protected override void PostClose()
        {
            base.PostClose();
            Release();
        }

        /// <summary>
        /// Destroys every cloned slot and empties the list, so the next open builds them again; the
        /// template is kept.
        /// </summary>
        public override void Release()
        {
            if (m_lstSlot != null)
            {
                for (int i = 0; i < m_lstSlot.Count; i++)
                {
                    Destroy(m_lstSlot[i]);
                    m_lstSlot[i] = null;
                }

                m_lstSlot.Clear();
            }

            base.Release();
        }

        private void SetSlot()
        {
            // index counts only the languages placed, so skipping NONE leaves no empty slot.
            int index = 0;

            foreach (JalroRio.ResourceLoader.LANGUAGE iter in Enum.GetValues(typeof(JalroRio.ResourceLoader.LANGUAGE)))
            {
                if (iter == JalroRio.ResourceLoader.LANGUAGE.NONE)
                    continue;
                GameObject obj = GetSlot(index);
                obj.SetActive(true);
                UIButton button = obj.GetComponent<UIButton>();
                // Old handlers are removed before the new one is set, so a reused slot never fires
                // for two languages.
                button.onClick.Clear();
                EventDelegate callback = new EventDelegate(this, "OnClickLanguage");
                // Binds the language value as the single argument of OnClickLanguage, which is
                // looked up by name.
                callback.parameters[0] = new EventDelegate.Parameter(iter);
                EventDelegate.Set(button.onClick, callback);
                UISprite lang = JalroRio.UITool.FindComponent<UISprite>(obj, "imgLang");
                lang.spriteName = string.Format("Option_language_{0}", iter.ToString());
                lang.MakePixelPerfect();
                JalroRio.UITool.SetButtonEnable(button, !JalroRio.ResourceLoader.language.Equals(iter), true);
                UISprite slot = obj.GetComponent<UISprite>();
                // The disabled slot belongs to the current language and is sized 422x84 instead of
                // 400x64.
                if(button.isEnabled)
                {
                    slot.width = 400;
                    slot.height = 64;
                }
                else
                {
                    slot.width = 422;
                    slot.height = 84;
                }
                ++index;
            }
            m_grid.enabled = true;
            m_grid.Reposition();
        }

        /// <summary>
        /// Grows the list by cloning the template until the index exists. For example, asking for
        /// index 3 when two slots exist adds two clones.
        /// </summary>
        private GameObject GetSlot(int index)
        {
            if (m_lstSlot == null)
                m_lstSlot = new List<GameObject>(2);

            while (m_lstSlot.Count <= index)
            {
                GameObject obj = NGUITools.AddChild(m_grid.gameObject, m_objOrigin);
                m_lstSlot.Add(obj);
            }

            return m_lstSlot[index];
        }

        private void OnClickLanguage(JalroRio.ResourceLoader.LANGUAGE lang)
        {
            // The chosen language is passed on as the argument of SetLanguage, which runs only if
            // the popup is confirmed.
            EventDelegate callback = new EventDelegate(this, "SetLanguage");
            callback.parameters[0] = new EventDelegate.Parameter(lang);
            PopupManager.instance.AddPopup(10000003, 30000101, PopupManager.POPUPTYPE.OK_CANCEL, callback, null, true, UIBackgroundControl.EBackground_Type.CHAR);
        }

        private void SetLanguage(JalroRio.ResourceLoader.LANGUAGE language)
        {
            PopupManager.instance.Close(false);
            JalroRio.ResourceLoader.language = language;
            JalroRio.ResourceLoader.ReloadFont(JalroRio.ResourceLoader.language);
            JalroRio.GlobalBase<UserDataManager>.Instance.Logout(false);
        }

        public bool ClosePopup()
        {
            return false;
        }
    }
}

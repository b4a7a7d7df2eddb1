/*
 * A login platform picker: Init finds three buttons under the Platforms grid and binds each of
 * them to OnClickSelectPlatform with a fixed platform value. Clicks are passed on to whoever set
 * onPlatformSelect.
 */
using System;
using UnityEngine;
using JalroRio;

namespace UI_Intro
{
    public class UIPlatformSelect : UIObjectBase
    {
        public Action<Global.LOGIN_PLATFORM> onPlatformSelect;


        GameObject objDevelop = null;


        UIGrid gridSelects = null;

        UIButton btnSelectGoogle = null;
        UIButton btnSelectFacebook = null;
        UIButton btnSelectGuest = null;

        protected override void Init()
        {
            // The IsInit guard keeps the handlers from being bound more than once.
            if (IsInit.Equals(false))
            {
                base.Init();

                objDevelop = UITool.FindGameObject(this, "Develop");

                gridSelects = UITool.FindComponent<UIGrid>(this, "Platforms");
                btnSelectGoogle = UITool.FindComponent<UIButton>(gridSelects, "btnGoogle");
                btnSelectFacebook = UITool.FindComponent<UIButton>(gridSelects, "btnFacebook");
                btnSelectGuest = UITool.FindComponent<UIButton>(gridSelects, "btnGuest");

                // The handler is looked up by method name, so renaming OnClickSelectPlatform
                // breaks all three buttons; parameters[0] fixes the platform each button passes.
                EventDelegate delGoogle = new EventDelegate(this, "OnClickSelectPlatform");
                delGoogle.parameters[0] = new EventDelegate.Parameter(Global.LOGIN_PLATFORM.Google);
                // EventDelegate.Set replaces any existing click handlers instead of adding to
                // them.
                EventDelegate.Set(btnSelectGoogle.onClick, delGoogle);

                EventDelegate delFacebook = new EventDelegate(this, "OnClickSelectPlatform");
                delFacebook.parameters[0] = new EventDelegate.Parameter(Global.LOGIN_PLATFORM.FaceBook);
                EventDelegate.Set(btnSelectFacebook.onClick, delFacebook);

                EventDelegate delGuest = new EventDelegate(this, "OnClickSelectPlatform");
                delGuest.parameters[0] = new EventDelegate.Parameter(Global.LOGIN_PLATFORM.Guest);
                EventDelegate.Set(btnSelectGuest.onClick, delGuest);
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            // Re-lays out the buttons on each open so the grid matches the buttons that are
            // currently active.
            gridSelects.Reposition();
            gridSelects.enabled = true;
        }


        void OnClickSelectPlatform(Global.LOGIN_PLATFORM platform)
        {
            // With no subscriber, a click does nothing.
            if (onPlatformSelect != null)
            {
                onPlatformSelect(platform);
            }
        }

        public override void Release()
        {
            base.Release();
        }
    }
}

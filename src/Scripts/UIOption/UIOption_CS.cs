/*
 * Builds the support tab of the options screen. It shows the app and patch versions, opens the
 * policy, community and notice pages whose addresses come from the string table, opens a support
 * web view and handles coupon entry. Init wires every button once and registers the coupon result
 * callbacks with ThirdPartySDKManager. A coupon goes from OnClickCoupon to OnCouponUse, and the
 * SDK then reports back through mOnSendCouponSucceed or mOnSendCouponFailed. Two extra buttons are
 * shown and wired only when the store is PAYLETTER.
 */
using JalroRio;
using IgaworksUnityAOS;
using Oqupie;
using System;
using UnityEngine;
namespace Option
{
    public class UIOption_CS : UIObjectBase, IOption
    {
        private UILabel m_lblVersion;

        private UIGrid m_gridButtons;
        

        private UIButton m_btnPolicyService;

        private UIButton m_btnPolicyPrivacy;

        private UIButton m_btnCS;
		
        private UIButton m_btnCafe;

		private UIButton m_btnNotice;

        private UIButton m_btnCoupon;

        private UIButton m_btnPayletter;

        private UIButton m_btnPayletterCoupon;

        /// <summary>
        /// Guarded by IsInit, so click handlers and coupon callbacks are registered only once.
        /// </summary>
        protected override void Init()
        {
            if (!base.IsInit)
            {
                base.Init();
                Transform transform = base.transform;
                this.m_lblVersion = UITool.FindComponent<UILabel>(transform, "Info/lblVersion");
                this.m_btnPolicyService = UITool.FindComponent<UIButton>(transform, "Policy/btnService");
                EventDelegate.Add(this.m_btnPolicyService.onClick, new EventDelegate.Callback(this.OnClickPolicyService));
                this.m_btnPolicyPrivacy = UITool.FindComponent<UIButton>(transform, "Policy/btnPrivacy");
                EventDelegate.Add(this.m_btnPolicyPrivacy.onClick, new EventDelegate.Callback(this.OnClickPolicyPrivacy));
                this.m_gridButtons = UITool.FindComponent<UIGrid>(transform, "Buttons");
                this.m_btnCS = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnCS");
                EventDelegate.Add(this.m_btnCS.onClick, new EventDelegate.Callback(this.OnClickCS));
                this.m_btnCafe = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnCafe");
                EventDelegate.Add(this.m_btnCafe.onClick, new EventDelegate.Callback(this.OnClickCafe));
                this.m_btnNotice = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnNotice");
                EventDelegate.Add(this.m_btnNotice.onClick, new EventDelegate.Callback(this.OnClickNotice));
                this.m_btnCoupon = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnCoupon");
                EventDelegate.Add(this.m_btnCoupon.onClick, new EventDelegate.Callback(this.OnClickCoupon));
                this.m_btnPayletter = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnPayletter");
                this.m_btnPayletterCoupon = UITool.FindComponent<UIButton>(this.m_gridButtons.transform, "btnPayletterCoupon");
                // The PAYLETTER buttons get click handlers only in this branch; for any other
                // store they stay hidden and unwired.
                if (GameMain.Instance.store == AppInitializer.Store.PAYLETTER)
                {
                    EventDelegate.Add(this.m_btnPayletter.onClick, new EventDelegate.Callback(this.OnClickPayLetter));
                    this.m_btnPayletter.gameObject.SetActive(true);
                    EventDelegate.Add(this.m_btnPayletterCoupon.onClick, new EventDelegate.Callback(this.OnClickPayLetterCoupon));
                    this.m_btnPayletterCoupon.gameObject.SetActive(true);
                }
                else
                {
                    this.m_btnPayletter.gameObject.SetActive(false);
                    this.m_btnPayletterCoupon.gameObject.SetActive(false);
                }
                // Coupon results arrive asynchronously from the SDK through these delegates, not
                // as a return value of OnCouponUse.
                ThirdPartySDKManager.Instance.SetCouponDelegate(new IgaworksUnityPluginAOS.onSendCouponSucceed(this.mOnSendCouponSucceed), new IgaworksUnityPluginAOS.onSendCouponFailed(this.mOnSendCouponFailed));
                // The grid layout skips hidden buttons, so turning off the PAYLETTER pair leaves
                // no gap.
                this.m_gridButtons.hideInactive = true;
                this.m_gridButtons.Reposition();
            }
        }

        /// <summary>
        /// Refresh runs on every open, so the version label is filled in each time the tab is
        /// shown.
        /// </summary>
        public override void Open(bool waitAnim = true)
        {
            base.Open(waitAnim);
            this.Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Formats the app version through string 30000329 and appends the loaded patch table
            // version in parentheses. For example, patch version 15 adds " (15)" after the
            // formatted app text.
            this.m_lblVersion.text = string.Format(GlobalFunction.GetString(30000329), Application.version) + string.Format(" ({0})", GlobalBaseDontDestroy<PatchManager>.Instance.patchload.myPatchTable.Version);
        }

        private void OnClickPolicyService()
        {
            Application.OpenURL(GlobalFunction.GetString(30000310));
        }

        private void OnClickPolicyPrivacy()
        {
            Application.OpenURL(GlobalFunction.GetString(30000311));
        }

        /// <summary>
        /// Opens the help desk page in a web view with the user's name attached.
        /// </summary>
        private void OnClickCS()
        {
			AppInfo appInfo= new AppInfo();
			appInfo.userName= UserDataManager.Instance.users.User_Name;
			OqupieManager.Instance.OpenWebView("https://helpdesk.game.example/portals/47/mobile/inquiry",appInfo,true,"Support",new Color32(98,174,230,255));
        }
		
        private void OnClickCafe()
        {
            Application.OpenURL(GlobalFunction.GetString(30000309));
        }
		
		private void OnClickNotice()
        {
            Application.OpenURL(GlobalFunction.GetString(30000327));
        }

        /// <summary>
        /// Input is limited to 20 characters. OK calls OnCouponUse by its method name through
        /// EventDelegate, so renaming that method breaks the callback.
        /// </summary>
        private void OnClickCoupon()
        {
            UIPopup.ContentInput.InputSetting inputSetting = new UIPopup.ContentInput.InputSetting();
            inputSetting.defaultText = GlobalFunction.GetString(10170042);
            inputSetting.characterLimit = 20;
            PopupManager.instance.AddInputPopup(10170041, 10170043, inputSetting, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(this, "OnCouponUse"), null, true, UIBackgroundControl.EBackground_Type.CHAR);
        }

        /// <summary>
        /// The review server gets the test host and every other server gets the live host; the
        /// coupon page below uses the same split.
        /// </summary>
        private void OnClickPayLetter()
        {
            WebView webView = WebView.Load();
            if (GameMain.Instance.IsReviewServer)
            {
                webView.LoadURLPayletter("https://testpayuser.game.example/history/history", new Action<WebView>(this.OnClickWebViewClose));
            }
            else
            {
                webView.LoadURLPayletter("https://payuser.game.example/history/history", new Action<WebView>(this.OnClickWebViewClose));
            }
        }

        private void OnClickPayLetterCoupon()
        {
            WebView webView = WebView.Load();
            if (GameMain.Instance.IsReviewServer)
            {
                webView.LoadURLPayletter("https://testpayuser.game.example/coupon/coupon", new Action<WebView>(this.OnClickWebViewClose));
            }
            else
            {
                webView.LoadURLPayletter("https://payuser.game.example/coupon/coupon", new Action<WebView>(this.OnClickWebViewClose));
            }
        }

        /// <summary>
        /// Close callback shared by both PAYLETTER web views.
        /// </summary>
        private void OnClickWebViewClose(WebView wv)
        {
            wv.Close();
        }

        /// <summary>
        /// The code is read before the popup closes and is then handed to the SDK. The result comes
        /// back through the delegates registered in Init.
        /// </summary>
        private void OnCouponUse(UIInput input)
        {
            string value = input.value;
            PopupManager.instance.Close(false);
            ThirdPartySDKManager.Instance.CheckCoupon(value);
        }

        /// <summary>
        /// Shows a success notice, sends a retention event, asks GiftManager for a fresh gift count
        /// and closes this tab.
        /// </summary>
        private void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity)
        {
            PopupManager.instance.AddPopup(181001, 30000304, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
            ThirdPartySDKManager.Instance.Retention("R_COUPON_U");
            GiftManager.Instance.RequestGiftCount();
            this.Close(true);
        }

        private void mOnSendCouponFailed(string msg)
        {
            PopupManager.instance.AddPopup(181001, 30000305, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
        }

        /// <summary>
        /// This tab has no popup of its own, so it never handles a back action.
        /// </summary>
        public bool ClosePopup()
        {
            return false;
        }
    }
}

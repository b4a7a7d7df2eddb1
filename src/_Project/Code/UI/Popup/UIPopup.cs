/*
 * Generic popup window. SetData loads a content block by type into Anim/Content, passes it the
 * remaining arguments, sets the title and background, and fills the OK and NO delegate lists that
 * the buttons run. The SetData_Price overloads first set up the price button, showing either an
 * item icon or a plain string, and then call SetData with the PRICE layout. Clicks on btnYes and
 * btnPrice run onClickOK, btnNo runs onClickNO, and a background click runs one of the two or
 * nothing, depending on the stored button type.
 */
using JalroRio;
using System.Collections.Generic;
using UnityEngine;

namespace UIPopup
{
    public class UIPopup : UIObjectBase
    {
        private IContent m_content;

        private UIButton m_btnBack;
        private UIButton m_btnClose;
        private UIButton m_btnConfirm;
        private UIButton m_btnPrice;

        private UICard.UIItemInfo m_infoPrice;
        private UILabel m_lblPrice;

        private UILabel m_lblTitle;

        private UIBackgroundControl m_bgControl;

        private PopupManager.POPUPTYPE m_button_type;

        /// <summary>
        /// Public delegate lists run by OnClickOK and OnClickNO; SetButton rebuilds them on every
        /// SetData.
        /// </summary>
        public List<EventDelegate> onClickOK = new List<EventDelegate>();
        public List<EventDelegate> onClickNO = new List<EventDelegate>();

        protected override void Init()
        {
            // The guard means the repeated calls from SetData and the SetData_Price overloads bind
            // the button handlers only once.
            if (IsInit.Equals(false))
            {
                base.Init();

                Transform anim = transform.FindChild("Anim");

                m_lblTitle = UITool.FindComponent<UILabel>(anim, "lblTitle");
                m_btnBack = UITool.FindComponent<UIButton>(transform.FindChild("Background"));
                m_btnClose = UITool.FindComponent<UIButton>(anim, "Buttons/btnNo");
                // The Yes, No and Price buttons live under Anim, while the background button and
                // background control are found under the popup root.
                m_btnConfirm = UITool.FindComponent<UIButton>(anim, "Buttons/btnYes");
                m_btnPrice = UITool.FindComponent<UIButton>(anim, "Buttons/btnPrice");

                m_bgControl = UITool.FindComponent<UIBackgroundControl>(transform, "OverPanel/Background");

                m_infoPrice = UITool.FindComponent<UICard.UIItemInfo>(m_btnPrice, "Price");
                m_lblPrice = UITool.FindComponent<UILabel>(m_btnPrice, "lblPrice");

                EventDelegate.Set(m_btnBack.onClick, new EventDelegate(OnClickBackground));
                EventDelegate.Set(m_btnClose.onClick, new EventDelegate(OnClickNO));
                EventDelegate.Set(m_btnConfirm.onClick, new EventDelegate(OnClickOK));
                // The price button shares the OK handler, so a price popup confirms through the
                // same list.
                EventDelegate.Set(m_btnPrice.onClick, new EventDelegate(OnClickOK));
            }
        }

        public void SetData(PopupManager.POPUP_CONTENT_TYPE popup_type, PopupManager.POPUPTYPE button_type
            , EventDelegate callback, EventDelegate nextcallback, bool callbackClear, UIBackgroundControl.EBackground_Type bg_type, string title
            , params object[] args)
        {
            Init();

            m_content = LoadContent(popup_type);
            m_content.SetData(args);

            // If the content supplies an OK parameter, it replaces the last parameter of the
            // caller's callback, so that callback must already have at least one parameter slot.
            EventDelegate.Parameter param = m_content.OkParameter();
            if (param != null && callback != null) {
                callback.parameters[callback.parameters.Length - 1] = param;
            }

            // Stored for OnClickBackground, which uses it to decide what a background tap does.
            m_button_type = button_type;
            SetButton(button_type, callback, nextcallback, callbackClear);

            m_bgControl.SetBackground(bg_type, false);
            m_lblTitle.text = title;
        }

        public void SetData_Price(PopupManager.POPUP_CONTENT_TYPE popup_type, Global.EDEF_CASH_TYPE price_type, int price_value
            , EventDelegate callback, EventDelegate nextcallback, bool callbackClear, UIBackgroundControl.EBackground_Type bg_type, string title
            , params object[] args)
        {
            Init();

            // Shows the icon-based price and hides the text price; the string overload does the
            // reverse.
            m_infoPrice.gameObject.SetActive(true);
            m_lblPrice.gameObject.SetActive(false);
            m_infoPrice.SetData_Price(price_type, price_value, false);

            // Passes PRICE whatever the caller wants otherwise, so the confirm button is hidden
            // and the price button shown.
            SetData(popup_type, PopupManager.POPUPTYPE.PRICE, callback, nextcallback, callbackClear, bg_type, title, args);
        }

        public void SetData_Price(PopupManager.POPUP_CONTENT_TYPE popup_type, string priceString
            , EventDelegate callback, EventDelegate nextcallback, bool callbackClear, UIBackgroundControl.EBackground_Type bg_type, string title
            , params object[] args)
        {
            Init();

            m_infoPrice.gameObject.SetActive(false);
            m_lblPrice.gameObject.SetActive(true);

            m_lblPrice.text = priceString;

            SetData(popup_type, PopupManager.POPUPTYPE.PRICE, callback, nextcallback, callbackClear, bg_type, title, args);
        }

        private IContent LoadContent(PopupManager.POPUP_CONTENT_TYPE popup_type)
        {
            IContent content = null;
            Transform target = transform.FindChild("Anim/Content");

            // Reset on every call, so the offset set for Payletter applies only to that content
            // type.
            m_btnPrice.transform.localPosition = Vector3.zero;

            // Each case calls that content class's LoadPrefab with the Anim/Content transform as
            // parent.
            switch (popup_type) {
            case PopupManager.POPUP_CONTENT_TYPE.Normal:
                content = ContentNormal.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.Avatar:
                content = ContentAvatar.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.Input:
                content = ContentInput.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.Resource:
                content = ContentResource.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.ItemInfo:
                content = ContentItemInfo.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.Image:
                content = ContentImage.LoadPrefab(target);
                break;
            case PopupManager.POPUP_CONTENT_TYPE.Payletter:
                content = ContentPayletter.LoadPrefab(target);
                // Payletter content moves the price button 160 units left of its default position.
                m_btnPrice.transform.localPosition = VVector3.GetVec3(-160.0f, 0.0f, 0.0f);
                break;
            }

            return content;
        }

        private void SetButton(PopupManager.POPUPTYPE button_type, EventDelegate callback, EventDelegate nextcallback, bool callbackClear)
        {
            BtnEventClear();

            // The delegate is bound by method name, so renaming BtnEventClear breaks it.
            EventDelegate del = new EventDelegate(this, "BtnEventClear");

            // A null callback falls back to callCancel, so each list always gets at least one
            // delegate.
            if (callback != null) {
                onClickOK.Add(callback);
            } else {
                onClickOK.Add(new EventDelegate(callCancel));
            }
            // The clear delegate is appended after the callback, so the lists are emptied only
            // after the callback has run. With callbackClear set, a second click does nothing
            // until SetData rebuilds the lists.
            if (callbackClear)
                onClickOK.Add(del);


            if (nextcallback != null) {
                onClickNO.Add(nextcallback);
            } else {
                onClickNO.Add(new EventDelegate(callCancel));
            }
            if (callbackClear)
                onClickNO.Add(del);


            string ok = GlobalFunction.GetString(10000019);
            string link = GlobalFunction.GetString(10000021);
            string use = GlobalFunction.GetString(10000022);

            // Only the OK cases hide btnNo; the other layouts leave its visibility as it is. PRICE
            // hides btnYes and shows btnPrice instead.
            switch (button_type) {
            case PopupManager.POPUPTYPE.OK:
            case PopupManager.POPUPTYPE.OK_NO_BG_TOUCH:
                m_btnConfirm.transform.FindChild("Label").GetComponent<UILabel>().text = ok;
                m_btnConfirm.gameObject.SetActive(true);
                m_btnPrice.gameObject.SetActive(false);
                m_btnClose.gameObject.SetActive(false);
                break;
            case PopupManager.POPUPTYPE.OK_CANCEL:
            case PopupManager.POPUPTYPE.OK_CANCEL_NO_BG_TOUCH:
                m_btnConfirm.transform.FindChild("Label").GetComponent<UILabel>().text = ok;
                m_btnConfirm.gameObject.SetActive(true);
                m_btnPrice.gameObject.SetActive(false);
                break;
            case PopupManager.POPUPTYPE.USE_CANCEL:
                m_btnConfirm.transform.FindChild("Label").GetComponent<UILabel>().text = use;
                m_btnConfirm.gameObject.SetActive(true);
                m_btnPrice.gameObject.SetActive(false);
                break;
            case PopupManager.POPUPTYPE.LINK_CANCEL:
                m_btnConfirm.transform.FindChild("Label").GetComponent<UILabel>().text = link;
                m_btnConfirm.gameObject.SetActive(true);
                m_btnPrice.gameObject.SetActive(false);
                break;
            case PopupManager.POPUPTYPE.PRICE:
                m_btnConfirm.gameObject.SetActive(false);
                m_btnPrice.gameObject.SetActive(true);
                break;
            }
        }

        public override void Refresh()
        {
            // Forwards to the loaded content; before the first SetData there is none, and nothing
            // happens.
            if (m_content != null) {
                m_content.Refresh();
            }
        }

        public void BtnEventClear()
        {
            onClickOK.Clear();
            onClickNO.Clear();
        }

        private void OnClickOK()
        {
            EventDelegate.Execute(onClickOK);
        }

        private void OnClickNO()
        {
            EventDelegate.Execute(onClickNO);
        }

        private void OnClickBackground()
        {
            // The NO_BG_TOUCH types ignore background taps. For OK a tap confirms, and for every
            // other type it acts as NO.
            if (m_button_type == PopupManager.POPUPTYPE.OK_NO_BG_TOUCH || m_button_type == PopupManager.POPUPTYPE.OK_CANCEL_NO_BG_TOUCH) {
                return;
            }

            if (m_button_type == PopupManager.POPUPTYPE.OK) {
                OnClickOK();
            } else {
                OnClickNO();
            }
        }

        /// <summary>
        /// Fallback handler used by SetButton when no callback is given; it forwards to
        /// PopupManager.
        /// </summary>
        public void callCancel()
        {
            PopupManager.instance.callCancel();
        }
    }
}

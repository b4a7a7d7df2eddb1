/*
 * A coupon-entry popup hands the typed code to the third-party SDK manager and reacts to its
 * result callbacks. The success and failure handlers are registered in Init. On success it shows a
 * popup, records a retention event, asks the gift manager for a new gift count and closes. On
 * failure it only shows a message and stays open. Closing clears the typed code.
 */
using LitJson;
using UnityEngine;
using IgaworksUnityAOS;

public class UIOption_PopupCoupon : JalroRio.UIObjectBase
{
    #region member variable

    private UIInput m_inputCoupon = null;

    private UIButton m_btnUse     = null;

    #endregion

    #region implementation of UIObjectBase

    protected override void Init()
    {
        if ( IsInit == false )
        {
            base.Init();

            Transform _transform = transform;

            m_inputCoupon = JalroRio.UITool.FindComponent< UIInput >( _transform, "input" );
            m_inputCoupon.defaultText = GlobalFunction.GetString( 10170042 );

            m_btnUse = JalroRio.UITool.FindComponent< UIButton >( _transform, "Buttons/btnUse" );
            EventDelegate.Add( m_btnUse.onClick, OnClickUse );

            // The handlers are bound inside the IsInit guard, so they are registered once per
            // popup.
            JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.SetCouponDelegate(mOnSendCouponSucceed, mOnSendCouponFailed);
        }
    }

    protected override void PrevClose()
    {
        base.PrevClose();

        m_inputCoupon.value = string.Empty;
    }

    #endregion

    #region virtual function of EventDelegate

    public override void OnClickBack()
    {
        base.OnClickBack();

        Close( true );
    }
    #endregion

    #region EventDelegate_function
    private void OnClickUse()
    {
        // The raw input is passed without trimming, and the outcome arrives later through the
        // registered callbacks.
        JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.CheckCoupon(m_inputCoupon.value);
    }
    private void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity)
    {
        PopupManager.instance.AddPopup(181001, 30000304, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);

        JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.Retention("R_COUPON_U");
        // The gift count is requested again after success; the callback's message and item
        // arguments are not used here.
        JalroRio.SingletonBase<GiftManager>.Instance.RequestGiftCount();
        Close(true);
    }

    private void mOnSendCouponFailed(string msg)
    {
        PopupManager.instance.AddPopup(181001, 30000305, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
    }
    #endregion
}

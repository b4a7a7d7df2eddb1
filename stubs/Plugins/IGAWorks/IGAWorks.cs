// Plain stand-in for the IGAWorks plug-in (coupons): it logs, and every coupon check answers "failed".
using UnityEngine;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public delegate void onSendCouponSucceed(string msg, int itemKey, string itemName, long quantity);

		public delegate void onSendCouponFailed(string msg);

		// The coupon service's entry for the game's ThirdPartySDKManager.CheckCoupon: always answers failed.
		public static void CheckCoupon(string coupon, onSendCouponSucceed succeed, onSendCouponFailed failed)
		{
			Debug.Log("[IGAWorks stand-in] CheckCoupon " + coupon + ": failed");
			if (failed != null)
			{
				failed("coupon service unavailable");
			}
		}
	}
}

/*
 * Gives the game one point of contact for outside services. Analytics calls only write to the
 * Unity log, and FIrstTime stores a flag in PlayerPrefs for each name so that each event is logged
 * once, plus a comma-separated list that DeleteTrackingPrefs uses to clear those flags. Local
 * pushes are only remembered as a server time for each id, computed from user data in
 * UserDataManager; they are dropped when push is disabled, when the time is already past, or when
 * nothing is pending. Coupons are checked through the IGAWorks plugin, with callbacks registered
 * beforehand by SetCouponDelegate.
 */
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using IgaworksUnityAOS;

/// <summary>
/// 외부 SDK(분석, 푸시, 쿠폰) 창구.
/// 분석 이벤트(첫 달성, 리텐션, 구매)는 로그로 남기고, 첫 달성 이벤트는 한 번만 보낸다 (PlayerPrefs 에 기록).
/// 로컬 푸시는 예약 시각만 기억한다 (기기 알림은 없다). 쿠폰은 IGAWorks 플러그인에 묻는다.
/// </summary>
public class ThirdPartySDKManager : SingletonBase<ThirdPartySDKManager>
{
	/// <summary>로컬 푸시 종류</summary>
	public enum PUSH_EVENT_ID
	{
		WING_FULL = 1,
		FREE_GACHA,
		BARRACKS,
	}

	private const string kFirstTimePrefsKey = "ThirdParty_FirstTime_";
	private const string kFirstTimeListPrefsKey = "ThirdParty_FirstTimeList";

	/// <summary>
	/// Makes Init run once: any call after the first returns without doing anything.
	/// </summary>
	private bool m_isInit = false;
	private string m_userId = string.Empty;
	private string m_pushToken = string.Empty;
	private bool m_pushEnable = true;
	private bool m_pushNightEnable = true;
	/// <summary>
	/// Holds the scheduled server time for each push id. SetLocalPush writes it, and
	/// CancelLocalPush or turning push off removes it.
	/// </summary>
	private Dictionary<PUSH_EVENT_ID, double> m_localPush = new Dictionary<PUSH_EVENT_ID, double>();

	private IgaworksUnityPluginAOS.onSendCouponSucceed m_onCouponSucceed = null;
	private IgaworksUnityPluginAOS.onSendCouponFailed m_onCouponFailed = null;

	/// <summary>푸시 서버에 등록한 기기 토큰 (푸시 서비스가 없으면 빈 글)</summary>
	public string PushToken
	{
		get { return m_pushToken; }
	}

	public void Init()
	{
		if (m_isInit)
		{
			return;
		}
		m_isInit = true;
		Log("Init");
	}

	public void SetUserId(string userId)
	{
		m_userId = userId;
		Log("SetUserId " + userId);
	}

	#region Analytics
	/// <summary>처음 한 번만 보내는 이벤트</summary>
	public void FIrstTime(string eventName)
	{
		string key = kFirstTimePrefsKey + eventName;
		// Once a name has been flagged, later calls for it return here, and its name is not
		// appended to the list again.
		if (PlayerPrefs.GetInt(key, 0) == 1)
		{
			return;
		}

		PlayerPrefs.SetInt(key, 1);
		string list = PlayerPrefs.GetString(kFirstTimeListPrefsKey, string.Empty);
		// Example: after "A" and then "B", the list reads "A,B".
		PlayerPrefs.SetString(kFirstTimeListPrefsKey, string.IsNullOrEmpty(list) ? eventName : list + "," + eventName);
		Log("FirstTime " + eventName);
	}

	/// <summary>첫 달성 기록을 지운다 (새 계정)</summary>
	public void DeleteTrackingPrefs()
	{
		string list = PlayerPrefs.GetString(kFirstTimeListPrefsKey, string.Empty);
		// Splitting an empty list gives one empty name, which the check below skips.
		foreach (string eventName in list.Split(','))
		{
			if (string.IsNullOrEmpty(eventName) == false)
			{
				PlayerPrefs.DeleteKey(kFirstTimePrefsKey + eventName);
			}
		}
		// Once the list is cleared, FIrstTime can log those names again.
		PlayerPrefs.DeleteKey(kFirstTimeListPrefsKey);
	}

	public void Retention(string eventName)
	{
		Log("Retention " + eventName);
	}

	public void Retention(string eventName, string subName)
	{
		Log("Retention " + eventName + " " + subName);
	}

	/// <summary>상점 상품의 추적 이름으로 리텐션 (없으면 보내지 않는다)</summary>
	public void RetentionShop(string tracking)
	{
		// A null or empty tracking name does nothing.
		if (string.IsNullOrEmpty(tracking))
		{
			return;
		}
		Retention(tracking);
	}

	public void Purchase(string orderId, string productId, string productName, double price, int quantity, string currency, string category, string eventName)
	{
		Log(string.Format("Purchase {0} {1} {2} x{3} {4} {5} {6}", orderId, productId, price, quantity, currency, category, eventName));
	}

	/// <summary>프로모션 팝업 (그 자리 이름)</summary>
	public void ShowPopup(string spaceKey)
	{
		Log("ShowPopup " + spaceKey + " : nothing to show");
	}
	#endregion

	#region Push
	public void SetPushEnable(bool enable)
	{
		m_pushEnable = enable;
		if (enable == false)
		{
			// Turning push off clears every scheduled time, and turning it back on restores
			// nothing.
			m_localPush.Clear();
		}
	}

	public void SetPushNightEnable(bool enable)
	{
		m_pushNightEnable = enable;
	}

	/// <summary>날개가 다 차는 시각에 알림</summary>
	public void SetLocalPushWing()
	{
		UserDataManager.Users users = GlobalBase<UserDataManager>.Instance.users;
		if (users == null)
		{
			return;
		}

		// With wings full, nothing is pending, so the scheduled time is dropped.
		if (users.Wing >= users.Wing_Max)
		{
			CancelLocalPush(PUSH_EVENT_ID.WING_FULL);
			return;
		}

		int createSec = GlobalFunction.GetConstValue("WING_CREATE_SEC");
		// Example: Wing 7, Wing_Max 10, WING_CREATE_SEC 300 gives Wing_Create_Time + 600, which is
		// two more intervals after Wing_Create_Time.
		double fullTime = users.Wing_Create_Time + (double)createSec * (users.Wing_Max - users.Wing - 1);
		SetLocalPush(PUSH_EVENT_ID.WING_FULL, fullTime);
	}

	/// <summary>무료 뽑기가 열리는 시각에 알림</summary>
	public void SetLocalPushFreeGacha()
	{
		UserDataManager.Users users = GlobalBase<UserDataManager>.Instance.users;
		if (users == null)
		{
			return;
		}
		SetLocalPush(PUSH_EVENT_ID.FREE_GACHA, users.Minion_Free_End_Time);
	}

	/// <summary>건설/업그레이드 중인 건물 중 가장 먼저 끝나는 시각에 알림</summary>
	public void SetLocalPushBarracks()
	{
		Dictionary<int, UserDataManager.Users_Bldg> bldgs = GlobalBase<UserDataManager>.Instance.users_bldgs;
		if (bldgs == null)
		{
			return;
		}

		// double.MaxValue marks that no building was found; buildings that are idle, null, or have
		// no positive end time are skipped.
		double endTime = double.MaxValue;
		foreach (KeyValuePair<int, UserDataManager.Users_Bldg> pair in bldgs)
		{
			if (pair.Value != null && pair.Value.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE && pair.Value.Status_End_Time > 0)
			{
				endTime = System.Math.Min(endTime, pair.Value.Status_End_Time);
			}
		}

		// If the sentinel is still in place, no building qualified, so the push is cancelled.
		if (endTime == double.MaxValue)
		{
			CancelLocalPush(PUSH_EVENT_ID.BARRACKS);
			return;
		}
		SetLocalPush(PUSH_EVENT_ID.BARRACKS, endTime);
	}

	public void CancelLocalPush(PUSH_EVENT_ID id)
	{
		m_localPush.Remove(id);
	}

	private void SetLocalPush(PUSH_EVENT_ID id, double serverTime)
	{
		// A time equal to or earlier than the current server time also cancels the push instead of
		// scheduling it.
		if (m_pushEnable == false || serverTime <= GlobalBase<TimeManager>.Instance.ServerTime)
		{
			CancelLocalPush(id);
			return;
		}
		m_localPush[id] = serverTime;
	}
	#endregion

	#region Coupon
	public void SetCouponDelegate(IgaworksUnityPluginAOS.onSendCouponSucceed onSucceed, IgaworksUnityPluginAOS.onSendCouponFailed onFailed)
	{
		m_onCouponSucceed = onSucceed;
		m_onCouponFailed = onFailed;
	}

	/// <summary>쿠폰 번호를 쿠폰 서비스에 확인한다. 결과는 SetCouponDelegate 의 콜백으로 온다.</summary>
	public void CheckCoupon(string coupon)
	{
		// Uses whichever delegates the last SetCouponDelegate call stored.
		IgaworksUnityPluginAOS.CheckCoupon(coupon, m_onCouponSucceed, m_onCouponFailed);
	}
	#endregion

	private void Log(string message)
	{
		Debug.Log("[ThirdPartySDK] " + message);
	}
}

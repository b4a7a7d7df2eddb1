/*
 * Keeps a stack of shared popups, top last: each public Add...Popup call builds one popup from the
 * prefab, fills it with content, and pushes it on top of any popups already open. Popups that take
 * only text go through Show, which calls SetData; popups with a price call SetData_Price directly.
 * Close pops and closes only the top popup, and destroys it either right away or after its closing
 * animation. The popup property reads the top of the stack and first drops entries whose objects
 * are already destroyed, so popups destroyed elsewhere never count as open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

/// <summary>
/// 공용 팝업(UIPopup) 띄우기.
/// Add...Popup 은 팝업 프리팹을 하나 만들어 내용을 채우고 연다. 열린 팝업 위에 또 띄우면 위에 쌓이고,
/// Close 는 맨 위 팝업을 닫고 지운다. popup 은 맨 위에 열린 팝업 (없으면 null).
/// </summary>
public class PopupManager : SingletonBase<PopupManager>
{
	/// <summary>버튼 구성 (NO_BG_TOUCH 는 바깥을 눌러도 닫히지 않는다)</summary>
	public enum POPUPTYPE
	{
		OK,
		OK_CANCEL,
		/// <summary>
		/// The two NO_BG_TOUCH values are what AddQuitPopup switches to when isForce is set.
		/// </summary>
		OK_NO_BG_TOUCH,
		OK_CANCEL_NO_BG_TOUCH,
		USE_CANCEL,
		LINK_CANCEL,
		PRICE,
	}

	/// <summary>팝업 안의 내용 종류</summary>
	public enum POPUP_CONTENT_TYPE
	{
		Normal,
		Avatar,
		Input,
		Resource,
		ItemInfo,
		Image,
		Payletter,
	}

	private const string kPopupPrefab = "Popup/Popup";
	/// <summary>
	/// This has to be a const so that every Add overload can use it as a default parameter value.
	/// </summary>
	private const UIBackgroundControl.EBackground_Type kDefaultBackground = UIBackgroundControl.EBackground_Type.COMMON;

	/// <summary>
	/// Order is the stacking order: Open appends, so the last element is the top popup, and Close
	/// removes only that one.
	/// </summary>
	private List<UIPopup.UIPopup> m_popups = new List<UIPopup.UIPopup>();

	public static PopupManager instance
	{
		get { return Instance; }
	}

	/// <summary>맨 위에 열린 팝업 (없으면 null)</summary>
	public UIPopup.UIPopup popup
	{
		get
		{
			// UIPopup is a Unity component, so == null is also true for popups whose object is
			// destroyed; pruning here keeps them from being returned as the top.
			m_popups.RemoveAll(p => p == null);
			// Example: with popups A then B open and B destroyed elsewhere, the list is pruned to
			// [A] and A is returned.
			return m_popups.Count > 0 ? m_popups[m_popups.Count - 1] : null;
		}
	}

	public bool IsActivatedPopup()
	{
		// This goes through the popup getter, so checking also prunes destroyed entries.
		return popup != null;
	}

	#region Add
	public void AddPopup(string title, string message, POPUPTYPE type = POPUPTYPE.OK, EventDelegate callback = null, EventDelegate nextcallback = null
		, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		Show(POPUP_CONTENT_TYPE.Normal, type, callback, nextcallback, callbackClear, bgType, title, message);
	}

	/// <summary>
	/// Resolves both indices to text with GlobalFunction.GetString and then uses the string
	/// overload.
	/// </summary>
	public void AddPopup(int titleIdx, int messageIdx, POPUPTYPE type = POPUPTYPE.OK, EventDelegate callback = null, EventDelegate nextcallback = null
		, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		AddPopup(GlobalFunction.GetString(titleIdx), GlobalFunction.GetString(messageIdx), type, callback, nextcallback, callbackClear, bgType);
	}

	/// <summary>입력 칸이 있는 팝업. 확인 콜백의 마지막 인자에 입력한 글이 들어간다 (ContentInput).</summary>
	public void AddInputPopup(string title, string message, UIPopup.ContentInput.InputSetting setting, POPUPTYPE type = POPUPTYPE.OK_CANCEL
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		// The InputSetting goes into args right after the message.
		Show(POPUP_CONTENT_TYPE.Input, type, callback, nextcallback, callbackClear, bgType, title, message, setting);
	}

	public void AddInputPopup(int titleIdx, int messageIdx, UIPopup.ContentInput.InputSetting setting, POPUPTYPE type = POPUPTYPE.OK_CANCEL
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		AddInputPopup(GlobalFunction.GetString(titleIdx), GlobalFunction.GetString(messageIdx), setting, type, callback, nextcallback, callbackClear, bgType);
	}

	/// <summary>그림이 있는 팝업</summary>
	public void AddImagePopup(int titleIdx, int messageIdx, UIPopup.ContentImage.ImageSetting setting, POPUPTYPE type = POPUPTYPE.OK
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		Show(POPUP_CONTENT_TYPE.Image, type, callback, nextcallback, callbackClear, bgType
			, GlobalFunction.GetString(titleIdx), GlobalFunction.GetString(messageIdx), setting);
	}

	/// <summary>아바타 그림이 있는 팝업</summary>
	public void AddAvatarPopup(string title, string message, int unitIdx, POPUPTYPE type = POPUPTYPE.OK_CANCEL
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		// unitIdx is passed after the message as content data for the avatar.
		Show(POPUP_CONTENT_TYPE.Avatar, type, callback, nextcallback, callbackClear, bgType, title, message, unitIdx);
	}

	/// <summary>아바타(코스튬)를 값을 치르고 사는 팝업</summary>
	public void AddAvatarPopup(string title, string message, int unitIdx, Global.EDEF_CASH_TYPE priceType, int price
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		// Price popups take no POPUPTYPE and skip Show, calling SetData_Price with a price type
		// and amount instead.
		UIPopup.UIPopup target = Create();
		target.SetData_Price(POPUP_CONTENT_TYPE.Avatar, priceType, price, callback, nextcallback, callbackClear, bgType, title, message, unitIdx);
		Open(target);
	}

	/// <summary>재화를 써서 하는 일의 확인 팝업 (가격 버튼)</summary>
	public void AddUseResourcePopup(string title, string message, Global.EDEF_CASH_TYPE priceType, int price
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		target.SetData_Price(POPUP_CONTENT_TYPE.Normal, priceType, price, callback, nextcallback, callbackClear, bgType, title, message);
		Open(target);
	}

	/// <summary>상점 상품(shopIdx)을 재화로 사는 팝업</summary>
	public void AddUseResourcePopup(string title, string message, int shopIdx, Global.EDEF_CASH_TYPE priceType, int price
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		// Same content type as the item overload below, but identified by shopIdx rather than an
		// item type, index and count.
		target.SetData_Price(POPUP_CONTENT_TYPE.ItemInfo, priceType, price, callback, nextcallback, callbackClear, bgType, title, message, shopIdx);
		Open(target);
	}

	/// <summary>상점 상품(shopIdx)을 현금(가격 글)으로 사는 팝업</summary>
	public void AddUseResourcePopup(string title, string message, int shopIdx, string priceString
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		// This one gets a ready-made price string instead of a cash type and amount.
		target.SetData_Price(POPUP_CONTENT_TYPE.ItemInfo, priceString, callback, nextcallback, callbackClear, bgType, title, message, shopIdx);
		Open(target);
	}

	/// <summary>아이템(종류, 번호, 개수)을 재화로 사는 팝업</summary>
	public void AddUseResourcePopup(string title, string message, Global.EDEF_ITEM_TYPE itemType, int itemIdx, int itemCount, Global.EDEF_CASH_TYPE priceType, int price
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		target.SetData_Price(POPUP_CONTENT_TYPE.ItemInfo, priceType, price, callback, nextcallback, callbackClear, bgType, title, message, itemType, itemIdx, itemCount);
		Open(target);
	}

	/// <summary>페이레터 결제 팝업</summary>
	public void AddUseResourcePopupPayletter(string title, string message, int shopIdx, string priceString
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		// Same arguments as the string-priced shop popup, but the content type is Payletter.
		target.SetData_Price(POPUP_CONTENT_TYPE.Payletter, priceString, callback, nextcallback, callbackClear, bgType, title, message, shopIdx);
		Open(target);
	}

	/// <summary>모자란 자원 두 가지를 루비(needRuby)로 사는 팝업</summary>
	public void AddResourceBuyPopup(string title, string message, int needRuby
		, Global.EDEF_CASH_TYPE type1, int value1, Global.EDEF_CASH_TYPE type2, int value2
		, EventDelegate callback = null, EventDelegate nextcallback = null, bool callbackClear = true, UIBackgroundControl.EBackground_Type bgType = kDefaultBackground)
	{
		UIPopup.UIPopup target = Create();
		// The price is always in RUBY at needRuby, and each resource type is converted from item
		// type to cash type before it reaches the popup.
		target.SetData_Price(POPUP_CONTENT_TYPE.Resource, Global.EDEF_CASH_TYPE.RUBY, needRuby, callback, nextcallback, callbackClear, bgType, title, message
			, GlobalFunction.ConvertItemType_ToCashType(type1), value1, GlobalFunction.ConvertItemType_ToCashType(type2), value2);
		Open(target);
	}

	/// <summary>받은 자원 두 가지를 보여주는 팝업</summary>
	public void AddResourceGetPopup(string title, string message
		, Global.EDEF_ITEM_TYPE type1, int idx1, int count1, Global.EDEF_ITEM_TYPE type2, int idx2, int count2)
	{
		// A display-only popup: OK buttons, no callbacks, and the default background.
		Show(POPUP_CONTENT_TYPE.Resource, POPUPTYPE.OK, null, null, true, kDefaultBackground, title, message, type1, count1, type2, count2);
	}

	/// <summary>확인하면 앱을 끝내는 팝업. isForce 면 바깥을 눌러도 닫히지 않는다.</summary>
	public void AddQuitPopup(string title, string message, POPUPTYPE type, bool isForce)
	{
		if (isForce)
		{
			// Example: OK becomes OK_NO_BG_TOUCH, while any other type, OK_CANCEL or PRICE
			// included, becomes OK_CANCEL_NO_BG_TOUCH.
			type = type == POPUPTYPE.OK ? POPUPTYPE.OK_NO_BG_TOUCH : POPUPTYPE.OK_CANCEL_NO_BG_TOUCH;
		}
		// The confirm callback is always GlobalFunction.ApplicationQuit, whatever type was given.
		Show(POPUP_CONTENT_TYPE.Normal, type, new EventDelegate(GlobalFunction.ApplicationQuit), null, true, kDefaultBackground, title, message);
	}

	public void AddQuitPopup(int titleIdx, int messageIdx, POPUPTYPE type, bool isForce)
	{
		AddQuitPopup(GlobalFunction.GetString(titleIdx), GlobalFunction.GetString(messageIdx), type, isForce);
	}
	#endregion

	#region Close
	/// <summary>맨 위 팝업을 닫고 지운다.</summary>
	public void Close(bool waitAnim = true)
	{
		// Reading popup prunes destroyed entries first, so target is the top live popup; with none
		// open, Close does nothing.
		UIPopup.UIPopup target = popup;
		if (target == null)
		{
			return;
		}

		// Removing the popup before closing it means that during its closing animation, popup and
		// IsActivatedPopup already refer to the one below.
		m_popups.Remove(target);
		target.Close(waitAnim);

		// Without waitAnim there is no delay; otherwise the wait is the popup's closing animation
		// time.
		float delay = waitAnim ? target.GetAnimTime(false) : 0f;
		// Unity can't start a coroutine on an inactive object, so when the manager is inactive, or
		// when there is no delay, the popup is destroyed at once.
		if (delay > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(DestroyLater(target.gameObject, delay));
		}
		else
		{
			Destroy(target.gameObject);
		}
	}

	/// <summary>콜백이 없는 버튼 : 그냥 닫는다.</summary>
	public void callCancel()
	{
		// Always waits for the closing animation.
		Close(true);
	}

	/// <summary>맨 위 팝업의 버튼 콜백을 모두 지운다.</summary>
	public void BtnEventClear()
	{
		UIPopup.UIPopup target = popup;
		if (target != null)
		{
			// Affects only the top popup; with none open, nothing happens.
			target.BtnEventClear();
		}
	}

	private IEnumerator DestroyLater(GameObject obj, float delay)
	{
		yield return YieldInsturctionCache.WaitForSeconds(delay);
		// The popup object may have been destroyed elsewhere during the wait.
		if (obj != null)
		{
			Destroy(obj);
		}
	}
	#endregion

	/// <summary>
	/// args starts with the message, followed by any content-specific data, in the order each
	/// content type expects.
	/// </summary>
	private void Show(POPUP_CONTENT_TYPE contentType, POPUPTYPE type, EventDelegate callback, EventDelegate nextcallback
		, bool callbackClear, UIBackgroundControl.EBackground_Type bgType, string title, params object[] args)
	{
		UIPopup.UIPopup target = Create();
		target.SetData(contentType, type, callback, nextcallback, callbackClear, bgType, title, args);
		Open(target);
	}

	/// <summary>팝업 프리팹을 UI 아래에 하나 만든다.</summary>
	private UIPopup.UIPopup Create()
	{
		// Every popup is a new instance of the same prefab; popups are never reused.
		GameObject obj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, kPopupPrefab);
		Transform parent = SingletonBase<UIManager>.Instance.transform;
		// Parents the popup under the UIManager object, then resets its local transform so it sits
		// at the parent's origin with unit scale.
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		// The popup takes its parent's layer, which is what camera culling masks use.
		obj.layer = parent.gameObject.layer;

		UIPopup.UIPopup target = obj.GetComponent<UIPopup.UIPopup>();
		// If the prefab has no UIPopup component, one is added so that callers always get a
		// component.
		if (target == null)
		{
			target = obj.AddComponent<UIPopup.UIPopup>();
		}
		return target;
	}

	private void Open(UIPopup.UIPopup target)
	{
		// Added to the stack before it opens, so it becomes the top before its opening animation
		// starts.
		m_popups.Add(target);
		target.Open(true);
	}
}

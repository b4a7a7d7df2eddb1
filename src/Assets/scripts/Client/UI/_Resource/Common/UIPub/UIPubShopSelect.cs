/*
 * Drives the pub shop screen. On activation it requests the item list, stores the slot count,
 * prices and end time from the response, and passes the parsed slots to UIPubShopSelect_List.
 * Update checks the remaining time every frame and requests a new list once server time reaches
 * end_time. Refresh and buy requests go through RequestHandler, and their callbacks update user
 * resources, rewrite pub_shop and redraw the list. m_goalTime also acts as a guard: it holds
 * int.MaxValue while a list request is outstanding, so the per-frame check does not fire again.
 */
using UnityEngine;
using System.Collections.Generic;
using PubShop;
using LitJson;
using Smooth.Slinq;
using Global;
using JalroRio;

public class UIPubShopSelect : JalroRio.UIBase
{
	private int slot_cnt			= 0;
	private int refresh_ruby	= 0;
	private int buy_ruby		= 0;
	#region EndTime
	/// <summary>
	/// Server time at which the list expires; int.MaxValue means no expiry is pending.
	/// </summary>
	private double m_goalTime;
	#endregion
	/// <summary>
	/// Slot index of the last buy request, read back in OnRequestItemBuy to change that entry.
	/// </summary>
	private int send_slot_num;

	public Transform tranBtnRefresh;
	private UILabel	 m_lblTime;
	private UICard.UIItemInfo m_refreshPrice;

	public UIPubShopSelect_List m_PubShopList;
	public List<PubShopSelect_Data> pub_shop;

	#region GetMember
	public int	SlotCnt { get { return slot_cnt; }}
	/// <summary>
	/// Every slot gets this as onGetPrice, so all slots show and check this one price.
	/// </summary>
	public int	BuyRuby() { return buy_ruby; }
	#endregion

	#region JalroRio.UIInterface
	protected override void Init() {
		if (false == IsInit) {
			base.Init();

			m_lblTime		= tranBtnRefresh.FindChild("TimeLabel").GetComponent<UILabel>();
			m_refreshPrice	= tranBtnRefresh.FindChild("Price").GetComponent<UICard.UIItemInfo>();
		}
	}

	internal override void Activate(params object[] args) {
		base.Activate(args);

		this.m_PubShopList.Init(this);

		// Set before RequestList so Update cannot send a second request before the first response
		// arrives.
		m_goalTime = int.MaxValue;
		RequestList();

		PlayAnim(true, true);
	}

	internal override void Deactivate() {
		this.m_PubShopList.Close(true);

		base.Deactivate();
	}
	#endregion

	#region Unity
	void Update() {
		SetRemainTime();
	}
	#endregion

	#region Slot Click
	public void OnClickRefresh() {
		// Checks refresh_ruby against the user's rubies first; when short, the helper opens the
		// shop link and no request is sent.
		if (false == GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, refresh_ruby, UIBackgroundControl.EBackground_Type.COMMON))
			return;
		RequestRefresh();
	}

	public void OnClickItemBuy(int index) {
		RequestItemBuy(index);
	}
	#endregion

	#region OnClickBack
	public override void OnClickBack() {
		this.isDisableBackButton = true;
		SingletonBase<UIManager>.Instance.Deactivate<UIPubShopSelect>();
	}
	#endregion

	#region Request
	private void SetRequestListData(JsonData jsonData)
	{
		// Cleared first, so a response without end_time turns off automatic reloading; any other
		// field missing from the response keeps its earlier value.
		m_goalTime = int.MaxValue;
		if (jsonData.Keys.Contains("slot_cnt"))			slot_cnt = ConvertJson.ToInt32(jsonData["slot_cnt"]);
		if (jsonData.Keys.Contains("refresh_ruby"))		refresh_ruby = ConvertJson.ToInt32(jsonData["refresh_ruby"]);
		if (jsonData.Keys.Contains("buy_ruby"))			buy_ruby = ConvertJson.ToInt32(jsonData["buy_ruby"]);
		if (jsonData.Keys.Contains("end_time"))			m_goalTime = ConvertJson.ToInt32(jsonData["end_time"]);
		// Needs slot_cnt already read from the same response, because slot_cnt decides how many of
		// the six entries are parsed and how many stay null.
		if (jsonData.Keys.Contains("pub_shop"))			pub_shop = new PubShopSelect_Data(jsonData["pub_shop"], slot_cnt).listData;

		SetRemainTime();

		// 리셋 비용
		m_refreshPrice.SetData_Price(Global.EDEF_CASH_TYPE.RUBY, refresh_ruby, true);
	}

	#region EndTime
	private void SetRemainTime() {
		// When the end time has passed, the sentinel is set again before requesting, so later
		// frames do not send another request while this one is pending.
		if (m_goalTime <= GlobalBase<TimeManager>.Instance.ServerTime) {
			m_goalTime = int.MaxValue;
			RequestList();
		} else {
			// Example: m_goalTime 1000 and server time 940 give 60, which ConvertTimeText formats
			// and a localized string follows.
			m_lblTime.text = string.Format("{0} {1}", UITool.ConvertTimeText((int)(m_goalTime - GlobalBase<TimeManager>.Instance.ServerTime), false, 0, UITool.ETIME_BASE_PART.NONE_TWIN), GlobalFunction.GetString(170166));
		}
	}
	#endregion
	private void RequestList() {
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("u_idx",	GlobalBase<UserDataManager>.Instance.User_IDX);
		param.Add("user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token);
		SingletonBase<RequestHandler>.Instance.Request("/shop/pub/list", param, OnRequestList, true);
	}

	private void OnRequestList(JsonData jsonData, int errorCode) {
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE)) {
			SetRequestListData(jsonData);

			this.m_PubShopList.SetData(pub_shop);
			this.m_PubShopList.Open(true);
		}
	}

	//목록 새로고침
	private void RequestRefresh() {
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("u_idx",	GlobalBase<UserDataManager>.Instance.User_IDX);
		param.Add("user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token);
		SingletonBase<RequestHandler>.Instance.Request("/shop/pub/list.refresh", param, OnRequestRefresh, true);
	}

	private void OnRequestRefresh(JsonData jsonData, int errorCode) {
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE)) {
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			UIUserResouce_Manager.instance.UpdateRuby();
			SetRequestListData(jsonData);
			// This overload of Refresh also replays the refresh effect on each slot that holds
			// data.
			this.m_PubShopList.Refresh(pub_shop);
		}
	}

	//상품 구매
	private void RequestItemBuy(int slot_num) {
		send_slot_num = slot_num;

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("u_idx",			GlobalBase<UserDataManager>.Instance.User_IDX);
		param.Add("user_token",		GlobalBase<UserDataManager>.Instance.users.User_Token);
		param.Add("slot_num",		slot_num);
		SingletonBase<RequestHandler>.Instance.Request("/shop/pub/buy", param, OnRequestItemBuy, true);
	}
	private void OnRequestItemBuy(JsonData jsonData, int errorCode) {
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE)) {
			if (jsonData.Keys.Contains("item")) {
				TableDefineConst tdConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
				string  item_type		= ConvertJson.ToString(jsonData["item"]["item_type"]);
				int item_idx		= ConvertJson.ToInt32(jsonData["item"]["item_idx"]);
				int item_cnt		= ConvertJson.ToInt32(jsonData["item"]["item_cnt"]);
				Global.EDEF_ITEM_TYPE type = (Global.EDEF_ITEM_TYPE)tdConst.GetValue(item_type);
				GlobalFunction.UpdateUserDataForReward(type,  item_idx,  item_cnt,  true); 
			}

			// pub_shop is the same list object the slot view stores, so the parameterless Refresh
			// below sees this change and redraws the slot in its BuyYes state with the button
			// disabled.
			pub_shop[send_slot_num].IsBuy = false;

			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			UIUserResouce_Manager.instance.UpdateMoney();

			this.m_PubShopList.Refresh();
		}
	}
	#endregion
}

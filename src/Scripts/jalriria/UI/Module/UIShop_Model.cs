/*
 * Holds the shop's state and server traffic: the selected category, the item list shown for it and
 * the item chosen in the buy popup. Selecting a tab clears the list and asks the server for that
 * category; OnResponseShopList stores the reply in UserDataManager and rebuilds the list view. A
 * purchase runs ShowBuyPopup and then Buy, which checks sale state and price, lets the billing
 * layer vet cash items and sends the purchase request; OnResponseShopBuy applies the result. Open,
 * Close and Buy end with Manager.RemoveEvent so the manager can run its next event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Billing;
using LitJson;
using JalroRio;

public class UIShop_Model : MonoBehaviour
{
	// category
	public readonly Global.DEF_SHOP_CATEGORY[] kCategoryTab =
	{
		Global.DEF_SHOP_CATEGORY.SPECIAL_EDITION, 
		Global.DEF_SHOP_CATEGORY.SPECIAL, 
		Global.DEF_SHOP_CATEGORY.MILEAGE, 
		Global.DEF_SHOP_CATEGORY.RUBY,
		Global.DEF_SHOP_CATEGORY.WING,
		Global.DEF_SHOP_CATEGORY.BUILDER,
		Global.DEF_SHOP_CATEGORY.ETC
	};

    public UIShop_Manager Manager
    {
        get { return UIShop_Manager.instance; }
    }
    public UIShop_UI UI
    {
        get { return UIShop_Manager.instance.UI; }
    }

	/// <summary>
	/// 현재 선택된 탭
	/// </summary>
	public Global.DEF_SHOP_CATEGORY currentCategory = Global.DEF_SHOP_CATEGORY.NONE;

	/// <summary>
	/// 현재 선택된 탭의 아이템 리스트
	/// </summary>
	public List<UserDataManager.Shop> m_itemList = new List<UserDataManager.Shop>();

	public int shop_idx = 0;
	public int need_ruby = 0;

    /// <summary>
    /// Set by ShowBuyPopup and read by Buy, CheckBuy and the purchase callbacks. Init clears it.
    /// </summary>
    public UserDataManager.Shop popupShopData = null;

	/// <summary>
	/// The shop type 3 matches the value sent by RequestCategoryList and passed to GetShopList.
	/// With currentCategory RUBY this reads "3,RUBY", since an enum formats by name.
	/// </summary>
	public string ShopCategoryKey
	{
		get
		{
			return string.Format("{0},{1}", 3, currentCategory);
		}
	}

	public void Init()
	{
        popupShopData = null;
	}

	/// <summary>
	/// NONE means no tab was asked for and falls back to the first entry of kCategoryTab.
	/// </summary>
	public void Open(Global.DEF_SHOP_CATEGORY startCategory)
	{
		if (startCategory == Global.DEF_SHOP_CATEGORY.NONE)
		{
			startCategory = kCategoryTab[0];
		}

        currentCategory = startCategory;

		UI.Open();
		// RemoveEvent comes before UI.SelectTab because AddEvent drops events while isProcessing
		// is set. In this order the Tab event that selecting a tab queues is kept.
		Manager.RemoveEvent ();
        UI.SelectTab(startCategory);
	}

	public void Close()
	{
		StartCoroutine (CloseCoroutine ());
	}

    /// <summary>
    /// isProcessing stays set for the whole delay, so no other event starts while the close plays
    /// out. The Close event is released only after deactivation.
    /// </summary>
    IEnumerator CloseCoroutine()
    {
		currentCategory = Global.DEF_SHOP_CATEGORY.NONE;
        m_itemList.Clear();
        UI.Close();

        yield return YieldInsturctionCache.WaitForSeconds(0.3f);

		UIManager.Instance.Deactivate<UIShop_Manager>();
		Manager.RemoveEvent ();
    }

	public void SelectTab(Global.DEF_SHOP_CATEGORY category)
	{
		currentCategory = category;
		m_itemList.Clear ();

        // A negative category only empties the list view and sends no request.
        if ((int)currentCategory < 0)
		{
			UI.ResetList();
			return;
		}

		UI.SetTab(category);
		RequestCategoryList();
	}

	/// <summary>
	/// 상품 리스트를 갱신 한다
	/// </summary>
	void UpdateList()
	{
		// Replaces the list with the stored entries for shop type 3 and the current category. It
		// then rebuilds the list view, which reads m_itemList through OnGetItemCount and
		// OnUpdateItem.
		m_itemList = UserDataManager.Instance.GetShopList(3, (int)currentCategory);

        UI.ResetList();
	}

    public void ShowBuyPopup(UserDataManager.Shop shopData)
    {
        popupShopData = shopData;

        UI.ShowBuyPopup(shopData);
    }

    public void Buy()
    {
        // The null check comes first, so CheckBuy, which dereferences popupShopData, is never
        // reached with null. Either failure ends the Buy event here.
        if (popupShopData == null
            || CheckBuy() == false)
        {
            Manager.RemoveEvent();
            return;
        }

        // Cash items are first checked by the billing layer, which answers through
        // CheckBuyDelegate. Other currencies skip that check.
        if (popupShopData.Cash_Type == Global.EDEF_CASH_TYPE.MONEY)
        {
            BillingManager.Instance.IsSell(popupShopData.IDX, CheckBuyDelegate);
        }
        else
        {
            CheckBuyDelegate(true);
        }
    }

	/// <summary>
	/// Shows a popup and returns false for an item not on sale. Cash items pass here. Other
	/// currencies pass only if the resource check accepts Cash_Type and Price, and that check may
	/// show its own link popup.
	/// </summary>
	public bool CheckBuy()
	{
		if (popupShopData.Sale == false)
		{
            string text = GlobalFunction.GetString(181001);
			string msg = GlobalFunction.GetString(181002);
			PopupManager.instance.AddPopup(text, msg, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.SHOP);

			return false;
		}

		if (popupShopData.Cash_Type == Global.EDEF_CASH_TYPE.MONEY)
		{
			return true;
		}
		
		bool result = GlobalFunction.CheckUserResourceAndLinkShopPopup(popupShopData.Cash_Type, popupShopData.Price);

		return result;
	}

    /// <summary>
    /// On success the auto-logout state is PAYMENT while the purchase request is pending.
    /// OnResponseShopBuy sets it back to NORMAL whatever the outcome.
    /// </summary>
    void CheckBuyDelegate(bool isSell)
    {
        if (isSell == false)
        {
            string text = GlobalFunction.GetString(181001);
            string msg = GlobalFunction.GetString(181002);
            PopupManager.instance.AddPopup(text, msg, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.SHOP);

            Manager.RemoveEvent();
        }
        else
        {
            AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.PAYMENT);
            BillingManager.Instance.RequestPurchase(popupShopData.IDX, OnResponseShopBuy);
        }
    }

    public void UpdateResource()
	{
        UIUserResouce_Manager.instance.UpdateMoney();
        UIUserResouce_Manager.instance.UpdateWing();
	}

	void BuyDone_Message()
	{
		// 구입 완료!
		string title = GlobalFunction.GetString (181001);
		string msg = GlobalFunction.GetString(180026);

		PopupManager.instance.AddPopup(title, msg, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.SHOP);
	}

    private void OnMoveShop(Global.DEF_SHOP_CATEGORY category)
    {
        PopupManager.instance.Close(false);
        UI.SelectTab(category);
    }

    #region network

    public void RequestCategoryList()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("u_idx", UserDataManager.Instance.User_IDX);
        param.Add("user_token", UserDataManager.Instance.users.User_Token);
        param.Add("shop_type", 3);
        param.Add("category", currentCategory);

        // OnResponseShopList runs when the server answers. If the answer is not a success, the
        // model changes nothing and the list stays empty as SelectTab left it.
        RequestHandler.Instance.Request("/shop/list", param, OnResponseShopList, true);
    }

    private void OnResponseShopList(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            JsonData shopData = jsonData["shop"];

            UserDataManager.Instance.UpdateShop(shopData, 3, (int)currentCategory);

            UpdateList();
        }
    }

    private void OnResponseShopBuy(JsonData jsonData, int errorCode)
    {
        AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NORMAL);

        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            var table = TableManager.Instance.Get<TableShop>();
            UserDataManager.Instance.UpdateData(jsonData);

            // The "shop" node is either one object or an array. Each entry updates the first item
            // in m_itemList with the same idx. For example, an array holding idx 5 and 7 updates
            // both rows and sends one tracking event per entry.
            if (jsonData.Keys.Contains("shop"))
            {
                int id = 0;
                // 싱글
                if (jsonData["shop"].IsArray == false)
                {
                    ConvertJson.To(jsonData["shop"], "idx", ref id);

                    for (int i = 0; i < m_itemList.Count; i++)
                    {
                        if (m_itemList[i].IDX == id)
                        {
                            m_itemList[i].UpdateData(jsonData["shop"]);
                            break;
                        }
                    }

                    // A non-cash item with a tracking string in TableShop reports that string.
                    // Every other purchase, cash items included, reports R_SHOP_BUY with its idx.
                    TableShop.Data data = table.GetData(id);
                    UserDataManager.Shop shopData = UserDataManager.Instance.GetShopData(id);
                    // 결제템은 정산을 위해 원래 방식대로 보낸다
                    if (shopData != null && shopData.Cash_Type != Global.EDEF_CASH_TYPE.MONEY && data != null && !string.IsNullOrEmpty(data.tracking))
                    {
                        ThirdPartySDKManager.Instance.RetentionShop(data.tracking);
                    }
                    else
                    {
                        ThirdPartySDKManager.Instance.Retention("R_SHOP_BUY", id.ToString());
                    }
                }
                else
                {
                    // 다중
                    for (int j = 0; j < jsonData["shop"].Count; j++)
                    {
                        ConvertJson.To(jsonData["shop"][j], "idx", ref id);

                        for (int i = 0; i < m_itemList.Count; i++)
                        {
                            if (m_itemList[i].IDX == id)
                            {
                                m_itemList[i].UpdateData(jsonData["shop"][j]);
                                break;
                            }
                        }

                        TableShop.Data data = table.GetData(id);
                        UserDataManager.Shop shopData = UserDataManager.Instance.GetShopData(id);
                        // 결제템은 정산을 위해 원래 방식대로 보낸다
                        if (shopData != null && shopData.Cash_Type != Global.EDEF_CASH_TYPE.MONEY && data != null && !string.IsNullOrEmpty(data.tracking))
                        {
                            ThirdPartySDKManager.Instance.RetentionShop(data.tracking);
                        }
                        else
                        {
                            ThirdPartySDKManager.Instance.Retention("R_SHOP_BUY", id.ToString());
                        }
                    }
                }
            }

            // Refreshes the resource bar, the stored shop order and the list view. The builder
            // screen is updated only when UIManager returns it.
            UpdateResource();
            UserDataManager.Instance.SortShop(3, (int)currentCategory);

            UI.Refresh();

            // UIBuilderManager가 떠있으면 업데이트
            var builderManager = UIManager.Instance.Get<UIBuilderManager>();
            if (builderManager != null)
            {
                builderManager.UpdateData();
            }

            BuyDone_Message();

            TableShop.Data shop = TableManager.Instance.Get<TableShop>().GetData(popupShopData.IDX);
            // A level-up package refreshes the lobby's main quest when the lobby is active. Any
            // other item whose sale type is not FLAT_RATE requests a new gift count.
            if (popupShopData.ShopData.item_type == Global.EDEF_ITEM_TYPE.PACKAGE_LEVEL_UP)
            {
                UILobby lobbyUI = UIManager.Instance.Get<UILobby>();
                if (lobbyUI != null
                    && lobbyUI.IsActivate)
                {
                    lobbyUI.UpdateMainQuest();
                }
            }
			else if (popupShopData.ShopData.sale_type != Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE)
			{
				GiftManager.Instance.RequestGiftCount ();
			}
        }
        else
        {
            PopupManager.instance.Close(false);
        }
        // Runs on success and failure alike and releases the Buy event, so the manager accepts and
        // runs events again.
        Manager.RemoveEvent();
    }
    #endregion
}

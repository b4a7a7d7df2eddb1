/*
 * Draws the shop screen and turns player input into manager events instead of acting directly. Tab
 * toggles, the back button or background click, the buy button and the ad result each queue a Tab,
 * Close or Buy event. The list view pulls its row count and row data from UIShop_Model.m_itemList
 * through two callbacks registered in Init. ShowBuyPopup picks the flow by currency: an ad plays
 * at once, cash items show the store's price string, and other currencies show their amount.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using Billing;

public class UIShop_UI : UIObjectBase
{
	public UILabel categoryDescLabel;

	private UIComponent.UITabControl tabControl;
	public CUIListView m_ListView;

	public UIBackgroundControl backgroundControl;

	public UIShop_Model Model
	{
		get { return UIShop_Manager.instance.Model; }
	}

    public UIShop_Manager Manager
	{
		get { return UIShop_Manager.instance; }
	}

	protected override void Init()
	{
		if (IsInit == false)
		{
			base.Init();
            
			m_ListView.OnUpdateItem = OnUpdateItem;
			m_ListView.OnGetItemCount = OnGetItemCount;
			m_ListView.Init();

			// In the tutorial the scroll view is disabled. ResetList and Refresh turn it off again
			// after each rebuild.
			if (GlobalFunction.IsTutorial == true)
			{
				m_ListView.ScrollView.enabled = false;
			}
            
			Transform trans = transform;

            backgroundControl = trans.FindChild("Background").GetComponent<UIBackgroundControl>();

			tabControl = UITool.FindComponent<UIComponent.UITabControl>(trans, "Anim/Content/Top");

			// tab
			List<string> tabDesc = new List<string>();
			// Tab index i maps to Model.kCategoryTab[i], which SelectTab and OnClickTab rely on.
			// This holds because kCategoryTab has no NONE entry; a skipped entry would shift every
			// later label.
			for (int i = 0; i < Model.kCategoryTab.Length; i++)
			{
				if(Model.kCategoryTab[i] == Global.DEF_SHOP_CATEGORY.NONE)
					continue;
				
				tabDesc.Add(GetTabLabel(Model.kCategoryTab[i]));
			}

			tabControl.onClickTab = OnClickTab;
			tabControl.Init(tabDesc);
		}
	}

	string GetTabLabel(Global.DEF_SHOP_CATEGORY category)
	{
		string label = string.Empty;

		switch (category)
		{
		//히든
		case Global.DEF_SHOP_CATEGORY.SPECIAL_EDITION: label = GlobalFunction.GetString(181029);break;
		//스페셜
		case Global.DEF_SHOP_CATEGORY.SPECIAL: label = GlobalFunction.GetString(180021);break;
		//마일리지
		case Global.DEF_SHOP_CATEGORY.MILEAGE: label = GlobalFunction.GetString(181030);break;
		//루비
		case Global.DEF_SHOP_CATEGORY.RUBY: label = GlobalFunction.GetString(180018);break;
		//일튜니티
		case Global.DEF_SHOP_CATEGORY.WING: label = GlobalFunction.GetString(180019);break;
		case Global.DEF_SHOP_CATEGORY.BUILDER: label = GlobalFunction.GetString(10060026);break;
		// 기타
		case Global.DEF_SHOP_CATEGORY.ETC: label = GlobalFunction.GetString(180020); break;
		}

		return label;
	}

    /// <summary>
    /// 특정 카테고리 탭을 선택함
    /// </summary>
    /// <param name="category"></param>
    public void SelectTab(Global.DEF_SHOP_CATEGORY category)
    {
		int idx = -1;
		for (int i = 0; i < Model.kCategoryTab.Length; i++)
		{
			if (Model.kCategoryTab[i] == category)
			{
				idx = i;
				break;
			}
		}

        // An already selected toggle is not switched again, so the Tab event is queued directly to
        // reload the list. Otherwise only the toggle changes here, and the Tab event comes from
        // OnClickTab when that toggle reports value true.
        if (tabControl.GetValue(idx))  //기존 선택된것과 같다면
        {
            Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.Tab, category));
        }
        else //다른부분을 눌렀다면
        {
            tabControl.SetValue(idx, true);
        }
    }

	/// <summary>
	/// The WING category switches the resource bar to its WING form and every other category to
	/// MILEAGE. Nothing happens when that bar does not exist.
	/// </summary>
	public void SetTab(Global.DEF_SHOP_CATEGORY idx)
	{
		if (UIUserResouce_Manager.instance != null)
		{
            if (idx == Global.DEF_SHOP_CATEGORY.WING)
            {
                UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.WING, true);
            }
            else
            {
                UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.MILEAGE, true);
            }
		}
	}

	public override void Open(bool waitAnim = true)
	{
		base.Open(true);

        backgroundControl.SetBackground(UIBackgroundControl.EBackground_Type.SHOP, false);
        // A click on the background acts like the back button and queues a Close event.
        backgroundControl.SetOnClick(OnClickBack);
	}

	/// <summary>
	/// Empties the list view and releases the background that Open set up.
	/// </summary>
	protected override void PostClose()
	{
		base.PostClose();

		ResetList ();

		backgroundControl.Release();
	}

	#region list

	public void ShowBuyPopup(UserDataManager.Shop shopData)
	{
        // Ad items start the ad at once, with no confirmation popup and the auto-logout state set
        // to AD. OnCompleteAds decides whether the purchase goes ahead.
        if (shopData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
        {
			AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.AD);

            TableShop.Data row = TableManager.Instance.Get<TableShop>().GetData(shopData.IDX);
			
			// 광고 재생
			AdsSDKManager.Instance.ShowAds(OnCompleteAds, 0, row.pid_etc);
        }
		else if (shopData.Cash_Type == Global.EDEF_CASH_TYPE.MONEY)
		{
            TableShop.Data row = TableManager.Instance.Get<TableShop>().GetData(shopData.IDX);

			string title = GlobalFunction.GetString(10060018);
			string msg = string.Format("{0}\n{1}",
                string.Format(GlobalFunction.GetString(10060022), row.name),
				GlobalFunction.GetString(120165));

			// payletter
			if (GameMain.Instance.store == AppInitializer.Store.PAYLETTER)
			{
				var stote = BillingManager.Instance.GetStoreManager<PayletterBillingManager>();
				stote.RequestRemainCash(delegate
					{
						PopupManager.instance.AddUseResourcePopupPayletter(title, msg, shopData.IDX, BillingManager.Instance.GetPriceString(shopData.IDX), new EventDelegate(OnClickBuy), null, true, UIBackgroundControl.EBackground_Type.SHOP);
					});
			}
			else
			{
				PopupManager.instance.AddUseResourcePopup(title, msg, shopData.IDX, BillingManager.Instance.GetPriceString(shopData.IDX), new EventDelegate(OnClickBuy), null, true, UIBackgroundControl.EBackground_Type.SHOP);
			}
        }
        else
        {
            TableShop.Data row = TableManager.Instance.Get<TableShop>().GetData(shopData.IDX);

            string title = GlobalFunction.GetString(10060018);
    		string msg = string.Format(GlobalFunction.GetString(10060022), row.name);

            // In-game currencies show Cash_Type and Price from the shop data instead of a store
            // price string.
            PopupManager.instance.AddUseResourcePopup(title, msg, shopData.IDX, shopData.Cash_Type, shopData.Price, new EventDelegate(OnClickBuy), null, true, UIBackgroundControl.EBackground_Type.SHOP);
        }

		// Logged for every currency type, ads included, before the player confirms anything.
		ThirdPartySDKManager.Instance.Retention("R_SHOP_BUY_TRY", shopData.IDX.ToString());
	}

	/// <summary>
	/// 리스트를 초기화 한다
	/// </summary>
	public void ResetList()
	{
		m_ListView.Reset();
		if (GlobalFunction.IsTutorial == true)
		{
			m_ListView.ScrollView.enabled = false;
		}
	}

	// 리스트의 정보를 갱신한다
	public override void Refresh ()
	{
		base.Refresh ();

		if (gameObject.activeSelf == true)
		{
			m_ListView.Refresh ();
			if (GlobalFunction.IsTutorial == true)
			{
				m_ListView.ScrollView.enabled = false;
			}
		}
	}

	public void OnUpdateItem(int index, GameObject go)
	{
		UIShop_Item item = go.GetComponent<UIShop_Item>();
		item.gameObject.SetActive(true);
		// index is a row of Model.m_itemList; the row count comes from OnGetItemCount.
		item.OnUpdate(Model.m_itemList[index]);
	}

	public int OnGetItemCount()
	{
		return Model.m_itemList.Count;
	}
	#endregion

    private void OnClickTab(UIToggle obj, int category)
    {
        // Toggles also report being switched off. Only the newly selected one queues a Tab event,
        // and category here is the tab index.
        if (obj.value == true)
        {
            Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.Tab, Model.kCategoryTab[category]));
        }
    }

	public override void OnClickBack()
	{
		Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.Close));
	}

	public void OnClickBuy()
	{
		// The ShowBuyPopup event was already removed when the popup opened, so this Buy event is
		// accepted.
		PopupManager.instance.Close(false);

		Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.Buy));
	}

    public void OnCompleteAds(AdsSDKManager.RESULT_ADS result)
    {
		// The auto-logout state and the indicator are reset for every result before it is handled.
		AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NORMAL);
        UIManager.Instance.ShowIndicator(false);

        switch(result)
        {
        case AdsSDKManager.RESULT_ADS.NOT_READY:
            UISystemMessage.ShowText(GlobalFunction.GetString(181027));
			Manager.RemoveEvent();
            break;
        case AdsSDKManager.RESULT_ADS.FAILED:
            UISystemMessage.ShowText(GlobalFunction.GetString(181028));
			Manager.RemoveEvent();
            break;
        case AdsSDKManager.RESULT_ADS.SKIPPED:
			Manager.RemoveEvent();
            break;
        // A finished ad queues Buy, which runs through Model.Buy's checks like any non-cash item
        // and then sends the purchase request.
        case AdsSDKManager.RESULT_ADS.FINISHED:
            {
                Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.Buy));
            }
            break;
        }
    }
}

/*
 * Runs the build shop: it counts how many of each building the player may still build, fills the
 * item list for the chosen category, and decides whether a chosen building can be paid for before
 * it is placed on the map. It works with UIConstruct_Manager through queued events: CheckConstruct
 * calls CheckBuy and, on success, queues a SetConstruct event. A gold or lime shortfall queues a
 * ShowPopup event instead, and the popup's OK callback later queues SetConstruct with the ruby
 * cost. targetPos, need_ruby and popupConstructItemData are kept between these calls, so
 * CheckConstruct or ShowPopup must run before the step that reads them.
 */
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;

public class UIConstruct_Model : MonoBehaviour
{
	public int shop_idx;
	public int need_ruby;
	/// <summary>
	/// Map position passed to CheckConstruct; SetConstruct reads it later, so it must be set before
	/// that event is handled.
	/// </summary>
	int targetPos;

	public ConstructItemData popupConstructItemData;
	public List<ConstructItemData> m_itemList = new List<ConstructItemData>();
	/// <summary>
	/// Kept across Open calls, so reopening the shop returns to the last tab; -1 means no tab has
	/// been chosen yet.
	/// </summary>
	public int currentCategory = -1;

	#region Accessor

	public UIConstruct_Manager Manager
	{
		get { return UIConstruct_Manager.instance; }
	}

	public UIConstruct_UI UI
	{
		get { return UIConstruct_Manager.instance.UI; }
	}

	#endregion Accessor

	#region Logic

	public void Init()
	{
		popupConstructItemData = null;
	}

	public void Open()
	{
		UI.Open(true);
		UpdateTabCount();

		// On the first open tab 0 is selected; on later opens the saved tab's toggle is switched
		// on again before its list is rebuilt.
		if (currentCategory < 0)
		{
			SelectTab(0);
		}
		else
		{
			UI.tabs[currentCategory].Set(true, true);
			SelectTab(currentCategory);
		}
	}

	public void Close()
	{
		StartCoroutine(CloseCoroutine());
	}

	/// <summary>
	/// Starts the UI close, waits 0.3 seconds, then deactivates the manager and clears its events.
	/// </summary>
	IEnumerator CloseCoroutine()
	{
		UI.Close(true);
		yield return YieldInsturctionCache.WaitForSeconds(0.3f);
		SingletonBase<UIManager>.Instance.Deactivate<UIConstruct_Manager>();
		Manager.RemoveEvent();
	}

	#endregion Logic

	#region Tab

	/// <summary>
	/// Sums current and maximum counts over all shop buildings per category, then sets each tab's
	/// badge to the number still buildable. Every category value must be 0 to 5 or the array index
	/// throws.
	/// </summary>
	void UpdateTabCount()
	{
		int[] nowCounts = new int[6];
		int[] maxCounts = new int[6];

		Dictionary<int, ConstructItemData>.Enumerator enumerator = GlobalBase<UserDataManager>.Instance.ShopBldgList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			ConstructItemData item = enumerator.Current.Value;
			nowCounts[item.shopData.category] += item.nowCnt;
			maxCounts[item.shopData.category] += item.maxCnt;
		}

		// Tabs 2 and 3 take their maximum from group counts looked up by fixed keys, not from the
		// per-building sum.
		maxCounts[2] = GlobalBase<UserDataManager>.Instance.ShopBldgGroupCountList[1014].maxCnt;
		maxCounts[3] = GlobalBase<UserDataManager>.Instance.ShopBldgGroupCountList[1015].maxCnt;

		for (int i = 0; i < 6; i++)
		{
			UI.SetCategoryCount(i, maxCounts[i] - nowCounts[i]);
		}
	}

	/// <summary>
	/// Rebuilds m_itemList with the buildings of one category and shows its description and "now /
	/// max" count. If ShopBldgList is null the list stays empty and the UI is not refreshed.
	/// </summary>
	public void SelectTab(int category)
	{
		currentCategory = category;
		m_itemList.Clear();

		if (GlobalBase<UserDataManager>.Instance.ShopBldgList == null)
		{
			return;
		}

		int nowCnt = 0;
		int maxCnt = 0;

		Dictionary<int, ConstructItemData>.Enumerator enumerator = GlobalBase<UserDataManager>.Instance.ShopBldgList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			ConstructItemData item = enumerator.Current.Value;
			if (category == item.shopData.category)
			{
				m_itemList.Add(item);
				nowCnt += item.nowCnt;
				maxCnt += item.maxCnt;
			}
		}

		// For categories 2 and 3 the maximum comes from the group of the first listed building, so
		// every building in those tabs is read as belonging to one group. An empty list keeps the
		// summed maximum.
		if (category == 2 || category == 3)
		{
			if (m_itemList.Count > 0)
			{
				UserDataManager.GroupBldgCount groupCount = GlobalBase<UserDataManager>.Instance.ShopBldgGroupCountList[m_itemList[0].buildingData.group_idx];
				maxCnt = groupCount.maxCnt;
			}
		}

		// A category outside 0 to 5 leaves descId at 0.
		int descId = 0;
		switch (category)
		{
			case 0:
				descId = 10060003;
				break;
			case 1:
				descId = 10060004;
				break;
			case 2:
				descId = 10060016;
				break;
			case 3:
				descId = 10060017;
				break;
			case 4:
				descId = 10060005;
				break;
			case 5:
				descId = 10060006;
				break;
		}

		UI.ResetList();
		UI.SetCategoryDesc(GlobalFunction.GetString(descId));
		UI.SetBuyableCount(nowCnt, maxCnt);

		UITutorialManager.EndLoadPage();
	}

	#endregion Tab

	#region Construct

	/// <summary>
	/// Stores the position first, so SetConstruct can read it once the queued event runs.
	/// </summary>
	public void CheckConstruct(ConstructItemData constructItemData, int pos)
	{
		targetPos = pos;
		if (CheckBuy(constructItemData))
		{
			Manager.RemoveEvent();
			// The 0 is the ruby cost: the player already has enough of the item's own currency.
			Manager.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.SetConstruct, constructItemData, 0));
		}
	}

	/// <summary>
	/// Puts the game into placement mode: ObjectManager creates the building at targetPos, then
	/// TouchProcessor and the HUD (if present) are given that building, and the shop is closed
	/// through a queued Close event.
	/// </summary>
	public void SetConstruct(ConstructItemData constructItemData, int needRuby)
	{
		shop_idx = constructItemData.idx;
		need_ruby = needRuby;

		SingletonBase<ObjectManager>.Instance.SetConstruct(true, constructItemData.buildingData.idx, targetPos);
		SingletonBase<TouchProcessor>.Instance.SetConstruct(true, SingletonBase<ObjectManager>.Instance.ConstructBuilding);

		UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
		if (hud != null)
		{
			hud.SetConstruct(true, SingletonBase<ObjectManager>.Instance.ConstructBuilding);
		}

		Manager.RemoveEvent();
		Manager.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.Close));
	}

	/// <summary>
	/// Returns true only when the item is for sale, construction is enabled and the player can pay.
	/// Every false path clears the manager's events and shows a message, a popup or a follow-up
	/// event.
	/// </summary>
	public bool CheckBuy(ConstructItemData constructItemData)
	{
		TableDefineString tDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		string message = string.Empty;

		if (!constructItemData.isSale)
		{
			UISystemMessage systemMessage = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
			if (systemMessage != null)
			{
				message = string.Format(GlobalFunction.GetString(181002), tDefineString.GetValue(constructItemData.shopData.name));
				systemMessage.PrintText(message);
			}
			Manager.RemoveEvent();
			return false;
		}

		// When construction is blocked, a player with fewer than 3 builders gets a popup linking
		// to the builder shop; otherwise a message is shown.
		if (!GlobalBase<UserDataManager>.Instance.IsEnableConstruct)
		{
			if (GlobalBase<UserDataManager>.Instance.users.BuilderCount < 3)
			{
				PopupManager.instance.AddPopup(181001, 10130037, PopupManager.POPUPTYPE.LINK_CANCEL, new EventDelegate(LinkBuilder), null, true, UIBackgroundControl.EBackground_Type.COMMON);
			}
			else
			{
				UISystemMessage systemMessage = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
				if (systemMessage != null)
				{
					message = string.Format(GlobalFunction.GetString(170269), tDefineString.GetValue(constructItemData.shopData.name));
					systemMessage.PrintText(message);
				}
			}
			Manager.RemoveEvent();
			return false;
		}

		switch (constructItemData.cash_type)
		{
			case Global.EDEF_CASH_TYPE.GOLD:
				// For a shortfall, e.g. price 500 and gold 320, needGold is 180. That amount is
				// converted to a ruby cost and sent to ShowPopup instead of building.
				if (GlobalBase<UserDataManager>.Instance.users.Gold < constructItemData.price)
				{
					int needGold = constructItemData.price - GlobalBase<UserDataManager>.Instance.users.Gold;
					int needRuby = GlobalFunction.GetNeedRubyFromResource(needGold);
					UIConstruct_Manager.EventData eventData = new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.ShowPopup, constructItemData, needGold, needRuby);
					Manager.RemoveEvent();
					UIConstruct_Manager.instance.AddEvent(eventData);
					return false;
				}
				break;

			case Global.EDEF_CASH_TYPE.LIME:
				if (GlobalBase<UserDataManager>.Instance.users.Lime < constructItemData.price)
				{
					int needLime = constructItemData.price - GlobalBase<UserDataManager>.Instance.users.Lime;
					int needRuby = GlobalFunction.GetNeedRubyFromResource(needLime);
					UIConstruct_Manager.EventData eventData = new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.ShowPopup, constructItemData, needLime, needRuby);
					Manager.RemoveEvent();
					UIConstruct_Manager.instance.AddEvent(eventData);
					return false;
				}
				break;

			// Ruby prices are checked by the shop manager, which can also open the shop popup. Its
			// result is returned directly.
			case Global.EDEF_CASH_TYPE.RUBY:
				{
					bool enough = UIShop_Manager.instance.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, constructItemData.price, UIBackgroundControl.EBackground_Type.COMMON);
					if (!enough)
					{
						Manager.RemoveEvent();
					}
					return enough;
				}

			// Any other currency is converted to an item type and checked without a popup target.
			default:
				{
					bool enough = GlobalFunction.CheckUserResource(GlobalFunction.ConvertItemType_ToCashType(constructItemData.cash_type), constructItemData.price, null);
					if (!enough)
					{
						Manager.RemoveEvent();
					}
					return enough;
				}
		}

		// Reached only for gold or lime when the player has enough.
		return true;
	}

	#endregion Construct

	#region Popup

	/// <summary>
	/// Remembers the item and ruby cost for OnPopupOKCallback, then offers to buy the missing
	/// resource with rubies.
	/// </summary>
	public void ShowPopup(ConstructItemData constructItemData, int needRes, int needRuby)
	{
		popupConstructItemData = constructItemData;
		need_ruby = needRuby;

		PopupManager.instance.AddResourceBuyPopup(
			GlobalFunction.GetString(181018),
			GlobalFunction.GetString(181019),
			needRuby,
			constructItemData.cash_type,
			needRes,
			Global.EDEF_CASH_TYPE.GOLD,
			0,
			new EventDelegate(OnPopupOKCallback),
			null,
			true,
			UIBackgroundControl.EBackground_Type.COMMON);
	}

	/// <summary>
	/// After the popup closes, the player's rubies are checked again. Only if they cover need_ruby
	/// is the remembered item queued for construction with that ruby cost.
	/// </summary>
	void OnPopupOKCallback()
	{
		PopupManager.instance.Close(false);

		if (!GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, need_ruby, UIBackgroundControl.EBackground_Type.COMMON))
		{
			return;
		}

		UIConstruct_Manager.instance.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.SetConstruct, popupConstructItemData, need_ruby));
	}

	public void ShowInfo(ConstructItemData constructItemData)
	{
		UI.ShowInfo(constructItemData);
	}

	/// <summary>
	/// Callback of the builder-shortage popup: closes it and opens the builder shop category.
	/// </summary>
	public void LinkBuilder()
	{
		PopupManager.instance.Close(false);
		UIShop_Manager.instance.MoveShop(Global.DEF_SHOP_CATEGORY.BUILDER);
	}

	#endregion Popup
}

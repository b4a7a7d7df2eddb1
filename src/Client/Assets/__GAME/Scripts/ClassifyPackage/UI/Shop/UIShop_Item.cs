/*
 * Renders one shop product card from server shop data and decides whether it can be bought.
 * OnUpdate sets icon, texts and background, then Refresh recomputes price, first-buy badge,
 * buy-limit text, mileage and buyable state. CheckBuyable also stores a countdown end time in
 * m_endTime for flat-rate and ad items; Update polls it every frame to redraw the remaining time
 * and calls Refresh once it expires. A click either queues a buy popup event on the shop manager
 * or shows why the item cannot be bought.
 */
using UnityEngine;

public class UIShop_Item : MonoBehaviour 
{
	private UISprite		bgSprite;
	private UISprite		iconSprite;
	private UILabel			nameLabel;
	private UILabel			descLabel;

	private UICard.UIItemInfo priceInfo;
	private UILabel			lblOtherPrice;

	private UIButton		btn;
	private UIButtonScale	btnscale;

	private UICard.UIItemInfo mileageInfo;

	private GameObject		objPrice;
	private UISprite		imgPriceBack;

	private GameObject		objFirstBuyEvent;
	private GameObject		objBuyLimit;

	/// <summary>
	/// Positive while a countdown is running; CheckBuyable sets it to 0 or the item's EndTime, and
	/// SetEndTime sets -1 on expiry.
	/// </summary>
	private double			m_endTime = 0;

	public UIShop_Model Model
	{
		get { return UIShop_Manager.instance.Model; }
	}
	
	public UIShop_Manager Manager
	{
		get { return UIShop_Manager.instance; }
	}

	public UserDataManager.Shop shopServerData {get;set;}

	private void Update ()
	{
		if(m_endTime > 0)
		{
			SetEndTime();
		}
	}

	void Init ()
	{
		// objPrice doubles as the init flag, so lookups run once per card; later calls only
		// refresh data.
		if(objPrice == null)
		{
			objPrice = JalroRio.UITool.FindGameObject(transform, "Price");
			objFirstBuyEvent = JalroRio.UITool.FindGameObject(transform, "FirstBuyEvent");
			objBuyLimit = JalroRio.UITool.FindGameObject(transform, "BuyLimit");

			bgSprite = JalroRio.UITool.FindComponent<UISprite>(transform, "bg");
			iconSprite = JalroRio.UITool.FindComponent<UISprite>(transform, "icon");
			nameLabel = JalroRio.UITool.FindComponent<UILabel>(transform, "name");
			descLabel = JalroRio.UITool.FindComponent<UILabel>(transform, "desc");

			imgPriceBack = JalroRio.UITool.FindComponent<UISprite>(objPrice, "Background");
			lblOtherPrice = JalroRio.UITool.FindComponent<UILabel>(objPrice, "lblOther");

			priceInfo = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(objPrice, "Price");
			priceInfo.SetDefault();
			mileageInfo = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(transform, "mileage");
			// The mileage widget is optional per prefab, so every later use checks it for null.
			if(mileageInfo != null)
			{
				mileageInfo.SetDefault();
			}

			btn = JalroRio.UITool.FindComponent<UIButton>(gameObject);
			if(btn != null)
			{
				EventDelegate.Set(btn.onClick, new EventDelegate(OnClickButton));
			}

			btnscale = gameObject.GetComponent<UIButtonScale>();
			if(btnscale == null)
			{
				btnscale = gameObject.AddComponent<UIButtonScale>();
			}
			// A hover scale of Vector3.one means hovering does not resize the card.
			btnscale.hover = Vector3.one;
			btnscale.duration = 0.1f;
		}
	}

	public void OnUpdate (UserDataManager.Shop data)
	{
		Init ();
		
		shopServerData = data;

		// Fades the card in from alpha 0 to 1 over 0.25 seconds each time it is updated.
		TweenAlpha anim = TweenAlpha.Begin(gameObject, 0.25f, 1, 0);
		anim.from = 0;
		anim.to = 1;
		anim.duration = 0.25f;
		anim.PlayForward();

		// With no data or no ShopData a placeholder icon and text are shown, and Refresh then
		// treats the item as not buyable.
		if(shopServerData == null || shopServerData.ShopData == null)
		{
			iconSprite.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas("shop_icon");
			iconSprite.spriteName = "Shop_costume_none";
			nameLabel.text = "[T] 알 수 없는 상품";
			descLabel.text = "[T] 상품 정보가 없습니다.";
		}
		else
		{
			if (bgSprite != null)
			{
				string spriteName = string.Empty;
				// Ruby and wing categories get their own backgrounds; every other category uses
				// the generic item frame.
				switch ((Global.DEF_SHOP_CATEGORY)shopServerData.ShopData.category)
				{
				case Global.DEF_SHOP_CATEGORY.RUBY:
					spriteName = "Frame_Shop_RubyBack";
					break;
				case Global.DEF_SHOP_CATEGORY.WING:
					spriteName = "Frame_Shop_WingBack";
					break;
				default:
					spriteName = "Frame_Shop_ItemBack";
					break;
				}

				bgSprite.spriteName = spriteName;
			}

			iconSprite.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(shopServerData.ShopData.atlas);
			iconSprite.spriteName = shopServerData.ShopData.sprite_name;

			nameLabel.text = shopServerData.ShopData.name;
			descLabel.text = shopServerData.ShopData.desc;
		}

		Refresh ();
	}
	
	void Refresh ()
	{
		SetPrice();
		SetFirstBuy();
		SetBuyLimit();

		// Mileage is shown only when it is positive, e.g. Mileage 0 hides the widget.
		if (mileageInfo != null)
		{
			if(shopServerData != null && shopServerData.Mileage > 0)
			{
				mileageInfo.SetActive(true);
				mileageInfo.SetData(Global.EDEF_ITEM_TYPE.MILEAGE, 0, shopServerData.Mileage);
			}
			else
			{
				mileageInfo.SetActive(false);
			}
		}

		if (CheckBuyable())
		{
			iconSprite.GrayScale(false);
			if(btn != null)		btn.enabled = true;
			if(btnscale != null)		btnscale.enabled = true;
		}
		else
		{
			string buyFailString = BuyTryFailMessage();
			iconSprite.GrayScale(true);
			// An unbuyable item keeps its button enabled only when BuyTryFailMessage returns text,
			// so a click can show that reason; otherwise the card ignores clicks.
			if(btn != null)		btn.enabled = string.IsNullOrEmpty(buyFailString) ? false : true;
			if(btnscale != null)		btnscale.enabled = false;
		}
	}

	void OnClickButton ()
	{
		if (CheckBuyable())
		{
			Manager.AddEvent(new UIShop_Manager.EventData(UIShop_Manager.EVENT_TYPE.ShowBuyPopup, new object[]{ shopServerData }));
		}
		else
		{
			UISystemMessage.ShowText(BuyTryFailMessage());
		}
	}

	private bool CheckBuyable()
	{
		// Cleared first so a countdown from earlier data does not keep Update polling; only the
		// time-gated branches below set it again.
		m_endTime = 0;

		// Missing data or Sale false means not buyable, regardless of category or sale type.
		if (shopServerData == null || shopServerData.ShopData == null || shopServerData.Sale == false)
		{
			return false;
		}

		bool retBool = true;
		
		// Listed categories add no rule; for BUILDER items of item type BUILDER the purchase is
		// blocked once the user has more than one builder, e.g. Builder 2 gives false.
		switch((Global.DEF_SHOP_CATEGORY)shopServerData.ShopData.category)
		{
		case Global.DEF_SHOP_CATEGORY.EVENT:
		case Global.DEF_SHOP_CATEGORY.BOOST:
		case Global.DEF_SHOP_CATEGORY.TICKET:
		case Global.DEF_SHOP_CATEGORY.COSTUME:
		case Global.DEF_SHOP_CATEGORY.WING:
		case Global.DEF_SHOP_CATEGORY.RUBY:
		case Global.DEF_SHOP_CATEGORY.CHALLENGE:
			break;

		case Global.DEF_SHOP_CATEGORY.BUILDER:
			if(shopServerData.ShopData.item_type == Global.EDEF_ITEM_TYPE.BUILDER)
			{
				if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Builder > 1)
				{
					retBool = false;
				}
			}
			break;
		}

		switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
		{
		case Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE:
			// Flat-rate items are buyable only when EndTime is at or before server time, so a
			// future EndTime acts as a waiting period whose end is tracked in m_endTime.
			retBool &= (shopServerData.EndTime <= TimeManager.Instance.ServerTime);
			m_endTime = shopServerData.EndTime;
			break;
		case Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT:
		case Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT_RESET:
			// Buy limits compare purchases with etc_num_2, e.g. limit 3 and BuyCNT 3 makes the
			// item unbuyable.
			retBool &= (shopServerData.BuyCNT < shopServerData.ShopData.etc_num_2);
			break;
		}
		
		// Ad-paid items follow the same time gate as flat-rate ones, whatever their sale type.
		if(shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
		{
			retBool &= (shopServerData.EndTime <= TimeManager.Instance.ServerTime);
			m_endTime = shopServerData.EndTime;
		}

		return retBool;
	}

	private void SetPrice()
	{
		if(shopServerData == null)
		{
			if(objPrice != null)		objPrice.SetActive(false);
			lblOtherPrice.enabled = false;
			
			return;
		}

		if(CheckBuyable())
		{
			if(objPrice != null)		objPrice.SetActive(true);
			if(imgPriceBack != null)	imgPriceBack.GrayScale(false);

			// Ad and real-money prices are text in lblOtherPrice, the real-money one taken from
			// the billing manager by IDX; other cash types show the amount through priceInfo.
			if(shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
			{
				if(objPrice != null)		objPrice.SetActive(true);
				priceInfo.SetActive(false);
				
				lblOtherPrice.enabled = true;
				lblOtherPrice.text = GlobalFunction.GetString(181023);
			}
			else if (shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.MONEY)
			{
				if (objPrice != null)	objPrice.SetActive(true);
				priceInfo.SetActive(false);

				lblOtherPrice.enabled = true;
				lblOtherPrice.text = JalroRio.SingletonBase<Billing.BillingManager>.Instance.GetPriceString(shopServerData.IDX);
			}
			else
			{
				priceInfo.SetActive(true);
				priceInfo.SetData_Price(shopServerData.Cash_Type, shopServerData.Price, true);

				lblOtherPrice.enabled = false;
			}
		}
		else
		{
			ViewOtherPriceLabel();
		}
	}

	/// <summary>
	/// 최초 구매 보너스 세팅
	/// </summary>
	private void SetFirstBuy()
	{
		if(shopServerData == null || shopServerData.ShopData == null)
		{
			objFirstBuyEvent.SetActive(false);
			return;
		}

		switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
		{
		case Global.EDEF_SHOP_SALE_TYPE.FIRST_BUY_BONUS:
			// The first-buy badge appears only for FIRST_BUY_BONUS items not yet bought, i.e.
			// BuyCNT 0.
			if(shopServerData.BuyCNT == 0)
			{
				objFirstBuyEvent.SetActive(true);

				UILabel lblFirstBuyEvent = JalroRio.UITool.FindComponent<UILabel>(objFirstBuyEvent, "lblMessage");
			}
			else
			{
				objFirstBuyEvent.SetActive(false);
			}
			break;
		default:
			objFirstBuyEvent.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// 구매 제한 정보 세팅
	/// </summary>
	private void SetBuyLimit()
	{
		if(shopServerData == null || shopServerData.ShopData == null)
		{
			objBuyLimit.SetActive(false);
			return;
		}

		switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
		{
		case Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT:
		case Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT_RESET:
			objBuyLimit.SetActive(true);
			UILabel lblLimitInfo = JalroRio.UITool.FindComponent<UILabel>(objBuyLimit, "lblMessage");
			// Formats the localized string with the purchase count and the limit, e.g. 1 and 3.
			lblLimitInfo.text = string.Format(GlobalFunction.GetString(10040110), shopServerData.BuyCNT, shopServerData.ShopData.etc_num_2);
			break;
		default:
			objBuyLimit.SetActive(false);
			break;
		}
	}

	private void ViewOtherPriceLabel()
	{
		bool retBool = false;
		if(shopServerData != null)
		{
			if(shopServerData.ShopData != null)
			{
				switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
				{
				case Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE:
					// A flat-rate or ad item still waiting on EndTime keeps an undimmed price area
					// and gets its countdown text from SetEndTime; the ad check runs last and so
					// decides for ad items.
					retBool = (shopServerData.EndTime > TimeManager.Instance.ServerTime);
					SetEndTime();
					break;
				}
			}
			
			if(shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
			{
				retBool = (shopServerData.EndTime > TimeManager.Instance.ServerTime);
				SetEndTime();
			}
		}

		if (retBool)
		{
			if(objPrice != null)		objPrice.SetActive(true);
			if(imgPriceBack != null)	imgPriceBack.GrayScale(false);

			priceInfo.gameObject.SetActive(false);
		}
		else
		{
			if(objPrice != null)		objPrice.SetActive(true);
			if(imgPriceBack != null)	imgPriceBack.GrayScale(true);

			priceInfo.gameObject.SetActive(false);

			lblOtherPrice.enabled = true;
			lblOtherPrice.text = GlobalFunction.GetString(181020);
		}
	}

	/// <summary>
	/// 남은 마감시간 설정
	/// </summary>
	private void SetEndTime()
	{
		// Called each frame from Update; while time remains it rewrites the countdown, and once
		// server time reaches m_endTime it marks the timer finished with -1 and refreshes the card
		// so buyability is recomputed.
		if (m_endTime > 0)
		{
			if (m_endTime > TimeManager.Instance.ServerTime)
			{
				SetOtherPriceLabel(m_endTime);
			}
			else
			{
				m_endTime = -1;

				Refresh();
			}
		}
	}
	
	private void SetOtherPriceLabel(double endTime)
	{
		string text = string.Empty;

		if(shopServerData != null)
		{
			if(shopServerData.ShopData != null)
			{
				switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
				{
				case Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE:
					// Remaining time is truncated to an int, e.g. end 1000.7 and server time 900
					// gives 100.
					double remainTime = endTime - TimeManager.Instance.ServerTime;

					text = JalroRio.UITool.ConvertTimeText((int)(remainTime), false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_ONE);
					break;
				}
			}

			// For ad items this overrides any flat-rate text with the other time format.
			if(shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
			{
				double remainTime = endTime - TimeManager.Instance.ServerTime;
				text = JalroRio.UITool.ConvertTimeText((int)(remainTime), false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_TWIN);
			}
		}

		lblOtherPrice.enabled = true;
		lblOtherPrice.text = text;
	}
	
	private string BuyTryFailMessage()
	{
		string result = string.Empty;

		if(shopServerData != null)
		{
			if(shopServerData.ShopData != null)
			{
				switch((Global.EDEF_SHOP_SALE_TYPE)shopServerData.ShopData.sale_type)
				{
				case Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE:
					result = GlobalFunction.GetString(120160);
					break;
				}
			}

			// Ad items take precedence over the flat-rate message; any other case returns an empty
			// string.
			if(shopServerData.Cash_Type == Global.EDEF_CASH_TYPE.AD)
			{
				result = GlobalFunction.GetString(181026);
			}
		}

		return result;
	}
}

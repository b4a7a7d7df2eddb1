/*
 * Shows one item card: a frame by rarity, an icon, a name, a description, a count label and a
 * price label. The setters run Init and usually store the item type and index through
 * SetCurrentItemData, which resolves the rarity, sprite, atlas and display name. UpdateData then
 * redraws all widgets from those cached fields. While enabled, the card subscribes SetPrice to the
 * user resource manager's update event, so a checked price is recolored whenever resources change.
 */
using JalroRio;
using UICard;
using UnityEngine;

namespace UICard
{
	public class UIItemInfo : UICardInfo
	{
		public UICardInfo.INFOTYPE CountViewType = UICardInfo.INFOTYPE.PLUS;

		public UILabel m_lblCount;

		public UILabel m_lblPrice;

		public bool icon_big;

		public Global.EDEF_ITEM_TYPE defaultItemType;

		public int defaultItemIndex;

		public ItemData m_CurrentItemData = new ItemData();

		private Global.DEF_UNIT_RARITY_TYPE m_currentRarity;

		private string m_currentAtlasName;

		private string m_currentSpriteName;

		private string m_currentItemName;

		private int m_price;

		private bool m_checkPrice;

		/// <summary>
		/// Cached so that OnDisable removes the same delegate instance that OnEnable added.
		/// </summary>
		private EventDelegate delUpdateResource;

		private void OnEnable()
		{
			if (this.delUpdateResource == null)
			{
				this.delUpdateResource = new EventDelegate(new EventDelegate.Callback(this.SetPrice));
			}
			if (UIUserResouce_Manager.instance != null)
			{
				EventDelegate.Add(UIUserResouce_Manager.instance.onUpdateResource, this.delUpdateResource);
			}
		}

		private void OnDisable()
		{
			if (this.delUpdateResource != null && UIUserResouce_Manager.instance != null)
			{
				EventDelegate.Remove(UIUserResouce_Manager.instance.onUpdateResource, this.delUpdateResource);
			}
		}

		protected override void Init()
		{
			if (!this.IsInit)
			{
				base.Init();
				Transform transform = base.transform;
				if (this.m_lblCount == null)
				{
					// Each label is looked up at the root and then under a same-named container,
					// so either prefab layout works.
					this.m_lblCount = UITool.FindComponent<UILabel>(transform.FindChild("lblCount"));
				}
				if (this.m_lblCount == null)
				{
					this.m_lblCount = UITool.FindComponent<UILabel>(transform.FindChild("Count/lblCount"));
				}
				if (this.m_lblPrice == null)
				{
					this.m_lblPrice = UITool.FindComponent<UILabel>(transform.FindChild("lblPrice"));
				}
				if (this.m_lblPrice == null)
				{
					this.m_lblPrice = UITool.FindComponent<UILabel>(transform.FindChild("Price/lblPrice"));
				}
				this.SetDefault();
			}
		}

		protected override void UpdateData()
		{
			this.Init();
			// The frame sprite comes from the cached rarity even for currency items, which
			// SetCurrentItemData maps to NORMAL.
			string minionRaritySprite = GlobalFunction.GetMinionRaritySprite(this.m_currentRarity);
			this.SetFrame(minionRaritySprite);
			this.SetIcon(this.m_currentAtlasName, this.m_currentSpriteName);
			this.SetName(this.m_currentItemName);
			this.SetExplain(GlobalFunction.GetItemDescription(this.m_CurrentItemData.ItemType, this.m_CurrentItemData.ItemIdx));
			this.SetCount();
			this.SetPrice();
		}

		/// <summary>
		/// Returns to the inspector's default item with count and price zeroed; m_checkPrice keeps
		/// its last value.
		/// </summary>
		public override void ResetData()
		{
			this.SetCurrentItemData(this.defaultItemType, this.defaultItemIndex);
			this.m_CurrentItemData.SetData_Count(0);
			this.m_price = 0;
		}

		public void SetData(ItemData item_data)
		{
			this.Init();
			this.ResetData();
			this.SetCurrentItemData(item_data.ItemType, item_data.ItemIdx);
			this.m_CurrentItemData.SetData_Count(item_data.ItemCount);
			this.UpdateData();
		}

		public void SetData(Global.EDEF_ITEM_TYPE item_type, int item_idx, int item_cnt)
		{
			this.Init();
			this.ResetData();
			this.SetCurrentItemData(item_type, item_idx);
			this.m_CurrentItemData.SetData_Count(item_cnt);
			this.UpdateData();
		}

		/// <summary>
		/// Overrides the icon and name directly without touching m_CurrentItemData, so the
		/// description and count still come from the previous item.
		/// </summary>
		public void SetData(string spriteName, string atlasName, string itemName)
		{
			this.Init();
			this.m_currentSpriteName = spriteName;
			this.m_currentAtlasName = atlasName;
			this.m_currentItemName = itemName;
			this.UpdateData();
		}

		public void SetData_ItemInfo(Global.EDEF_ITEM_TYPE item_type, int item_idx)
		{
			this.Init();
			this.SetCurrentItemData(item_type, item_idx);
			this.UpdateData();
		}

		public void SetData_Price(Global.EDEF_ITEM_TYPE item_type, int price, bool checkPrice = false)
		{
			this.Init();
			// Converts to the cash type only to decide whether affordability is checked; the item
			// type is what gets stored and displayed.
			Global.EDEF_CASH_TYPE cashType = GlobalFunction.ConvertCashType_ToItemType(item_type);
			this.SetCurrentItemData(item_type, 0);
			this.m_price = price;
			// Affordability is never checked for the MONEY cash type, even when checkPrice is
			// true.
			this.m_checkPrice = ((cashType != Global.EDEF_CASH_TYPE.MONEY) ? checkPrice : false);
			this.UpdateData();
		}

		public void SetData_Price(Global.EDEF_CASH_TYPE cashType, int price, bool checkPrice = false)
		{
			this.Init();
			Global.EDEF_ITEM_TYPE item_type = GlobalFunction.ConvertItemType_ToCashType(cashType);
			this.SetCurrentItemData(item_type, 0);
			this.m_price = price;
			this.m_checkPrice = ((cashType != Global.EDEF_CASH_TYPE.MONEY) ? checkPrice : false);
			this.UpdateData();
		}

		public void SetData_Wing(int price)
		{
			this.Init();
			this.SetCurrentItemData(Global.EDEF_ITEM_TYPE.WING, 0);
			this.m_price = price;
			this.m_checkPrice = true;
			this.UpdateData();
		}

		public void SetData_Count(int item_cnt)
		{
			this.Init();
			this.m_CurrentItemData.SetData_Count(item_cnt);
			this.UpdateData();
		}

		private void SetCurrentItemData(Global.EDEF_ITEM_TYPE item_type, int item_idx)
		{
			this.m_CurrentItemData.SetData_ItemInfo(item_type, item_idx);
			Global.EDEF_ITEM_TYPE itemType = this.m_CurrentItemData.ItemType;
			switch (itemType)
			{
			case Global.EDEF_ITEM_TYPE.AVATAR:
			case Global.EDEF_ITEM_TYPE.MINION:
			{
				// Looks up the unit table by index. If no row exists, the rarity from the previous
				// item is kept.
				TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(item_idx);
				if (data != null)
				{
					this.m_currentRarity = (Global.DEF_UNIT_RARITY_TYPE)data.rarity;
				}
				break;
			}
			case Global.EDEF_ITEM_TYPE.MINION_NORMAL:
				this.m_currentRarity = Global.DEF_UNIT_RARITY_TYPE.NORMAL;
				break;
			case Global.EDEF_ITEM_TYPE.MINION_RARE:
				this.m_currentRarity = Global.DEF_UNIT_RARITY_TYPE.RARE;
				break;
			case Global.EDEF_ITEM_TYPE.MINION_HERO:
				this.m_currentRarity = Global.DEF_UNIT_RARITY_TYPE.HERO;
				break;
			case Global.EDEF_ITEM_TYPE.MINION_LEGEND:
				this.m_currentRarity = Global.DEF_UNIT_RARITY_TYPE.LEGEND;
				break;
			// Any other item type, including currencies, uses the NORMAL frame.
			default:
				this.m_currentRarity = Global.DEF_UNIT_RARITY_TYPE.NORMAL;
				break;
			}
			// Cleared before the call because GetItemSpriteName receives the atlas name by ref and
			// may fill it.
			this.m_currentAtlasName = string.Empty;
			this.m_currentSpriteName = GlobalFunction.GetItemSpriteName(this.m_CurrentItemData.ItemType, this.m_CurrentItemData.ItemIdx, ref this.m_currentAtlasName, this.icon_big);
			this.m_currentItemName = GlobalFunction.GetItemString(this.m_CurrentItemData.ItemType, this.m_CurrentItemData.ItemIdx);
		}

		private void SetCount()
		{
			if (this.m_lblCount != null)
			{
				switch (this.CountViewType)
				{
				case UICardInfo.INFOTYPE.NORMAL:
					// The "#,0" format groups thousands, so 12345 becomes "12,345".
					this.m_lblCount.text = this.m_CurrentItemData.ItemCount.ToString("#,0");
					break;
				case UICardInfo.INFOTYPE.PLUS:
					if (this.m_CurrentItemData.ItemCount > 0)
					{
						// Positive counts go through a localized format string; zero or negative
						// counts print the bare number.
						this.m_lblCount.text = string.Format(GlobalFunction.GetString(10000040), this.m_CurrentItemData.ItemCount.ToString("#,0"));
					}
					else
					{
						this.m_lblCount.text = this.m_CurrentItemData.ItemCount.ToString("#,0");
					}
					break;
				case UICardInfo.INFOTYPE.MULTIPLY:
					if (this.m_CurrentItemData.ItemCount > 0)
					{
						// For example, a count of 1500 shows as "x1,500".
						this.m_lblCount.text = string.Format("x{0}", this.m_CurrentItemData.ItemCount.ToString("#,0"));
					}
					else
					{
						this.m_lblCount.text = this.m_CurrentItemData.ItemCount.ToString("#,0");
					}
					break;
				case UICardInfo.INFOTYPE.HIDE:
					this.m_lblCount.text = string.Empty;
					break;
				}
			}
		}

		private void SetPrice()
		{
			if (this.m_lblPrice != null)
			{
				// A negative price shows a localized text in place of a number.
				if (this.m_price < 0)
				{
					this.m_lblPrice.text = GlobalFunction.GetString(181022);
				}
				else
				{
					bool flag = true;
					if (this.m_checkPrice)
					{
						// The user's resource of this item type is compared with the price only
						// when m_checkPrice is set; otherwise the price always shows in the
						// default color.
						flag = GlobalBase<UserDataManager>.Instance.CheckUserResource(this.m_CurrentItemData.ItemType, this.m_price);
					}
					if (flag)
					{
						this.m_lblPrice.text = string.Format("{0}", this.m_price.ToString("#,0"));
					}
					else
					{
						// NGUI color tags render the price red when the user cannot afford it, for
						// example "[FF0000]1,200[-]".
						this.m_lblPrice.text = string.Format("[FF0000]{0}[-]", this.m_price.ToString("#,0"));
					}
				}
			}
		}

		public void OnRelease()
		{
			base.OnRelease();
			this.m_lblCount = null;
			this.m_lblPrice = null;
		}
	}
}

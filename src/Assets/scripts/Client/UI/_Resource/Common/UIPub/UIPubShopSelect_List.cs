/*
 * Lays out the pub shop slots in an NGUI grid. UIPubShopSelect_List clones an inactive template
 * slot as needed, keeps the clones in ListSlot and gives each PubShopSelect_Data entry to the slot
 * with the same index, wiring every slot's callbacks back to the owning UIPubShopSelect. A slot
 * shows one of three states: locked for a null entry, an empty minion card for item type NONE, or
 * an item with either a price button or the BuyYes marker. Clicking a priced slot checks rubies,
 * opens a confirmation popup, checks rubies again on confirm, and then reports its index through
 * onDelBuy.
 */
using UnityEngine;
using System.Collections.Generic;
using PubShop;
using Smooth.Slinq;
using JalroRio;

namespace PubShop
{
	public class UIPubShopSelect_List : JalroRio.UIObjectBase {
		private UIGrid							m_grid;
		private GameObject						m_objOriginalSlot;
		private UIPubShopSelect					m_manager;

		private List<PubShopSelect_Data>		m_listData;
		private List<UIPubShopSelect_Slot>		m_listSlot;
		/// <summary>
		/// Created on first access with room for fMaxSlotCount slots, so callers never see null.
		/// </summary>
		private List<UIPubShopSelect_Slot>		ListSlot { get { if (null == m_listSlot) m_listSlot = new List<UIPubShopSelect_Slot>(PubShopSelect_Data.fMaxSlotCount); return m_listSlot; } }

		public void Init(UIPubShopSelect manager) {
			this.m_manager							= manager;
			// The grid lookup and template setup run only on the first Init; later calls only
			// replace m_manager.
			if (null == m_grid) {
				m_grid = UITool.FindComponent<UIGrid>(transform.FindChild("Grid"));
				m_objOriginalSlot = transform.FindChild("Grid/Slot").gameObject;
				// The template stays inactive and is never added to ListSlot; only clones are
				// shown.
				m_objOriginalSlot.SetActive(false);
				UIPubShopSelect_Slot slot			= m_objOriginalSlot.GetComponent<UIPubShopSelect_Slot>();
				slot.onDelBuy						= this.m_manager.OnClickItemBuy;
				slot.onGetPrice						= this.m_manager.BuyRuby;
			}
		}

		/// <summary>
		/// Redraws from the stored m_listData. UIPubShopSelect.OnRequestItemBuy relies on this
		/// after it changes an entry in place.
		/// </summary>
		public override void Refresh() {
			base.Refresh();
			SetData();
		}

		public void SetData(List<PubShopSelect_Data> listData) {
			this.m_listData							= listData;
			SetData();
		}

		/// <summary>
		/// Used after a paid refresh: SetData first turns each effect off, then ResetEffect(true)
		/// restarts it on every slot holding data.
		/// </summary>
		public void Refresh(List<PubShopSelect_Data> listData) {
			SetData(listData);
			for (int i = 0; i < this.m_listData.Count; ++i) {
				var slot						= GetSlot(i);
				slot.ResetEffect(true);
			}
		}

		/// <summary>
		/// Requires m_listData set through SetData(list) first. Slot i receives entry i and is
		/// activated; null entries are passed on and drawn as locked.
		/// </summary>
		private void SetData() {
			for (int i = 0; i < this.m_listData.Count; ++i) {
				var slot						= GetSlot(i);
				slot.SetData(this.m_listData[i], i);
				slot.gameObject.SetActive(true);
				slot.ResetEffect(false);
			}

			// The grid is enabled and repositioned after all slots are active, so the layout
			// includes new clones.
			m_grid.enabled					= true;
			m_grid.Reposition();
		}

		private void Clean() {
			for (int i = 0; i < this.ListSlot.Count; ++i) {
				this.ListSlot[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Adds one clone at a time until index is in range, so asking for index 3 with two slots
		/// creates slots 2 and 3. Each clone gets the manager callbacks assigned directly.
		/// </summary>
		private UIPubShopSelect_Slot GetSlot(int index) {
			for (;;) {
				if (index < this.ListSlot.Count) break;
				GameObject	newChild			= NGUITools.AddChild(this.m_grid.gameObject, this.m_objOriginalSlot);
				UIPubShopSelect_Slot slot		= newChild.GetComponent<UIPubShopSelect_Slot>();
				slot.onDelBuy					= this.m_manager.OnClickItemBuy;
				slot.onGetPrice					= this.m_manager.BuyRuby;
				this.ListSlot.Add(slot);
			}
			return this.ListSlot[index];
		}
	}

	/// <summary>
	/// 상품 슬롯
	/// </summary>
	public class UIPubShopSelect_Slot : MonoBehaviour {
		/// <summary>
		/// Entry currently shown; null marks a locked slot, which ResetEffect and OnClickBuy check.
		/// </summary>
		private PubShopSelect_Data				m_data;
		/// <summary>
		/// Sent through onDelBuy as the slot number of the buy request.
		/// </summary>
		private int								m_dataIndex;
		private UIMinionSlot					m_minionSlot;
		private UIItemCardSlot					m_itemCardSlot;
		private UIButton						m_btnSlot;

		private UILabel							nameLabel;
		private GameObject						m_goBuyYes;
		private GameObject						m_goBuyNo;
		private UICard.UIItemInfo				m_buyNoItemInfo;
		private ResourceAttacher				m_effRefresh;
		private GameObject						m_goLock;
		private UILabel							m_lblNeedLevel;

		private TweenTargetWidget m_tweenTargetWidget;

		#region Inspecter
		/// <summary>
		/// Returns the single buy price held by UIPubShopSelect.
		/// </summary>
		public System.Func<int> onGetPrice;
		/// <summary>
		/// Receives the slot index once a purchase is confirmed.
		/// </summary>
		public System.Action<int> onDelBuy;
		#endregion

		#region Init
		private void Init() {
			// m_btnSlot serves as the initialized flag, so the lookups and the click binding
			// happen once per slot.
			if (null == m_btnSlot) {
				this.m_minionSlot					= base.GetComponent<UIMinionSlot>();
				this.m_minionSlot.Init();
				this.m_itemCardSlot					= base.GetComponent<UIItemCardSlot>();
				this.m_itemCardSlot.Init();

				this.m_btnSlot						= base.gameObject.GetComponent<UIButton>();
				EventDelegate.Set(this.m_btnSlot.onClick, new EventDelegate(OnClickBuy));

				#region Transform Find
				Transform	trTemp					= this.transform;
				this.nameLabel						= JalroRio.UITool.FindComponent<UILabel>(trTemp, "NameLabel");

				this.m_goBuyYes						= JalroRio.UITool.FindGameObject(trTemp, "BuyYes");
				this.m_goBuyNo						= JalroRio.UITool.FindGameObject(trTemp, "BuyNo");
				this.m_buyNoItemInfo				= this.m_goBuyNo.GetComponentInChildren<UICard.UIItemInfo>();
				this.m_buyNoItemInfo.SetDefault();

				this.m_effRefresh					= JalroRio.UITool.FindComponent<ResourceAttacher>(trTemp, "Effect");
				// The effect starts inactive; ResetEffect decides when it plays.
				this.m_effRefresh.targetActivate	= false;

				this.m_goLock						= JalroRio.UITool.FindGameObject(trTemp, "Lock");
				this.m_lblNeedLevel					= JalroRio.UITool.FindComponent<UILabel>(this.m_goLock, "Set/lbNeedLevel");

				this.m_tweenTargetWidget = GetComponent<TweenTargetWidget>();
				#endregion
			}
		}
		#endregion

		#region Set
		public void SetData(PubShopSelect_Data pubShop, int index) {
			Init();
			// The button is disabled first and enabled again only for a priced item, so locked,
			// NONE and bought slots cannot be clicked.
			JalroRio.UITool.SetButtonEnable(m_btnSlot, false, true);

			this.m_data					= pubShop;
			this.m_dataIndex			= index;

			if (null == pubShop) {
				int unlockBuildingLevelCnt = 0;
				int buildingIdx = 1008;
				TableBuilding.Data tableBuildingData = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(buildingIdx);
				TableBuildingLevel.Data[] tableBuildingLevelDatas = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>().GetData(buildingIdx);
				for(int i = 0; i < tableBuildingLevelDatas.Length; ++i) {
					// Takes the first level row of building 1008 whose resource_keep equals index
					// + 1; for index 4 it looks for 5. If no row matches, the label shows level 0.
					if (tableBuildingLevelDatas[i].resource_keep == index + 1) {
						unlockBuildingLevelCnt = tableBuildingLevelDatas[i].bldg_level;
						break;
					}
				}

				m_lblNeedLevel.text = string.Format(GlobalFunction.GetString(10060025), tableBuildingData.name, unlockBuildingLevelCnt);
				m_tweenTargetWidget.SetState(TweenTargetWidget.State.Disabled, false);

				this.nameLabel.text			= string.Empty;
				this.m_minionSlot.SetActive(false);
				this.m_itemCardSlot.SetActive(false);
				this.m_goBuyYes.gameObject.SetActive(false);
				this.m_goBuyNo.gameObject.SetActive(false);
				this.m_goLock.gameObject.SetActive(true);
			} else {
				// Type NONE shows a default minion card with no name and no buy marker.
				if (pubShop.ItemType == Global.EDEF_ITEM_TYPE.NONE) 
				{
					this.m_minionSlot.SetActive(true);
					this.m_itemCardSlot.SetActive(false);
					this.m_goBuyYes.gameObject.SetActive(false);
					this.m_goBuyNo.gameObject.SetActive(false);
					this.nameLabel.text			= string.Empty;
					this.m_minionSlot.SetDefault();
				} 
				else 
				{
					if (pubShop.ItemType == Global.EDEF_ITEM_TYPE.MINION) 
					{
						this.m_minionSlot.SetActive(true);
						this.m_itemCardSlot.SetActive(false);
						this.m_minionSlot.SetDataAndCount(pubShop.Itemidx, pubShop.ItemCnt);
					} 
					else 
					{
						this.m_minionSlot.SetActive(false);
						this.m_itemCardSlot.SetActive(true);
						this.m_itemCardSlot.SetData(pubShop.ItemType, pubShop.Itemidx, pubShop.ItemCnt);
					}
					// 이름
					this.nameLabel.text			= GlobalFunction.GetItemString(pubShop.ItemType, pubShop.Itemidx);
					// 가격
					if (pubShop.IsBuy) 
					{
						// IsBuy true shows the price from onGetPrice and enables the button; IsBuy
						// false shows the BuyYes marker instead.
						this.m_buyNoItemInfo.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, this.onGetPrice.Invoke(), false);
						JalroRio.UITool.SetButtonEnable(m_btnSlot, true, true);
						this.m_goBuyYes.gameObject.SetActive(false);
						this.m_goBuyNo.gameObject.SetActive(true);
					} 
					else 
					{
						this.m_goBuyYes.gameObject.SetActive(true);
						this.m_goBuyNo.gameObject.SetActive(false);
					}
				}
				this.m_goLock.gameObject.SetActive(false);
			}
		}

		public void ResetEffect(bool activate) {
			// Locked slots never show the effect. With activate true, Reactive restarts the
			// effect; otherwise it is switched off.
			if (null == this.m_data) {
				this.m_effRefresh.SetActive(false);
			} else {
				if (activate)
					m_effRefresh.Reactive();
				else
					this.m_effRefresh.SetActive(activate);
			}
		}
		#endregion

		#region Click
		/// <summary>
		/// Locked and NONE slots return at once, and a slot with IsBuy false does nothing; only a
		/// priced slot goes on to the ruby check and the popup.
		/// </summary>
		private void OnClickBuy() {
			// 구매
			if (null == this.m_data || Global.EDEF_ITEM_TYPE.NONE == this.m_data.ItemType) return;
			if (this.m_data.IsBuy) {
				// 자원 부족 확인 
				if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, onGetPrice.Invoke(), UIBackgroundControl.EBackground_Type.COMMON) == false)
					return;

				string itemName = GlobalFunction.GetItemString(m_data.ItemType, m_data.Itemidx);

				string resourceName = string.Empty;
				string resourceSpriteName = GlobalFunction.GetItemSpriteName(m_data.ItemType, m_data.Itemidx, ref resourceName, false);

				// The confirmation popup shows the item and price; its confirm callback is
				// PopupDelegate, not the purchase itself.
				string buyTitle = GlobalFunction.GetString(10130030);
				string buyMsg = string.Format(GlobalFunction.GetString(10130031), itemName);

				// 구매는 팝업 닫기 + Request 결과 처리 -> EventDelegate로 연결
				PopupManager.instance.AddUseResourcePopup(buyTitle, buyMsg, m_data.ItemType, m_data.Itemidx, m_data.ItemCnt, Global.EDEF_CASH_TYPE.RUBY, onGetPrice.Invoke(),
					new EventDelegate(PopupDelegate), null, true, UIBackgroundControl.EBackground_Type.SHOP);
			}
		}

		private void PopupDelegate()
		{
			// Closes the popup first, then checks rubies again, because the balance at
			// confirmation time decides whether the buy request is sent.
			PopupManager.instance.Close(false);
			// 자원 부족 확인 
			if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, onGetPrice.Invoke(), UIBackgroundControl.EBackground_Type.COMMON) == false)
				return;

			if (null != onDelBuy) onDelBuy(m_dataIndex);
		}
		#endregion
	}
}

/*
 * Popup content that shows a message and one item, and lets the player top up cash through a web
 * page. SetData fills the labels and icon from one of three argument shapes. Init runs once, on
 * the first SetData, to bind the charge button and show the current balance. Charging opens a
 * WebView; when it is dismissed, a fresh balance is requested and Refresh redraws the label once
 * the reply arrives.
 */
using System;
using UnityEngine;
using JalroRio;
using Billing;

namespace UIPopup
{
	public class ContentPayletter : IContent
	{
		private Transform m_trTarget;

		private Boolean m_init;

		private UILabel m_lblMessage;

		private UILabel m_lblShopItemName;

		private UILabel m_lblShopItemDesc;

		private UISprite m_imgShopItem;

		private UIButton m_btnCharge;
		private UILabel m_lblRemain;

		public ContentPayletter()
		{
		}

		/// <summary>
		/// Returns null without a parent; otherwise it instantiates the prefab under that parent,
		/// resets its local transform and binds a new instance to it.
		/// </summary>
		public static IContent LoadPrefab(Transform parent)
		{
			if (parent == null) {
				return null;
			}

			GameObject parent2 = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Popup/ContentPayletter");
			parent2.transform.parent = parent;
			parent2.transform.localPosition = Vector3.zero;
			parent2.transform.localRotation = Quaternion.identity;
			parent2.transform.localScale = Vector3.one;

			IContent content = new ContentPayletter();
			content.SetTransform(parent2.transform);

			return content;
		}

		public void SetTransform(Transform trans)
		{
			this.m_trTarget = trans;
		}

		public EventDelegate.Parameter OkParameter()
		{
			return null;
		}

		/// <summary>
		/// Does nothing until SetTransform has given a target. args[0] is always the message. Five
		/// args are message, name, description, atlas and sprite. Four are message, item type, item
		/// id and count. Any other length reads args[1] as a shop table id.
		/// </summary>
		public void SetData(params object[] args)
		{
			if (m_trTarget == null) {
				return;
			}

			Init();

			m_lblMessage.text = args[0] as string;

			string name = string.Empty;
			string desc = string.Empty;

			string atlas = string.Empty;
			string spriteName = string.Empty;
			
			if (args.Length == 5) {
				name = args[1] as string;
				desc = args[2] as string;

				atlas = args[3] as string;
				spriteName = args[4] as string;

				m_imgShopItem.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(atlas);
				m_imgShopItem.spriteName = spriteName;
			}
			else if (args.Length == 4) {
				Global.EDEF_ITEM_TYPE type = (Global.EDEF_ITEM_TYPE)args[1];
				int value = (int)args[2];
				int value2 = (int)args[3];

				name = GlobalFunction.GetItemString(type, value);
				// The plain sprite is hidden and a minion or item card slot component is added to
				// its object to draw the item instead; the description stays empty in this case.
				m_imgShopItem.enabled = false;
				if (type == Global.EDEF_ITEM_TYPE.MINION) {
					UIMinionSlot slot = m_imgShopItem.gameObject.AddComponent<UIMinionSlot>();
					slot.m_viewCount = UICard.UIMinionInfo.EVIEW_COUNT_TYPE.NORMAL;
					slot.m_viewLevel = false;
					slot.SetDataAndCount(value, value2);
				} else {
					UIItemCardSlot slot = m_imgShopItem.gameObject.AddComponent<UIItemCardSlot>();
					slot.CountViewType = UICard.UICardInfo.INFOTYPE.NORMAL;
					slot.SetData(type, value, value2);
				}
			} else {
				int shopID = (int)args[1];
				
				TableShop.Data dataShop = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(shopID);

				name = dataShop.name;
				desc = dataShop.desc;

				atlas = dataShop.atlas;
				spriteName = dataShop.sprite_name;

				m_imgShopItem.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(atlas);
				m_imgShopItem.spriteName = spriteName;
			}

			m_lblShopItemName.text = name;
			m_lblShopItemDesc.text = desc;
		}

		private void Init()
		{
			if (m_init.Equals(false)) {
				m_init = true;
				m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
				m_lblShopItemName = UITool.FindComponent<UILabel>(m_trTarget, "lblShopItemName");
				m_lblShopItemDesc = UITool.FindComponent<UILabel>(m_trTarget, "lblShopItemDesc");
				m_imgShopItem = UITool.FindComponent<UISprite>(m_trTarget, "imgShopItem");
				m_btnCharge = UITool.FindComponent<UIButton>(m_trTarget, "btnCharge");

				EventDelegate.Add(m_btnCharge.onClick, OnClickCharge);

				m_lblRemain = UITool.FindComponent<UILabel>(m_btnCharge.transform, "lblRemain");

				Refresh();
			}
		}

		void OnClickCharge()
		{
			#region 개발 서버 // 운영 서버
			WebView wv = WebView.Load();
			// IsReviewServer picks which of two payment addresses is opened, and LoadURLPayletter
			// appends the user index to it as a query parameter.
			if (GameMain.Instance.IsReviewServer) {
				wv.LoadURLPayletter("https://testpay.payment.example/payment/payment", OnClickWebViewClose);
			} else {
				wv.LoadURLPayletter("https://pay.payment.example/payment/payment", OnClickWebViewClose);
			}
			#endregion
		}

		void OnClickWebViewClose(WebView wv)
		{
			PayletterBillingManager payletter = BillingManager.Instance.GetStoreManager<PayletterBillingManager>();
			// Asks for a fresh balance before closing the view; OnResponsePayLetterRemain then
			// redraws the label.
			payletter.RequestRemainCash(OnResponsePayLetterRemain);

			wv.Close();
		}

		void OnResponsePayLetterRemain()
		{
			Refresh();
		}

		public void Refresh()
		{
			PayletterBillingManager payletter = BillingManager.Instance.GetStoreManager<PayletterBillingManager>();
			// Without a payletter store manager, the label shows 0.
			if (payletter != null) {
				m_lblRemain.text = string.Format(GlobalFunction.GetString(181042), payletter.RemainCash);
			} else {
				m_lblRemain.text = string.Format(GlobalFunction.GetString(181042), 0);
			}
		}
	}
}

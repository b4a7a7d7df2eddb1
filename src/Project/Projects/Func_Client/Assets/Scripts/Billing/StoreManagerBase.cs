// Stand-in for the app stores' billing: no store is reached; every payment answers unpaid unless a test's own call set one (SetTestPurchase).
using System;
using UnityEngine;

namespace Billing
{
	public class StoreManagerBase : MonoBehaviour
	{
		// Set only by a test: the next payment goes through with this price instead of answering unpaid.
		static double? m_testPurchasePrice;

		public static void SetTestPurchase(double price)
		{
			m_testPurchasePrice = price;
		}

		public virtual void Init()
		{
		}

		public virtual void Release()
		{
		}

		public virtual string GetPriceString(int game_shop_idx)
		{
			return null;
		}

		public virtual string GetPriceCurrencyCode(string pid)
		{
			return string.Empty;
		}

		public virtual void IsSell(int game_shop_idx, Action<bool> delIsSell)
		{
			delIsSell(true);
		}

		public virtual string GetConvertPID(int game_shop_idx)
		{
			return game_shop_idx.ToString();
		}

		public virtual void RequestQueryInven()
		{
		}

		public virtual void Request_Payment(int game_shop_idx)
		{
			if (m_testPurchasePrice.HasValue)
			{
				double price = m_testPurchasePrice.Value;
				m_testPurchasePrice = null;
				BillingManager.Instance.RequestPurchase_IAP_ToGameServer(game_shop_idx, price, string.Empty, GetConvertPID(game_shop_idx));
				return;
			}
			BillingManager.Instance.OnResponsePurchaseFail("unpaid", "store stand-in: not paid");
		}

		public virtual void ConsumeProduct()
		{
		}
	}
}

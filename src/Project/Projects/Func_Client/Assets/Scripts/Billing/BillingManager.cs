/*
 * Routes in-game shop purchases either to a platform billing store or to the game server, and
 * reports every outcome through one callback. Init picks a StoreManagerBase child from the
 * client's store setting. RequestPurchase stores the caller's callback, then sends MONEY products
 * to the store's payment flow and every other cash type straight to a server buy endpoint.
 * RequestPurchase_IAP_ToGameServer asks the server to grant a paid product, and its response
 * consumes the store product. Results, server errors and local failures all pass through
 * OnDelegate_Request to the handler set by SetDelegate.
 */
using UnityEngine;
using System;
using JalroRio;
using LitJson;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
    public class BillingManager : SingletonBase<BillingManager>
    {
        public const bool DEBUG_MODE = false;

        /// <summary>
        /// Error code reported to the purchase callback when a product can't be resolved: there is
        /// no shop data, no store for a MONEY product, or no server endpoint matches the product.
        /// </summary>
        const int ERROR_INVALID_PRODUCT = 181006;

        /// <summary>
        /// The one active store, created by Init and cleared by Release; every store-dependent
        /// method checks it for null first.
        /// </summary>
        StoreManagerBase billingStore;

        /// <summary>
        /// Created lazily by SetDelegate; until then OnDelegate_Request drops every result.
        /// </summary>
        ReceiveHandler m_receiveHandler;

        /// <summary>
        /// Reuses a T component already on this object or any child, since GetComponentInChildren
        /// searches both. Otherwise it creates a child GameObject named by the type's full name,
        /// e.g. "OneStore.OneStoreManager", and adds T to it, so repeated calls return the same
        /// instance.
        /// </summary>
        public T GetStoreManager<T>() where T : StoreManagerBase
        {
            T manager = gameObject.GetComponentInChildren<T>();
            if (manager == null)
            {
                string name = typeof(T).ToString();
                GameObject child = new GameObject(name);
                child.transform.parent = transform;

                manager = child.AddComponent<T>();
            }
            return manager;
        }

        public void Init()
        {
            // Runs only while no store exists, so a second Init does nothing until Release clears
            // the field.
            if (billingStore == null)
            {
                // APPLE, and any store value not listed, creates no store. Prices then come from
                // shop data, IsSell reports false, and MONEY purchases fail with
                // ERROR_INVALID_PRODUCT.
                switch (GlobalBase<GameMain>.Instance.clientData.store)
                {
                    case AppInitializer.Store.GOOGLE:
                        billingStore = GetStoreManager<GoogleBillingManager>();
                        break;
                    case AppInitializer.Store.APPLE:
                        break;
                    case AppInitializer.Store.ONESTORE:
                        billingStore = GetStoreManager<OneStore.OneStoreManager>();
                        break;
                    case AppInitializer.Store.PAYLETTER:
                        billingStore = GetStoreManager<PayletterBillingManager>();
                        break;
                }

                if (billingStore != null)
                {
                    billingStore.Init();
                }
            }
        }

        public void Release()
        {
            if (billingStore != null)
            {
                billingStore.Release();
                Destroy(billingStore);
            }

            // Cleared even when nothing was set, so the next Init chooses a store afresh.
            billingStore = null;
        }

        System.Globalization.CultureInfo GetCulture()
        {
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        public string GetPriceString(int game_shop_idx)
        {
            string price = null;
            if (billingStore != null)
            {
                price = billingStore.GetPriceString(game_shop_idx);
            }

            // Falls back to the shop table price when there is no store or the store returns null
            // or empty. The price is formatted as currency in the device culture, e.g. a Price of
            // 1200 under en-US gives "$1,200.00".
            if (string.IsNullOrEmpty(price))
            {
                UserDataManager.Shop data = GlobalBase<UserDataManager>.Instance.GetShopData(game_shop_idx);
                price = data.Price.ToString("C", GetCulture());
            }

            return price;
        }

        /// <summary>
        /// Answers through the callback rather than a return value. With no store it calls back
        /// false at once; otherwise the timing is up to the store.
        /// </summary>
        public void IsSell(int game_shop_idx, Action<bool> delIsSell)
        {
            if (billingStore != null)
            {
                billingStore.IsSell(game_shop_idx, delIsSell);
            }
            else
            {
                delIsSell(false);
            }
        }

        /// <summary>
        /// Reads the store from GameMain itself, not from clientData as Init does, and sends the
        /// enum's number as the "market" field.
        /// </summary>
        int Market()
        {
            return (int)GlobalBase<GameMain>.Instance.store;
        }

        /// <summary>
        /// Store-specific product id for a shop index, or an empty string when there is no store.
        /// </summary>
        string GetPID(int game_shop_idx)
        {
            if (billingStore != null)
            {
                return billingStore.GetConvertPID(game_shop_idx);
            }

            return string.Empty;
        }

        /// <summary>
        /// 재구매 가능한 상품을 정리
        /// </summary>
        public void RequestQueryInven()
        {
            if (billingStore != null)
            {
                billingStore.RequestQueryInven();
            }
        }

        /// <summary>
        /// Creates the handler on first use and hands it the callback. RequestPurchase calls this
        /// before anything else, so each purchase's result, including an immediate error, reaches
        /// its own callback.
        /// </summary>
        public void SetDelegate(Action<JsonData, int> del)
        {
            if (m_receiveHandler == null)
            {
                m_receiveHandler = new ReceiveHandler();
            }
            m_receiveHandler.SetDelegate(del);
        }

        public void OnDelegate_Request(JsonData jsonData, int errorCode)
        {
            if (m_receiveHandler != null)
            {
                m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
            }
        }

        /// <summary>
        /// An unknown shop index reports ERROR_INVALID_PRODUCT synchronously through the callback
        /// just stored.
        /// </summary>
        public void RequestPurchase(int game_shop_idx, Action<JsonData, int> del)
        {
            SetDelegate(del);

            UserDataManager.Shop shop = GlobalBase<UserDataManager>.Instance.GetShopData(game_shop_idx);
            if (shop != null)
            {
                // Only real-money products go to the platform store; mileage and the other in-game
                // currencies are bought directly from the server.
                if (shop.Cash_Type == Global.EDEF_CASH_TYPE.MONEY)
                {
                    RequestPurchase_IAP(game_shop_idx);
                }
                else
                {
                    RequestPurchase_ToGameServer(game_shop_idx);
                }
            }
            else
            {
                OnDelegate_Request(null, ERROR_INVALID_PRODUCT);
            }
        }

        void RequestPurchase_IAP(int game_shop_idx)
        {
            if (billingStore != null)
            {
                billingStore.Request_Payment(game_shop_idx);
            }
            else
            {
                OnDelegate_Request(null, ERROR_INVALID_PRODUCT);
            }
        }

        void RequestPurchase_ToGameServer(int game_shop_idx)
        {
            string url = string.Empty;

            UserDataManager.Shop shop = GlobalBase<UserDataManager>.Instance.GetShopData(game_shop_idx);

            // Mileage purchases take priority: their endpoint is chosen by cash type before the
            // item type is looked at.
            switch (shop.Cash_Type)
            {
                case Global.EDEF_CASH_TYPE.MILEAGE:
                    url = "/shop/mileage/buy";
                    break;
            }

            if (string.IsNullOrEmpty(url))
            {
                switch (shop.ShopData.item_type)
                {
                    case Global.EDEF_ITEM_TYPE.WING:
                        url = "/shop/wing/buy";
                        break;
                    case Global.EDEF_ITEM_TYPE.BUILDER:
                    case Global.EDEF_ITEM_TYPE.BUILDER_TERM:
                        url = "/shop/builder/buy";
                        break;
                    case Global.EDEF_ITEM_TYPE.PROTECT:
                        url = "/shop/protect/buy";
                        break;
                    case Global.EDEF_ITEM_TYPE.GOLD:
                    case Global.EDEF_ITEM_TYPE.GOLD_OVER:
                    case Global.EDEF_ITEM_TYPE.LIME:
                    case Global.EDEF_ITEM_TYPE.LIME_OVER:
                    // The default catches every item type not listed, so any non-mileage product
                    // ends with the generic endpoint.
                    default:
                        url = "/shop/buy";
                        break;
                }
            }

            if (string.IsNullOrEmpty(url) == false)
            {
                // The request is the base packet plus shop_idx. Its response goes to
                // OnResponseShopProductBuy, which only forwards it, since no store product needs
                // consuming.
                Dictionary<string, object> json = GlobalFunction.GetBasePackget();
                json.Add("shop_idx", game_shop_idx);

                SingletonBase<RequestHandler>.Instance.Request(url, json, OnResponseShopProductBuy);
            }
            else
            {
                OnDelegate_Request(null, ERROR_INVALID_PRODUCT);
            }
        }

        /// <summary>
        /// Asks the server to grant a paid product, sending the store's market price and two caller
        /// values as param1 and param2. The endpoint comes from the RUBY category first, then from
        /// the item type. A RUBY item maps only when sold FLAT_RATE, and PACKAGE and
        /// PACKAGE_LEVEL_UP have their own endpoints. Anything else fails with
        /// ERROR_INVALID_PRODUCT.
        /// </summary>
        public void RequestPurchase_IAP_ToGameServer(int game_shop_idx, double market_price, object param1, object param2)
        {
            string url = string.Empty;
            // Left null so that Request builds a fresh base packet.
            Dictionary<string, object> json = null;

            TableShop.Data data = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(game_shop_idx);

            switch ((Global.DEF_SHOP_CATEGORY)data.category)
            {
                case Global.DEF_SHOP_CATEGORY.RUBY:
                    url = "/shop/ruby/buy";
                    break;
            }

            if (string.IsNullOrEmpty(url))
            {
                switch (data.item_type)
                {
                    case Global.EDEF_ITEM_TYPE.RUBY:
                        if (data.sale_type == Global.EDEF_SHOP_SALE_TYPE.FLAT_RATE)
                        {
                            url = "/shop/ruby_pkg/buy";
                        }
                        break;
                    case Global.EDEF_ITEM_TYPE.PACKAGE:
                        url = "/shop/pkg/buy";
                        break;
                    case Global.EDEF_ITEM_TYPE.PACKAGE_LEVEL_UP:
                        url = "/shop/level_up_pkg/buy";
                        break;
                }
            }

            if (string.IsNullOrEmpty(url) == false)
            {
                Request(url, json, game_shop_idx, market_price, param1, param2);
            }
            else
            {
                OnDelegate_Request(null, ERROR_INVALID_PRODUCT);
            }
        }

        /// <summary>
        /// Sends the grant request first, then reports the purchase to ThirdPartySDKManager. The
        /// try/catch means an exception while reporting, such as a null billingStore or param2, is
        /// swallowed after the request has already gone out.
        /// </summary>
        void Request(string url, Dictionary<string, object> dicJson, int game_shop_idx, double market_price, object param1, object param2)
        {
            if (dicJson == null)
            {
                dicJson = GlobalFunction.GetBasePackget();
            }

            // Dictionary.Add throws if a key already exists, so the base packet must not contain
            // any of these six keys.
            dicJson.Add("shop_idx", game_shop_idx);
            dicJson.Add("market", Market());
            dicJson.Add("product_id", GetPID(game_shop_idx));
            dicJson.Add("price", market_price);

            // 결제 후, 지급 체크하려고 delegate_param1/2 추가
            dicJson.Add("param1", param1);
            dicJson.Add("param2", param2);

            SingletonBase<RequestHandler>.Instance.Request(url, dicJson, OnResponseShopProductBuy_IAP);

            try
            {
                string pid = GetPID(game_shop_idx);
                // The currency code is looked up by the same product id that was sent to the
                // server.
                string currencyCode = billingStore.GetPriceCurrencyCode(pid);

                string adjust_event_name = string.Empty;
                TableShop.Data dataShop = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(game_shop_idx);
                // The shop row's tracking name becomes the event name when it is set; otherwise an
                // empty string is passed.
                if (dataShop != null && !string.IsNullOrEmpty(dataShop.tracking))
                {
                    adjust_event_name = dataShop.tracking;
                }

                // Under the BAZAAR setting, a fixed "IRR" currency code replaces the code from the
                // store.
                if (GlobalBase<GameMain>.Instance.clientData.store == AppInitializer.Store.BAZAAR)
                {
                    SingletonBase<ThirdPartySDKManager>.Instance.Purchase(param2.ToString(), pid, pid, market_price, 1, "IRR", string.Empty, adjust_event_name);
                }
                else
                {
                    SingletonBase<ThirdPartySDKManager>.Instance.Purchase(param2.ToString(), pid, pid, market_price, 1, currencyCode, string.Empty, adjust_event_name);
                }
            }
            catch
            {

            }
        }

        void OnResponseShopProductBuy(JsonData jsonData, int errorCode)
        {
            OnDelegate_Request(jsonData, errorCode);
        }

        /// <summary>
        /// Forwards the server answer first, then consumes the store product whatever the error
        /// code is.
        /// </summary>
        void OnResponseShopProductBuy_IAP(JsonData jsonData, int errorCode)
        {
            OnDelegate_Request(jsonData, errorCode);

            if (billingStore != null)
            {
                billingStore.ConsumeProduct();
            }
        }

        /// <summary>
        /// Shows a failure popup only when there is a message to show, then always reports error
        /// code -1 with no data to the purchase callback.
        /// </summary>
        public void OnResponsePurchaseFail(string errorCode, string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage) == false)
            {
                string title = GlobalFunction.GetString(181001); // 결제에 실패했습니다.

                PopupManager.instance.AddPopup(title, errorMessage, PopupManager.POPUPTYPE.OK);
            }

            OnDelegate_Request(null, -1);
        }
    }
}

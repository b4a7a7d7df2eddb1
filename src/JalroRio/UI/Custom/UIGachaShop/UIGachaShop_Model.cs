/*
 * Drives the data side of the gacha shop screen. It keeps the current category and its item list,
 * fetches that list from the server, checks and sends purchase requests, and turns purchase
 * replies into reward cards. Open records the category and has the UI select a tab, which queues a
 * tab event with the manager. SelectTab clears the list and requests it, and OnResponseShopList
 * caches the reply and has the UI redraw from m_itemList. Buy reads selectedShopData, so
 * ShowBuyPopup must run first, and both purchase requests share one response handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using JalroRio;

public class UIGachaShop_Model : MonoBehaviour
{
    #region variables

    /// <summary>
    /// Both accessors read the manager's static instance on every call, so they work only while
    /// that instance exists.
    /// </summary>
    public UIGachaShop_Manager Manager
    {
        get
        {
            return UIGachaShop_Manager.instance;
        }
    }

    public UIGachaShop_UI UI
    {
        get
        {
            return UIGachaShop_Manager.instance.UI;
        }
    }

    public int shop_idx;
    public int need_ruby;

    /// <summary>
    /// Set by ShowBuyPopup and cleared by Init; Buy and the buy response both read it, so it must
    /// be set before a purchase starts.
    /// </summary>
    public UserDataManager.Shop selectedShopData; // 선택한 카드

    /// <summary>
    /// Replaced whole by UpdateList and cleared on tab change and close; UI.ResetList matches its
    /// entries to the fixed item buttons.
    /// </summary>
    public List<UserDataManager.Shop> m_itemList = new List<UserDataManager.Shop>();
    /// <summary>
    /// -1 means no category: SelectTab treats any negative value as "no list", and Open maps it to
    /// tab 0.
    /// </summary>
    public int currentCategory = -1;

    public string ShopCategoryKey
    {
        get
        {
            // Example: with currentCategory 3 the key is "2,3", where the 2 matches the shop_type
            // sent in RequestCategoryList.
            string categoryKey = string.Format("{0},{1}", 2, currentCategory);
            return categoryKey;
        }
    }
    #endregion variables

    #region Public Method
    public void Init()
    {
        selectedShopData = null;
    }

    public void Open(int startCategory)
    {
        // A negative startCategory is stored as is, so currentCategory stays negative until
        // SelectTab overwrites it.
        currentCategory = startCategory;
        UI.Open();
        // Runs before the tab selection, which queues a new tab event with the manager.
        Manager.RemoveEvent();

        if (currentCategory < 0)
        {
            UI.SelectTab(0);
        }
        else
            UI.SelectTab(startCategory);
    }

    public void Close()
    {
        StartCoroutine(CloseCoroutine());
    }
    /// <summary>
    /// Waits for the deck hide coroutine to finish before resetting state, closing the UI and
    /// switching to the lobby scene.
    /// </summary>
    IEnumerator CloseCoroutine()
    {
        yield return StartCoroutine(UIDeckManager.HideCoroutine());
        // Resetting the category and list means the next Open starts with nothing cached from this
        // session.
        currentCategory = -1;
        m_itemList.Clear();
        UI.Close();

        GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
        Manager.RemoveEvent();
    }

    public void SelectTab(int category)
    {
        currentCategory = category;
        // Cleared first so any redraw while the request is in flight finds no entries from the
        // previous tab.
        m_itemList.Clear();

        // tab의 종류에 따라 다른 식으로 데이터 리시트
        if (currentCategory < 0)
        {
            UI.ResetList();
            return;
        }

        // The list is filled later, asynchronously, by OnResponseShopList.
        RequestCategoryList();
    }
    // Table 데이타로 아이템 리스트를 만듬
    void UpdateList()
    {
        // Reads back the list that UpdateShop cached for shop type 2 and the current category.
        m_itemList = GlobalBase<UserDataManager>.Instance.GetShopList(2, currentCategory);
        UI.ResetList();
    }


    public void ShowBuyPopup(UserDataManager.Shop shopData)
    {
        selectedShopData = shopData;
        UI.ShowBuyPopup(shopData);
    }

    /// <summary>
    /// If nothing is selected or CheckBuy fails, the pending event is removed and no request is
    /// sent; CheckBuy may already have shown a popup.
    /// </summary>
    public void Buy()
    {
        if (selectedShopData != null && CheckBuy(selectedShopData))
        {
            // 튜토리얼 모드 인지 체크 
            if (GlobalFunction.IsTutorial)
            {
                RequestShopMinionBoxTutorial(selectedShopData.IDX);
            }
            else
            {

                RequestShopMinionBoxBuy(selectedShopData.IDX);
            }
        }
        else
        {
            Manager.RemoveEvent();
        }
    }

    /// <summary>
    /// Returns false with a popup when the item is not on sale. It returns true without a resource
    /// check in tutorial, or for the entry with idx 22001 once Minion_Free_End_Time is earlier than
    /// the server time. Otherwise CheckUserResourceAndLinkShopPopup decides from the item's cash
    /// type and price.
    /// </summary>
    public bool CheckBuy(UserDataManager.Shop shopData)
    {
        var tds = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        var tdc = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
        var data = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(shopData.IDX);

        string str = string.Empty;
        PopupManager popup = PopupManager.instance;

        if (!shopData.Sale)
        {
            popup.AddPopup(GlobalFunction.GetString(181001), GlobalFunction.GetString(181002));
            return false;
        }

        // 프리미엄 리그왕 가차인지 확인 한다.
        bool celebridade = false;

        if (data.idx == 22001)
        {
            // The flag is true only when the stored end time has already passed the current server
            // time.
            celebridade = GlobalBase<UserDataManager>.Instance.users.Minion_Free_End_Time < GlobalBase<TimeManager>.Instance.ServerTime;
        }

        // 튜토리얼은 무조건 뽑을 수 있다.
        if (GlobalFunction.IsTutorial)
        {
            celebridade = true;
        }


        // 리그왕에 대해서만 
        if (celebridade) return celebridade;

        return GlobalFunction.CheckUserResourceAndLinkShopPopup(shopData.Cash_Type, shopData.Price);
    }

    /// <summary>
    /// Refreshes all five resource displays after a purchase has changed the balances.
    /// </summary>
    public void UpdateResource()
    {
        UIUserResouce_Manager.instance.UpdateGold();
        UIUserResouce_Manager.instance.UpdateLime();
        UIUserResouce_Manager.instance.UpdateRuby();
        UIUserResouce_Manager.instance.UpdateHonor();
        UIUserResouce_Manager.instance.UpdateWing();
    }

    /// <summary>
    /// 컬렉션을 갱신한다.
    /// </summary>
    public void RefreshCollection()
    {
        GlobalBase<UserDataManager>.Instance.Collection_Refresh(true);
    }

    #endregion Public Method

    void BuyDone_Message()
    {
        PopupManager.instance.AddPopup(GlobalFunction.GetString(181001), GlobalFunction.GetString(180026), PopupManager.POPUPTYPE.OK, null, null, true);
    }

    #region Request, Response

    /// <summary>
    /// Builds the package by hand with user index, token, shop_type 2 and the current category; the
    /// reply goes to OnResponseShopList.
    /// </summary>
    public void RequestCategoryList()
    {
        Dictionary<string, object> package = new Dictionary<string, object>();
        package.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        package.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        package.Add("shop_type", 2);
        package.Add("category", currentCategory);

        SingletonBase<RequestHandler>.Instance.Request(
            "/shop/list",
            package,
            OnResponseShopList
            );
    }

    /// <summary>
    /// Reads currentCategory when the reply arrives, so a tab change during the request stores the
    /// data under the newer category. On failure the list and UI are left as they are.
    /// </summary>
    void OnResponseShopList(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

            JsonData shopData = jsonData["shop"];

            GlobalBase<UserDataManager>.Instance.UpdateShop(shopData, 2, currentCategory);

            UpdateList();
        }
    }

    /// <summary>
    /// Sends the selected shop index to the normal buy endpoint.
    /// </summary>
    void RequestShopMinionBoxBuy(int shopIdx)
    {
        Dictionary<string, object> package = GlobalFunction.GetBasePackget();
        package.Add("shop_idx", shopIdx);

        SingletonBase<RequestHandler>.Instance.Request(
            "/shop/minion_box/buy",
            package,
            OnResponseShopMinionBoxBuy
            );
    }

    /// <summary>
    /// Sends only the base package to the tutorial endpoint; its reply goes to the same handler as
    /// a normal buy.
    /// </summary>
    void RequestShopMinionBoxTutorial(int shopIdx)
    {
        Dictionary<string, object> package = GlobalFunction.GetBasePackget();

        SingletonBase<RequestHandler>.Instance.Request(
            "/user/tutorial/minion_free",
            package,
            OnResponseShopMinionBoxBuy
            );
    }

    /// <summary>
    /// On success it updates user data and resource displays, turns each reward into a minion
    /// ItemData applied to the user, then queues a CardBuyed event carrying the cards. On failure
    /// it removes the event, breaks any tutorial and returns to the lobby.
    /// </summary>
    void OnResponseShopMinionBoxBuy(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            UpdateResource();

            JsonData rewardData = jsonData["reward"];
            List<ItemData> card = new List<ItemData>();

            // Each reward element becomes one card, and the cards keep the reward array's order.
            for (int i = 0; i < rewardData.Count; i++)
            {
                JsonData data = rewardData[i];

                ItemData minion = new ItemData(data);
                minion.SetData_ItemInfo(Global.EDEF_ITEM_TYPE.MINION, minion.ItemIdx);
                GlobalFunction.UpdateUserDataForReward(minion);

                card.Add(minion);

                // 가차로 나온 미니언들 중 레전드급 미니언이 있으면 도와줘 말풍선 한방에 쏜다.
                SendMinionBroadcast(minion.ItemIdx, selectedShopData.ShopData.name_idx);
            }

            UILobby _lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();

            if (_lobby != null)
            {
                _lobby.UpdateNewMark();
            }

            // The pending event is removed first so CardBuyed becomes the manager's next event.
            Manager.RemoveEvent();
            Manager.AddEvent(new UIGachaShop_Manager.EventData(
                UIGachaShop_Manager.EVENT_TYPE.CardBuyed, card));

            //멀티 튜토리얼 체크
            SingletonBase<GuideManager>.Instance.EndCheck();

            // A reply that carries users.minion_free_end_time is reported as a free gacha.
            // Otherwise the name is built from cash type and count, so a CNT of 10 gives a name
            // ending in "_10".
            if (jsonData.Keys.Contains("users") && jsonData["users"].Keys.Contains("minion_free_end_time"))
            {
                SingletonBase<ThirdPartySDKManager>.Instance.FIrstTime("F_GACHA_FREE");
                SingletonBase<ThirdPartySDKManager>.Instance.Retention("R_GACHA_FREE");
            }
            else
            {
                SingletonBase<ThirdPartySDKManager>.Instance.Retention
                (
                    string.Format("R_GACHA_{0}_{1}", selectedShopData.Cash_Type.ToString(), selectedShopData.CNT)
                );
            }
        }
        else
        {
            Manager.RemoveEvent();

            // 만약 tutorial상태였으면 튜토리얼을 종료 시켜준다.
            UITutorialManager.BreakTutorial();

            GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
        }
    }

    /// <summary>
    /// Unknown units are ignored, and only LEGEND rarity sends a socket message, shaped as {"wh":
    /// where, "idx": unitIdx}.
    /// </summary>
    private void SendMinionBroadcast(int unitIdx, int where)
    {
        var tb = SingletonBase<TableManager>.Instance.Get<TableUnit>();
        var data = tb.GetData(unitIdx);

        if (data != null)
        {
            var rarityType = (Global.DEF_UNIT_RARITY_TYPE)data.rarity;

            if (rarityType == Global.DEF_UNIT_RARITY_TYPE.LEGEND)
            {
                var jw = new JsonWriter();
                jw.WriteObjectStart();
                jw.WritePropertyName("wh");
                jw.Write(where);
                jw.WritePropertyName("idx");
                jw.Write(unitIdx);
                jw.WriteObjectEnd();

                SingletonBase<SocketIOManager>.Instance.Send(
                    Global.SOCKETIO_EVENT.C2S_ITEM_GET, jw.ToString());
            }
        }
    }

    #endregion Request, Response
}

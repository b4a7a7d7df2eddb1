/*
 * Confirmation popup for a shop purchase. OnUpdate shows the chosen shop entry in a slot whose own
 * button is disabled, builds the description from the shop table name, and opens the popup.
 * Confirming queues a Buy event on the gacha shop manager and closes the popup, so the purchase
 * itself runs from the manager's event queue.
 */
using UnityEngine;
using JalroRio;
using System;

public class UIGachaShop_BuyPopup : UIObjectBase
{
    UIGachaShop_Item shopItem;
    UILabel lblDesc;

    public UIGachaShop_Model Model {
        get { return UIGachaShop_Manager.instance.Model; }
    }

    public UIGachaShop_Manager Manager {
        get { return UIGachaShop_Manager.instance;}
    }

    void Awake()
    {
        var tr = transform;
        shopItem = tr.FindChild("Anim/Content/Slot").GetComponent<UIGachaShop_Item>();
        lblDesc = tr.FindChild("Anim/Content/lblDesc").GetComponent<UILabel>();

        var btnYes = tr.FindChild("Anim/Content/Buttons/btnYes").GetComponent<UIButton>();
        btnYes.onClick.Clear();
        btnYes.onClick.Add(new EventDelegate(OnClickBuy));
    }

    void Start()
    {
        // Closing in Start keeps the popup hidden until OnUpdate opens it.
        Close(false);
    }

    public void OnUpdate(UserDataManager.Shop data) {
        // 테이블 데이터.
        var table = SingletonBase<TableManager>.Instance.Get<TableShop>();
        var tdata = table.GetData(data.IDX);

        shopItem.OnUpdate(data, true);
        lblDesc.text = String.Format(GlobalFunction.GetString(10060022), tdata.name);

        Open(true);
    }

    #region [버튼 이벤트]

    public void OnClickBuy() {
        Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.Buy));
        Close(true);
    }

    public override void OnClickBack() {
        Close(true);
    }

    #endregion
}

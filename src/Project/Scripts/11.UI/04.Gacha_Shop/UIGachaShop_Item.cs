/*
 * One shop entry cell. OnUpdate looks up the entry's icon, name and description in the shop table
 * by its IDX, shows its price, and fades the cell in each time. A click queues ShowBuyPopup with
 * the stored shopData on the gacha shop manager. The buy popup reuses this component in a mode
 * that turns off the click and the scale feedback.
 */
using UnityEngine;
using Global;
using UICard;
using JalroRio;

public class UIGachaShop_Item : MonoBehaviour
{
    UISprite iconSprite;
    UILabel nameLabel;
    UILabel descLabel;
    UIItemInfo priceInfo;
    UIButton btn;
    UIButtonScale btnscale;

    public UserDataManager.Shop shopData;

    public UIGachaShop_Model Model
    {
        get { return UIGachaShop_Manager.instance.Model; }
    }

    public UIGachaShop_Manager Manager
    {
        get { return UIGachaShop_Manager.instance; }
    }

    void Awake()
    {
        iconSprite = transform.FindChild("icon").GetComponent<UISprite>();
        nameLabel = transform.FindChild("name").GetComponent<UILabel>();
        descLabel = transform.FindChild("desc").GetComponent<UILabel>();
        priceInfo = transform.FindChild("Price").GetComponent<UIItemInfo>();

        btn = gameObject.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(OnClickButton));
        }

        // The scale component is added only when none exists. If one is already on the object,
        // btnscale stays null and OnUpdate never toggles it.
        if (gameObject.GetComponent<UIButtonScale>() == null) {
            btnscale = gameObject.AddComponent<UIButtonScale>();
            btnscale.hover = Vector3.one;
            btnscale.duration = 0.1f;
        }
    }

    public void OnUpdate(UserDataManager.Shop data, bool isBuyPopup = false)
    {
        shopData = data;

        // The fade runs from 0 to 1 over 0.25 seconds on every update, so refreshing a cell
        // replays the fade-in.
        var tween = TweenAlpha.Begin(gameObject, 0.25f, 1, 0);
        tween.from = 0;
        tween.to = 1;
        tween.duration = 0.25f;
        tween.PlayForward();

        // 테이블 데이터.
        var tstring = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        var tconst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

        var tshop = SingletonBase<TableManager>.Instance.Get<TableShop>();
        var tdata = tshop.GetData(data.IDX);

        iconSprite.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(tdata.atlas);
        iconSprite.spriteName = tdata.sprite_name;
        iconSprite.MakePixelPerfect();

        nameLabel.text = tdata.name;
        descLabel.text = tdata.desc;

        priceInfo.SetData_Price(shopData.Cash_Type, shopData.Price, true);

        // In popup mode the cell is display only, so clicking it cannot queue another
        // ShowBuyPopup.
        if (btn != null) {
            btn.enabled = !isBuyPopup;
        }
        if (btnscale != null) {
            btnscale.enabled = !isBuyPopup;
        }
    }

    void OnClickButton()
    {
        Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.ShowBuyPopup, shopData));
    }
}

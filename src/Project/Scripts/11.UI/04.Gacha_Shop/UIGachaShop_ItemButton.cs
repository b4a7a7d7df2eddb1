/*
 * Gacha shop button whose labels come from the shop table row for its shopData. Init looks up the
 * child widgets once and wires the click. A click must pass the tutorial check and Model.CheckBuy
 * before it queues ShowBuyPopup. For table row 22001 the button counts down to the user's free
 * time, with Update calling SetEndTime every frame while m_checkTime is set. Once server time
 * passes the target, the price is shown as free.
 */
using UnityEngine;
using JalroRio;
using UICard;
using Global;

public class UIGachaShop_ItemButton : MonoBehaviour
{
    public Global.EDEF_CASH_TYPE m_cashType;
    public int m_itemCnt;

    public UserDataManager.Shop shopData;
 
    UILabel nameLabel;
    UILabel explainLabel;
    UILabel subLabel;
    UILabel freeTimeLabel;

    UIItemInfo priceinfo;
    UIButton btn;

    GameObject imgNew;

    public UIGachaShop_Manager Manager
    {
        get { return UIGachaShop_Manager.instance; }
    }

    public UIGachaShop_Model Model
    {
        get { return Manager.Model; }
    }

    bool m_checkTime = false;
    double m_targetTime;

    bool m_isInit = false;
    void Init()
    {
        // Runs its lookups only on the first call and does nothing on later calls, so both
        // Set_Data and SetEndTime can call it.
        if (m_isInit.Equals(false))
        {
            m_isInit = true;
            nameLabel = UITool.FindComponent<UILabel>(transform, "Label/lblName");
            explainLabel = UITool.FindComponent<UILabel>(transform, "Label/lblExplain");
            subLabel = UITool.FindComponent<UILabel>(transform, "Label/lblSub");
            freeTimeLabel = UITool.FindComponent<UILabel>(transform, "Label/lblFree");

            priceinfo = UITool.FindComponent<UIItemInfo>(transform, "Price");
            imgNew = UITool.FindGameObject(transform, "imgNew");

            if (btn == null)
            {
                btn = GetComponent<UIButton>();
                btn.onClick.Clear();
                btn.onClick.Add(new EventDelegate(OnClickButton));
            }
        }
    }

    void Update()
    {
        if (m_checkTime == true)
            SetEndTime();
    }

    public void Set_Data(UserDataManager.Shop data, bool isBuyPopup = false)
    {
        Init();

        shopData = data;
        // Clearing m_checkTime first stops a countdown left over from an earlier entry when this
        // button is reused for one without a free timer.
        m_checkTime = false;

        // 테이블 데이터.
        var tshop = SingletonBase<TableManager>.Instance.Get<TableShop>();

        var tdata = tshop.GetData(shopData.IDX);

        if (nameLabel != null) nameLabel.text = tdata.name;
        if (explainLabel != null) explainLabel.text = tdata.desc;
        if (subLabel != null) subLabel.text = string.Empty;

        // The normal price is shown first; for the free-timer entry, SetEndTime may then switch it
        // to free.
        Update_Data(false, false);

        if (tdata.idx == 22001)//몬스터 무료상자 일경우에만
        {
            m_targetTime = GlobalBase<UserDataManager>.Instance.users.Minion_Free_End_Time;
            SetEndTime();
        }
        
        if (btn != null) {
            btn.enabled = !isBuyPopup;
        }
    }

    /// <summary>
    /// isFree passes -1 as the price to SetData_Price in place of shopData.Price. imgNew is hidden
    /// on every call.
    /// </summary>
    void Update_Data(bool isFree, bool isNew)
    {
        if (priceinfo != null)
        {
            if (isFree)
            {
                priceinfo.SetData_Price(shopData.Cash_Type, -1, true);
            }
            else
            {
                priceinfo.SetData_Price(shopData.Cash_Type, shopData.Price, true);
            }
        }
        if (imgNew != null)
        {
            imgNew.SetActive(false);
        }
    }

    void OnClickButton()
    {
        if (!UITutorialManager.ClickUIButton()) return;
        
        if (Model.CheckBuy(shopData))
        {
            Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.ShowBuyPopup, shopData));
        }
    }

    void SetEndTime()
    {
        Init();

        // Once the target has passed, polling stops and the free price is shown. A target exactly
        // equal to the server time goes to the else branch, which shows a zero countdown and keeps
        // polling.
        if (m_targetTime < GlobalBase<TimeManager>.Instance.ServerTime)
        {
            m_checkTime = false;
            if (freeTimeLabel != null)
            {
                freeTimeLabel.text = string.Empty;
            }
            Update_Data(true, true);
        }
        else
        {
            if (freeTimeLabel != null)
            {
                // The int cast truncates the remaining time. For example, a target of 1000.7 and a
                // server time of 400.2 give 600.
                freeTimeLabel.text = UITool.ConvertTimeText((int)(m_targetTime - GlobalBase<TimeManager>.Instance.ServerTime),false, 181021, UITool.ETIME_BASE_PART.NONE);
            }
            Update_Data(false, false);
            m_checkTime = true;
        }
    }
}

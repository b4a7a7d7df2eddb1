/*
 * Presents the gacha shop: fixed item buttons filled from the model's list, a buy confirmation
 * popup, and the All Open and Skip buttons used while cards are revealed. Clicks do not call the
 * model directly; they queue EventData objects on the manager, such as Buy, Close, CardOpenAll and
 * Skip, or read its current event type. Button states are driven by NguiAnim components, played
 * forward when enabling and in reverse when disabling. Each play is guarded by isState so it runs
 * only on an actual change. Init caches these components once, and the gacha and All Open setters
 * call it so they work before the window opens.
 */
using UnityEngine;
using JalroRio;

public class UIGachaShop_UI : UIObjectBase
{
    #region Variable
    public UIGachaShop_Model Model
    {
        get
        {
            return UIGachaShop_Manager.instance.Model;
        }
    }

    public UIGachaShop_Manager Manager
    {
        get
        {
            return UIGachaShop_Manager.instance;
        }
    }

    public UIGachaShop_ItemButton[] ItemButtons;
    public UIButton m_btnAllOpen;
    public UIButton m_btnSkip;

    private NguiAnim[] m_animsGachaButton;
    private NguiAnim m_animAllOpen;
    private NguiAnim m_animSkip;
    #endregion

    #region PublicMethod
    /// <summary>
    /// With no All Open animation found, it reports true, as if the button were already shown.
    /// </summary>
    public bool IsAllOpen()
    {
        return m_animAllOpen != null ? m_animAllOpen.isState : true;
    }
    #endregion

    protected override void Init()
    {
        // The IsInit guard makes every call after the first do nothing.
        if (IsInit.Equals(false))
        {
            base.Init();

            // 롱상자
            m_animsGachaButton = new NguiAnim[ItemButtons.Length];
            // One entry per item button, in the same order; null entries are skipped by
            // SetEnableGacha.
            for (int i = 0; i < ItemButtons.Length; ++i)
                m_animsGachaButton[i] = UITool.FindComponent<NguiAnim>(ItemButtons[i]);

            // All open
            EventDelegate.Set(m_btnAllOpen.onClick, () => OnClickAllOpen());
            m_animAllOpen = UITool.FindComponent<NguiAnim>(m_btnAllOpen);

            // Skip
            EventDelegate.Set(m_btnSkip.onClick, () => OnClickSkip());
            m_animSkip = UITool.FindComponent<NguiAnim>(m_btnSkip);
        }
    }

    public void SelectTab(int idx)
    {
        // Relies on tab event types being consecutive after Tab_0: idx 2 queues Tab_0 + 2.
        Manager.AddEvent(new UIGachaShop_Manager.EventData(
            UIGachaShop_Manager.EVENT_TYPE.Tab_0 + idx));
    }

    protected override void PostClose()
    {
        base.PostClose();

        ResetList();
    }

    public override void Refresh()
    {
        ResetList();
    }

    /// <summary>
    /// 구매팝업을 연다.
    /// </summary>
    public void ShowBuyPopup(UserDataManager.Shop shopData)
    {
        // In tutorial the confirmation is skipped and Buy is queued at once after the pending
        // event is cleared.
        if (GlobalFunction.IsTutorial)
        {
            Manager.RemoveEvent();

            onClicked_Buy();

            return;
        }

        if (PopupManager.instance != null)
        {
            // Uses the same free-entry rule as CheckBuy; a free entry passes -1 as the price to
            // the popup.
            bool celebridade = false;
            var data = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(shopData.IDX);

            if (data.idx == 22001)
            {
                celebridade = GlobalBase<UserDataManager>.Instance.users.Minion_Free_End_Time < GlobalBase<TimeManager>.Instance.ServerTime;
            }

            string title = GlobalFunction.GetString(181005);
            string desc = string.Format(GlobalFunction.GetString(10060022), data.name);

            if (celebridade)
                PopupManager.instance.AddUseResourcePopup(title, desc, shopData.Cash_Type, -1, new EventDelegate(onClicked_Buy));
            else
                PopupManager.instance.AddUseResourcePopup(title, desc, shopData.Cash_Type, shopData.Price, new EventDelegate(onClicked_Buy));

            // The purchase only continues if the popup's callback later queues Buy.
            Manager.RemoveEvent();
        }
    }

    private void onClicked_Buy()
    {
        // Queues Buy for the manager, then closes the confirmation popup.
        Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.Buy));
        PopupManager.instance.Close();
    }

    /// <summary>
    /// 리스트 UI를 갱신한다.
    /// </summary>
    public void ResetList()
    {
        // Each button takes the entry whose cash type and count match its own; if several match,
        // the last one wins. Buttons with no match keep their old content, and any exception is
        // swallowed so a failed redraw leaves buttons as they were.
        try
        {
            if (ItemButtons != null)
            {
                for (int i = 0; i < ItemButtons.Length; ++i)
                {
                    for (int j = 0; j < Model.m_itemList.Count; ++j)
                    {
                        if (Model.m_itemList[j].Cash_Type == ItemButtons[i].m_cashType &&
                            Model.m_itemList[j].CNT == ItemButtons[i].m_itemCnt)
                            ItemButtons[i].Set_Data(Model.m_itemList[j], false);
                    }
                }
            }
        }
        catch
        {

        }
    }

    void OnClickTab(UIToggle obj, UIGachaShop_Manager.EVENT_TYPE eventType)
    {
        // Only a toggle turning on queues an event, so the toggle turning off sends nothing.
        if (obj.value)
            Manager.AddEvent(new UIGachaShop_Manager.EventData(eventType));
    }

    public override void OnClickBack()
    {
        Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.Close));
        PopupManager.instance.Close();
    }

    /// <summary>
    /// All Open버튼
    /// </summary>
    private void OnClickAllOpen()
    {
        // The tutorial manager can block the click.
        if (!UITutorialManager.ClickUIButton())
            return;

        // Acts only while the manager waits in CardOpenWait, replacing that wait with CardOpenAll.
        if (Manager.CurrentType == UIGachaShop_Manager.EVENT_TYPE.CardOpenWait)
        {
            Manager.RemoveEvent();
            Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.CardOpenAll));
        }
    }

    /// <summary>
    /// Skip 버튼
    /// </summary>
    private void OnClickSkip()
    {
        // Ignores repeated clicks while Skip is already the current event.
        if (Manager.CurrentType != UIGachaShop_Manager.EVENT_TYPE.Skip)
        {
            Manager.RemoveEvent();
            Manager.AddEvent(new UIGachaShop_Manager.EventData(UIGachaShop_Manager.EVENT_TYPE.Skip));
        }
    }

    /// <summary>
    /// Skip버튼 관련 리소스 공개제한
    /// </summary>
    public void SetEnableSkip(bool isEnable)
    {
        if (m_animSkip != null)
        {
            if (isEnable)
            {
                if (m_animSkip.isState == false)
                    m_animSkip.PlayForward();
            }
            else
            {
                if (m_animSkip.isState == true)
                    m_animSkip.PlayReverse();
            }
        }
    }

    /// <summary>
    /// 가차 할수 있나 없나 설정하는 함수
    /// </summary>
    public void SetEnableGacha(bool isEnable)
    {
        // Ensures the animations are cached even when called before the window has opened.
        Init();

        if (m_animsGachaButton == null)
            return;

        for (int i = 0; i < m_animsGachaButton.Length; ++i)
        {
            if (m_animsGachaButton[i] != null)
            {
                if (isEnable)
                {
                    // state가 false일때만 

                    if (m_animsGachaButton[i].isState == false)
                    {
                        m_animsGachaButton[i].PlayForward();
                    }
                }
                else
                {
                    if (m_animsGachaButton[i].isState == true)
                    {
                        m_animsGachaButton[i].PlayReverse();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 올오픈 버튼 활성, 비활성 설정
    /// </summary>
    public void SetEnableAllOpen(bool isEnable)
    {
        Init();

        if (m_animAllOpen == null)
            return;

        if (isEnable)
        {
            // state가 false일때만 
            if (m_animAllOpen.isState == false)
            {
                m_animAllOpen.PlayForward();

                //멀티 튜토리얼 체크
                UITutorialManager.EndLoadPage();
            }
        }
        else
        {
            if (m_animAllOpen.isState == true)
            {
                m_animAllOpen.PlayReverse();
            }
        }
    }
}

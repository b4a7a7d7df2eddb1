/*
 * Runs the shop screen through a queue of events, one at a time, from Update. UI handlers and
 * popups call AddEvent. UpdateEvent peeks at the head, sets isProcessing and hands the event to
 * UIShop_Model. The head stays queued until some handler calls RemoveEvent: Tab and ShowBuyPopup
 * release themselves here, while Open, Close and Buy are released later by the model. Model and UI
 * are found lazily on the child objects "Model" and "UI".
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using UIComponent;
using Billing;

public class UIShop_Manager : UIBase
{
    public struct EventData
    {
        public EVENT_TYPE eventType;
        public object[] args;

        public EventData(EVENT_TYPE etype, params object[] args)
        {
            eventType = etype;
            this.args = args;
        }
    }

    public enum EVENT_TYPE
    {
        Init,
        Open,
        Tab,
        ShowBuyPopup,
        Buy,
        Close,
    }

    /// <summary>
    /// Set in Awake. The model and UI reach the manager only through this static, so it must be set
    /// before they handle any event.
    /// </summary>
    public static UIShop_Manager instance = null;

    UIShop_Model model;
    public UIShop_Model Model
    {
        get
        {
            if (model == null)
            {
                model = transform.FindChild("Model").GetComponent<UIShop_Model>();
            }
            return model;
        }
    }

    UIShop_UI ui;
    public UIShop_UI UI
    {
        get
        {
            if (ui == null)
            {
                ui = transform.FindChild("UI").GetComponent<UIShop_UI>();
            }
            return ui;
        }
    }

	/// <summary>
	/// True from the moment UpdateEvent starts an event until RemoveEvent dequeues it. While it is
	/// true, Update dispatches nothing and AddEvent drops new events.
	/// </summary>
	public bool isProcessing = false;

	Queue<EventData> queueEvent = new Queue<EventData>();

	private Global.DEF_SHOP_CATEGORY startCategory = Global.DEF_SHOP_CATEGORY.NONE;

	EVENT_TYPE beforeArg;

    void Awake()
	{
        instance = this;
	}

	/// <summary>
	/// args[0], when given, must be a Global.DEF_SHOP_CATEGORY, as MoveShop passes. It is stored
	/// before Open is queued because Model.Open reads startCategory only when Update later runs
	/// that event.
	/// </summary>
	internal override void Activate(params object[] args)
	{
		base.Activate (args);

		if (args.Length > 0) {
			startCategory = (Global.DEF_SHOP_CATEGORY)args [0];
		} else {
			startCategory = Global.DEF_SHOP_CATEGORY.NONE;
		}

		if (UILobbyDetail_Manager.instance.gameObject.activeInHierarchy) {
			UILobbyDetail_Manager.instance.OnBack ();
		}

        AddEvent(new EventData(EVENT_TYPE.Open));

		ThirdPartySDKManager.Instance.Retention ("R_SHOP");
		BillingManager.Instance.RequestQueryInven ();
	}

    /// <summary>
    /// Events added during a purchase, tab load or close are dropped rather than deferred. An entry
    /// equal, under the struct's default equality, to one already queued is skipped.
    /// </summary>
    public void AddEvent(EventData eventData)
    {
        if (isProcessing)
            return;

        if (!queueEvent.Contains(eventData))
        {
            queueEvent.Enqueue(eventData);
        }
    }

    /// <summary>
    /// Releases the head event so Update can run the next one. On an empty queue isProcessing is
    /// left as it is, but the back button is re-enabled either way.
    /// </summary>
    public void RemoveEvent()
    {
        if (queueEvent.Count > 0)
        {
            queueEvent.Dequeue();
            isProcessing = false;
        }
        isDisableBackButton = false;
    }

    void Update()
	{
		if (!isProcessing) {
			// 처리전
			UpdateEvent ();
		}
	}

	// 이벤트 처리
	void UpdateEvent()
	{
		if (queueEvent.Count <= 0)
			return;

		isProcessing = true;

		// Peek rather than Dequeue keeps the event at the head, so the later RemoveEvent releases
		// this event.
		var eventData = queueEvent.Peek();

        switch (eventData.eventType)
        {
			case UIShop_Manager.EVENT_TYPE.Init:
                break;

			case UIShop_Manager.EVENT_TYPE.Open:
				{
					Model.Open(startCategory);
				}
            break;

			case UIShop_Manager.EVENT_TYPE.Tab:
				{
					Model.SelectTab((Global.DEF_SHOP_CATEGORY)eventData.args [0]);
					RemoveEvent ();
				}
                break;

			case UIShop_Manager.EVENT_TYPE.ShowBuyPopup:
				{
					Model.ShowBuyPopup((UserDataManager.Shop)eventData.args[0]);
					RemoveEvent ();
				}
				break;

			// Buy and Close are not removed here. The model calls RemoveEvent from its billing
			// callbacks and after the close delay.
			case UIShop_Manager.EVENT_TYPE.Buy:
				{
					Model.Buy ();
				}
				break;

			case UIShop_Manager.EVENT_TYPE.Close:
				{
					Model.Close();
				}
                break;
        }
    }

	public override void OnClickBack ()
	{
		UI.OnClickBack ();
	}

	/// <summary>
	/// Checks the user resource and open shop link popup. 
	/// </summary>
	/// <returns><c>true</c>, if user resource was held, <c>false</c> otherwise.</returns>
	/// <param name="itemType">Item type.</param>
	/// <param name="value">Required amount.</param>
	public bool CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE itemType, int value, UIBackgroundControl.EBackground_Type bg_type = UIBackgroundControl.EBackground_Type.COMMON)
	{
		bool result = UserDataManager.Instance.CheckUserResource(itemType, value);

		if (result)
			return result;

		EventDelegate eventDelegate = null;

		switch (itemType)
		{
		// Only RUBY and WING get a link to a shop tab. The delegate calls OnMoveShop by name, so
		// that method must keep its name and its single category parameter.
		case Global.EDEF_ITEM_TYPE.RUBY:
            eventDelegate = new EventDelegate(this, "OnMoveShop");
            eventDelegate.parameters[0] = new EventDelegate.Parameter(Global.DEF_SHOP_CATEGORY.RUBY);
			break;

		case Global.EDEF_ITEM_TYPE.WING:
            eventDelegate = new EventDelegate(this, "OnMoveShop");
            eventDelegate.parameters[0] = new EventDelegate.Parameter(Global.DEF_SHOP_CATEGORY.WING);
            break;
		}

		if (!result)
		{
			string title = string.Format(GlobalFunction.GetString(10060020), GlobalFunction.GetItemString(itemType));
			string msg;

			if (eventDelegate != null)
			{
                // ~~재화 사러 가시겠습니까?
				msg = string.Format(GlobalFunction.GetString(10060021), GlobalFunction.GetItemString(itemType));

                PopupManager.instance.AddPopup(title, msg, PopupManager.POPUPTYPE.LINK_CANCEL, eventDelegate, null, true, bg_type);
			}
			else
			{
                // ~~재화가 부족합니다
				msg = string.Format(GlobalFunction.GetString(10060023), GlobalFunction.GetItemString(itemType));

				PopupManager.instance.AddPopup(title, msg, PopupManager.POPUPTYPE.OK, null, null, true, bg_type);
			}
		}

		return result;
	}

    private void OnMoveShop(Global.DEF_SHOP_CATEGORY category)
    {
        PopupManager.instance.Close(false);
		MoveShop(category);
    }

	/// <summary>
	/// 상점으로 화면 전환한다
	/// </summary>
	/// <param name="category">Category.</param>
	public void MoveShop(Global.DEF_SHOP_CATEGORY category)
	{
		// When the shop is already open, the tab changes in place. Otherwise category reaches
		// Activate as args[0].
		if (IsActivate)
		{
			UI.SelectTab(category);
		}
		else
		{
			UIManager.Instance.Activate<UIShop_Manager>(category);
		}
	}
}

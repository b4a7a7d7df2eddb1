/*
 * Controls the gacha shop screen and exposes itself through a static instance, which the shop
 * cells, the buy popup and the cards use to reach the model, the UI and the rarity frames. Every
 * request becomes an EventData in a queue that Update dispatches one at a time. The head event is
 * peeked, not dequeued, and isProcessing blocks further dispatch and further AddEvent calls until
 * RemoveEvent pops it; Skip is the only event let through meanwhile. Handlers that finish in one
 * step call RemoveEvent themselves, while the rest leave the head in place after setting up the
 * direction, model or UI. Activate starts the flow by queuing Open.
 */
using UnityEngine;
using System.Collections;
using JalroRio;
using Global;
using System.Collections.Generic;
using System;
using LitJson;
using P31RestKit;

public class UIGachaShop_Manager : UIBase
{
    /// <summary>
    /// args carries each event's payload from the params list. UpdateEvent casts args[0] to a Shop
    /// for ShowBuyPopup, to a List of ItemData for CardBuyed and to a GachaType for CardOpenWait,
    /// so these events must be created with that argument.
    /// </summary>
    public struct EventData
    {
        public EVENT_TYPE eventType;
        public object[] args;

        public EventData(EVENT_TYPE etype, params object[] args)
        {
            this.eventType = etype;
            this.args = args;
        }
    }

    public enum EVENT_TYPE
    {
        /// <summary>
        /// Member order sets the numeric values: Init is 0, Open is 1 and Tab_0 is 2. The Tab_0
        /// case subtracts 2 from its value to select tab 0, so adding a member before Tab_0 changes
        /// the tab it selects.
        /// </summary>
        Init = 0,

        // 열기.
        Open,

        // 탭 선택상태로 설정.
        Tab_0,

        // 초기 상태로.
        Reset,

        // 구매창 열기.
        ShowBuyPopup,

        // 구매하기.
        Buy,

        // 구매처리.
        CardBuyed,

        // 카드 까기 준비.
        CardOpenWait,

        // 카드 모두 오픈.
        CardOpenAll,

        // 카드 모두 까기 처리 완료.
        CardOpenFinish,

        // 스킵하기.
        Skip,

        // 닫기.
        Close,
    }

    public static UIGachaShop_Manager instance;
    /// <summary>
    /// Indexed by unit rarity when a card sets its frame texture.
    /// </summary>
    public Texture2D[] rarityFrames;

    UIGachaShop_Model model;
    UIGachaShop_UI ui;

    /// <summary>
    /// The event being handled stays at the head of this queue until RemoveEvent dequeues it.
    /// </summary>
    Queue<EventData> queueEvent = new Queue<EventData>();
    public bool isProcessing = false;

    EVENT_TYPE beforeArg = new EVENT_TYPE();

    /// <summary>
    /// Set on each dispatch and left unchanged by RemoveEvent, so it still reads CardOpenFinish
    /// after that event is removed; OnTabScreen relies on this.
    /// </summary>
    public EVENT_TYPE CurrentType;

    /// <summary>
    /// Category passed to Model.Open; -1 when Activate gets no arguments.
    /// </summary>
    int startCategory = -1;

    [HideInInspector]
    public UIGacha_Direction gachaDirection;
    UIGacha_Direction.GachaType gachaType;

    CommonControl m_common;
    public UIGachaShop_Model Model
    {
        get
        {
            // Found under the child named Model on first read, then cached.
            if (model == null)
            {
                model = transform.FindChild("Model").GetComponent<UIGachaShop_Model>();
            }

            return model;
        }
    }

    public UIGachaShop_UI UI
    {
        get
        {
            if (ui == null)
            {
                ui = transform.FindChild("UI").GetComponent<UIGachaShop_UI>();
            }

            return ui;
        }
    }

    void Awake()
    {
        instance = this;
    }

    protected override void Init()
    {
        // The IsInit check means the common top bar is set up only once. It starts hidden, and
        // Activate shows it.
        if (IsInit.Equals(false)) {
            base.Init();

            m_common = new CommonControl();
            Action onClickBack = new Action(OnClickBack);
            m_common.Set(UITool.FindGameObject(this, "UI/Common").transform, onClickBack);
            if (m_common != null)
            {
                m_common.SetActive(false);
                m_common.SetTitle(10040120);
                m_common.SetBackgroundCollider(false);
            }
        }
    }

    internal override void Activate(params object[] args)
    {
        if (gachaDirection == null)
        {
            gachaDirection = transform.FindChild("Direction").GetComponent<UIGacha_Direction>();
        }

        PopupManager.instance.Close(false);
        
        base.Activate(args);

        if (m_common != null)
        {
            m_common.SetBackground(UIBackgroundControl.EBackground_Type.BLACK);
            m_common.SetActive(true);
        }

        gachaDirection.Init();

        // When present, the first activation argument must be a boxed int, because it is unboxed
        // as one.
        if (args.Length > 0) {
            startCategory = (int)args[0];
        }
        else {
            startCategory = -1;
        }

        // 보스 상세화면이 열려 있으면 닫기.
        if (UILobbyDetail_Manager.instance.gameObject.activeInHierarchy) {
            UILobbyDetail_Manager.instance.OnBack();
        }
        
        // Opening goes through the queue like every other step, so it is dropped if an event is
        // still being processed.
        AddEvent(new EventData(EVENT_TYPE.Open));
        SingletonBase<ThirdPartySDKManager>.Instance.Retention("R_GACHA");
    }

    internal override void Deactivate()
    {
        base.Deactivate();
        m_common.SetActive(false);
    }

    public bool IsLoading
    {
        get
        {
            // Stays false when no direction has been found yet; otherwise it takes
            // gachaDirection.IsLoading.
            bool result = false;

            if (gachaDirection != null)
            {
                result |= gachaDirection.IsLoading;
            }

            return result;
        }
    }

    public void AddEvent(EventData eventData)
    {
        // While an event is processing, every request except Skip is dropped. For example, the
        // popup's Buy is accepted only after ShowBuyPopup has been removed from the queue.
        if (isProcessing && (eventData.eventType != EVENT_TYPE.Skip))
        {
            return;
        }

        // An event equal to one already queued is not added a second time.
        if ( ! queueEvent.Contains(eventData)) {
            queueEvent.Enqueue(eventData);
        }

        // Clearing isProcessing lets the next Update dispatch again from the head of the queue,
        // even though the current event was not removed.
        if (eventData.eventType == EVENT_TYPE.Skip)
        {
            isProcessing = false;
        }
    }

    public void RemoveEvent()
    {
        // Pops the finished head event, if there is one, and reopens dispatch. isDisableBackButton
        // is cleared even when the queue was empty.
        if (queueEvent.Count > 0)
        {
            queueEvent.Dequeue();
            isProcessing = false;
        }
        
        isDisableBackButton = false;
    }


    void Update()
    {
        if (isProcessing == false)
        {
            UpdateEvent();
        }
    }


    void UpdateEvent()
    {
        if (queueEvent.Count <= 0)
        {
            return;
        }

        // Set before the switch so that Update does not dispatch again on the next frame; only
        // RemoveEvent or a Skip clears it.
        isProcessing = true;
        var curArgs = queueEvent.Peek();

        CurrentType = curArgs.eventType;
        switch (curArgs.eventType)
        {
            // 초기화.
            case EVENT_TYPE.Init:
                {
                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    break;
                }
            // 열기.
            case EVENT_TYPE.Open:
                {
                    Model.Open(startCategory);
                    SetTopState(true);
                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    break;
                }
            // 탭 선택상태로 설정.
            case EVENT_TYPE.Tab_0:
                {
                    // EVENT_TYPE이 Tab_0 부터 이므로 2를 빼준다.
                    Model.SelectTab((int)curArgs.eventType - 2);
                    SetTopState(true);
                    UI.SetEnableGacha(true);
                    UI.SetEnableAllOpen(false);
                    // Tab_0 and Reset finish in one step and remove themselves, so the queue moves
                    // on in the next frame.
                    RemoveEvent();
                    break;
                }
            // 초기 상태로.
            case EVENT_TYPE.Reset:
                {
                    if (UIUserResouce_Manager.instance != null)
                    {
                        UIUserResouce_Manager.instance.BackUI();
                    }

                    gachaDirection.ResetDirection();
                    SetTopState(true);
                    UI.SetEnableGacha(true);
                    UI.SetEnableAllOpen(false);
                    RemoveEvent();

                    Model.RefreshCollection();
                    break;
                }
            // 구매창 열기.
            case EVENT_TYPE.ShowBuyPopup:
                {
                    // This handler does not remove its event, so the queue stays blocked while the
                    // popup is up, until RemoveEvent is called.
                    Model.ShowBuyPopup((UserDataManager.Shop)curArgs.args[0]);
                    break;
                }
            // 구매하기.
            case EVENT_TYPE.Buy:
                {
                    Model.Buy();
                    break;
                }
            // 구매 처리.
            case EVENT_TYPE.CardBuyed:
                {
                    var datas = (List<ItemData>)curArgs.args[0];
                    // The purchased items go to the gacha direction. The resource bar is hidden
                    // while the cards play, and Skip is the only button left enabled.
                    gachaDirection.Set_Data(datas);

                    if (UIUserResouce_Manager.instance != null)
                    {
                        UIUserResouce_Manager.instance.ChangeUI(UIUserResouce_Manager.AddResourceType.HIDE);
                    }

                    SetTopState(false);
                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    UI.SetEnableSkip(true);
                    UI.Refresh();
                    break;
                }
            // 1. 카드 화면엔 아직 나오진 않고 카드 출발 준비 단계.
            // 2. 이후에 실제 카드를 까보겠냐 여부  단계.
            // 3. 완성 단계.
            case EVENT_TYPE.CardOpenWait:
                {
                    gachaType = (UIGacha_Direction.GachaType)curArgs.args[0];

                    UI.SetEnableSkip(false);
                    UI.SetEnableGacha(false);
                    // Open-all is offered for every gacha type except SINGLETYPE.
                    UI.SetEnableAllOpen(gachaType == UIGacha_Direction.GachaType.SINGLETYPE ? false : true);

                    break;
                }
            // 카드 모두 오픈.
            case EVENT_TYPE.CardOpenAll:
                {
                    gachaDirection.OpenAll();

                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    UI.SetEnableSkip(false);
                    break;
                }
            // 카드 모두 오픈 처리 완료.
            case EVENT_TYPE.CardOpenFinish:
                {
                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    UI.SetEnableSkip(false);
                    // Removing this event leaves CurrentType at CardOpenFinish, which lets a later
                    // screen tap queue Reset.
                    RemoveEvent();
                    break;
                }
            // 스킵.
            case EVENT_TYPE.Skip:
                {
                    UI.SetEnableGacha(false);
                    UI.SetEnableAllOpen(false);
                    UI.SetEnableSkip(false);
                    // Skip sits at the tail behind the event it interrupted, so this case is
                    // reached only after the events ahead of it are removed.
                    gachaDirection.OnSkiped();
                    break;
                }
            // 닫기.
            case EVENT_TYPE.Close:
                {
                    Model.Close();
                    SetTopState(false);
                    break;
                }
        }
    }

    public override void OnClickBack()
    {
        UI.OnClickBack();
    }

    public void MoveGachaShop()
    {
        // Changes scene only when this screen is not already active.
        if (!IsActivate)
        {
            GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.GACHA_SHOP);
        }

    }

    public void SetTopState(bool isEnable)
    {
        if (m_common != null)
        {
            m_common.SetAnimTitle(isEnable);
            m_common.SetAnimBack(isEnable);
        }
    }

    internal override void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        base.OnTabScreen(trSelect, worldPosition);

        // A tap first zooms out any zoomed package card and queues nothing. Only a tap with no
        // card zoomed, after all cards are open, returns the shop to its start state.
        if (gachaDirection != null && gachaDirection.ZoomInPackageCard != null)
        {
            gachaDirection.ZoomInPackageCard.ZoomOutCard();
            gachaDirection.ZoomInPackageCard = null;
        }
        else if (CurrentType == EVENT_TYPE.CardOpenFinish)  //카드 다 뽑으면 끝이므로 
        {
            SoundManager.PlaySFX("UI_Click");
            AddEvent(new UIGachaShop_Manager.EventData(EVENT_TYPE.Reset));
        }
    }
}

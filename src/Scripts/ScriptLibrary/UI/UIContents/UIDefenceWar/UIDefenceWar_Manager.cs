/*
 * Controls the defence war screen. It sets up the common layer on activation, creates the model
 * lazily, and finds or attaches the viewer. User actions run as queued events, one at a time. The
 * viewer adds events with AddEvent, and Update starts the event at the head of the queue and sets
 * isProcessing. That event stays at the head until a handler calls RemoveEvent, which dequeues it
 * and lets the next one start. While an event runs, new events are dropped and the back button is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UIDefenceWar_Manager : JalroRio.UICommonBase, IController {
    public enum EVENT_TYPE {
        Open,
        Close,

        Battle_Start,
        
        Popup_Ranking,
    }

    IModel m_model = null;
    IViewer m_viewer = null;
    /// <summary>
    /// The head of the queue is the event that is currently running or about to run.
    /// </summary>
    private Queue<EventData> queueEvent = new Queue<EventData>();
    public bool isProcessing;

    protected override void Init() 
    { 
        if(IsInit.Equals(false))
        {
            base.Init();
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        // Calling RemoveEvent first clears a leftover head event and the processing flag, so the
        // Open event is accepted.
        RemoveEvent();
        // Common Layer Setting
        CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER, 10000069);
        CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.DECK);
        CommonLayer.onClickBack = OnClickBack;

        AddEvent(new EventData((int)EVENT_TYPE.Open));
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        ((JalroRio.UIObjectBase)Viewer()).Close(true);
        RemoveEvent();
    }

    public override void OnClickBack() 
    {
        // Back is ignored while an event is running.
        if(isDisableBackButton == true) return;

        base.OnClickBack();
        Viewer().OnClickBack();
    }

    public override float GetAnimTime(bool isActive)
    {
        return ((JalroRio.UIObjectBase)Viewer()).GetAnimTime(isActive);
    }

    protected override void CloseAction()
    {
        base.CloseAction();

        ((JalroRio.UIObjectBase)Viewer()).Close(true);
    }

    public IModel Model() 
    {
        if(m_model == null)
        {
            m_model = new UIDefenceWar.UIDefenceWar_Model();
            m_model.SetController(this);
        }

        return m_model;
    }

    /// <summary>
    /// Without an "Anim" child this returns null, and a later call tries again.
    /// </summary>
    public IViewer Viewer() 
    {
        if(m_viewer == null)
        {
            var target = JalroRio.UITool.FindGameObject(this, "Anim");
            if(target != null)
            {
                m_viewer = target.GetComponent<UIDefenceWar.UIDefenceWar_Viewer>();
                if(m_viewer == null)
                {
                    m_viewer = target.AddComponent<UIDefenceWar.UIDefenceWar_Viewer>();
                }

                m_viewer.SetController(this);
            }
        }

        return m_viewer;
    }

    /// <summary>
    /// Add Event To Queue
    /// </summary>
    /// <param name="eventData"> EventData </param>
    public void AddEvent(EventData eventData)
    {
        // Events added during processing are dropped, not deferred. A handler that wants to chain
        // events must call RemoveEvent before AddEvent.
        if(isProcessing == true)
        {
            return;
        }

        // Uses EventData's equality to skip duplicates.
        if (!queueEvent.Contains(eventData))
        {
            queueEvent.Enqueue(eventData);
        }
    }

    /// <summary>
    /// Dequeue処理
    /// </summary>
    public void RemoveEvent()
    {
        // On an empty queue, only the back button is re-enabled, and isProcessing is left
        // unchanged.
        if (queueEvent.Count > 0)
        {
            queueEvent.Dequeue();
            isProcessing = false;
        }

        isDisableBackButton = false;
    }

    void Update()
    {
        if(isProcessing == false)
        {
            UpdateEvent();
        }
    }

    void UpdateEvent()
    {
        if (queueEvent.Count <= 0)
            return;

        isProcessing = true;
        // Peek, not Dequeue: the event stays queued until a handler calls RemoveEvent.
        var eventData = queueEvent.Peek();
        switch ((EVENT_TYPE)eventData.eventType)
        {
            case EVENT_TYPE.Open:
                isDisableBackButton = true;
                PlayAnim(true, false);
                ((JalroRio.UIObjectBase)Viewer()).Open(true);
                break;
            case EVENT_TYPE.Close:
                isDisableBackButton = true;
                PlayAnim(false, false);
                ((JalroRio.UIObjectBase)Viewer()).Close(true);
                // Starts the close animation and then switches to the lobby scene.
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                break;
            case EVENT_TYPE.Battle_Start:
                isDisableBackButton = true;
                ((UIDefenceWar.UIDefenceWar_Model)Model()).TryBattleStart();
                break;
            case EVENT_TYPE.Popup_Ranking:
                isDisableBackButton = true;
                ((UIDefenceWar.UIDefenceWar_Model)Model()).PopupRanking();
                break;
        }
    }
}

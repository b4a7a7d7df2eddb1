/*
 * Controls the unit collection screen. It creates the model on first use and finds the viewer
 * under the "Anim" child, adding the viewer component there if it is missing. Open and Close
 * requests go into a queue that Update drains one event at a time. An event stays at the front of
 * the queue, and blocks the next one, until RemoveEvent dequeues it; the viewer calls RemoveEvent
 * at the end of PostOpen. Activate resets the queue, sets up the common popup layer and
 * background, and sends the back button to a Close event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using System;

public class UIUnitCollection : UICommonBase, IController
{
    public enum EVENT_TYPE
    {
        Open,
        Close,
    }

	IModel		m_model		= null;
	IViewer		m_viewer	= null;
	public bool isProcessing = false;
	Queue<EventData> queueEvent = new Queue<EventData>();

	protected override void Init()
    {
        // Init only does its work once, so calling it again does nothing.
        if(IsInit.Equals(false))
        {
            base.Init();
			
			Model().Release();
			Viewer().Release();
			((UIObjectBase)Viewer()).Close(false);
        }
    }

    internal override void Activate(params System.Object[] args)
    {
        base.Activate(args);
		// Clears any state left from a previous activation; otherwise a stale isProcessing flag
		// would block the new Open event.
		isProcessing = false;
		queueEvent.Clear();

		CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER, 100005042, false);
		CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.SHOP);
		CommonLayer.onClickBack = OnClickBack;
		// The Open event is not run here; Update runs it on the next frame.
		AddEvent(new EventData((int)EVENT_TYPE.Open));
    }

    internal override void Deactivate()
	{
		Model().Release();
		((UIObjectBase)Viewer()).Close(false);
        base.Deactivate();
    }


	/* BACKBUTTON */
	public override void OnClickBack()
    {
        base.OnClickBack();
		// If the Open event is still being processed, AddEvent drops this request, because
		// isProcessing is true.
		AddEvent(new EventData((int)EVENT_TYPE.Close));
    }
	/* ~BACKBUTTON */

	/* MVC */
	public IModel Model()
	{
		if (m_model == null)
		{
			m_model = new UIArmy.UIUnitCollection.UIUnitCollectionModel();
			m_model.SetController(this);
		}

		return m_model;
	}

	public IViewer Viewer()
	{
		if (m_viewer == null)
		{
			GameObject mvc = UITool.FindGameObject((MonoBehaviour)this, "Anim");
			if (mvc != null)
			{
				m_viewer = UITool.FindComponent<UIArmy.UIUnitCollection.UIUnitCollectionViewer>(mvc);

				if (m_viewer == null)
					m_viewer = mvc.AddComponent<UIArmy.UIUnitCollection.UIUnitCollectionViewer>();
			}

			m_viewer.SetController(this);
		}

		return m_viewer;
	}

	public void AddEvent(EventData eventData)
	{
		if (isProcessing)
			return;

		// Uses EventData's own equality, so an event equal to one already queued is not added
		// again.
		if (queueEvent.Contains(eventData) == false)
			queueEvent.Enqueue(eventData);
	}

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
		if (isProcessing == false)
		{
			UpdateEvent();
		}
	}

	void UpdateEvent()
	{
		if (queueEvent.Count <= 0)
			return;

		// Set before dispatching so that Update dispatches nothing more until RemoveEvent clears
		// the flag.
		isProcessing = true;
		// The event is only peeked, not removed; RemoveEvent takes it off the queue later.
		EventData eventData = queueEvent.Peek();

		switch ((EVENT_TYPE)eventData.eventType)
		{
            case EVENT_TYPE.Open:
                ((UIObjectBase)Viewer()).Open(true);
            break;

            case EVENT_TYPE.Close:
                Close<UIUnitCollection>();
            break;
		}
	}
	/* ~MVC */
}

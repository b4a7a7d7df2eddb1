/*
 * Controls the attendance event popup with a queue of events, run one at a time. Activate queues
 * Open with the target page (New if none is given). UpdateEvent passes Open to the model, which
 * calls RemoveEvent and then queues Viewer or Close depending on whether the event is still
 * running. The Viewer event marks the controller as activated and opens that page in the viewer.
 * Each event blocks further dispatch until RemoveEvent takes it off the queue and clears
 * isProcessing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public class UIAttendance_NR_Controller : UIBase, IController
{
	public enum EVENT_TYPE
	{
		Open,
		Viewer,
		Close,
	}

	/// <summary> 하위 페이지에서 보내는 이벤트 값 </summary>
	public static class EECV
	{
		/// <summary>
		/// Lets a sub-page ask the controller to close by sending this value, which is the Close
		/// event.
		/// </summary>
		public const int OPEN_LOBBY = (int)EVENT_TYPE.Close;	// 닫고 로비로
	}
			
	bool activated = false;
	/// <summary>
	/// IsFirst stays true until the first Viewer event has been processed.
	/// </summary>
	public bool IsFirst{ get{ return !activated; } }

	IModel		m_model		= null;
	IViewer		m_viewer	= null;
	public bool isProcessing = false;
	Queue<EventData> queueEvent = new Queue<EventData>();


	
	/* MVC */
	public IModel Model()
	{
		if(m_model == null)
		{
			// The model and the viewer are both components on the "MVC" child.
			m_model	= UITool.FindComponent<UIAttendance_NR.UIAttendance_NR_Model>(this, "MVC");
			m_model.SetController(this);
		}
		
		return m_model;
	}
	
	public IViewer Viewer()
	{
		if(m_viewer == null)
		{
			m_viewer	= UITool.FindComponent<UIAttendance_NR.UIAttendance_NR_Viewer>(this, "MVC");
			m_viewer.SetController(this);
		}

		return m_viewer;
	}
	

    internal override void Activate(params System.Object[] args)
    {
        base.Activate(args);

		UIAttendance_NR.Page_Type target_page = UIAttendance_NR.Page_Type.New;

		if(args != null && args.Length > 0)
		{
			// args[0] must hold a boxed Page_Type; any other type throws InvalidCastException when
			// it is unboxed.
			target_page = (UIAttendance_NR.Page_Type) args[0];
		}

		this.AddEvent(new EventData((int)EVENT_TYPE.Open, target_page));
	}
	
	internal override void Deactivate()
	{
		base.Deactivate();
		// Dequeues the event in progress, if there is one, and then discards the rest, so a later
		// Activate starts with an empty queue.
		this.RemoveEvent();
		this.queueEvent.Clear();
	}

	
	public override void OnClickBack()
	{
		// Back presses are ignored while isDisableBackButton is set; RemoveEvent clears it.
		if(isDisableBackButton)
			return;

		base.OnClickBack();
		
		Viewer().OnClickBack();
	}

	public override float GetAnimTime(bool isActive)
	{
		// The popup's animation time is taken from the viewer, so opening and closing wait on the
		// viewer's animation.
		return ((UIObjectBase)Viewer()).GetAnimTime(isActive);
	}

	protected override void CloseAction()
	{
		base.CloseAction();

		((UIAttendance_NR.UIAttendance_NR_Viewer)Viewer()).Close( true );
	}

	public void AddEvent(EventData eventData)
	{
		if(isProcessing)
			return;

		if(queueEvent.Contains(eventData) == false)
			queueEvent.Enqueue(eventData);
	}
	
	public void RemoveEvent()
	{
		if(queueEvent.Count > 0)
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
		if(queueEvent.Count <= 0)
			return;
		
		// From here until RemoveEvent, Update dispatches nothing and AddEvent ignores new
		// requests.
		isProcessing = true;
		EventData eventData = queueEvent.Peek();
		
		switch((EVENT_TYPE)eventData.eventType)
		{
            case EVENT_TYPE.Open:
			{
				UIAttendance_NR.Page_Type target_page = UIAttendance_NR.Page_Type.New;
				
				if(eventData.args != null && eventData.args.Length > 0)
				{
					target_page = (UIAttendance_NR.Page_Type) eventData.args[0];
				}

                ((UIAttendance_NR.UIAttendance_NR_Model)Model()).Open(target_page);
            }
			break;

            case EVENT_TYPE.Viewer:
			{
				// Set here and not at Open time, so IsFirst only turns false once a page is
				// actually shown.
				activated	= true;

				UIAttendance_NR.Page_Type target_page = UIAttendance_NR.Page_Type.New;

				if(eventData.args != null && eventData.args.Length > 0)
				{
					target_page = (UIAttendance_NR.Page_Type) eventData.args[0];
				}

				((UIAttendance_NR.UIAttendance_NR_Viewer)Viewer()).Open(target_page);
			}
			break;

			case EVENT_TYPE.Close:
				Close<UIAttendance_NR_Controller>();
			break;
		}
	}
	/* ~MVC */
}

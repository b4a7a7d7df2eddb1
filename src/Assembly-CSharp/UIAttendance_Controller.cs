/*
 * Attendance UI controller that runs page steps one at a time through an event queue. Activate
 * queues an Open event for the requested page, Main by default. While nothing is processing,
 * Update peeks the head event and dispatches it: Open to the model, Viewer to the viewer, Close to
 * closing this UI. The head stays queued and isProcessing stays true until RemoveEvent is called,
 * which the model and viewer do when their step ends, so the next event waits for that.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAttendance_Controller : JalroRio.UIBase, IController
{
	public enum EVENT_TYPE
	{
		Open,
		Viewer,
		Close,			// 닫기
	}

	/// <summary> 하위 페이지에서 보내는 이벤트 값 </summary>
	public static class EECV
	{
		public const int OPEN_VIEWER = (int)EVENT_TYPE.Viewer;	// 선택한 페이지 열기
		public const int OPEN_LOBBY = (int)EVENT_TYPE.Close;	// 닫고 로비로
	}

	private bool activated = false;
	public bool IsFirst
	{
		get
		{
			return (activated == false);
		}
	}

	private IModel m_model = null;
	/// <summary>
	/// The model and viewer are both fetched from the MVC child on first use and given this
	/// controller, so they can call back AddEvent and RemoveEvent.
	/// </summary>
	public IModel Model()
	{
		if (m_model == null)
		{
			m_model = JalroRio.UITool.FindComponent<UIAttendance.UIAttendance_Model>(this, "MVC");
			m_model.SetController(this);
		}

		return m_model;
	}

	private IViewer m_viewer = null;
	public IViewer Viewer()
	{
		if (m_viewer == null)
		{
			m_viewer = JalroRio.UITool.FindComponent<UIAttendance.UIAttendance_Viewer>(this, "MVC");
			m_viewer.SetController(this);
		}

		return m_viewer;
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);

		UIAttendance.Page_Type target_page = UIAttendance.Page_Type.Main;
		if (args != null && args.Length > 0)
		{
			target_page = (UIAttendance.Page_Type)args[0];
		}

		AddEvent(new EventData((int)EVENT_TYPE.Open, new object[] { target_page }));
	}

	internal override void Deactivate()
	{
		base.Deactivate();

		RemoveEvent();
		
		queueEvent.Clear();
	}

	public override void OnClickBack()
	{
		if (isDisableBackButton)
			{ return; }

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
		((UIAttendance.UIAttendance_Viewer)Viewer()).Close(true);
	}

	#region ================= 패킷을 순차적으로 처리할 수 있도록 Queue 작성
	
	public bool isProcessing = false;
	private Queue<EventData> queueEvent = new Queue<EventData>();
	/// <summary>
	/// Events added while one is processing are dropped rather than queued, and an event that
	/// Contains already finds in the queue is not added again.
	/// </summary>
	public void AddEvent(EventData eventData)
	{
		if (isProcessing) { return; }
		if (!queueEvent.Contains(eventData))
		{
			queueEvent.Enqueue(eventData);
		}
	}

	/// <summary>
	/// Ends the head event: it is dequeued and isProcessing is cleared so Update can run the next
	/// one. The back button is re-enabled even when the queue is empty.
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
	#endregion

    void Update()
    {
        if (isProcessing == false)
		{
			UpdateEvent();
		}
	}
	
	private void UpdateEvent()
	{
		if (queueEvent.Count <= 0) { return; }

		isProcessing = true;
		// Peek, not Dequeue: the event stays at the head until RemoveEvent.
		EventData eventData = queueEvent.Peek();
		EVENT_TYPE e_type = (EVENT_TYPE)eventData.eventType;
		switch (e_type)
		{
			case EVENT_TYPE.Open:
				UIAttendance.Page_Type target_page = UIAttendance.Page_Type.Main;
				if (eventData.args != null && eventData.args.Length > 0)
				{
					target_page = (UIAttendance.Page_Type)eventData.args[0];
				}
				
				((UIAttendance.UIAttendance_Model)Model()).Open(target_page);
				break;

			case EVENT_TYPE.Viewer:
				activated = true;

				UIAttendance.Page_Type target = UIAttendance.Page_Type.Main;
				if (eventData.args != null && eventData.args.Length > 0)
				{
					target = (UIAttendance.Page_Type)eventData.args[0];
				}

				((UIAttendance.UIAttendance_Viewer)Viewer()).Open(target);
				break;
                
			case EVENT_TYPE.Close:
				this.Close<UIAttendance_Controller>();
				break;
		}
	}
}

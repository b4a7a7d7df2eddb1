/*
 * Serializes the construction screen's actions through a queue. Awake publishes the instance
 * statically, and cards and other callers post EventData through AddEvent. Update dispatches the
 * head to Model only while isProcessing is false. Open, Tab, ShowPopup and ShowInfo dequeue
 * themselves through RemoveEvent. CheckConstruct, SetConstruct and Close stay at the head with
 * isProcessing true until RemoveEvent is called, and meanwhile AddEvent discards new events.
 */
using UnityEngine;
using System.Collections;
using JalroRio;
using System;
using System.Collections.Generic;

public class UIConstruct_Manager : UIBase
{
	#region VARIABLES

	/// <summary>
	/// Set in Awake; if several managers wake, the last one wins.
	/// </summary>
	public static UIConstruct_Manager instance;

	private UIConstruct_Model model;
	private UIConstruct_UI ui;


	/// <summary>
	/// Queue.Contains compares these structs field by field, and args is compared by reference, so
	/// equal arguments in different arrays still enqueue twice.
	/// </summary>
	public struct  EventData
	{
		public EVENT_TYPE eventType;
		public object[]		args;
		
		public EventData(EVENT_TYPE etype, params object[] args)
		{
			eventType = etype;
			this.args = args;
		}
	}

	/// <summary>
	/// Tab_0 to Tab_5 must stay contiguous and in order, because UpdateEvent subtracts Tab_0 to get
	/// the tab index.
	/// </summary>
	public enum EVENT_TYPE
	{
		Init,

		Open,

		Tab_0,
		Tab_1,
		Tab_2,
		Tab_3,
		Tab_4,
		Tab_5,

		CheckConstruct,
		SetConstruct,

		ShowPopup,
		ShowInfo,

		Close,
	}

	// 판매 시도 중 다른 시도를 하면 반응이 없을 수 있기 때문에...
	public bool				isProcessing = false;

	// 이벤트(큐)
	Queue<EventData>		queueEvent   = new Queue<EventData>();

	private EVENT_TYPE beforeArg = EVENT_TYPE.Init;
#endregion

	#region PROPERTIES
	
	public UIConstruct_Model Model
	{
		get
		{
			if (model == null)
			{
				model = transform.FindChild("Model").GetComponent<UIConstruct_Model>();
			}

			return model;
		}
	}

	public UIConstruct_UI UI
	{
		get
		{
			if (ui == null)
			{
				ui = transform.FindChild("UI").GetComponent<UIConstruct_UI>();
			}

			return ui;
		}
	}

#endregion
#region UNITY_CALLBACK

	void Awake()
	{
		instance = this;
	}

#endregion
#region ETC_FUNCTION

	public int SelectCategory()
	{
		return Model.currentCategory;
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);

		if (args.Length >= 1)
		{
			// args[0] is unboxed to int, so the call throws if a caller passes any other type.
			Model.currentCategory = (int)args[0];
		}

		AddEvent(new EventData(EVENT_TYPE.Open));
	}

	// 외부에서 어떤작업 ADD해줄 때 요기 호출
	public void AddEvent(EventData eventData)
	{
		// While an event is in flight, new events are dropped, not deferred.
		if (isProcessing)
			return;

		if (queueEvent.Contains(eventData) == false)
		{
			queueEvent.Enqueue(eventData);
		}
	}

	// 요청한 작업 실패, 성공 했을 때 호출
	public void RemoveEvent()
	{
		// Dequeues the head and clears isProcessing only when the queue is non-empty; the back
		// button is re-enabled either way.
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
			UpdateEvent();
	}

	// EventData 큐에 저장해두고 처리하는 메소드
	void UpdateEvent()
	{
		if (queueEvent.Count <= 0)
			return;

		// Setting the flag before dispatch stops Update from running the same head again on the
		// next frame.
		isProcessing = true;

		EventData eventData = queueEvent.Peek();

		switch (eventData.eventType)
		{
			case EVENT_TYPE.Init:
				break;

			case EVENT_TYPE.Open:
				Model.Open();
				RemoveEvent();
				break;
			
			case EVENT_TYPE.Tab_0:
			case EVENT_TYPE.Tab_1:
			case EVENT_TYPE.Tab_2:
			case EVENT_TYPE.Tab_3:
			case EVENT_TYPE.Tab_4:
			case EVENT_TYPE.Tab_5:
				// For example, Tab_3 minus Tab_0 selects tab 3.
				Model.SelectTab((int)eventData.eventType - (int)EVENT_TYPE.Tab_0);
				RemoveEvent();
				break;

			case EVENT_TYPE.CheckConstruct:
				// No RemoveEvent here: the head stays queued until something calls RemoveEvent.
				// args[1] is the checkIdx from the card.
				Model.CheckConstruct((ConstructItemData)eventData.args[0], (int)eventData.args[1]);
				break;

			case EVENT_TYPE.SetConstruct:
				Model.SetConstruct((ConstructItemData)eventData.args[0], (int)eventData.args[1]);
				break;
			
			case EVENT_TYPE.ShowPopup:
				Model.ShowPopup((ConstructItemData)eventData.args[0], (int)eventData.args[1], (int)eventData.args[2]);
				RemoveEvent();
				break;
			
			case EVENT_TYPE.ShowInfo:
				Model.ShowInfo((ConstructItemData)eventData.args[0]);
				RemoveEvent();
				break;

			case EVENT_TYPE.Close:
				Model.Close();
				break;
		}
	}

	// UIBase
	public override void OnClickBack()
	{
		UI.OnClickBack();
	}

#endregion
}

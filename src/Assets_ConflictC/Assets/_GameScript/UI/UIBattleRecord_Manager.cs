/*
 * Runs the battle-record popup as a queue of UI events handled one at a time. AddEvent enqueues an
 * event unless one is being processed or an equal one is already waiting. Update handles the head
 * of the queue and sets isProcessing but leaves the event queued, so nothing further runs or is
 * accepted until RemoveEvent dequeues it. The model and UI halves are found lazily under the MODEL
 * and UI children and linked back to this controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using JalroRio;

public class UIBattleRecord_Manager : UIBase, IController
{
	public enum EVENT_TYPE
	{
		OPEN,
		CLOSED,

		ATTACKTAB_OPEN,
		DEFENCETAB_OPEN,

		REPLAY_CLICK,
		REVENGE_CLICK,
	}

	#region Controller - LinkClass Instantiate
	private UIBattleRecord_Model model
	{
		get;
		set;
	}

	public IModel Model ()
	{
		if(model == null)
		{
			model = transform.FindChild("MODEL").GetComponent<UIBattleRecord_Model>();
			model.SetController(this);
		}
		return model;
	}

	private UIBattleRecord_UI ui
	{
		get;
		set;
	}

	public IViewer Viewer ()
	{
		if(ui == null)
		{
			ui = transform.FindChild("UI").GetComponent<UIBattleRecord_UI>();
			ui.SetController(this);
		}
		return ui;
	}
	#endregion

	public bool isProcess = false;

	Queue<EventData> queueEvent = new Queue<EventData>();
	
	public bool isProcessing = false;

	int m_RecordCount = 0;
	public int RecordCount { get { return m_RecordCount; } }

	/// <summary>
	/// Events arriving during processing are dropped, not deferred; the duplicate test uses
	/// EventData's equality.
	/// </summary>
	public void AddEvent(EventData eventData)
	{
		if(isProcessing == true)
		{
			return;
		}
		if (queueEvent.Contains(eventData) == false)
		{
			queueEvent.Enqueue(eventData);
		}
	}

	/// <summary>
	/// Also re-enables the back button, even when the queue is already empty.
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
		if(isProcessing == false)
		{
			UpdateEvent();
		}
	}

	void UpdateEvent()
	{
		if(queueEvent.Count <= 0)
		{
			return;
		}
		isProcessing = true;

		// Peek leaves the event at the head of the queue; RemoveEvent dequeues it later.
		EventData eventData = queueEvent.Peek();
		EVENT_TYPE type = (EVENT_TYPE)eventData.eventType;
		switch (type)
		{
		case EVENT_TYPE.OPEN:
			(Viewer() as UIBattleRecord_UI).Open(true);

			(Model() as UIBattleRecord_Model).RequestRecord_AttackDefence();
			break;

		case EVENT_TYPE.CLOSED:
			this.Close<UIBattleRecord_Manager>(null);
			break;
			
		case EVENT_TYPE.ATTACKTAB_OPEN:
			bool isRefresh = false;
			// The refresh flag is optional: with no arguments, the tab opens without a refresh.
			if (eventData.args.Length > 0)
			{
				isRefresh = (bool)eventData.args[0];
			}
			if (isRefresh)
			{
				(Viewer() as UIBattleRecord_UI).Refresh();
			}
			(Viewer() as UIBattleRecord_UI).onClicked_AtkTab();
			break;

		case EVENT_TYPE.DEFENCETAB_OPEN:
			(Viewer() as UIBattleRecord_UI).onClicked_DefTab();
			break;

		case EVENT_TYPE.REPLAY_CLICK :
			string playKeyAndAddFriendness = (string)eventData.args[0];
			(Model() as UIBattleRecord_Model).RequestReplay(playKeyAndAddFriendness);
		break;
		
		case EVENT_TYPE.REVENGE_CLICK :
			var script = SingletonBase<UIManager>.Instance.Get<UIBattleRevengeRecon>();
			if(script != null)
			{
				script.isShowedShieldPopup = true;
			}
			// The arguments must come in the order uno, name, level with exactly these types, or
			// the unboxing casts throw.
			uint targetUno = (uint)eventData.args[0];
			string targetName = (string)eventData.args[1];
			int targetLevel = (int)eventData.args[2];
			(Model() as UIBattleRecord_Model).RequestSearch(targetUno, targetName, targetLevel);
		break;
		}
	}

	internal override void Activate (params object[] args)
	{
		base.Activate(args);

		// Clearing the queue and the flag before queuing OPEN makes each activation start with
		// only the open event.
		if(queueEvent == null)
		{
			queueEvent = new Queue<EventData>(1);
		}
		queueEvent.Clear();
		isProcessing = false;
		AddEvent(new EventData((int)EVENT_TYPE.OPEN));
	}


	internal override void Deactivate ()
	{
		base.Deactivate();

		RemoveEvent();
		(Viewer() as UIBattleRecord_UI).Close(true);
	}
	protected override void CloseAction ()
	{
		base.CloseAction();
		isProcess = false;
		if (queueEvent != null)
		{
			queueEvent.Clear();
		}

		m_RecordCount = 0;

		SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateNewMark();
		SingletonBase<UIManager>.Instance.Deactivate<UIBattleRecord_Manager>();
	}
	/// <summary>
	/// The flag blocks repeated back presses until RemoveEvent resets it.
	/// </summary>
	public override void OnClickBack()
	{
		if(isDisableBackButton == true)
		{
			return;
		}
		isDisableBackButton = true;

		AddEvent(new EventData((int)EVENT_TYPE.CLOSED));
	}

	/// <summary>
	/// Stores the record count from the battle_cnt field.
	/// </summary>
	public void UpdateData (JsonData jsonData)
	{
		ConvertJson.ToInt32(jsonData, "battle_cnt", ref m_RecordCount);	
	}

	public void OnRelease ()
	{
		if(model != null)
		{
			model.Release();
		}
		model = null;

		if(ui != null)
		{
			ui.Release();
		}
		ui = null;
		
		if(queueEvent != null)
		{
			queueEvent.Clear();
		}
		queueEvent = null;
	}
}

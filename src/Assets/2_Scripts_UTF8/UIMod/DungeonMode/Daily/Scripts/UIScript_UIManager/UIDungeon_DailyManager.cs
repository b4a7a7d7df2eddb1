/*
 * Controls the daily dungeon screen by running queued events one at a time. Model() and Viewer()
 * create or find their parts on first use and hand them this controller. Update dispatches the
 * head of the queue when nothing is in progress. The event then stays queued, with isProcessing
 * set, until RemoveEvent is called by the model's network callbacks or by the viewer's open and
 * close hooks. Activate plays the lobby music and queues Open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;



public class UIDungeon_DailyManager : UIBase, IController
{
	#region Private Variables
	private IModel m_model;
	private IViewer m_viewer;
	#endregion


	#region Public Variables
	public enum EVENT_TYPE
	{
		Open = 0,
		Close,
		Entry_Reset,
		Play
	}

	public bool isProcessing = false;
	#endregion


	#region Private Functions
	private Queue<EventData> queueEvent = new Queue<EventData>();
	#endregion



	#region IController
	public IModel Model()
	{
		if( m_model == null )
		{
			m_model = new UIMod_DailyDungeon.ModelDungeon_Daily();
			m_model.SetController( this );
		}

		return m_model;
	}

	public IViewer Viewer()
	{
		if( m_viewer == null )
		{
			// The viewer is the component on the child named "Anim".
			m_viewer = UITool.FindComponent<UIMod_DailyDungeon.ViewerDungeon_Daily>( this.transform, "Anim" );
			m_viewer.SetController( this );
		}

		return m_viewer;
	}
	#endregion



	#region UIBase Functions
	internal override void Activate( params object[] args )
	{
		base.Activate( args );


		SoundManager.PlayBGM( Global.SOUND_BGM.BGM_dungeon_daily_lobby );

		AddEvent( new EventData( ( int )EVENT_TYPE.Open, args ) );
	}

	internal override void Deactivate()
	{
		base.Deactivate();


		Release();

		// Clears the busy flag so that a later activation can dispatch again.
		isProcessing = false;
	}

	#region
	public override void OnClickBack()
	{
		if( isDisableBackButton == true )
			return;

		Viewer().OnClickBack();
		// The viewer's OnClickBack sets its flag when it queues Close, so further back presses are
		// ignored until RemoveEvent clears the flag.
		isDisableBackButton = (Viewer() as UIObjectBase).isDisableBackButton;
	}
	#endregion


	#region Release
	public override void Release()
	{
		base.Release();

		Viewer().Release();
	}
	#endregion


	#region Anim
	protected override void CloseAction()
	{
		base.CloseAction();

		PlayAnim( false, true );
	}

	public override void PlayAnim( bool isActive, bool force = false )
	{
		base.PlayAnim( isActive, force );

		(Viewer() as UIObjectBase).PlayAnim( isActive, force );
	}

	public override float GetAnimTime( bool isActive )
	{
		float maxAnimTime = base.GetAnimTime( isActive );

		// Returns the longer of the two animation times so that callers wait for both.
		maxAnimTime = Mathf.Max( maxAnimTime, ( Viewer() as UIObjectBase ).GetAnimTime( isActive ) );

		return maxAnimTime;
	}
	#endregion
	#endregion


	#region Event System
	public void AddEvent( EventData eventData )
	{
		// Events added while another one is running are dropped, not deferred. For example, a Play
		// tap made during an Entry_Reset request is lost.
		if( this.isProcessing == true )
			return;

		if( queueEvent.Contains( eventData ) == false )
		{
			queueEvent.Enqueue( eventData );
		}
	}

	public void RemoveEvent()
	{
		if( queueEvent.Count > 0 )
		{
			queueEvent.Dequeue();
			// isProcessing is cleared only when an event was actually removed.
			isProcessing = false;
		}

		this.isDisableBackButton = false;
	}

	void Update()
	{
		if( isProcessing == false )
			UpdateEvent();
	}

	private void UpdateEvent()
	{
		if( queueEvent.Count <= 0 ) return;
		// Set before dispatching so that the next frame's Update does not dispatch the same head
		// again.
		isProcessing = true;


		// The event is peeked, not dequeued, and leaves the queue only through RemoveEvent.
		EventData eventData = queueEvent.Peek();

		switch( ( EVENT_TYPE )eventData.eventType )
		{
		case EVENT_TYPE.Open:
			( Model() as UIMod_DailyDungeon.ModelDungeon_Daily ).OnRequest_DailyInfo();
			break;

		case EVENT_TYPE.Close:
			( Viewer() as UIObjectBase ).Close();
			GlobalBase<GameMain>.Instance.ChangeScene( GameMain.SCENE.WORLD_MAP );
			break;

        case EVENT_TYPE.Entry_Reset:
            (Model() as UIMod_DailyDungeon.ModelDungeon_Daily).OnRequest_DailyEntryReset();
            break;

        case EVENT_TYPE.Play:
            (Model() as UIMod_DailyDungeon.ModelDungeon_Daily).OnRequest_DailyStart();
            break;
		}
	}
	#endregion
}

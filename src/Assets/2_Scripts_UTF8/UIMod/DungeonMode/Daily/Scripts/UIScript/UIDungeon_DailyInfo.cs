/*
 * Shows the daily dungeon difficulty list for one weekday, picked with a row of tabs. Init finds
 * the grid and its inactive template slot and wires each tab to OnToggle. Open checks the tab for
 * m_week_type and calls UpdateData, which reads that weekday's rows from TableDungeonDaily and
 * fills one pooled slot per row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;



public class UIDungeon_DailyInfo : UIObjectBase
{
	#region Private Variables
	private UIGrid m_difficultGrid;
	private GameObject m_difficultSlotBase;
	private List<UIDungeon_DailyInfo_DifficultSlot> m_difficultSlots;
	#endregion


	#region Public Variables
	private UIToggle[] tabs;
	public DayOfWeek m_week_type;
	#endregion



	#region Functions
	protected override void Init()
	{
		if( IsInit )
			return;
		base.Init();

		// Difficult
		m_difficultGrid = UITool.FindComponent<UIGrid>( this.transform, "Anim/Content/DifficultGrid" );
		m_difficultSlotBase = m_difficultGrid.transform.FindChild( "Slot" ).gameObject;
		m_difficultSlotBase.SetActive( false );
		m_difficultSlots = new List<UIDungeon_DailyInfo_DifficultSlot>();

		// Tab
		Transform tabs_tans = this.transform.FindChild( "Anim/Base/Tab" );
		// Tabs come in hierarchy order and tab i stands for (DayOfWeek)i, so the tab children must
		// be ordered with Sunday first.
		this.tabs = tabs_tans.GetComponentsInChildren<UIToggle>();

		for( int i = 0; i < this.tabs.Length; i++ )
		{
			EventDelegate ev = new EventDelegate( this, "OnToggle" );
			ev.parameters[0] = new EventDelegate.Parameter( this.tabs[i] );
			// Example: the fourth tab (i = 3) passes DayOfWeek.Wednesday to OnToggle.
			ev.parameters[1] = new EventDelegate.Parameter( ( DayOfWeek )i );
			EventDelegate.Add( this.tabs[i].onChange, ev );
		}
	}

	public override void Open( bool waitAnim = true )
	{
		base.Open( waitAnim );

		// The tab is picked by the DayOfWeek value, so a tab must exist at that position.
		this.tabs[( int )this.m_week_type].Set( true, true );

		UpdateData();
	}

	#region Update
	public void UpdateData()
	{
		List<TableDungeonDaily.Data> list = SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>().GetData( this.m_week_type );

		// Hide
		for( int i = 0; i < m_difficultSlots.Count; i++ )
		{
			m_difficultSlots[i].gameObject.SetActive( false );
		}

		// Active
		for( int i = 0; i < list.Count; i++ )
		{
			// Slots are created only when needed and kept for reuse. With 3 slots and 5 rows,
			// clones are added at i = 3 and i = 4, and any slots beyond the row count stay hidden.
			while( m_difficultSlots.Count <= i )
			{
				m_difficultSlots.Add( NGUITools.AddChild( m_difficultGrid.gameObject, m_difficultSlotBase ).GetComponent<UIDungeon_DailyInfo_DifficultSlot>() );
			}

			m_difficultSlots[i].gameObject.SetActive( true );
			m_difficultSlots[i].SetData( list[i] );
		}

		// Resetting
		m_difficultGrid.Reposition();
	}
	#endregion
	#endregion


	#region Event
	private void OnToggle( UIToggle obj, DayOfWeek dayOfWeek )
	{
		// onChange also fires for the tab being unchecked, so only the newly checked tab reloads
		// the list.
		if( obj.value == false ) return;

		this.m_week_type = dayOfWeek;
		UpdateData();
	}

	#region Button Event
	public override void OnClickBack()
	{
		base.OnClickBack();

		this.Close( true );
	}
	#endregion
	#endregion
}

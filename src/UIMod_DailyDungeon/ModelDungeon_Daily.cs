/*
 * Holds the daily dungeon screen's data and sends its network requests. Counts and the weekday
 * come from DungeonManager, dungeon rows come from a cached TableDungeonDaily, and the viewer
 * stores the selected dungeon index here. Each response reports back through the controller: it
 * opens or refreshes the viewer, or calls RemoveEvent so the queued event ends and the next one
 * can run.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;


namespace UIMod_DailyDungeon
{
	public class ModelDungeon_Daily : IModel
	{
		private IController m_controller;
		private TableDungeonDaily m_tableDungeon;
		private int m_selectIndex;


		#region TableData
		public TableDungeonDaily TableDungeon
		{
			get
			{
				// Looked up on first use; Release clears it so the next use fetches it again.
				if( m_tableDungeon == null )
				{
					m_tableDungeon = SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>();
				}
				return m_tableDungeon;
			}
		}
		#endregion


		public ModelDungeon_Daily()
		{
		}

		#region IModel
		public void SetController( IController controller )
		{
			m_controller = controller;
		}

		public void Init()
		{
		}

		public void Release()
		{
			m_tableDungeon = null;
			m_selectIndex = 0;
		}
		#endregion


		#region Data
		public DayOfWeek GetWeekType()
		{
			return GlobalBase<DungeonManager>.Instance.GetDaily_WeekType();
		}

		public byte GetEntryCount()
		{
			return GlobalBase<DungeonManager>.Instance.GetDaily_EntryCount();
		}

		public byte GetResetCount()
		{
			return GlobalBase<DungeonManager>.Instance.GetDaily_ResetCount();
		}

		public void SetSelectDungeonIndex( int dungeonIndex )
		{
			m_selectIndex = dungeonIndex;
		}

		public int GetSelectDungeonIndex()
		{
			return m_selectIndex;
		}

		public List<int> GetDungeonListIndex()
		{
			return TableDungeon.GetDataToIndex( GetWeekType() );
		}

		public TableDungeonDaily.Data GetDungeonData_Select()
		{
			return GetDungeonData( GetSelectDungeonIndex() );
		}

		public TableDungeonDaily.Data GetDungeonData( int dungeonIndex )
		{
			return TableDungeon.GetData( dungeonIndex );
		}

		public bool IsLock_Select()
		{
			return IsLock( GetSelectDungeonIndex() );
		}

		public bool IsLock( int dungeonIndex )
		{
			TableDungeonDaily.Data dungeonData = GetDungeonData( dungeonIndex );

			// A dungeon is locked unless its row exists and the SEVENGATE building exists with a
			// Level of at least need_bldg_level. Example: Level 3 with need 5 stays locked, while
			// Level 5 with need 5 is open.
			bool isLock = true;
			if( dungeonData != null )
			{
				// 공통 예외처리( 일일 던전 레벨 )
				ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding( Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE );
				if( objBuilding != null )
				{
					isLock = (objBuilding.Level < dungeonData.need_bldg_level);
				}
			}
			return isLock;
		}
		#endregion


		#region Network
		public void OnRequest_DailyInfo()
		{
			GlobalBase<DungeonManager>.Instance.OnRequest_DailyInfo( OnResponse_DailyInfo );
		}

		private void OnResponse_DailyInfo( JsonData jsonData, int errorCode )
		{
			// On success the viewer opens, and its PostOpen ends the Open event.
			if( GlobalFunction.IsSuccess( jsonData, errorCode ) == true )
			{
				( ( UIObjectBase )m_controller.Viewer() ).Open();
			}
			else
			{
				// RemoveEvent must come first, because AddEvent drops events while isProcessing is
				// set and the Close event would otherwise be lost.
				m_controller.RemoveEvent();
				m_controller.AddEvent( new EventData( ( int )UIDungeon_DailyManager.EVENT_TYPE.Close ) );
			}
		}

		public void OnRequest_DailyEntryReset()
		{
			GlobalBase<DungeonManager>.Instance.OnRequest_DailyEntryReset( OnResponse_DailyEntryReset );
		}

		private void OnResponse_DailyEntryReset( JsonData jsonData, int errorCode )
		{
			( ( UIObjectBase )m_controller.Viewer() ).Refresh();
			// This runs on every response: the viewer re-reads the counts, then the Entry_Reset
			// event ends.
			m_controller.RemoveEvent();
		}

		public void OnRequest_DailyStart()
		{
			// Sends the index that the viewer last stored through SetSelectDungeonIndex.
			GlobalBase<DungeonManager>.Instance.OnRequest_DailyStart( GetSelectDungeonIndex(), OnResponse_DailyStart );
		}

		private void OnResponse_DailyStart( JsonData jsonData, int errorCode )
		{
			if( GlobalFunction.IsSuccess( jsonData, errorCode ) == true )
			{
				m_controller.RemoveEvent();

				GlobalBase<BattleManager>.Instance.battleMode = UIResult_Manager.BattleMode.DAILY;
				// The selected index is passed on to the battle scene.
				GlobalBase<GameMain>.Instance.ChangeScene( GameMain.SCENE.BATTLE_DAILY, GetSelectDungeonIndex() );
			}
			else
			{
				m_controller.RemoveEvent();
			}
		}
		#endregion
	}
}

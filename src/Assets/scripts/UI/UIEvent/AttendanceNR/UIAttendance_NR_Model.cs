/*
 * AttendanceNRData holds one day's number and reward item, built from a JSON object or from a
 * table row. The model sits on the controller's MVC object. It stores the requested page, checks
 * with the server time whether the event is still running, and answers the controller's Open event
 * by queueing Viewer or Close. It also builds the day list for a page from TableAttendance_NR and
 * reports whether a reward can be claimed.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UIAttendance_NR
{
	//////////////////////////////////////////////////////////////////////////////////
	// Attendance Data
	//////////////////////////////////////////////////////////////////////////////////
	public class AttendanceNRData
    {
        public int day;
		public ItemData item_data;

        public AttendanceNRData(JsonData jsonData)
        {
			jsonData.To("day", ref day);

			// In this constructor item_data has no value yet, so the first branch always runs and
			// a new ItemData is built from the same JSON.
			if( item_data == null )		item_data	= new ItemData(jsonData);
			else						item_data.UpdateData(jsonData);
        }

		public AttendanceNRData(TableAttendance_NR.Data data)
		{
			day			= data.idx;

			item_data		= data.item_data;
		}
    }
	//////////////////////////////////////////////////////////////////////////////////
	
	
	
	//////////////////////////////////////////////////////////////////////////////////
	// MODEL
	//////////////////////////////////////////////////////////////////////////////////
	public class UIAttendance_NR_Model : MonoBehaviour, IModel
	{
		Page_Type			m_target_page	= Page_Type.New;

		IController m_controller;
		protected IController Controller{ get{ return m_controller; } }
		public	void SetController(IController controller)			{	m_controller	= controller;	}
		
		public void AddEvent(UIAttendance_NR_Controller.EVENT_TYPE event_type, params object[] args)
		{
			// The event goes back through the controller's queue, so it is dispatched on a later
			// Update and not here.
			Controller.AddEvent(new EventData((int)event_type, args));
		}



		////////////////////////////////////////////////////////////////////////
		// Defalut
		////////////////////////////////////////////////////////////////////////
		public void Release()
		{
		}
		
		public void Open(Page_Type target_page)
		{
			// Select Tab
			m_target_page	= target_page;

			// 페이지 갱신 시도
			OpenPage();
		}
		
		public void OpenPage()
		{
			// Must come first: it dequeues the current Open event and clears isProcessing;
			// otherwise the AddEvent below would be ignored.
			Controller.RemoveEvent();

			// Time
			if(IsOpen(m_target_page))
			{
				// The page is passed as args[0], which the Viewer case in UpdateEvent reads back.
				AddEvent(UIAttendance_NR_Controller.EVENT_TYPE.Viewer, m_target_page);
			}
			else
			{
				// 이벤트 종료
				UISystemMessage.ShowText(30000341 );
				// Shows the event-ended message, then queues Close so the controller closes
				// itself.
				AddEvent(UIAttendance_NR_Controller.EVENT_TYPE.Close);
			}
		}
		////////////////////////////////////////////////////////////////////////
		


		////////////////////////////////////////////////////////////////////////
		// Event
		////////////////////////////////////////////////////////////////////////
		public List<AttendanceNRData> GetEventDataList(Page_Type page_type)
		{
			List<AttendanceNRData> dataList = null;
			switch(page_type)
			{
			case Page_Type.New:
				// Only the New page builds a list; any other page type returns null.
				dataList = new List<AttendanceNRData>( 10 );
				TableAttendance_NR table	= SingletonBase<TableManager>.Instance.Get<TableAttendance_NR>();	
				for(int i = 0; i < (int)table.Count; ++i)
				{
					// Table keys start at 1: with a count of 7, rows 1 to 7 are read in order.
					TableAttendance_NR.Data data	= table.GetData( i + 1 );
					dataList.Add( new AttendanceNRData( data ) );
				}
				break;
			}

			return dataList;
		}

		public bool IsOpen(Page_Type page_type)
		{
			bool isOpen = false;
			
			switch(page_type)
			{
			case Page_Type.New:
				// The event is open only while its end time is strictly later than server time;
				// when the two are equal it counts as closed.
				isOpen |= (GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewLastTime > GlobalBase<TimeManager>.Instance.ServerTime);
				break;
			}
			
			return isOpen;
		}

		public bool IsReward(Page_Type page_type)
		{
			if(IsOpen(page_type) == false)
				return false;
						
			switch(page_type)
			{
			case Page_Type.New:
				// A reward is claimable only while the event is open and AttendanceNewYN is false.
				return !GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewYN;
			}
			
			return false;
		}

		////////////////////////////////////////////////////////////////////////
	}
	//////////////////////////////////////////////////////////////////////////////////
}

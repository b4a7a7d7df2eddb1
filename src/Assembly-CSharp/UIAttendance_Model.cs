/*
 * Holds attendance data and decides which attendance pages are open and which have a reward to
 * claim. The controller's Open event calls Open. The Monthly page opens at once; other pages first
 * request term data from the server, and the response fills the consecutive and accumulate data
 * before OpenPage. OpenPage ends the current event and queues a Viewer event for the target page,
 * while a failed response queues Close instead. Monthly entries come from a local table and the
 * other two pages from the server response.
 */
using System.Collections.Generic;
using UnityEngine;

using JalroRio;

namespace UIAttendance
{
	public class AttendanceData
	{
		public int day;
		public ItemData item_data;
		
		/// <summary>
		/// item_data is always null inside a constructor, so this branch always builds a new
		/// ItemData from the same JSON node that holds day.
		/// </summary>
		public AttendanceData(LitJson.JsonData jsonData)
		{
			ConvertJson.To(jsonData, "day", ref day);
			if (item_data == null)
				{ item_data = new ItemData(jsonData); }
			else
				{ item_data.UpdateData(jsonData); }
		}

		public AttendanceData(TableAttendance_Monthly.Data data)
		{
			day = data.idx;
			item_data = data.item_data;
		}
	}

	public class AttendanceEventData
	{
		public double start_time;
		public double end_time;
		public List<AttendanceData> m_lst;

		public AttendanceEventData(LitJson.JsonData jsonData)
		{
			UpdateData(jsonData);
		}

		/// <summary>
		/// Times are reset to 0 and the list is emptied before reading, so values missing from the
		/// new JSON do not keep old data. A null node leaves start_time at 0, which IsOpen treats
		/// as closed. The item key may hold an array of entries or a single object.
		/// </summary>
		public void UpdateData(LitJson.JsonData jsonData)
		{
			start_time = 0;
			end_time = 0;
			if (m_lst == null)
				{ m_lst = new List<AttendanceData>(5); }
			m_lst.Clear();

			if (jsonData != null)
			{
				ConvertJson.To(jsonData, "start_time", ref start_time);
				ConvertJson.To(jsonData, "end_time", ref end_time);

				if (jsonData.Keys.Contains("item"))
				{
					if (jsonData["item"].IsArray)
					{
						for (int i =0; i < jsonData["item"].Count; i++)
						{
							m_lst.Add(new AttendanceData(jsonData["item"][i]));
						}
					}
					else
					{
						m_lst.Add(new AttendanceData(jsonData["item"]));
					}
				}
			}
		}
	}

	public class UIAttendance_Model : MonoBehaviour, IModel
	{
		private Page_Type m_target_page = Page_Type.Main;
		private AttendanceEventData m_dataConsecutive;
		private AttendanceEventData m_dataAccumulate;

		private IController m_controller;
		protected IController Controller { get { return m_controller; } }
		public void SetController(IController controller) { m_controller = controller; }

		public void AddEvent(UIAttendance_Controller.EVENT_TYPE event_type, params object[] args)
        {
			Controller.AddEvent(new EventData((int) event_type, args));
        }

		#region IModel 멤버

        public void Release()
        {
        }

		#endregion IModel 멤버

		public void Open(Page_Type target_page)
		{
			m_target_page = target_page;
			if (m_target_page == Page_Type.Monthly)
			{
				OpenPage();
			}
			else
			{
				RequestAttendanceListTerm();
			}
		}

		public void OpenPage()
		{
			Controller.RemoveEvent();
			AddEvent(UIAttendance_Controller.EVENT_TYPE.Viewer, m_target_page);
		}

		/// <summary>
		/// Monthly and any other page give 0; the two event pages need their data to have been
		/// received.
		/// </summary>
		public double GetStartTime(Page_Type page_type)
		{
			switch (page_type)
			{
				case Page_Type.Accumulate:
					return m_dataAccumulate.start_time;

				case Page_Type.Consecutive:
					return m_dataConsecutive.start_time;
			}

			return 0;
		}

		public double GetEndTime(Page_Type page_type)
		{
			switch (page_type)
			{
				case Page_Type.Accumulate:
					return m_dataAccumulate.end_time;

				case Page_Type.Consecutive:
					return m_dataConsecutive.end_time;
			}
			return 0;
		}

		public List<AttendanceData> GetEventDataList(Page_Type page_type)
		{
			List<AttendanceData> lstEventData = null;
			switch (page_type)
			{
				case Page_Type.Monthly:
					lstEventData = new List<AttendanceData>(10);
					TableAttendance_Monthly table_monthly = SingletonBase<TableManager>.Instance.Get<TableAttendance_Monthly>();
					// Rows are read by keys 1 through Count in order, so a table of 28 rows gives
					// entries for keys 1 to 28.
					for (int i = 0; i < table_monthly.Count; i++)
					{
						TableAttendance_Monthly.Data monthly_data = table_monthly.GetData(i + 1);
						lstEventData.Add(new AttendanceData(monthly_data));
					}
					break;

				case Page_Type.Accumulate:
					// These cases return the stored list itself. They need a term response to have
					// arrived, since the data objects are only created there.
					lstEventData = m_dataAccumulate.m_lst;
					break;

				case Page_Type.Consecutive:
					lstEventData = m_dataConsecutive.m_lst;
					break;
			}

			return lstEventData;
		}

		public bool IsOpen(Page_Type page_type)
		{
			bool isOpen = false;
			switch (page_type)
			{
				case Page_Type.Monthly:
					isOpen = true;
					break;

				case Page_Type.Accumulate:
					// Open only when data exists, start_time is nonzero, and server time lies
					// strictly between start and end.
					if (m_dataAccumulate != null &&
						m_dataAccumulate.start_time != 0 &&
						m_dataAccumulate.start_time < GlobalBase<TimeManager>.Instance.ServerTime &&
						m_dataAccumulate.end_time > GlobalBase<TimeManager>.Instance.ServerTime)
					{
						isOpen = true;
					}

					break;

				case Page_Type.Consecutive:
					if (m_dataConsecutive != null &&
						m_dataConsecutive.start_time != 0 &&
						m_dataConsecutive.start_time < GlobalBase<TimeManager>.Instance.ServerTime &&
						m_dataConsecutive.end_time > GlobalBase<TimeManager>.Instance.ServerTime)
					{
						isOpen = true;
					}
					break;
			}
			return isOpen;
		}

		/// <summary>
		/// A page has a reward only while it is open and its matching user event flag is false.
		/// </summary>
		public bool IsReward(Page_Type page_type)
		{
			if (IsOpen(page_type) == false)
				{ return false; }

			switch (page_type)
			{
				case Page_Type.Monthly:
					return (GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceYN == false);

				case Page_Type.Accumulate:
					return (GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7YN == false);

				case Page_Type.Consecutive:
					return (GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3YN == false);
			}

			return false;
		}

		private bool IsGetData()
		{
			if (IsOpen(Page_Type.Accumulate) &&
				IsOpen(Page_Type.Consecutive))
			{
				return true;
			}

			return false;
		}

		#region API
		private void RequestAttendanceListTerm()
		{
			Dictionary<string, object> packget = GlobalFunction.GetBasePackget();

			JalroRio.SingletonBase<RequestHandler>.Instance.Request("/event/attendance/list.term", packget, ResponseAttendanceListTerm, true);
		}
		/// <summary>
		/// On success, creates or updates the event data only for keys present in the response and
		/// then opens the viewer. On failure, ends the current event and queues Close so the UI
		/// shuts.
		/// </summary>
		private void ResponseAttendanceListTerm(LitJson.JsonData jsonData, int errorCode)
		{
			if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
				if(jsonData.Keys.Contains("attendance_3"))
				{
					if (m_dataConsecutive == null)
						{ m_dataConsecutive = new AttendanceEventData(jsonData["attendance_3"]); }
					else
						{ m_dataConsecutive.UpdateData(jsonData["attendance_3"]); }
				}

				if(jsonData.Keys.Contains("attendance_7"))
				{
					if(m_dataAccumulate == null)
						{ m_dataAccumulate = new AttendanceEventData(jsonData["attendance_7"]); }
					else
						{ m_dataAccumulate.UpdateData(jsonData["attendance_7"]); }
				}

				OpenPage();
			}
			else
			{
				Controller.RemoveEvent();
				AddEvent(UIAttendance_Controller.EVENT_TYPE.Close);
			}
		}
		#endregion
	}
}

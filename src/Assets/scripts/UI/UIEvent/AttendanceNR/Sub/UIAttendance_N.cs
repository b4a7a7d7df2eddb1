/*
 * The New page of the attendance event. It shows the time left, fills one slot per day from the
 * model's table data, and marks each day's state from the user's attendance count. Clicking the
 * matching slot sends a reward request. On success, the response updates user data, plays the
 * receive effect on the day just claimed and asks for a new gift count. One specific error code
 * closes the page; any other response refreshes it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UIAttendance_NR.Sub
{
	public class UIAttendance_N : UIAttendance_NR_SubListBase
	{
		UILabel m_lblDesc;

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

				SetPageType( UIAttendance_NR.Page_Type.New );
				
				m_lblDesc 	= UITool.FindComponent<UILabel>(this.gameObject, "Anim/Content/lblDesc");
			}
		}

		public override void Refresh()
		{
			base.Refresh();
			
			// Time left is AttendanceNewLastTime minus ServerTime, cut to whole units by the int
			// cast.
			m_lblDesc.text = string.Format(GlobalFunction.GetString(30000351), UITool.ConvertTimeText((int)(GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewLastTime - GlobalBase<TimeManager>.Instance.ServerTime), false));

			int curReceiveCount			= GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewCount;
			// isReceived is true when AttendanceNewYN is false. With a count of 3 and isReceived
			// true, slot 3 gets the first flag set, and slots 0 to 2 get the second.
			bool isReceived 			= !GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewYN;
			
			for(int i = 0; i < SlotCount; i++)
				SetUpdateData( i, (i == curReceiveCount) && (isReceived == true), (i < curReceiveCount) );
		}
		
		protected override void SetSlot()
		{
			List<AttendanceNRData> dataList				= Model.GetEventDataList( ThisPageType );
			
			for(int i = 0; i < dataList.Count; i++)
			{
				UIAttendance_NR_Slot slot				= GetSlot(i);
				slot.SetData( dataList[i] );
				slot.gameObject.SetActive(true);
			}

			base.SetSlot();
		}
		
		protected override void OnClickSlot(int idx)
		{
			int curReceiveCount			= GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewCount;
			bool isReceived 			= !GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewYN;

			// The click must land one index past the count: with AttendanceNewCount 3, only idx 4
			// sends the request.
			if(isReceived == true && curReceiveCount == idx - 1 )
				RequestEventAttendanceNewReward();
		}

        private void RequestEventAttendanceNewReward()
        {
			Dictionary<string, object> post = GlobalFunction.GetBasePackget();

			SingletonBase<RequestHandler>.Instance.Request("/event/attendance/reward.new", post, OnResponseEventAttendanceNewReward);
        }

        private void OnResponseEventAttendanceNewReward(JsonData jsonData, int errorCode)
        {
			if(GlobalFunction.IsSuccess(jsonData, errorCode) == true)
			{
				GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
				UISystemMessage.ShowText(30000319);

				int index	= GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewCount;

				// Reads the count after UpdateData has applied the response, and plays the effect
				// on the slot one below it.
				SetReceiveEffect(index - 1);
				SingletonBase<GiftManager>.Instance.RequestGiftCount();
			}

			// The lobby mark is updated whether or not the request succeeded.
			UILobby lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
			if(lobby != null && lobby.IsActivate)
				lobby.UpdateNewMark();
			
			// This check runs even after a success branch; that error code shows the message and
			// goes back, and every other code refreshes the page.
			if(errorCode == 90001101)
			{
				UISystemMessage.ShowText(30000341);
				OnClickBack();
			}
			else
			{
				Refresh();
			}
        }
	}
}

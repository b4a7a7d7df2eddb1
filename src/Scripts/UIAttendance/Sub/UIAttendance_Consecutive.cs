/*
 * Shows a reward page whose slot states come from Attendance3Count and Attendance3YN, with a label
 * showing Attendance3CountConst, and claims a reward from the server when the next slot in line is
 * tapped. On open, the base class calls SetSlot to fill in the event period and slot data, and
 * then Refresh. Every list entry goes to a grid slot; there is no completion slot. A successful
 * claim updates the user data, places the receive effect on the claimed slot, requests the gift
 * count, updates the active lobby's new mark and refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using Global;
using LitJson;

using UICard;
using UIAttendance.Sub;

namespace UIAttendance.Sub
{
    /// <summary> 출석 </summary>
    public class UIAttendance_Consecutive : UIAttendance_SubListBase
    {
        UILabel                     m_lblDuringEventTime;
        UILabel                     m_lblCount;
        
        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();
                
                m_lblDuringEventTime = UITool.FindComponent<UILabel>( this, "Anim/Content/lblDuringEventTime" );
                m_lblCount           = UITool.FindComponent<UILabel>( this, "Anim/Content/lblCount" );

                SetPageType( Page_Type.Consecutive );
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            int user_count      = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3Count;
            bool enable_reward  = ! GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3YN;

            // The count label is formatted with Attendance3CountConst, not with the claimed count
            // used for the slot states below.
            m_lblCount.text     = string.Format( GlobalFunction.GetString( 30000339 ), GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3CountConst );
            
            for ( int i = 0 ; i < SlotCount ; ++i )
            {
                // Slot i is claimable only when i equals the claimed count and the reward flag is
                // unset, and it is blocked when i is below the count.
                SetUpdateData( i, i == user_count && enable_reward, i < user_count );
            }
        }

        protected override void SetSlot()
        {
            string format = string.Format( "{0} {1} ~ {2}", GlobalFunction.GetString( 30000333 ), 
                UITool.ConvertDateTimeText( GlobalBase<TimeManager>.Instance.GetLocalDateTime(Model.GetStartTime( ThisPageType ) ), 30000334 ), 
                UITool.ConvertDateTimeText( GlobalBase<TimeManager>.Instance.GetLocalDateTime(Model.GetEndTime( ThisPageType ) ), 30000334 ) );

            m_lblDuringEventTime.text = format;

            List<AttendanceData> lstData = Model.GetEventDataList( ThisPageType );

            for ( int i = 0; i < lstData.Count; ++i )
			{
                UIAttendance_Slot slot = GetSlot( i );
                // Every slot gets the same label key, so each slot formats its own day number into
                // that localized string.
                slot.idxStringKey = 30000339;
                slot.SetData( lstData[ i ] );
                slot.gameObject.SetActive( true );
			}

            base.SetSlot();
        }

        protected override void OnClickSlot( int idx )
        {
            // A closed event shows a message and returns to the lobby without sending a request.
            if ( false == Model.IsOpen( Page_Type.Consecutive ) )
            {
                UISystemMessage.ShowText( 30000341 );
                OnClickBack();
                return;
            }

            int eventCount      = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3Count;
            bool enable_reward  = ! GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3YN;

            // The tapped slot's day must be exactly one more than the claimed count, and the
            // reward must not be taken yet; for example, a count of 0 accepts day 1 only.
            if ( enable_reward && eventCount == idx - 1 )
            {
				RequestAttendanceRewardSeven();
            }
        }

        void RequestAttendanceRewardSeven()
        {
			Dictionary<string, object> post = GlobalFunction.GetBasePackget();

			// Posts the base packet to the reward.3 endpoint; the result is handled by
			// ResponseAttendanceRewardThree.
			SingletonBase<RequestHandler>.Instance.Request( "/event/attendance/reward.3", post, ResponseAttendanceRewardThree, Waiting:true );
        }

        void ResponseAttendanceRewardThree( JsonData jsonData, int ErrorCode )
        {
            if ( GlobalFunction.IsSuccess( jsonData, ErrorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
            {
                GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

                UISystemMessage.ShowText( 30000319 );

				int current_count = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3Count;
				// The updated count already includes this claim, so count - 1 is the index of the
				// claimed slot, where the effect is placed.
				SetReceiveEffect( current_count - 1 );

                GiftManager.Instance.RequestGiftCount();

                UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();

                if ( null != uiLobby && uiLobby.IsActivate )
                {
                    uiLobby.UpdateNewMark();
                }

                Refresh();
            }
            else
            {
                // A failed claim returns to the lobby.
                OnClickBack();
            }
        }
    }
}

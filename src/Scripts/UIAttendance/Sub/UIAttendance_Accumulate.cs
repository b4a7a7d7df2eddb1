/*
 * Shows a reward page with a grid of day slots plus one separate completion slot, and sends a
 * reward claim to the server when the player taps the slot that is next in line. On open, the base
 * class hides all slots, calls SetSlot to fill in the event period and the slot data, and then
 * calls Refresh. Refresh marks each slot as claimable or done from the user's Attendance7Count and
 * Attendance7YN values. A successful claim updates the shared user data, moves the receive effect,
 * asks for a new gift count, updates the lobby's new mark if the lobby is active, and redraws the
 * slots.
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
    /// <summary> 누적 출석 </summary>
    public class UIAttendance_Accumulate : UIAttendance_SubListBase
    {
        UILabel                     m_lblDuringEventTime;
        /// <summary>
        /// A slot outside the grid that takes the final entry of the event list; its click goes to
        /// the same OnClickSlot as the grid slots.
        /// </summary>
        UIAttendance_Slot           m_slotComplete;        
        /// <summary>
        /// A finish effect on the completion slot; it is hidden on every open and shown only when a
        /// claim lands on the completion slot.
        /// </summary>
        ResourceAttacher            m_fxReceiveFinish;

        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();
                
                m_lblDuringEventTime = UITool.FindComponent<UILabel>( this, "Anim/Content/lblDuringEventTime" );

                m_slotComplete       = UITool.FindComponent<UIAttendance_Slot>( this, "Anim/Content/Complete/Slot" );
                m_fxReceiveFinish    = UITool.FindComponent<ResourceAttacher>( m_slotComplete, "Effect" );
                m_fxReceiveFinish.targetActivate = false;

                m_slotComplete.onClickActivate  = OnClickSlot;

                SetPageType( Page_Type.Accumulate );
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            m_fxReceiveFinish.SetActive( false );
        }

        public override void Refresh()
        {
            base.Refresh();

            int user_count      = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7Count;
            bool enable_reward  = ! GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7YN;

            // Slot i is claimable only when i equals the claimed count and the reward flag is
            // unset, and it is blocked when i is below the count; for example, count 3 with the
            // flag false activates slot 3 and blocks slots 0 to 2.
            for ( int i = 0 ; i < SlotCount ; ++i )
            {
                SetUpdateData( i, i == user_count && enable_reward, i < user_count );
            }

            // The completion slot is activatable when the count equals SlotCount and is blocked
            // once the count exceeds 7; with 7 grid slots, a count of 7 activates it and a count
            // of 8 blocks it.
            m_slotComplete.UpdateData( SlotCount == user_count, 7 < user_count );
        }

        protected override void SetSlot()
        {
            // Builds the period label from a localized prefix and this page's start and end times,
            // converted to local time, in the form "prefix start ~ end".
            string format = string.Format( "{0} {1} ~ {2}", GlobalFunction.GetString( 30000333 ), 
                UITool.ConvertDateTimeText( GlobalBase<TimeManager>.Instance.GetLocalDateTime(Model.GetStartTime( ThisPageType ) ), 30000334 ), 
                UITool.ConvertDateTimeText( GlobalBase<TimeManager>.Instance.GetLocalDateTime(Model.GetEndTime( ThisPageType ) ), 30000334 ) );

            m_lblDuringEventTime.text = format;

            List<AttendanceData> lstData = Model.GetEventDataList( ThisPageType );

            for ( int i = 0; i < lstData.Count; ++i )
			{
                UIAttendance_Slot slot = null;
                
                // The last list entry goes to the completion slot, so the grid uses Count - 1
                // slots; for example, 8 entries give grid slots 0 to 6 plus the completion slot.
                if ( i == lstData.Count - 1)
                {
                    slot = m_slotComplete;
                    m_slotComplete.idxStringKey = 30000336;
                }
                else
                {
                    slot = GetSlot( i );
                    slot.idxStringKey = 30000335;
                }

                slot.SetData( lstData[ i ] );
                slot.gameObject.SetActive( true );
			}

            // The base call enables and repositions the grid after the slots have been activated.
            base.SetSlot();
        }

        protected override void OnClickSlot( int idx )
        {
            // A closed event shows a message and returns to the lobby through OnClickBack instead
            // of sending a request.
            if ( false == Model.IsOpen( Page_Type.Accumulate ) )
            {
                UISystemMessage.ShowText( 30000341 );
                OnClickBack();
                return;
            }

            int eventCount      = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7Count;
            bool enable_reward  = ! GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7YN;

            // idx is the day value from the clicked slot's data, so the claim is sent only when
            // the stored count equals day - 1 and the reward is not yet taken; for example, a
            // count of 2 accepts a tap on day 3.
            if ( enable_reward && eventCount == idx - 1 )
            {
				RequestAttendanceRewardSeven();
            }
        }

        void RequestAttendanceRewardSeven()
        {
			Dictionary<string, object> post = GlobalFunction.GetBasePackget();

			SingletonBase<RequestHandler>.Instance.Request( "/event/attendance/reward.7", post, ResponseAttendanceRewardSeven, Waiting:true );
        }

        void ResponseAttendanceRewardSeven( JsonData jsonData, int ErrorCode )
        {
            if ( GlobalFunction.IsSuccess( jsonData, ErrorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
            {
                GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

                UISystemMessage.ShowText( 30000319 );

                int current_count = GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7Count;

				// The updated count already includes this claim, so current_count - 1 is the index
				// just claimed. When it equals SlotCount, the claim was the completion slot: the
				// finish effect shows and the grid effect is hidden. For example, 7 grid slots and
				// a new count of 8 take this branch.
				if ( current_count - 1 == SlotCount )
				{
					m_fxReceiveFinish.SetActive( true );
                    SetReceiveEffect();
				}
				else
				{
					SetReceiveEffect( current_count - 1 );
				}

				
                // Asks for a fresh gift count; the lobby's new mark is then updated only if the
                // lobby exists and is active.
                GiftManager.Instance.RequestGiftCount();

                UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();

                if ( null != uiLobby && uiLobby.IsActivate )
                {
                    uiLobby.UpdateNewMark();
                }

                // Redraws the slot states from the updated counts.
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

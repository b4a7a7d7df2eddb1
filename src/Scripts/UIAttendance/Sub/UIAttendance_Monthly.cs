/*
 * Shows the monthly reward page. SetSlot binds each list entry to a grid slot, and Refresh marks
 * slots as claimable or blocked from AttendanceCount and AttendanceYN. Tapping the next slot in
 * line sends a claim. The response updates the user data and the effect only on success, while the
 * lobby new-mark update and Refresh run after every response. Closing the page tells the lobby
 * popup manager that the ATTENDANCE view has ended.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using Global;
using LitJson;
using UI_Lobby.LobbyPopup;
using UI_Lobby;

using UICard;
using UIAttendance.Sub;

namespace UIAttendance.Sub
{
    /// <summary> 출석 </summary>
    public class UIAttendance_Monthly : UIAttendance_SubListBase
    {
        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();
                
                SetPageType( Page_Type.Monthly );
            }
        }

        protected override void PostClose()
        {
            base.PostClose();

            // Runs after the base close, so the popup manager hears of the end of the ATTENDANCE
            // view each time this page closes.
            UILobbyPopupManager.Instance.EndView( UILobbyPopupManager.EPopup_Type.ATTENDANCE );
        }

        public override void Refresh()
        {
            base.Refresh();

            int user_count      = GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceCount;
            bool enable_reward  = ! GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceYN;

            for ( int i = 0 ; i < SlotCount ; ++i )
            {
                // Slot i is claimable when it equals the count and the flag is unset; for example,
                // count 4 with the flag false activates slot 4 and blocks slots 0 to 3.
                SetUpdateData( i, i == user_count && enable_reward, i < user_count );
            }
        }

        protected override void SetSlot()
        {
            List<AttendanceData> lstData = Model.GetEventDataList( ThisPageType );

            for ( int i = 0; i < lstData.Count; ++i )
			{
				UIAttendance_Slot slot = GetSlot( i );
				slot.SetData( lstData[ i ] );
                slot.gameObject.SetActive( true );
			}

            base.SetSlot();
        }

        protected override void OnClickSlot( int idx )
        {
            int eventCount = GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceCount;
            bool enable_reward = ! GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceYN;

            // There is no open check on this page; the claim depends only on day - 1 matching the
            // count and on the reward flag.
            if ( enable_reward && eventCount == idx - 1 )
            {
				RequestEventAttendanceReward();
            }
        }

        void RequestEventAttendanceReward()
        {
			Dictionary<string, object> post = GlobalFunction.GetBasePackget();

			SingletonBase<RequestHandler>.Instance.Request( "/event/attendance/reward", post, OnResponseEventAttendanceReward, Waiting:true );
        }

        void OnResponseEventAttendanceReward( JsonData jsonData, int errorCode )
        {
            if ( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
            {
                GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

                UISystemMessage.ShowText( 30000319 );

				int current_count = GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceCount;
				// count - 1 is the index just claimed, and the receive effect moves there.
				SetReceiveEffect( current_count - 1 );

                GiftManager.Instance.RequestGiftCount();
            }

            // These steps sit outside the success branch, so they also run after a failed
            // response.
            UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();

            if ( null != uiLobby && uiLobby.IsActivate )
            {
                uiLobby.UpdateNewMark();
            }

            Refresh();
        }
    }
}

/*
 * Drives the daily dungeon screen: a list of dungeon indices for the current weekday, a left panel
 * with name, avatar and rewards, and a right panel with the Play or Reset button. Selecting an
 * entry calls SetDungeonInfo, which stores the index in the model and redraws both panels. Buttons
 * ask the controller for Play, Entry_Reset or Close events, and PostOpen and PostClose call
 * RemoveEvent to finish the controller's Open and Close events. The deck panel is loaded beside
 * this view and is opened, animated and released with it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;



namespace UIMod_DailyDungeon
{
    public class ViewerDungeon_Daily : UIListBase<int>, IViewer
    {
        #region Private Variables
        IController m_controller;

        private UIDeck m_deckInfo;

        // left
        private UILabel m_lblDungeonName;
        private UICard.UIAvatarInfo m_infoAvatar;
        private UIGrid m_rewardGrid;
        private UIItemCardSlot m_rewardBaseSlot;
        private List<UIItemCardSlot> m_rewardItem;

        // right
        private UIButton m_btnPlay;
        private UILabel m_lblEntryCount;
        private UICard.UIItemInfo m_infoPlayPrice;

        private UIButton m_btnReset;
        private UILabel m_lblResetCount;
        private UICard.UIItemInfo m_infoResetPrice;


        // Last Select Info
        private static int m_lastSelectIndex;
		#endregion


		// Reference
		private UIDungeon_DailyInfo m_dailyInfo;


		#region UIBase
		public override void PlayAnim( bool isActive, bool force = false )
		{
			base.PlayAnim( isActive, force );

			if( m_deckInfo != null )
			{
				m_deckInfo.PlayAnim( isActive, force );
			}
		}

		protected override void Init()
		{
			if( IsInit.Equals( false ) )
			{
				base.Init();


				// Deck
				m_deckInfo = UIDeck.LoadPrefab( this.transform.parent );
				// m_lastSelectIndex is static, so the last selected entry carries over to every
				// later opening of the screen.
				this.baseSelectIndex = m_lastSelectIndex;


				// left
				Transform leftAnim = this.transform.FindChild( "Left/Anim" );
				Transform rightAnim = this.transform.FindChild( "Right/Anim" );


				this.m_lblDungeonName = UITool.FindComponent<UILabel>( leftAnim, "lblDungeonName" );
				this.m_infoAvatar = UITool.FindComponent<UICard.UIAvatarInfo>( leftAnim, "Spawn" );
				this.m_rewardGrid = UITool.FindComponent<UIGrid>( leftAnim, "Reward/Grid" );
				this.m_rewardBaseSlot = UITool.FindComponent<UIItemCardSlot>( leftAnim, "Reward/Grid/Slot" );

				this.m_rewardBaseSlot.gameObject.SetActive( false );


				// right
				this.m_btnPlay = UITool.FindComponent<UIButton>( rightAnim, "Buttons/btnPlay" );
				this.m_lblEntryCount = UITool.FindComponent<UILabel>( this.m_btnPlay, "lblEntryCount" );
				this.m_infoPlayPrice = UITool.FindComponent<UICard.UIItemInfo>( this.m_btnPlay, "Price" );

				// The click list is cleared and then set, so OnClickPlay is its only handler.
				this.m_btnPlay.onClick.Clear();
				EventDelegate.Set( this.m_btnPlay.onClick, new EventDelegate( OnClickPlay ) );

				this.m_btnReset = UITool.FindComponent<UIButton>( rightAnim, "Buttons/btnEntryReset" );
				this.m_lblResetCount = UITool.FindComponent<UILabel>( this.m_btnReset, "lblResetCount" );
				this.m_infoResetPrice = UITool.FindComponent<UICard.UIItemInfo>( this.m_btnReset, "Price" );

				this.m_btnReset.onClick.Clear();
				EventDelegate.Set( this.m_btnReset.onClick, new EventDelegate( OnClickEntryReset ) );

				UIButton btnInfo = UITool.FindComponent<UIButton>( rightAnim, "btnInfo" );
				EventDelegate.Set( btnInfo.onClick, new EventDelegate( OnClickInfo ) );


				// The info popup starts closed, and PrevOpen closes it again on each opening.
				m_dailyInfo = UITool.FindComponent<UIDungeon_DailyInfo>( this.transform, "Info" );
				m_dailyInfo.Close( true );
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();


			// The list is rebuilt from the model on every opening and then focused on the
			// remembered entry.
			this.SetData( Model.GetDungeonListIndex() );

			// Data 초기화 해준 다음에 실제 Focus 변경
			this.Reset();
			this.SetFocus( this.baseSelectIndex, true );

			// deck Info
			m_deckInfo.Open( true );

			// Reset Info
			this.m_dailyInfo.Close( true );
		}

		protected override void PostOpen()
		{
			base.PostOpen();

			// The controller's Open event sent the info request whose success opened this view.
			// Ending the event here means queued events run only after opening has finished.
			Controller.RemoveEvent();
		}

		protected override void PostClose()
		{
			base.PostClose();

			// Closing releases the deck first and then ends the Close event.
			Release();

			Controller.RemoveEvent();
		}

		public override void Release()
		{
			// m_deckInfo is set only by Init, so it is released only after Init has run.
			if( IsInit )
			{
				this.m_deckInfo.Release();
				this.m_deckInfo = null;
			}

			base.Release();
		}

		public override void Refresh()
		{
			base.Refresh();

			// Redraws with the stored index, so counts changed by an entry reset are shown.
			SetDungeonInfo( Model.GetSelectDungeonIndex() );
		}


		#region Button Event
		public override void OnClickBack()
		{
			if( isDisableBackButton == true )
				return;

			// Back closes the innermost layer first: a deck popup, then the info popup, and only
			// then the screen.
			if( m_deckInfo.IsOnPopup() )
			{
				m_deckInfo.OnClickBack();
			}
			else if( m_dailyInfo.IsActive )
			{
				m_dailyInfo.OnClickBack();
			}
			else
			{
				// The manager copies this flag, so back stays blocked until RemoveEvent is called.
				isDisableBackButton = true;
				Controller.AddEvent( new EventData( ( int )UIDungeon_DailyManager.EVENT_TYPE.Close ) );
			}
		}
		#endregion
		#endregion


		#region UIListBase
		protected override void SetSelectData( int data )
		{
			base.SetSelectData( data );

			// The base list's m_selectIndex is then kept in the static field for the next opening.
			SetDungeonInfo( data );

			// SetInfo
			m_lastSelectIndex = this.m_selectIndex;
		}
		#endregion


        #region My Functions
        public void SetController( IController controller )
        {
            m_controller = controller;
        }


        #region Properties
        protected IController Controller
        {
            get
            {
                return m_controller;
            }
        }

        protected ModelDungeon_Daily Model
        {
            get
            {
                return ( Controller.Model() as ModelDungeon_Daily );
            }
        }
        #endregion


        // 던전 데이터 세팅
        private void SetDungeonInfo( int dungeonIndex )
        {
            // The model's selection must be set first, because every Model lookup below reads it.
            Model.SetSelectDungeonIndex( dungeonIndex );

            TableDungeonDaily.Data dailyData = Model.GetDungeonData_Select();

            m_lblDungeonName.text = GlobalFunction.GetString( dailyData.name_idx );
            ( ( UICard.UIUnitInfo )m_infoAvatar ).SetData( dailyData.avatar_idx, false );

            // reward
            SetReward( dailyData.reward_idx );


			bool isLock = Model.IsLock_Select();
			// Remaining counts are the table limits minus DungeonManager's counts, and they can
			// drop to zero or below.
			int entryCount = dailyData.entry_cnt - Model.GetEntryCount();
			int resetCount = dailyData.reset_cnt - Model.GetResetCount();
			bool isReset = false;

			// Example: entry_cnt 3 with 3 used gives entryCount 0, and reset_cnt 2 with 1 used
			// gives resetCount 1, so Reset shows with 1 of 2. With no resets left, Play stays
			// shown but disabled.
			if( entryCount <= 0 && resetCount > 0 )
				isReset = true;

			m_btnPlay.gameObject.SetActive( !isReset );		// Play 버튼은 Reset 상황일때는 숨김
			m_btnReset.gameObject.SetActive( isReset );		// Reset 버튼은 Reset 상황일때만 보여짐

			// Both prices are filled every time, even though only one button is shown.
			m_infoPlayPrice.SetData_Price( Global.EDEF_ITEM_TYPE.WING, dailyData.need_wing, true );
			m_infoResetPrice.SetData_Price( Global.EDEF_ITEM_TYPE.RUBY, dailyData.reset_ruby, true );

			// A locked dungeon disables Play, and running out of entries also disables it below,
			// whatever the lock state.
			UITool.SetButtonEnable( m_btnPlay, !isLock, true );
			if( isReset == false )
			{
				if( entryCount <= 0 )
				{
					m_lblEntryCount.text = string.Format( GlobalFunction.GetString( 10180019 ), entryCount, dailyData.entry_cnt );
					UITool.SetButtonEnable( m_btnPlay, false, true );
				}
				else
				{
					m_lblEntryCount.text = string.Format( GlobalFunction.GetString( 10180018 ), entryCount, dailyData.entry_cnt );
				}
			}
			else
			{
				m_lblResetCount.text = string.Format( GlobalFunction.GetString( 10180020 ), resetCount, dailyData.reset_cnt );
			}
        }

		#region SetReward
		private void SetReward( int rewardIdx )
		{
			// The card pool is created on first use and reused for later selections.
			if( m_rewardItem == null )
			{
				m_rewardItem = new List<UIItemCardSlot>();
			}

			TableReward.Data rewardData = SingletonBase<TableManager>.Instance.Get<TableReward>().GetData( rewardIdx );


			// Hide
			for( int i = 0; i < m_rewardItem.Count; i++ )
			{
				m_rewardItem[i].gameObject.SetActive( false );
			}

			// Active
			for( int i = 0; i < rewardData.item_type.Count; i++ )
			{
				while( m_rewardItem.Count <= i )
				{
					m_rewardItem.Add( NGUITools.AddChild( m_rewardGrid.gameObject, m_rewardBaseSlot.gameObject ).GetComponent<UIItemCardSlot>() );
				}

				m_rewardItem[i].gameObject.SetActive( true );
				m_rewardItem[i].SetData_ItemInfo( rewardData.item_type[i], rewardData.item_idx[i] );
				m_rewardItem[i].SetData_Count( rewardData.cnt_min[i] );
			}

            // Resetting
            m_rewardGrid.enabled = true;
            // hideInactive makes Reposition skip the hidden pooled cards.
            m_rewardGrid.hideInactive = true;
			m_rewardGrid.Reposition();
		}
		#endregion
        #endregion


        #region EventFunctions
        #region Button Evnet
        private void OnClickPlay()
        {
			TableDungeonDaily.Data dailyData = Model.GetDungeonData_Select();

			// When the wing check returns false, no Play event is queued.
			if( GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.WING, dailyData.need_wing ) == false )
			{
				return ;
			}

            Controller.AddEvent( new EventData( ( int )UIDungeon_DailyManager.EVENT_TYPE.Play ) );
        }

        private void OnClickEntryReset()
        {
            TableDungeonDaily.Data dailyData = Model.GetDungeonData_Select();

            int resetCount = dailyData.reset_cnt - Model.GetResetCount();
			string title = GlobalFunction.GetString( 10040114 );
			string desc = string.Format( GlobalFunction.GetString( 10180014 ), resetCount, dailyData.reset_cnt, dailyData.entry_cnt );
            
            // Rubies are checked only after the player confirms, in OnDelegateEntryReset, which
            // closes this popup before checking.
            PopupManager.instance.AddUseResourcePopup( title, desc, Global.EDEF_CASH_TYPE.RUBY, dailyData.reset_ruby, new EventDelegate( OnDelegateEntryReset ) );
		}

        private void OnDelegateEntryReset()
        {
            PopupManager.instance.Close( false );

			TableDungeonDaily.Data dailyData = Model.GetDungeonData_Select();

			if( GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.RUBY, dailyData.reset_ruby ) == false )
			{
				return ;
			}

			Controller.AddEvent( new EventData( ( int )UIDungeon_DailyManager.EVENT_TYPE.Entry_Reset ) );
        }

		private void OnClickInfo()
		{
			// Open picks its tab from m_week_type, so the weekday must be set before Open is
			// called.
			m_dailyInfo.m_week_type = Model.GetWeekType();
			m_dailyInfo.Open();
		}
        #endregion
        #endregion
    }
}

/*
 * Lists avatar units as slots, either every avatar in the unit table or only those the user owns,
 * and focuses the currently selected one when it opens. Opening records the selected avatar's
 * costume index and prefab. Closing an active list first runs Check_UnitPooling, which compares
 * that record with the current selection; when it changed, it reloads the avatar unit pool and
 * respawns the avatar in the lobby, and only then lets the base close finish. Slot clicks and HP
 * recovery events go to the owner through onClickSlot and onAvatarHPRecovery.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JalroRio;

namespace UIArmy
{
	public class UIArmy_AttackAvatarList : UIListBase<int> , IUIArmyList
	{
		public bool			m_allView = false;		
		public System.Action<int>	onClickSlot;
		public System.Action	onAvatarHPRecovery;

		/// <summary>
		/// True while Check_UnitPooling runs; a second call during that time returns at once.
		/// </summary>
		bool                    m_reloading;

		int     backup_custumeIdx;
		string  backup_custumeName;


		public bool Reloading
		{
			get
			{
				return m_reloading;
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();
		
			m_reloading = false;

			DataUpdate();
			// Records the costume in use at open time, the baseline Check_UnitPooling compares
			// against on close.
			Set_BackUpData();
		}
		protected override void PostOpen()
		{
			base.PostOpen();

			// baseSelectIndex was set by SetBaseIndex during PrevOpen, so the selected avatar gets
			// focus.
			SetFocus( baseSelectIndex , true );
		}

		public override void Close( bool waitAnim = true )
		{
			if( IsActive )
			{
				// base.Close runs from the coroutine's callback, so the list stays open until the
				// avatar check and any reload finish.
				StartCoroutine( Check_UnitPooling( ( bool isResult ) =>
				                                  {
					base.Close( waitAnim );
				}
				                                  ) );
			}
			else
			{
				base.Close( waitAnim );
			}
		}

		void DataUpdate()
		{
			TableUnit		table_unit		= JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnit >();
			
			List<int>		avatar_idx_list	= new List<int>( table_unit.GetDataIdxArray( 1 ) );
			List<int>		avatar_data		= new List<int>(2);
			
			if( m_allView )
			{
				// In all-view mode the table list is used as is, including avatars the user does
				// not own, which GetViewType then shows as locked.
				avatar_data = avatar_idx_list;
			}
			else
			{
				for( int i = 0; i < avatar_idx_list.Count; ++i )
				{
					if( JalroRio.GlobalBase< UserDataManager >.Instance.users_avatars.ContainsKey( avatar_idx_list[i] ) )
					{
						avatar_data.Add( avatar_idx_list[ i ] );
					}
				}
			}
			
			SetData( avatar_data );
			SetBaseIndex();
		}
		void SetBaseIndex()
		{
			// Stays 0 when no listed avatar is marked selected; if the third entry is the selected
			// owned avatar, it becomes 2.
			baseSelectIndex = 0;

			for( int i = 0; i < DataList.Count; ++i )
			{
				if( JalroRio.GlobalBase< UserDataManager >.Instance.users_avatars.ContainsKey( DataList[i] ) )
				{
					UserDataManager.Users_Avatar unit_data = JalroRio.GlobalBase< UserDataManager >.Instance.users_avatars[ DataList[i] ];

					if( unit_data.Select )
					{
						baseSelectIndex = i;
						break;
					}
				}
			}
		}

		#region IUIArmyList implementation

		/// <summary>
		/// The selected owned avatar shows as Use, other owned ones as Select and unowned ones as
		/// Lock; Buy is never returned here.
		/// </summary>
		public EViewType GetViewType( int unitIndex )
		{
			if( JalroRio.GlobalBase< UserDataManager >.Instance.users_avatars.ContainsKey( unitIndex ) )
			{
				UserDataManager.Users_Avatar unit_data = JalroRio.GlobalBase< UserDataManager >.Instance.users_avatars[ unitIndex ];

				if( unit_data.Select == true )
				{
					return EViewType.Use;
				}
				else
				{
					return EViewType.Select;
				}
			}
			else
			{
				return EViewType.Lock;
			}
		}

		#endregion

		protected override void OnUpdateItem( int index , GameObject go )
		{
			base.OnUpdateItem( index , go );

			UIArmy_AvatarSlot slot = JalroRio.UITool.FindComponent<UIArmy_AvatarSlot>( go );

			if( slot != null )
			{
				// Assigned rather than added, so a recycled slot object keeps a single handler
				// pointing at this list.
				slot.onAvatarHPRecovery = new System.Action( AvatarHPRecovery );
			}
		}

		public void AvatarHPRecovery()
		{
			if( onAvatarHPRecovery != null )
			{
				onAvatarHPRecovery();
			}
		}

		public void OnClick_AvatarUse( int unitIndex )
		{
			if( onClickSlot != null ) onClickSlot( unitIndex );
		}

		/// <summary>
		/// These slot button handlers do nothing in this list; a tap on an already selected slot
		/// reaches OnClick_AvatarUse instead.
		/// </summary>
		public void OnClick_Use( int unitIndex )
		{
		}
		public void OnClick_Select( int unitIndex )
		{
		}
		public void OnClick_Buy( int unitIndex )
		{
		}
		public void OnClick_Lock( int unitIndex )
		{
		}


		
		public override void OnClickBack()
		{
			base.OnClickBack();

			// Goes through the overridden Close, so the avatar reload check also runs on back.
			Close();
		}

		void Set_BackUpData()
		{
			// Stays -1 and empty when no owned avatar is marked selected.
			backup_custumeIdx   = -1;
			backup_custumeName  = string.Empty;

			TableUnitCostume tableUnitCostume = JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnitCostume >();
			string[] prefabNameArray = tableUnitCostume.GetPrefabArray();

			var Costumeetor = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.GetEnumerator();
			while ( Costumeetor.MoveNext() )
			{
				if ( Costumeetor.Current.Value.Select )
				{
					backup_custumeIdx   = Costumeetor.Current.Value.Costume_Idx;
					backup_custumeName  = tableUnitCostume.GetData( backup_custumeIdx ).prefab;
					break;
				}
			}
		}

		IEnumerator Check_UnitPooling( System.Action< bool > isReload )
		{
			bool g = true;

			if( m_reloading == true )
			{
				yield break;
			}

			m_reloading = true;


			JalroRio.SingletonBase< UIManager >.Instance.ShowIndicator( true , false , 0f );


			bool isReload_Avatar = false;

			// 체크 1. 선택 된 아바타가 변경되었는가.
			{
				int nowCostumeIdx   = -1;
				string prefabname	= string.Empty;
				
				TableUnitCostume tableUnitCostume = JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnitCostume >();

				var Costumeetor = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.GetEnumerator();
				while ( Costumeetor.MoveNext() )
				{
					if ( Costumeetor.Current.Value.Select )
					{
						nowCostumeIdx = Costumeetor.Current.Value.Costume_Idx;
						prefabname = tableUnitCostume.GetData( nowCostumeIdx ).prefab;
						break;
					}
				}

				// 아바타 코스튬의 idx와 프리팹 명이 모두 다르면 변경된 것으로 간주. idx를 유저 데이터로 불러올 때 모든 코스튬 명을 호출하는 시간을 줄이기 위함.
				isReload_Avatar = ( backup_custumeIdx != nowCostumeIdx && backup_custumeName != prefabname );
				
				// Both the index and the prefab name must differ: a backup of index 5 with prefab
				// X against index 7 with the same prefab X gives no reload.
				if( isReload_Avatar == true )
				{
					yield return StartCoroutine( JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit( true ) );

					// Respawns the selected avatar only in the lobby scene, and only after the
					// pool has loaded.
					if( JalroRio.GlobalBase< GameMain >.Instance.CurrentScene == GameMain.SCENE.LOBBY )
					{
						int handlingAvatarIdx = JalroRio.GlobalBase< UserDataManager >.Instance.GetSelectedAvatarIDX();

						JalroRio.SingletonBase< UnitManager >.Instance.Spawn( handlingAvatarIdx , true );
					}
				}
			}

			yield return YieldInsturctionCache.WaitForSeconds(0.1f);
			if(isReload != null )
			{
				// g is always true, so the callback receives whether a reload happened; Close
				// ignores the value.
				isReload( isReload_Avatar == g );
			}
			
			// The flag is cleared and the indicator hidden only after the callback, so base.Close
			// has already run by then.
			m_reloading = false;

			JalroRio.SingletonBase<UIManager>.Instance.ShowIndicator( false , false , 0 );
		}
	}
}

/*
 * Lays out one clan-war stage slot per table stage and centres the view on the current stage. Init
 * uses the existing "Slot" child as slot 0 and clones it under the same parent for the rest. It
 * then places each slot at its table position, gives it its index and opens it. PrevOpen runs
 * Refresh, which refreshes every slot and centres on the slot at the clear-stage index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using Global;

namespace UIClan.ClanWar
{
	/// <summary>
	/// UIClan_ClanWar_StageList
	/// </summary>
	public class UIClan_ClanWar_StageList : UIObjectBase
	{
		#region Variable

		private UICenterOnChild									m_centerOnChild;
		private List<UIClan_ClanWar_StageSlot>				m_lstSlot;

		#endregion //Variable

		#region Init

		protected override void Init( )
		{
			if( IsInit.Equals( false ) )
			{
				base.Init( );
				if( m_lstSlot == null )
				{
					m_lstSlot			= new List<UIClan_ClanWar_StageSlot>( );
				}

				Transform							source			= base.transform;
				m_centerOnChild										= source.GetComponent<UICenterOnChild>();

				GameObject							goSlot			= UITool.FindGameObject( source, "Slot" );
				m_lstSlot.Add( goSlot.GetComponent<UIClan_ClanWar_StageSlot> ());
				for( int i = 0; i < SingletonBase<TableManager>.Instance.TableClanWarStage.StageCount; ++i )
				{
					//항목추가
					if( m_lstSlot.Count <= i )
					{
						GameObject						go			= NGUITools.AddChild( goSlot.transform.parent.gameObject, goSlot );
						m_lstSlot.Add( go.GetComponent<UIClan_ClanWar_StageSlot>( ) );
					}
					

					//위치설정
					UnityEngine.Vector3					pos			= m_lstSlot[ i ].transform.localPosition;
					// Only x and y come from the stage table; z keeps the slot's existing local
					// value.
					pos.x											= SingletonBase<TableManager>.Instance.TableClanWarStage.GetPosition( i ).x;
					pos.y											= SingletonBase<TableManager>.Instance.TableClanWarStage.GetPosition( i ).y;
					m_lstSlot[ i ].transform.localPosition			= pos;

					//데이터설정
					m_lstSlot[ i ].SetData( i );
					// Each slot is opened during setup, and PrevOpen later refreshes them through
					// Refresh.
					m_lstSlot[ i ].Open( true );
				}
			}
		}


		protected override void PrevOpen( )
		{
			base.PrevOpen( );
			Refresh( );
		}

		#endregion //Init

		#region Update

		public override void Refresh( )
		{
			base.Refresh( );
			for( int i = 0; i < m_lstSlot.Count; ++i )
			{
				m_lstSlot[ i ].Refresh( );
			}
			
			int		clearStage		= Clan.ClanFunction.GetWar_ClearStage( );
			int		stageCount		= SingletonBase<TableManager>.Instance.TableClanWarStage.StageCount;
			// Clamps the index to the last slot so a fully cleared war still centres on a slot
			// that exists; for example, 10 cleared of 10 stages centres on index 9.
			if( clearStage >= stageCount )
			{
				clearStage				= stageCount - 1;
			}

			// Recenter runs before CenterOn, so the centring starts from the current layout before
			// moving to the chosen slot.
			m_centerOnChild.Recenter( );
			m_centerOnChild.CenterOn( m_lstSlot[clearStage].transform );
		}
		#endregion //Update
	}
}

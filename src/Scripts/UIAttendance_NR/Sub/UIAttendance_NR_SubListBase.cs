/*
 * Manages the reward slot list shared by the list pages. Init finds the grid and hides the
 * template slot and the receive effect; GetSlot clones the template on demand and wires each
 * clone's click to the subclass's OnClickSlot. Every open hides the effect and all slots, then
 * calls the subclass's SetSlot, which fills and activates the slots it needs and ends with the
 * grid layout here, and then calls Refresh. Slots are never destroyed, so SlotCount counts every
 * slot created so far.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using Global;

namespace UIAttendance_NR.Sub
{
    /// <summary> 보상 리스트 부분의 처리 전담 </summary>
    public abstract class UIAttendance_NR_SubListBase : UIAttendance_NR_SubBase
    {
		UIGrid                      m_grid;

        UIAttendance_NR_Slot        m_slotBase;
        List<UIAttendance_NR_Slot>  m_lstSlot;

        ResourceAttacher            m_fxReceive;

        protected int SlotCount { get { return m_lstSlot.Count; } }

        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();

                if ( null == m_lstSlot )
                {
                    m_lstSlot = new List<UIAttendance_NR_Slot>();
                }

                // If Content itself has no UIGrid, the lookup falls back to its child named Grid.
                m_grid      = UITool.FindComponent<UIGrid>( transform, "Anim/Content" );

                if ( null == m_grid )
                {
                    m_grid      = UITool.FindComponent<UIGrid>( transform, "Anim/Content/Grid" );
                }

				m_slotBase = UITool.FindComponent<UIAttendance_NR_Slot>( m_grid, "Slot" );
                m_slotBase.gameObject.SetActive( false );

                m_fxReceive = UITool.FindComponent<ResourceAttacher>( transform, "Anim/Effect" );
                m_fxReceive.targetActivate = false;
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            SetReceiveEffect();

            // Hiding every slot first means only the slots that SetSlot reactivates stay visible
            // on this open.
            for ( int i = 0; i < m_lstSlot.Count; ++i )
            {
                m_lstSlot[ i ].gameObject.SetActive( false );
            }

            SetSlot();
            Refresh();
        }

        protected void SetUpdateData( int target_num, bool isActivate, bool isBlock )
        {
            // target_num must be below SlotCount; unlike GetSlot, this does not create slots.
            m_lstSlot[ target_num ].UpdateData( isActivate, isBlock );
        }

        protected UIAttendance_NR_Slot GetSlot( int num )
        {
            if ( null == m_lstSlot )
            {
                m_lstSlot = new List<UIAttendance_NR_Slot>();
            }

			// Creates any missing slots up to num; for example, asking for 5 with 3 existing slots
			// clones slots 3, 4 and 5, named Slot_03 to Slot_05.
			for ( int i = m_lstSlot.Count; i <= num; ++i )
            {
                GameObject objNew = NGUITools.AddChild( m_grid.gameObject, m_slotBase.gameObject );
                objNew.SetActive( false );
                objNew.name = string.Format( "Slot_{0}", i.ToString( "00" ) );

                m_lstSlot.Add( objNew.GetComponent<UIAttendance_NR_Slot>() );
                m_lstSlot[ i ].onClickActivate = OnClickSlot;
            }

            return m_lstSlot[ num ];
        }

        /// <summary>
        /// The default of -1 hides the effect; any other value moves the effect onto that slot,
        /// creating the slot if needed.
        /// </summary>
        protected void SetReceiveEffect( int target_num = -1 )
        {
            if ( -1 == target_num )
            {
                m_fxReceive.SetActive( false );
            }
            else
            {
                Transform pos_target = GetSlot( target_num ).transform;
                m_fxReceive.transform.position = pos_target.position;                
                m_fxReceive.SetActive( true );
            }            
        }

        protected abstract void OnClickSlot( int num );

        protected virtual void SetSlot()
        {
            m_grid.enabled = true;
            m_grid.Reposition();
        }
    }
}

/*
 * Builds the page-selection screen. At Init, it clones a hidden template slot once for each page
 * type other than Main and Max, gives each clone a title and icon, and binds its button to
 * OnClickSlot with that type as the parameter. Each open sets every slot's block overlay from
 * whether the model reports the page as open, and its new mark from whether a reward is pending,
 * then repositions the grid. Clicking an open page raises an OPEN_VIEWER event through the
 * controller; clicking a closed page only shows a message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using Global;

namespace UIAttendance.Sub
{
    /// <summary> 해당 이벤트 페이지 선택 화면 </summary>
    public class UIAttendance_Main : UIAttendance_SubBase
    {
		UIGrid						        m_grid;
        /// <summary>
        /// Keyed by page type so that PrevOpen can query the model for each page; the capacity of 2
        /// is only an initial size and grows as types are added.
        /// </summary>
        Dictionary<Page_Type, MainSlot>     m_lstSlot;

        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();

                if ( null == m_lstSlot )
                {
                    m_lstSlot = new Dictionary<Page_Type, MainSlot>( 2 );
                }

                m_grid      = UITool.FindComponent<UIGrid>( this, "Anim/Content/Grid" );
                // The template slot stays inactive; only its clones are shown.
                GameObject objSlot = UITool.FindGameObject( m_grid, "Slot" );
                objSlot.SetActive( false );

                // Enum.GetValues yields every Page_Type value, so any type other than Main and Max
                // gets a slot here.
                foreach( Page_Type _type in System.Enum.GetValues( typeof(Page_Type) ) )
                {
                    if ( Page_Type.Main == _type || Page_Type.Max == _type )
                    {
                        continue;
                    }

                    GameObject objNew   = NGUITools.AddChild( m_grid.gameObject, objSlot );
                    MainSlot main_slot  = new MainSlot();
                    
                    main_slot.Init( objNew, _type ); 

                    UIButton btn            = UITool.FindComponent<UIButton>( objNew );
                    // The NGUI EventDelegate finds OnClickSlot by name on this component, and
                    // parameters[0] carries the page type, so one method serves every slot.
                    EventDelegate onClick   = new EventDelegate( this, "OnClickSlot" );
                    onClick.parameters[ 0 ] = new EventDelegate.Parameter( _type );
                    EventDelegate.Set( btn.onClick, onClick );

                    // Dictionary.Add throws on a duplicate key, so each page type can be added
                    // only once.
                    m_lstSlot.Add( _type, main_slot );
                }

                SetPageType( Page_Type.Main );
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            foreach ( Page_Type _type in m_lstSlot.Keys )
            {
                m_lstSlot[ _type ].SetActive( true );
                // The block overlay shows when the page is closed, and the new mark shows when the
                // model reports a reward for that page.
                m_lstSlot[ _type ].SetBlockActivate( false == Model.IsOpen( _type ) );
                m_lstSlot[ _type ].SetNewMarkActivate( Model.IsReward( _type ) );
            }

            // The grid is re-enabled and repositioned after the visibility changes so that the
            // active slots are laid out again.
            m_grid.enabled = true;
            m_grid.Reposition();
        }

        void OnClickSlot( Page_Type page_type )
        {
            if ( Model.IsOpen( page_type ) )
            {
                // Open pages are switched through a controller event, not by opening the viewer
                // directly.
                Controller.AddEvent( new EventData( UIAttendance_Controller.EECV.OPEN_VIEWER, page_type ) );
            }
            else
            {
                UISystemMessage.ShowText( 30000341 );
            }
        }


        /// <summary>
        /// Wraps one cloned slot object and holds its new-mark and block children, plus the page
        /// type that chose its title and icon.
        /// </summary>
        sealed class MainSlot
        {
            GameObject      m_objTarget;
            GameObject      m_objNewMark;
            GameObject      m_objBlock;

            Page_Type       m_PageType;

            public MainSlot()
            {
            }

            public void Init( GameObject objTarget, Page_Type page_type )
            {
                m_objTarget                     = objTarget;
                m_PageType                      = page_type;
                m_objNewMark                    = UITool.FindGameObject( m_objTarget, "imgNewMark" );
                m_objBlock                      = UITool.FindGameObject( m_objTarget, "Block" );

                UpdateData();
            }

            public void UpdateData()
            {
                string title        = string.Empty;
                string icon_atlas   = string.Empty;

                // Page types with no case here keep an empty title and sprite name.
                switch ( m_PageType )
                {
                    case Page_Type.Monthly:     title = GlobalFunction.GetString( 30000340 );    icon_atlas = "Icon_mission_quest_monthly";              break;
                    case Page_Type.Accumulate:  title = GlobalFunction.GetString( 30000331 );    icon_atlas = "Icon_mission_quest_weekly";               break;
                    case Page_Type.Consecutive: title = GlobalFunction.GetString( 30000337 );    icon_atlas = "Icon_Side_GC";                             break;
                }

                UILabel lblTitle    = UITool.FindComponent<UILabel>( m_objTarget, "lblTitle" );
                lblTitle.text       = title;
                UISprite imgIcon    = UITool.FindComponent<UISprite>( m_objTarget, "imgIcon" );
                imgIcon.spriteName  = icon_atlas;
            }

            public void SetActive( bool isActive )
            {
                // These null checks skip the call when the object was never set.
                if ( null != m_objTarget )
                {
                    m_objTarget.SetActive( isActive );
                }
            }
            public void SetNewMarkActivate( bool isActive )
            {
                if ( null != m_objNewMark )
                {
                    m_objNewMark.SetActive( isActive );
                }
            }

            public void SetBlockActivate( bool isActive )
            {
                if ( null != m_objBlock )
                {
                    m_objBlock.SetActive( isActive );
                }
            }
        }
    }
}

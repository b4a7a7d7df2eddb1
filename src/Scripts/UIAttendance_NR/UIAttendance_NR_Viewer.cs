/*
 * Hosts sub pages for each Page_Type except Max, but LoadPrefab has a path only for Page_Type.New,
 * so New is the only page that can be created. Init instantiates that prefab under this object,
 * hands it the controller and keeps it hidden in a dictionary. Open with a page type stores that
 * type as current, and PrevOpen opens that page and closes any other active page. Close is
 * forwarded to every active page, while back navigation and the animation time use only the
 * current page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using Global;
using LitJson;
using UICard;
using UI_Lobby.LobbyPopup;
using UI_Lobby;

using Vectrosity;
using UIAttendance_NR.Sub;

namespace UIAttendance_NR
{
    /// <summary> NR 전용 </summary>
    public class UIAttendance_NR_Viewer : JalroRio.UIObjectBase, IViewer
    {
        /// <summary>
        /// Set by Open(Page_Type) before the base Open; any type other than New has no entry in
        /// m_dicPage, so no page opens.
        /// </summary>
        Page_Type                                                   currentPage;
        Dictionary<Page_Type, UIAttendance_NR.Sub.UIAttendance_NR_SubBase>  m_dicPage;

        IController m_controller;

        protected IController Controller { get { return m_controller; } }

        public void SetController( IController controller )
        {
            m_controller = controller;
        }

        protected override void Init()
        {
            if ( IsInit.Equals( false ) )
            {
                base.Init();

                if ( null == m_dicPage )
                {
                    m_dicPage = new Dictionary<Page_Type, UIAttendance_NR.Sub.UIAttendance_NR_SubBase>();
                }

                foreach(Page_Type _type in System.Enum.GetValues(typeof(Page_Type)))
                {
                    if ( Page_Type.Max == _type )
                    {
                        continue;
                    }

                    GameObject prefabPage = LoadPrefab( _type );

                    if ( null != prefabPage )
                    {
                        GameObject objNew = NGUITools.AddChild( gameObject, prefabPage );
                        UIAttendance_NR.Sub.UIAttendance_NR_SubBase ui_base = objNew.GetComponent< UIAttendance_NR.Sub.UIAttendance_NR_SubBase>();

                        if ( null != ui_base )
                        {
                            // Each page receives the controller held at this moment, so
                            // SetController must be called before Init runs.
                            ui_base.SetController( Controller );
                            ui_base.SetActive( false );

                            m_dicPage.Add( _type, ui_base );
                        }
                    }
                }
            }
        }

        public void Open( Page_Type target_page )
        {
            currentPage      = target_page;

            Open();
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            foreach ( Page_Type _type in m_dicPage.Keys )
            {
                Sub.UIAttendance_NR_SubBase ui_base = m_dicPage[ _type ];

                // Only the chosen page opens, and only if it is not already active; every other
                // active page is closed.
                if ( _type == currentPage )
                {
                    if ( false == ui_base.IsActive )
                    {
                        ui_base.Open();
                    }
                }
                else
                {
                    if ( true == ui_base.IsActive )
                    {
                        ui_base.Close();
                    }
                }
            }
        }

        protected override void PostOpen()
        {
            base.PostOpen();

            Controller.RemoveEvent();
        }

        /// <summary>
        /// Closes every active page without calling the base Close, so waitAnim is not used here.
        /// </summary>
        public override void Close( bool waitAnim = true )
        {
            foreach ( Page_Type _type in m_dicPage.Keys )
            {
                UIObjectBase ui_base = m_dicPage[ _type ];

                if ( true == ui_base.IsActive )
                {
                    ui_base.Close();
                }
            }
        }

        public override float GetAnimTime( bool isActive )
        {
            // Uses the current page's animation time while that page is active; otherwise it uses
            // the base value.
            if(m_dicPage.ContainsKey( currentPage ) )
            {
                UIObjectBase tempBase = m_dicPage[ currentPage ];
                
                if ( null != tempBase && true == tempBase.IsActive )
                {
                    return tempBase.GetAnimTime( isActive );
                }
            }
            
            return base.GetAnimTime( isActive );
        }

        GameObject LoadPrefab( Page_Type page )
        {
            string prefab_path = string.Empty;

            // Only New has a path; every other type returns null and is skipped in Init.
            switch ( page )
            {
                case Page_Type.New:                     prefab_path = "Attendance/Attendance_N";                break;
            }

            GameObject prefab = null;

            if ( ! string.IsNullOrEmpty( prefab_path ) )
            {
                prefab = ResourceLoader.GetPrefab( ResourceLoader.DATA.UI, prefab_path ) as GameObject;
            }
            return prefab;
        }

        public override void OnClickBack()
        {
            // Back navigation goes to the current page, whose OnClickBack posts OPEN_LOBBY;
            // nothing happens if that page was never created.
            if ( m_dicPage.ContainsKey( currentPage ) )
            {
                m_dicPage[ currentPage ].OnClickBack();
            }
        }

        public override void Release()
        {
        }
    }
}

/*
 * Holds the state shared by each attendance sub page: the controller given by the viewer, the page
 * type set by the subclass, and the Model and Viewer accessors cast from the controller. Back
 * navigation runs the base behavior and then posts an OPEN_LOBBY event.
 */
using UnityEngine;
using Global;

namespace UIAttendance.Sub
{
    /// <summary> 하위 페이지 공용 처리 </summary>
    public abstract class UIAttendance_SubBase : JalroRio.UIObjectBase
    {
        IController     m_controller;
        Page_Type       m_page_type;

        protected IController Controller { get { return m_controller; } }
        /// <summary>
        /// The explicit casts throw if the controller returns a different model or viewer type.
        /// </summary>
        protected UIAttendance_Model Model { get { return ( UIAttendance_Model )Controller.Model(); } }
        protected UIAttendance_Viewer Viewer { get { return ( UIAttendance_Viewer )Controller.Viewer(); } }

        public void SetController( IController controller )
        {
            m_controller = controller;
        }

        public Page_Type ThisPageType { get { return m_page_type; } }

        protected void SetPageType( Page_Type page_type )
        {
            m_page_type = page_type;
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            Controller.AddEvent( new EventData( UIAttendance_Controller.EECV.OPEN_LOBBY ) );
        }
    }
}

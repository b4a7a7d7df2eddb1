/*
 * Shared list base for the battle record tabs, which reaches the model, the viewer and the event
 * queue through a controller. SetController must be called before Model, Viewer, AddEvent or
 * RemoveEvent, because each of them dereferences the controller and casts its results to the
 * battle record types.
 */
namespace UIBattleRecord.List
{
	using System.Collections.Generic;

	/// <summary>
	/// 최근 정보 리스트 / 공격 정보 리스트 / 방어 정보 리스트 공통
	/// </summary>
    public class UIBattleRecord_ListBase : UIListBase<UIBattleSlot_Module.RECORD_MODULE>
    {
        private IController m_controller;
        protected IController Controller { get { return m_controller; } }
        public void SetController(IController controller)
        {
            this.m_controller = controller;
        }

        public UIBattleRecord_Model Model { get { return (UIBattleRecord_Model)Controller.Model(); } }
        public UIBattleRecord_UI Viewer { get { return (UIBattleRecord_UI)Controller.Viewer(); } }

        /// <summary>
        /// The event type is sent as its integer value, together with the arguments.
        /// </summary>
        public void AddEvent(UIBattleRecord_Manager.EVENT_TYPE event_type, params object[] args)
        {
            Controller.AddEvent(new EventData((int)event_type, args));
        }

        public void RemoveEvent()
        {
            Controller.RemoveEvent();
        }
    }
}

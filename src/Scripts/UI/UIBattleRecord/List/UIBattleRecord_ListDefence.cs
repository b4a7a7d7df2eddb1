/*
 * Defence record tab that passes the non-null entries of Model.recordDefences to SetData and then
 * runs the base reset.
 */
namespace UIBattleRecord.List
{
	/// <summary>
	/// 방어기록 리스트 전용
	/// </summary>
	public class UIBattleRecord_ListDefence : UIBattleRecord_ListBase
	{
        public override void Reset()
        {
            SetData(new System.Collections.Generic.List<UIBattleSlot_Module.RECORD_MODULE>(System.Linq.Enumerable.Where(Model.recordDefences, record => record != null)));

            base.Reset();
        }
	}
}

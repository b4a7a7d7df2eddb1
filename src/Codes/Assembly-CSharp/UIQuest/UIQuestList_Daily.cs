/*
 * Daily quest list with a top summary slot and a label that counts down, every frame in Update, to
 * the next local midnight. Init finds both widgets only once. SetList and RefreshTopData refill
 * the top slot from QuestManager's top quest data for this list's category.
 */
using JalroRio;

namespace UIQuest
{
	/// <summary>
	/// 데일리 퀘스트 리스트
	/// </summary>
	public class UIQuestList_Daily : UIQuestListBase
	{
		UIQuestSlot m_totalGoal;
		UILabel m_lblRemainTime = null;
		System.DateTime m_goalTime;

		void OnEnable()
		{
			Init();

			var goalTime = GlobalBase<TimeManager>.Instance.LocalDateTime.AddDays( 1 );
			// Only the date is kept, so at 14:30 on the 3rd the target becomes 00:00 on the 4th.
			m_goalTime = new System.DateTime( goalTime.Year, goalTime.Month, goalTime.Day );
		}

		void Update()
		{
			m_lblRemainTime.text = UITool.ConvertTimeText( m_goalTime, false );
		}

		protected override void Init()
		{
			base.Init();

			if( m_totalGoal == null ) {
				m_totalGoal = transform.FindChild( "Top" ).GetComponent<UIQuestSlot>();
				m_lblRemainTime = transform.FindChild( "Top/RemainTime/lblRemainTime" ).GetComponent<UILabel>();
			}
		}

		public override void SetList()
		{
			base.SetList();
			Init();
			m_totalGoal.SetData( 0, SingletonBase<QuestManager>.Instance.GetTopQuestData( CategoryType ) );
		}

		public override void RefreshTopData()
		{
			base.RefreshTopData();
			m_totalGoal.SetData( 0, SingletonBase<QuestManager>.Instance.GetTopQuestData( CategoryType ) );
		}
	}
}

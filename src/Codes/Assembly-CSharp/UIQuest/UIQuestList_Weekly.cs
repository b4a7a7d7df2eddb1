/*
 * Weekly quest list with a top summary slot and a label that counts down, every frame, to the next
 * Monday at local midnight. Init finds both widgets only once. SetList and RefreshTopData refill
 * the top slot from QuestManager.
 */
using JalroRio;

namespace UIQuest
{
	public class UIQuestList_Weekly : UIQuestListBase
	{	
		UIQuestSlot	m_totalGoal;
		UILabel		m_lblRemainTime = null;
		System.DateTime m_goalTime;

		void OnEnable()
		{
			Init();

			var nowTime = GlobalBase<TimeManager>.Instance.LocalDateTime;
			var dayOfWeek = nowTime.DayOfWeek;
			System.DateTime goalTime;
			// DayOfWeek numbers Sunday as 0, so 8 - 0 would land a week too far; Sunday steps one
			// day instead.
			if( dayOfWeek == System.DayOfWeek.Sunday ) {
				goalTime = nowTime.AddDays(1);
			} else {
				// Wednesday is 3, so 8 - 3 = 5 days lands on Monday. Monday itself is 1, so it
				// moves a full 7 days to the following Monday.
				goalTime = nowTime.AddDays( 8 - (int)dayOfWeek );
			}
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

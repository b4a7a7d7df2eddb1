/*
 * Base list for quest categories: it loads the QuestManager quest list for categoryType into the
 * generic list view, and RefreshTopData is an empty hook that subclasses may override.
 */
using UnityEngine;

using Global;
using Smooth.Slinq;

using JalroRio;

namespace UIQuest
{
	/// <summary>
	/// 업적, 일일출석부, 주간미션 리스트의 부모
	/// </summary>
	public class UIQuestListBase : UIListBase<QuestManager.Data> {
		public EQuestType	categoryType;
		public EQuestType	CategoryType { get { return categoryType; } }

		public virtual void SetList() {
			// 데이터 Refresh
			SetData(SingletonBase<QuestManager>.Instance.GetQuestList(CategoryType));
		}

		public virtual void RefreshTopData() {
		}
	}
}

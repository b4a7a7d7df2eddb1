/*
 * Stage list fed with the defence table keys. It preselects the user's current stage, or the last
 * stage when that key is absent, and reports selection changes through onDelChangeSelect.
 */
using System;
using UnityEngine;
using JalroRio;

namespace UIDefenceWar
{
	public class UIDefenceWar_StageList : UIListBase<int>
	{
		public System.Action onDelChangeSelect;

		protected override void PrevOpen()
		{
			base.PrevOpen();

			SetData();

			// Reset after loading the data and before PostOpen focuses baseSelectIndex.
			m_selectIndex = -1;
		}

		protected override void PostOpen()
		{
			base.PostOpen();

			SetFocus(baseSelectIndex, true);
		}

        public override void Refresh()
        {
			SetData();
            base.Refresh();
        }
		
		void SetData()
		{
			var dataList = SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData_KeyList();
			if(dataList.Contains(GlobalBase<UserDataManager>.Instance.users.DefenceIdx))
			{
				// For example, with keys [1,2,3], DefenceIdx 2 selects index 1, and DefenceIdx 4
				// falls back to index 2.
				baseSelectIndex = dataList.IndexOf(GlobalBase<UserDataManager>.Instance.users.DefenceIdx);
			}
			else
			{
				baseSelectIndex = dataList.Count - 1;
			}
			SetData(dataList);
		}

		public override void ChangeSelectIndex(int index)
		{
			base.ChangeSelectIndex(index);

			// The listener is notified after the base has changed the selection.
			if(onDelChangeSelect != null)
			{
				onDelChangeSelect();
			}
		}
	}
}

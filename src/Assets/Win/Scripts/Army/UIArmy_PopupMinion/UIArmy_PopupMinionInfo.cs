/*
 * Info sub-panel of the unit popup that shows a minion card and one of several state markers. It
 * reads the unit index from onGetUnitIndex on each redraw, or uses 0 if that is unset, and Refresh
 * and PrevOpen redraw the same way. An unowned unit shows only the Havent marker. An owned unit
 * shows Equit or EquitNot, depending on whether it is in the selected deck, taken from
 * onGetSelectDeckIndex or else from the user's saved deck choice. NotEnoughLevel is hidden in both
 * cases.
 */
namespace UIArmy
{
	using System;
	using UnityEngine;
	using JalroRio;

	public class UIArmy_PopupMinionInfo : UIObjectBase
	{
		public Action onRefresh = null;
		public Func<int> onGetUnitIndex = null;
		public Func<int> onGetSelectDeckIndex = null;

		public Transform transInfo = null;

		UICard.UIMinionInfo m_minionInfo = null;

		GameObject m_objEquitNot = null;
		GameObject m_objEquit = null;
		GameObject m_objHavent = null;
		GameObject m_objNotEnoughLevel = null;

		protected override void Init()
		{
			// The guard is m_minionInfo being null, not IsInit, so Init runs again until a minion
			// card is found under transInfo.
			if (m_minionInfo == null)
			{
				base.Init();

				if (transInfo == null)
					transInfo = transform;

				m_minionInfo = UITool.FindComponent<UICard.UIMinionInfo>(transInfo);

				m_objEquitNot = UITool.FindGameObject(transInfo, "EquitNot");
				m_objEquit = UITool.FindGameObject(transInfo, "Equit");
				m_objHavent = UITool.FindGameObject(transInfo, "Havent");
				m_objNotEnoughLevel = UITool.FindGameObject(transInfo, "NotEnoughLevel");
			}
		}

		public override void Refresh()
		{
			UpdateUI();
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			UpdateUI();
		}

		void UpdateUI()
		{
			int unitIndex = 0;
			if (onGetUnitIndex != null)
				unitIndex = onGetUnitIndex();

			var minion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);

			m_minionInfo.SetData(unitIndex, minion != null, 1);

			if (minion == null)
			{
				if (m_objEquitNot != null)
					m_objEquitNot.SetActive(false);

				if (m_objEquit != null)
					m_objEquit.SetActive(false);

				if (m_objHavent != null)
					m_objHavent.SetActive(true);

				if (m_objNotEnoughLevel != null)
					m_objNotEnoughLevel.SetActive(false);
			}
			else
			{
				int selectDeckIndex = -1;
				if (onGetSelectDeckIndex != null)
				{
					selectDeckIndex = onGetSelectDeckIndex();
				}
				else
				{
					selectDeckIndex = GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
				}

				// 현재 장착된 목록인가?
				var equit = GlobalBase<UserDataManager>.Instance.IsEquitSelectedDeck(selectDeckIndex, unitIndex);
				if (m_objEquitNot != null)
					m_objEquitNot.SetActive(equit.Equals(false));

				if (m_objEquit != null)
					m_objEquit.SetActive(equit);

				if (m_objHavent != null)
					m_objHavent.SetActive(false);

				if (m_objNotEnoughLevel != null)
					m_objNotEnoughLevel.SetActive(false);
			}
		}
	}
}

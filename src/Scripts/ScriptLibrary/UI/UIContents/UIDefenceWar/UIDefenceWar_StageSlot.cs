/*
 * One stage row. Its data is a stage key, which it compares with the user's DefenceIdx to choose
 * between the Cleared, Current and Lock markers. It also labels the row with the key.
 */
using System;
using UnityEngine;

namespace UIDefenceWar
{
	public class UIDefenceWar_StageSlot : UIListSlotBase<int>
	{
		UISprite m_imgStage;
		UILabel m_lblLevel;
		GameObject m_objCleared;
		GameObject m_objCurrent;
		GameObject m_objLock;

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_imgStage = JalroRio.UITool.FindComponent<UISprite>(this, "Data/imgStage");
				m_lblLevel = JalroRio.UITool.FindComponent<UILabel>(this, "Data/lblLevel");
				m_objCleared = JalroRio.UITool.FindGameObject(this, "Cleared");
				m_objCurrent = JalroRio.UITool.FindGameObject(this, "Current");
				m_objLock = JalroRio.UITool.FindGameObject(this, "Lock");
			}
		}

		protected override void UpdateUI()
		{
			// Init is guarded by IsInit, so repeated calls only make sure the references exist.
			Init();

            var userStageIdx = JalroRio.GlobalBase<UserDataManager>.Instance.users.DefenceIdx;
			var data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData(Data);

			if(m_objCleared != null)
			{
				// Exactly one marker is shown. For example, with DefenceIdx 5, key 3 is cleared, 5
				// is current and 7 is locked.
				m_objCleared.SetActive(Data < userStageIdx);
			}

			if(m_objCurrent != null)
			{
				m_objCurrent.SetActive(Data == userStageIdx);
			}

			if(m_objLock != null)
			{
				m_objLock.SetActive(Data > userStageIdx);
			}

			if(m_lblLevel != null)
			{
				m_lblLevel.text = string.Format(GlobalFunction.GetString(10000075), Data);
			}
		}

		protected override void OnClickSlot()
		{
			base.OnClickSlot();

		}
	}
}

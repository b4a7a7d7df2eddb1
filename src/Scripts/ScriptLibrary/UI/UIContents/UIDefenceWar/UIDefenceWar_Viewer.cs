/*
 * Root view of the defence war screen. It links the stage list, the stage detail panel and the
 * ranking popup to the controller. Selecting a stage refreshes the detail panel, which reads the
 * selected key through GetStageIndex. Button clicks become controller events. PostOpen and
 * OnPopupRank call RemoveEvent to finish the Open and Popup_Ranking events.
 */
using UnityEngine;

namespace UIDefenceWar
{
	using Viewer;
	public class UIDefenceWar_Viewer : JalroRio.UIObjectBase, IViewer
	{
		UILabel m_lblStage;
		UIButton m_btnRank;
        UIDefenceWar_StageList m_stageList;
		UIDefenceWar_StageData m_stageData;
		UIDefenceWar_Ranking m_popupRank;
		IController m_controller = null;

        protected IController Controller { get { return m_controller; } }

		protected UIDefenceWar_Model Model
		{
			get { return (UIDefenceWar_Model)m_controller.Model(); }
		}

		public void SetController(IController controller)
		{
			m_controller = controller;
		}

		#region Init
		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_stageList = JalroRio.UITool.FindComponent<UIDefenceWar_StageList>(this, "Anchor_Left/Anim");
				if(m_stageList != null)
				{
					// A selection change runs Refresh, which refreshes the detail panel for the
					// new stage.
					m_stageList.onDelChangeSelect = Refresh;
				}

				// The stage label and the rank button are searched under the stage list.
				m_lblStage = JalroRio.UITool.FindComponent<UILabel>(m_stageList, "Top/lblStage");
				m_btnRank = JalroRio.UITool.FindComponent<UIButton>(m_stageList, "Top/btnRank");
				EventDelegate.Set(m_btnRank.onClick, OnClickRanking);

                // The detail panel is added as a component at init, not found in the prefab.
                m_stageData = transform.FindChild("Anchor_Right/Anim").gameObject.AddComponent<UIDefenceWar_StageData>();
				if(m_stageData != null)
				{
					m_stageData.onGetStageIndex = GetStageIndex;
					m_stageData.onClickBattleStart = OnClickBattleStart;
				}

				m_popupRank = JalroRio.UITool.FindComponent<UIDefenceWar_Ranking>(this, "Ranking");
				// The popup starts hidden.
				m_popupRank.Close(false);
			}
		}
		#endregion

		protected override void PrevOpen()
		{
			base.PrevOpen();

			if(m_lblStage != null)
			{
				// The label shows the user's current DefenceIdx, not the selected stage.
				m_lblStage.text = string.Format(GlobalFunction.GetString(10000078), JalroRio.GlobalBase<UserDataManager>.Instance.users.DefenceIdx);
			}

			if(m_stageList != null)
			{
				m_stageList.Open();
			}

			if(m_stageData != null)
			{
				m_stageData.Open();
			}
		}
		
		protected override void PostOpen()
		{
			base.PostOpen();

			// Finishes the Open event so that queued events can run.
			Controller.RemoveEvent();
		}

		protected override void PostClose()
		{
			base.PostClose();

			if(m_popupRank != null)
			{
				m_popupRank.Close(false);
			}
		}

		#region Refresh
        public override void Refresh()
        {
            base.Refresh();

			if(m_stageData != null)
			{
				m_stageData.Refresh();
			}
        }
		#endregion

		#region On Click
		public override void OnClickBack()
		{
			// Back closes the ranking popup if it is open. Otherwise it queues the Close event.
			if(m_popupRank.IsActive == true)
			{
				m_popupRank.OnClickBack();
			}
			else
			{
				base.OnClickBack();

				Controller.AddEvent(new EventData((int)UIDefenceWar_Manager.EVENT_TYPE.Close));
			}
		}

		public int GetStageIndex()
		{
            if(m_stageList != null)
            {
                // The selected data is a stage table key. Without a list, this returns 0.
                return m_stageList.SelectData;
            }

            return 0;
		}

		public void OnPopupRank()
		{
			if(m_popupRank != null)
			{
				// Fills the popup from the cached ranking entries and then ends the Popup_Ranking
				// event.
				m_popupRank.SetData(Model.WaitRequester_Ranking.GetData());
				m_popupRank.Open();
				Controller.RemoveEvent();
			}
		}

		void OnClickRanking()
		{
			Controller.AddEvent(new EventData((int)UIDefenceWar_Manager.EVENT_TYPE.Popup_Ranking));
		}

		void OnClickBattleStart()
		{
			Controller.AddEvent(new EventData((int)UIDefenceWar_Manager.EVENT_TYPE.Battle_Start));
		}
		#endregion
	}
}

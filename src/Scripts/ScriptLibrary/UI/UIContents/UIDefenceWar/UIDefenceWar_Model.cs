/*
 * Holds the logic behind the controller's Battle_Start and Popup_Ranking events. It validates a
 * battle start and requests it, and it fetches the ranking list or reuses a cached one. Each path
 * that ends with no further work calls Controller.RemoveEvent, so the controller can run its next
 * event. On the ranking success path, the viewer's OnPopupRank makes that call instead. Ranking
 * entries are cached in a WaitRequester, whose IsCanRequest decides whether a new server request
 * is sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Global;

namespace UIDefenceWar
{
    public class UIDefenceWar_Model : IModel
    {
        IController m_controller;

        /// <summary>
        /// Stage key captured by TryBattleStart and sent by RequestDefenceStart.
        /// </summary>
        int m_targetStageIdx;

		/// <summary>
		/// Returned through WaitTimeRanking as the requester's WaitTime. WaitRequester decides the
		/// unit.
		/// </summary>
		const int kWaitTime_Ranking = 10;
		WaitRequester<UIDefenceWar_RankingData> m_waitRequester_Ranking = null;

        protected IController Controller { get { return m_controller; } }

        #region IModel Members
        public void SetController(IController controller)
        {
            m_controller = controller;
        }

        public void Release()
        {
        }
        #endregion

		#region Ranking
		public WaitRequester<UIDefenceWar_RankingData> WaitRequester_Ranking
		{
			get
			{
				// The requester is created on first access and wired to WaitTimeRanking.
				if(m_waitRequester_Ranking == null)
				{
					m_waitRequester_Ranking = new WaitRequester<UIDefenceWar_RankingData>();
					m_waitRequester_Ranking.WaitTime = WaitTimeRanking;
				}

				return m_waitRequester_Ranking;
			}
		}

		/// <summary>
		/// Linear search of the cached entries by UserIdx. Returns null when no entry matches.
		/// </summary>
		public UIDefenceWar_RankingData GetRankingData(string u_idx)
		{
			var data_list = WaitRequester_Ranking.GetData();
			for(int i = 0; i < data_list.Count; i ++)
			{
				if(u_idx.Equals(data_list[i].UserData.UserIdx))
				{
					return data_list[i];
				}
			}

			return null;
		}

		int WaitTimeRanking()
		{
			return kWaitTime_Ranking;
		}
		#endregion

        #region 디펜스 전투
        public void TryBattleStart()
        {
            // Checks run in this order: a locked stage (key above DefenceIdx), a missing table
            // row, then not enough wings. Any failure ends the event with no request. For example,
            // with DefenceIdx 5, stage 6 stops at the first check.
            m_targetStageIdx = ((UIDefenceWar_Viewer)Controller.Viewer()).GetStageIndex();
            int userIdx = JalroRio.GlobalBase<UserDataManager>.Instance.users.DefenceIdx;
            var stageData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData(m_targetStageIdx);
            if (m_targetStageIdx > userIdx)
            {
                Controller.RemoveEvent();
            }
            else if (stageData == null)
            {
                Controller.RemoveEvent();
            }
            else if (GlobalFunction.CheckUserResourceAndLinkShopPopup(EDEF_ITEM_TYPE.WING, stageData.need_wing) == false)
            {
                Controller.RemoveEvent();
            }
			else
			{
				RequestDefenceStart();
			}
        }
        #endregion

		#region Ranking
		public void PopupRanking()
		{
			RequestDefenceRanking();
		}

		void OnPopupRanking()
		{
			((UIDefenceWar_Viewer)Controller.Viewer()).OnPopupRank();
		}
		#endregion

        #region Network
        /// <summary>
        /// 디펜스 전투 요청
        /// </summary>
        void RequestDefenceStart()
        {
            JalroRio.GlobalBase<BattleManager>.Instance.RequestDefenceStart(m_targetStageIdx, OnResponseDefenceStart);
        }

        void OnResponseDefenceStart(JsonData jsonData, int errorCode)
        {
            // On success nothing is done here, and the Battle_Start event stays at the head of the
            // queue.
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true)
            {
            }
            else
            {
                // RemoveEvent must come before AddEvent, because AddEvent drops events while one
                // is processing.
                Controller.RemoveEvent();
                Controller.AddEvent(new EventData((int)UIDefenceWar_Manager.EVENT_TYPE.Close));
            }
        }

		void RequestDefenceRanking()
		{
			// While the requester does not allow a new request, the cached list is shown without
			// contacting the server.
			if(WaitRequester_Ranking.IsCanRequest == false)
			{
				OnPopupRanking();
			}
			else
			{
				Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
				JalroRio.SingletonBase<RequestHandler>.Instance.Request("/defence/ranking", packet, OnResponseDefenceRanking);
			}
		}

		void OnResponseDefenceRanking(JsonData jsonData, int errorCode)
		{
			// The cache is cleared before the result is checked, so a failed request leaves it
			// empty.
			WaitRequester_Ranking.Clear();

			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true)
			{
				// If the key is absent, the popup still opens, with an empty list.
				if (jsonData.Keys.Contains("defence_war_ranking") == true)
				{
					for (int i = 0; i < jsonData["defence_war_ranking"].Count; i++)
					{
						WaitRequester_Ranking.Add(new UIDefenceWar_RankingData(jsonData["defence_war_ranking"][i]));
					}
				}

				OnPopupRanking();
			}
			else
			{
                Controller.RemoveEvent();
			}
		}
		#endregion
    }
}

/*
 * Draws one ranking row. Three plain helper slots, built from child transforms, show the rank, the
 * user and the stage with its clear time. A visit button, hidden on the player's own row, requests
 * a town visit and changes to the other-user scene on success.
 */
using UnityEngine;

namespace UIDefenceWar
{
	public class UIDefenceWar_RankingSlot : UIListSlotBase<UIDefenceWar_RankingData>
	{
		UIComponent.UIRankSlot m_rank;
		UIComponent.UIUserSlot m_user;
		UIComponent.UIMessageTimeSlot m_defence;
		UIButton m_btnVisit;

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_rank = new UIComponent.UIRankSlot();
				m_rank.Init(transform.FindChild("Data/Rank"));

				m_user = new UIComponent.UIUserSlot();
				m_user.Init(transform.FindChild("Data/UserData"));
				
				m_defence = new UIComponent.UIMessageTimeSlot();
				m_defence.Init(transform.FindChild("Data/RankData"));

				m_btnVisit = JalroRio.UITool.FindComponent<UIButton>(this, "Data/btnVisit");
				if(m_btnVisit != null)
				{
					EventDelegate.Set(m_btnVisit.onClick, OnClickVisit);
				}
			}
		}

		protected override void UpdateUI()
		{
			// Init is guarded by IsInit, so calling it here makes sure the helpers exist before
			// they are filled.
			Init();

			if(m_rank != null)
			{
				m_rank.SetData(Data.Ranking);
			}

			if(m_user != null)
			{
				m_user.SetData(Data.UserData);
			}

			if(m_defence != null)
			{
				// String 10000078 is formatted with the row's stage key.
				m_defence.SetData(string.Format(GlobalFunction.GetString(10000078), Data.DefenceIdx), Data.ClearTime);
			}

			if(m_btnVisit != null)
			{
				m_btnVisit.gameObject.SetActive(IsMyData() == false);
			}
		}

		bool IsMyData()
		{
			// string.Equals compares the logged-in user's index with the row's user index.
			bool stat = string.Equals(JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX, Data.UserData.UserIdx);
			return stat;
		}

		void OnClickVisit()
		{
			if(IsMyData() == true)
				return;

			JalroRio.GlobalBase<SocialManager>.Instance.Request_VisitTown(Data.UserData.UserIdx, OnResponse_VisitTown, false);
		}

		void OnResponse_VisitTown(LitJson.JsonData jsonData, int errorCode)
		{
			if(GlobalFunction.IsSuccess(jsonData, errorCode, false) == true)
			{
				// Opens the other user's town and passes Defence as the page to go back to.
				JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.OTHER_USER, new object[] { UILobbyOtherUser.EBefore_Page.Defence });
			}
		}
	}
}

/*
 * A PVP league-season result screen shows the league icon and name, the reward items, and the
 * player's final rank, rank points and win/loss record. The nested Data class is built from a
 * server JSON object. An instance must be passed as the first Activate argument; without it the
 * screen closes at once. SetUI reuses reward slots cloned from a hidden template in the grid and
 * creates new ones only when there are more rewards than slots. Deactivate tells the lobby popup
 * manager that the league-finish view has ended.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using Monster;

public class UIPVP_LeagueFinish : JalroRio.UIBase
{
	/// <summary>
	/// Parsed league result. Release zeroes the counters and empties the reward list; UpdateData
	/// overwrites them from JSON.
	/// </summary>
	public class Data
	{
		private int m_leagueIdx = 0;
		private List<ItemData> m_reward = null;
		private int m_userRank = 0;
		private int m_userRankPoint = 0;
		private int m_userWin = 0;
		private int m_userLose = 0;

		/// <summary>
		/// Release runs first so the fields start at 0. m_reward is still null at this point, so
		/// the list is created in UpdateData.
		/// </summary>
		public Data( JsonData jsonData ) 
		{
			Release();
			UpdateData(jsonData);
		}

		public int LeagueIdx { get { return m_leagueIdx; } }
		public List<ItemData> Reward { get { return m_reward; } }
		public int UserRank { get { return m_userRank; } }
		public int UserRankPoint { get { return m_userRankPoint; } }
		/// <summary>
		/// Derived rather than stored; for example, 7 wins and 3 losses give 10.
		/// </summary>
		public int TotalWar { get { return UserWin + UserLose; } }
		public int UserWin { get { return m_userWin; } }
		public int UserLose { get { return m_userLose; } }

		public void UpdateData( JsonData jsonData ) 
		{
			// A null object leaves every field as it was, so a fresh Data keeps its zeros and a
			// null Reward list.
			if (jsonData == null)
				return;

			ConvertJson.To(jsonData, "league_idx", ref m_leagueIdx);
			ConvertJson.To(jsonData, "ranking", ref m_userRank);
			ConvertJson.To(jsonData, "rank_point", ref m_userRankPoint);
			ConvertJson.To(jsonData, "win", ref m_userWin);
			ConvertJson.To(jsonData, "lose", ref m_userLose);

			// The list is created on first use and cleared on each update, so rewards never pile
			// up across calls.
			if (m_reward == null)
				m_reward = new List<ItemData>(2);

			m_reward.Clear();
			// "item" may hold an array of rewards or a single object, and either way each entry
			// becomes one ItemData. A missing key leaves the list empty.
			if (jsonData.Keys.Contains("item") == true)
			{
				if (jsonData[ "item" ].IsArray == true)
				{
					for (int i = 0; i < jsonData["item"].Count; i++)
					{
						m_reward.Add(new ItemData(jsonData["item"][i]));
					}
				}
				else 
				{
					m_reward.Add(new ItemData(jsonData["item"]));
				}
			}
		}

		public void Release() 
		{
			m_leagueIdx = 0;

			if (m_reward != null)
				m_reward.Clear();

			m_userRank = 0;
			m_userRankPoint = 0;
			m_userWin = 0;
			m_userLose = 0;
		}
	}

    #region member variable
    private UISprite m_leagueIcon = null;
    private UILabel m_leagueName = null;
    private UIGrid m_leagueRewardGrid = null;
    private UICard.UIItemInfo m_leagueRewardSlotBase = null;
    /// <summary>
    /// Slots cloned from m_leagueRewardSlotBase. They are kept across activations and reused by
    /// index.
    /// </summary>
    private List<UICard.UIItemInfo> m_leagueRewardSlot = null;

    private UILabel m_userRank = null;
    private UICard.UIItemInfo m_userRankPoint = null;
    private UILabel m_userRecord = null;

	private Data m_dataLeagueReward = null;
    #endregion

    #region implement of IUI
    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();

            Transform trLeagueReward = transform.FindChild("Anim/Content");

            m_leagueIcon = JalroRio.UITool.FindComponent<UISprite>(trLeagueReward, "LeagueInfo/imgLeagueIcon");
            m_leagueName = JalroRio.UITool.FindComponent<UILabel>(trLeagueReward, "LeagueInfo/lblLeagueName");
            m_leagueRewardGrid = JalroRio.UITool.FindComponent<UIGrid>(trLeagueReward, "LeagueInfo/Reward");
            m_leagueRewardSlotBase = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(trLeagueReward, "LeagueInfo/Reward/Slot");
			// The template is reset and hidden; its clones are created from it and shown one by
			// one in SetUI.
			m_leagueRewardSlotBase.SetDefault();
            m_leagueRewardSlotBase.gameObject.SetActive(false);

            if (m_leagueRewardSlot == null)
            {
                m_leagueRewardSlot = new List<UICard.UIItemInfo>();
            }

            m_userRank = JalroRio.UITool.FindComponent<UILabel>(trLeagueReward, "UserInfo/lblRank");
            m_userRankPoint = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(trLeagueReward, "UserInfo/RankPoint");
            m_userRecord = JalroRio.UITool.FindComponent<UILabel>(trLeagueReward, "UserInfo/lblRecord");

        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

		// Cleared first, so data from an earlier activation is never shown.
		m_dataLeagueReward = null;
		if (args.Length > 0) 
		{
			// The cast throws if the first argument is not a Data; a null argument is handled just
			// below.
			m_dataLeagueReward = (Data)args[0];
		}

		if (m_dataLeagueReward == null)
		{
			// With no data the screen closes, and SetUI and the animation are skipped.
			this.Close<UIPVP_LeagueFinish>(null);
			return;
		}

        SetUI();

		PlayAnim(true, true);
    }

	internal override void Deactivate()
	{
		base.Deactivate();

		// Tells the lobby popup manager that this popup's view has ended.
		JalroRio.SingletonBase<UI_Lobby.LobbyPopup.UILobbyPopupManager>.Instance.EndView(UI_Lobby.LobbyPopup.UILobbyPopupManager.EPopup_Type.PVP_LEAGUE_FINISH);
	}
	#endregion

	#region ui event
	public override void OnClickBack()
	{
        this.Close<UIPVP_LeagueFinish>(null);
	}
    #endregion

    private void SetUI()
    {
		if (m_dataLeagueReward == null)
			return;

        JalroRio.UITool.SetLeagueImage(m_leagueIcon, m_dataLeagueReward.LeagueIdx);
        JalroRio.UITool.SetLeagueName(m_leagueName, m_dataLeagueReward.LeagueIdx);
        //league reward list set

        for (int i = 0; i < m_leagueRewardSlot.Count; i++)
        {
            // All existing slots are hidden first, so slots beyond the current reward count stay
            // invisible. Example: 3 slots left from a past showing and 2 rewards now leave slot 2
            // hidden.
            m_leagueRewardSlot[i].gameObject.SetActive(false);
        }

        if (m_dataLeagueReward.Reward != null)
        {
            for (int i = 0; i < m_dataLeagueReward.Reward.Count; i++)
            {
                // A new clone is made only when index i has no slot yet.
                if (m_leagueRewardSlot.Count <= i)
                {
                    GameObject slot = NGUITools.AddChild(m_leagueRewardGrid.gameObject, m_leagueRewardSlotBase.gameObject);
					m_leagueRewardSlot.Add(slot.GetComponent<UICard.UIItemInfo>());
                }
                m_leagueRewardSlot[i].SetData(m_dataLeagueReward.Reward[i].ItemType, m_dataLeagueReward.Reward[i].ItemIdx, m_dataLeagueReward.Reward[i].ItemCount);
                m_leagueRewardSlot[i].gameObject.SetActive(true);
            }
        }

        m_userRank.text = string.Format(GlobalFunction.GetString(10150111), m_dataLeagueReward.UserRank);
        // Rank points use the RANK_POINT item display, with index 0 and the point total as the
        // count.
        m_userRankPoint.SetData(Global.EDEF_ITEM_TYPE.RANK_POINT, 0, m_dataLeagueReward.UserRankPoint);
        // The format string receives the total, the wins and the losses, in that order.
        m_userRecord.text = string.Format(GlobalFunction.GetString(10080023), m_dataLeagueReward.TotalWar, m_dataLeagueReward.UserWin, m_dataLeagueReward.UserLose);
    }

}

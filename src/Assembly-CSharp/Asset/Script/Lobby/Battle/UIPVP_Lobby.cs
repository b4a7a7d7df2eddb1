/*
 * Fills the PVP lobby screen from the user's league data and the PVP league table, and routes its
 * buttons. Activate reads the stage needed to open PVP. SetLobby then runs Init once to build the
 * deck panel, reward-slot list and remaining-time label, and fills the league, bonus,
 * season-reward and search-button widgets in that order. Update refreshes the season countdown
 * every frame. The inherited isDisableBackButton flag is shared by the search and back handlers so
 * only one search or scene change is in flight, and SearchFail clears it. A daily-reward request
 * and its response handler set the league reward flag and show the reward UI.
 */
using JalroRio;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPVP_Lobby : UIBase
{
	public NguiAnimGroup m_anims;

	public Transform m_transLeague;

	public Transform m_transLeagueBonus;

	public Transform m_transSearchButton;

	public Transform m_transSeasonReward;

	public Transform m_transRemainTime;

	private UILabel m_lblRemainTime;

	private List<UIItemCardSlot> m_rewardSlots;

	private UIDeck m_deckInfo;

	/// <summary>
	/// Minimum Stage_IDX for PVP search, read from a table constant in Activate. SetButton compares
	/// against it, so Activate must set it before SetLobby runs.
	/// </summary>
	private int pvp_open;

	private void Update()
	{
		UpdateRemainTimeInfo();
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);
		pvp_open = SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue("PVP_OPEN_STAGE_IDX");
		SetLobby();
		PlayAnim(true, true);
		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);
		CommanderManager.instance.BattleReady_ClearUnit(LayerMask.NameToLayer("Offensive"));
		SingletonBase<GuideManager>.Instance.EndCheck();
		// The protection warning popup is only considered on the REAL and DORVIREN_GOOGLE servers,
		// and there it appears while the user's Protect_End_Time is still later than the server
		// time.
		bool flag = false;
		if (GlobalBase<GameMain>.Instance.versionServer == AppInitializer.VersionServer.REAL)
		{
			flag = true;
		}
		if (GlobalBase<GameMain>.Instance.versionServer == AppInitializer.VersionServer.DORVIREN_GOOGLE)
		{
			flag = true;
		}
		if (flag && GlobalBase<UserDataManager>.Instance.users.Protect_End_Time > GlobalBase<TimeManager>.Instance.ServerTime)
		{
			UIPopup.ContentImage.ImageSetting imageSetting = new UIPopup.ContentImage.ImageSetting();
			imageSetting.atlasName = "icon";
			imageSetting.spriteName = "Icon_Caution_Big";
			imageSetting.pixelPerfect = true;
			PopupManager.instance.AddImagePopup(181005, 10130038, imageSetting, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
		}
	}

	internal override void Deactivate()
	{
		base.Deactivate();
		Release();
	}

	protected override void Init()
	{
		// Init is called from every SetLobby, so this guard keeps the deck prefab and slot list
		// from being created again on later activations.
		if (!IsInit.Equals(false))
		{
			return;
		}
		base.Init();
		m_deckInfo = UIDeck.LoadPrefab(base.transform);
		m_rewardSlots = new List<UIItemCardSlot>();
		m_lblRemainTime = UITool.FindComponent<UILabel>(m_transRemainTime, "lblRemainTime");
	}

	public override void Release()
	{
		// The deck is released only when Init has run, since m_deckInfo is created there. It is
		// then nulled so PlayAnim's null check skips it.
		if (IsInit)
		{
			m_deckInfo.Release();
			m_deckInfo = null;
		}
		base.Release();
	}

	public override void PlayAnim(bool isActive, bool force = false)
	{
		base.PlayAnim(isActive, force);
		if (m_deckInfo != null)
		{
			m_deckInfo.PlayAnim(isActive, force);
		}
	}

	public void SetLobby()
	{
		// Init must come first, because the fill methods below use the slot list, deck and label
		// it creates.
		Init();
		LeagueInfo();
		LeagueBonusInfo();
		SeasonRewardInfo();
		SetButton();
		m_deckInfo.Open(true);
	}

	private void LeagueInfo()
	{
		UISprite component = m_transLeague.FindChild("LeagueInfo/LeagueMark/iconLeague").GetComponent<UISprite>();
		UILabel component2 = m_transLeague.FindChild("LeagueInfo/LeagueName/lblLeagueName").GetComponent<UILabel>();
		UILabel component3 = m_transLeague.FindChild("LeagueInfo/Ranking/lblCount").GetComponent<UILabel>();
		UICard.UIItemInfo component4 = m_transLeague.FindChild("LeagueInfo/RankPoint").GetComponent<UICard.UIItemInfo>();
		UILabel component5 = m_transLeague.FindChild("LeagueInfo/Record/Total/lblCount").GetComponent<UILabel>();
		// The league index falls back to 1 when the user has no league data. LeagueBonusInfo and
		// SeasonRewardInfo repeat the same fallback.
		int num = 1;
		if (GlobalBase<UserDataManager>.Instance.users_league != null)
		{
			num = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
		}
		TablePVPLeague.Data data = SingletonBase<TableManager>.Instance.Get<TablePVPLeague>().GetData(num);
		component2.text = data.name;
		UITool.SetLeagueImage(component, num);
		// A ranking of zero or below counts as unranked and leaves the label empty.
		if (GlobalBase<UserDataManager>.Instance.users_league.Ranking > 0)
		{
			component3.text = string.Format(GlobalFunction.GetString(10150111), GlobalBase<UserDataManager>.Instance.users_league.Ranking);
		}
		else
		{
			component3.text = string.Empty;
		}
		component4.SetData_Count(GlobalBase<UserDataManager>.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.RANK_POINT));
		// Arguments are total games, wins and losses, so 7 wins and 3 losses pass 10, 7, 3 to the
		// format string.
		component5.text = string.Format(GlobalFunction.GetString(10080023), GlobalBase<UserDataManager>.Instance.users_league.Win_Cnt + GlobalBase<UserDataManager>.Instance.users_league.Lose_Cnt, GlobalBase<UserDataManager>.Instance.users_league.Win_Cnt, GlobalBase<UserDataManager>.Instance.users_league.Lose_Cnt);
	}

	private void LeagueBonusInfo()
	{
		int num = 1;
		if (GlobalBase<UserDataManager>.Instance.users_league != null)
		{
			num = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
		}
		TablePVPLeague.Data data = SingletonBase<TableManager>.Instance.Get<TablePVPLeague>().GetData(num);
		UILabel component = m_transLeagueBonus.FindChild("Info/Gold/lblCount").GetComponent<UILabel>();
		UILabel component2 = m_transLeagueBonus.FindChild("Info/Lime/lblCount").GetComponent<UILabel>();
		// The "#,0" format adds group separators and no decimals, so 12000 shows as 12,000.
		component.text = data.gold.ToString("#,0");
		component2.text = data.lime.ToString("#,0");
	}

	private void SeasonRewardInfo()
	{
		int num = 1;
		if (GlobalBase<UserDataManager>.Instance.users_league != null)
		{
			num = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
		}
		TablePVPLeague.Data data = SingletonBase<TableManager>.Instance.Get<TablePVPLeague>().GetData(num);
		UIGrid component = m_transSeasonReward.FindChild("RewardGrid").GetComponent<UIGrid>();
		// The grid's "Slot" child is a hidden template that is cloned for each reward slot.
		Transform transform = component.transform.FindChild("Slot");
		transform.gameObject.SetActive(false);
		int num2 = 3;
		// Slots persist in m_rewardSlots across calls, so clones are made only until there are
		// three, and later refreshes reuse them.
		if (m_rewardSlots.Count < num2)
		{
			while (m_rewardSlots.Count < num2)
			{
				UIItemCardSlot component2 = NGUITools.AddChild(component.gameObject, transform.gameObject).GetComponent<UIItemCardSlot>();
				component2.name = "RewardSlot";
				m_rewardSlots.Add(component2);
			}
		}
		// All slots are hidden first so a reward missing from the new league data does not keep
		// showing the previous one.
		for (int i = 0; i < m_rewardSlots.Count; i++)
		{
			m_rewardSlots[i].gameObject.SetActive(false);
		}
		// Each reward column maps to a fixed slot, and a type of 0 means no reward. With only
		// reward 2 set, slot 0 stays hidden and slot 1 shows.
		if (data.reward_item_type_1 != 0)
		{
			m_rewardSlots[0].gameObject.SetActive(true);
			m_rewardSlots[0].SetData_ItemInfo(data.reward_item_type_1, data.reward_item_idx_1);
			m_rewardSlots[0].SetData_Count(data.reward_item_cnt_1);
		}
		if (data.reward_item_type_2 != 0)
		{
			m_rewardSlots[1].gameObject.SetActive(true);
			m_rewardSlots[1].SetData_ItemInfo(data.reward_item_type_2, data.reward_item_idx_2);
			m_rewardSlots[1].SetData_Count(data.reward_item_cnt_2);
		}
		if (data.reward_item_type_3 != 0)
		{
			m_rewardSlots[2].gameObject.SetActive(true);
			m_rewardSlots[2].SetData_ItemInfo(data.reward_item_type_3, data.reward_item_idx_3);
			m_rewardSlots[2].SetData_Count(data.reward_item_cnt_3);
		}
	}

	private void UpdateRemainTimeInfo()
	{
		// Runs every frame from Update. Remaining seconds are SeasonEndTime minus ServerTime cast
		// to int, so an end of 1000 and a server time of 400 pass 600 to ConvertTimeText. With no
		// league data or an ended season, the label is cleared.
		if (GlobalBase<UserDataManager>.Instance.users_league != null && GlobalBase<UserDataManager>.Instance.users_league.SeasonEndTime > GlobalBase<TimeManager>.Instance.ServerTime)
		{
			m_lblRemainTime.text = UITool.ConvertTimeText((int)(GlobalBase<UserDataManager>.Instance.users_league.SeasonEndTime - GlobalBase<TimeManager>.Instance.ServerTime), false, 0, UITool.ETIME_BASE_PART.NONE_TWIN);
		}
		else
		{
			m_lblRemainTime.text = string.Empty;
		}
	}

	private void DailyRewardInfo()
	{
		bool flag = false;
		int daily_Plunder_Cnt = GlobalBase<UserDataManager>.Instance.users_league.Daily_Plunder_Cnt;
		int daily_Plunder_Cnt_Max = GlobalBase<UserDataManager>.Instance.users_league.Daily_Plunder_Cnt_Max;
		string daily_Plunder_Reward_YN = GlobalBase<UserDataManager>.Instance.users_league.Daily_Plunder_Reward_YN;
		// Once the daily plunder count reaches the maximum, the count is capped at the maximum.
		// The flag becomes true only when the reward flag reads Y, in either case.
		if (daily_Plunder_Cnt >= daily_Plunder_Cnt_Max)
		{
			daily_Plunder_Cnt = daily_Plunder_Cnt_Max;
			if (daily_Plunder_Reward_YN.ToUpper() == "Y")
			{
				flag = true;
			}
		}
	}

	private void SetButton()
	{
		UICard.UIItemInfo component = m_transSearchButton.transform.FindChild("Price").GetComponent<UICard.UIItemInfo>();
		GameObject gameObject = m_transSearchButton.transform.FindChild("Lock").gameObject;
		// Search unlocks when the user's stage index reaches pvp_open. With pvp_open 20, stage 20
		// shows the gold price from Search_Gold and hides the lock, while stage 19 shows only the
		// lock.
		if (GlobalBase<UserDataManager>.Instance.users.Stage_IDX >= pvp_open)
		{
			component.gameObject.SetActive(true);
			component.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, GlobalBase<UserDataManager>.Instance.users_league.Search_Gold, true);
			gameObject.SetActive(false);
		}
		else
		{
			component.gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
	}

	public void OnClick_LeagueInfo()
	{
		SingletonBase<UIManager>.Instance.Activate<UIPVP_LeagueInfo>();
	}

	public void OnClickSearch()
	{
		// While the flag is set, further search clicks are ignored.
		if (!isDisableBackButton)
		{
			UIBattle_Search uIBattle_Search = SingletonBase<UIManager>.Instance.Get<UIBattle_Search>();
			if (uIBattle_Search != null)
			{
				// When the search screen exists, its isShowedShieldPopup is set before the
				// request.
				uIBattle_Search.isShowedShieldPopup = true;
			}
			// The request's return value becomes the flag, so a true result blocks search and back
			// until SearchFail clears it.
			isDisableBackButton = GlobalBase<BattleManager>.Instance.RequestPVPTargetSearch();
		}
	}

	public override void OnClickBack()
	{
		if (isDisableBackButton)
		{
			return;
		}
		// Back closes the topmost layer first: a deck popup, then the league info screen, then the
		// reward screen. Only when none is open does it leave for the world map.
		if (m_deckInfo.IsOnPopup())
		{
			m_deckInfo.OnClickBack();
		}
		else if (SingletonBase<UIManager>.Instance.IsActive<UIPVP_LeagueInfo>())
		{
			SingletonBase<UIManager>.Instance.Get<UIPVP_LeagueInfo>().OnClickBack();
		}
		else if (SingletonBase<UIManager>.Instance.Get<UIRewardManager>().IsActivate)
		{
			SingletonBase<UIManager>.Instance.Get<UIRewardManager>().OnClickBack();
		}
		else
		{
			// The flag is set before the scene change so repeated back presses do not start it
			// again.
			isDisableBackButton = true;
			GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.WORLD_MAP);
		}
	}

	public void SearchFail()
	{
		isDisableBackButton = false;
	}

	private void OnRequestDailyRewad()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		dictionary.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		// RequestDailyRewad receives the server response.
		SingletonBase<RequestHandler>.Instance.Request("/pvp/reward/daily", dictionary, RequestDailyRewad, true);
	}

	private void RequestDailyRewad(LitJson.JsonData jsonData, int errorCode)
	{
		if (!GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			return;
		}
		// The reward is marked received locally once the request succeeds, even when the response
		// has no "reward" key and no reward screen is shown.
		GlobalBase<UserDataManager>.Instance.users_league.Daily_Plunder_Reward_YN = "Y";
		if (jsonData.Keys.Contains("reward"))
		{
			// The reward screen gets two localized strings and the raw reward JSON.
			object[] args = new object[3]
			{
				GlobalFunction.GetString(170212),
				GlobalFunction.GetString(170081),
				jsonData["reward"]
			};
			SingletonBase<UIManager>.Instance.Activate<UIRewardManager>(args);
		}
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

// The battle modes on the answers in tests/data/modes: the PvE world map, act, recon, sweep and act reward;
// PvP search, records, revenge and replay request; the daily dungeon's entries, reset and start; the defence war; each
// mode's battle result and its next-action buttons.
public class ModesTests : GameTest
{
	// The lobby's stage button (wired to UILobby.OnClickStage in its prefab) to the act screen of act 1.
	static UIActManager OpenAct()
	{
		Harness.LoginAsGuest("modes");
		UIActManager act = UIManager.Instance.Get<UIActManager>();
		UIManager.Instance.Get<UILobby>().OnClickStage();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.WORLD_MAP) && UIManager.Instance.Get<UIWorldMapManager>().IsActivate && !UIManager.Instance.Get<UIWorldMapManager>().isDisableBackButton));
		UIWorldMap.UIWorldMap_ActSlot slot = UIManager.Instance.Get<UIWorldMapManager>().GetComponentsInChildren<UIWorldMap.UIWorldMap_ActSlot>().Single(s => s.m_act == 1);
		Harness.Click(slot.gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.STAGE)));
		return act;
	}

	static UIAct_Stage Stage(UIActManager act, int idx)
	{
		return act.GetComponentsInChildren<UIAct_Stage>().Single(s => s.m_Idx == idx);
	}

	[Fact]
	public void ActShowsStarsAndAStageBattleStartsFromRecon()
	{
		UIActManager act = OpenAct();
		Assert.Equal("Icon_Star_big", Stage(act, 1).transform.FindChild("group/Star/3").GetComponent<UISprite>().spriteName);
		Assert.Equal("Icon_Star_big_Back", Stage(act, 2).transform.FindChild("group/Star/1").GetComponent<UISprite>().spriteName);

		Harness.Click(Stage(act, 2).gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON)));
		Harness.Click(UIManager.Instance.Get<UIStageRecon>().btnAttack.gameObject);

		Assert.True(Harness.RunUntil(() => Harness.Requests("/stage/start").Count == 1));
		Assert.Equal("2", Harness.Requests("/stage/start")[0].Params["stage_idx"].ToString());
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users.Wing == 25));
		Assert.Equal(UIResult_Manager.BattleMode.PVE, BattleManager.Instance.battleMode);
	}

	[Fact]
	public void ThreeStarStageSweepsAndActRewardIsReceived()
	{
		UIActManager act = OpenAct();
		Harness.Click(Stage(act, 1).gameObject);
		UIButton sweep = act.m_uiActReward.BtnSweep;
		Assert.True(sweep.isEnabled);
		Harness.Click(sweep.gameObject);
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users.Wing == 28));
		Assert.Equal("1", Harness.Requests("/stage/sweep").Single().Params["stage_idx"].ToString());
		Assert.True(act.rewardPopup.gameObject.activeSelf);

		act.rewardPopup.Close(false);
		int gold = UserDataManager.Instance.users.Gold;
		Harness.Click(act.m_clearReward.transform.FindChild("BtnReceive").gameObject);
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_acts[1].IsReward1));
		Assert.Equal("1", Harness.Requests("/stage/act/reward").Single().Params["act_idx"].ToString());
		Assert.Equal(gold + 500, UserDataManager.Instance.users.Gold);

		// its recon shows the stage's three stars
		Harness.Click(Stage(act, 1).gameObject);
		Harness.Click(act.m_uiActReward.BtnRecon.gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON) && UIManager.Instance.Get<UIStageRecon>().IsActivate));
		Assert.Equal(1, UIManager.Instance.Get<UIStageRecon>().StageIdx);
		Assert.Equal(Enumerable.Repeat("Icon_Star_big", 3), UIManager.Instance.Get<UIStageRecon>().stageStars.Select(s => s.spriteName));
	}

	// The battle's end (job 28) reports a win; the result shows and its next-stage button opens the next recon.
	[Fact]
	public void PveWinResultShowsItsButtonsAndNextStageOpensRecon()
	{
		UIActManager act = OpenAct();
		Harness.Click(Stage(act, 2).gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON)));
		Harness.Click(UIManager.Instance.Get<UIStageRecon>().btnAttack.gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE)));

		BattleManager.Instance.RequestFinish(true);
		GameObject next = null;
		Assert.True(Harness.RunUntil(() => (next = GameObject.Find("btnPVENextStage")) != null));
		Assert.Equal("2", Harness.Requests("/stage/finish/success").Single().Params["stage_idx"].ToString());
		Assert.Equal(3, UserDataManager.Instance.users.Stage_IDX);
		Assert.NotNull(GameObject.Find("btnPVERetry"));
		Assert.NotNull(GameObject.Find("btnTown"));
		// The result shows the stars the finish sent and the answer's fixed gold.
		Transform result = UIResult_Manager.instance.transform.FindChild("result");
		int stars = new[] { "1", "2", "3" }.Count(n => result.FindChild("LeftGroup/result_pve/infomation/Star Grid/" + n).GetComponent<UISprite>().spriteName == "Icon_Star_big");
		Assert.Equal(Harness.Requests("/stage/finish/success").Single().Params["star"].ToString(), stars.ToString());
		Assert.Equal("200", result.FindChild("RightGroup/reward_pve/infomation/reward/gold/lblValue").GetComponent<UILabel>().text);
		// five seconds on, the victory title's effect is paused
		Harness.RunFrames(160);
		Assert.True(UIResult_Manager.instance.UI.transform.FindChild("TitleEffectVictory").GetComponentInChildren<ParticleSystem>(true).isPaused);

		Harness.Click(next);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON) && UIManager.Instance.Get<UIStageRecon>().StageIdx == 3));
	}

	// The lobby's seven-gate button opens the daily dungeon on the world map; its entries are used up, so reset shows.
	[Fact]
	public void DailyDungeonResetsItsEntriesAndStartsItsBattle()
	{
		Harness.LoginAsGuest("modes");
		UIManager.Instance.Get<UILobby>().OnClickSevenGate();
		GameObject reset = null;
		Assert.True(Harness.RunUntil(() => (reset = GameObject.Find("btnEntryReset")) != null));
		Assert.Single(Harness.Requests("/dungeon/daily/info"));
		Assert.Null(GameObject.Find("btnPlay"));

		Harness.Click(reset);
		Harness.Click("btnPrice");
		Assert.True(Harness.RunUntil(() => DungeonManager.Instance.GetDaily_ResetCount() == 1));
		Assert.Single(Harness.Requests("/dungeon/daily/entry.reset"));
		Assert.Equal(80, UserDataManager.Instance.users.Ruby);
		GameObject play = null;
		Assert.True(Harness.RunUntil(() => (play = GameObject.Find("btnPlay")) != null));
		Assert.Equal(0, DungeonManager.Instance.GetDaily_EntryCount());

		// Back with the deck's avatar pop-up open closes the pop-up only: the dungeon stays open.
		UIDungeon_DailyManager daily = UIManager.Instance.Get<UIDungeon_DailyManager>();
		daily.GetComponentInChildren<UIDeck>(true).OnClick_Avatar();
		Assert.True(Harness.RunUntil(() => UIManager.Instance.Get<UIArmy_Avatar>().IsActivate));
		daily.OnClickBack();
		Assert.True(Harness.RunUntil(() => !UIManager.Instance.Get<UIArmy_Avatar>().IsActivate));
		Harness.RunFrames(30);
		Assert.True(daily.IsActivate);

		// The user's Seven Gate (level 1) opens the dungeon; play sends its difficulty and reaches the daily battle.
		Assert.True(play.GetComponent<UIButton>().isEnabled);
		Harness.Click(play);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_DAILY) && UIManager.Instance.Get<UIBattleDaily_Manager>().IsActivate));
		Assert.Equal("1", Harness.Requests("/dungeon/daily/start").Single().Params["difficult"].ToString());
		Assert.Equal(27, UserDataManager.Instance.users.Wing);
		Assert.Equal(UIResult_Manager.BattleMode.DAILY, BattleManager.Instance.battleMode);
	}

	// The lobby's PvP button loads the league (/pvp/league/info) into the world map's PvP lobby; its search pays
	// the league's gold (/pvp/target/search) and the search screen shows the target found.
	[Fact]
	public void PvpLobbySearchesATargetAndTheSearchScreenShowsIt()
	{
		Harness.LoginAsGuest("modes");
		UIManager.Instance.Get<UILobby>().OnClickPVP();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.WORLD_MAP) && UIManager.Instance.Get<UIPVP_Lobby>().IsActivate));
		Assert.Single(Harness.Requests("/pvp/league/info"));

		UIManager.Instance.Get<UIPVP_Lobby>().OnClickSearch();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_SEARCH) && UIManager.Instance.Get<UIBattle_Search>().IsActivate));
		Assert.Single(Harness.Requests("/pvp/target/search"));
		Assert.Equal(950, UserDataManager.Instance.users.Gold);
		UIBattle_Search search = UIManager.Instance.Get<UIBattle_Search>();
		Assert.Equal("Rival", search.m_transTargetUserInfo.FindChild("lblUserName").GetComponent<UILabel>().text);
		Assert.Equal("77", UserDataManager.Instance.target.Target_IDX.ToString());
	}

	// The lobby's defence-war button opens DEFENCE_LOBBY with the user's stage (defence_idx 1) selected; the list's
	// next/prev buttons show each stage's data (its wing price), and the battle button sends /defence/start for stage 1.
	// (On open the stage data is filled before the list's PostOpen selects the stage, so its price shows after a move: the
	// viewer opens the list then the data panel in one PrevOpen, and UIObjectBase.Open runs PostOpen a frame later, which
	// the option page's toggles rely on.)
	[Fact]
	public void DefenceWarShowsTheStageAndStartsItsBattle()
	{
		Harness.LoginAsGuest("modes");
		UIManager.Instance.Get<UILobby>().OnClickDefenceWar();
		UIDefenceWar_Manager war = UIManager.Instance.Get<UIDefenceWar_Manager>();
		UIDefenceWar.UIDefenceWar_Viewer viewer = null;
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.DEFENCE_LOBBY) && war.IsActivate && (viewer = (UIDefenceWar.UIDefenceWar_Viewer)war.Viewer()).GetStageIndex() == 1));
		Transform list = viewer.transform.FindChild("Anchor_Left/Anim");
		Transform data = viewer.transform.FindChild("Anchor_Right/Anim");
		UILabel price = data.FindChild("btnBattle/Price").GetComponent<UICard.UIItemInfo>().m_lblPrice;

		Harness.Click(list.FindChild("btnNext").gameObject);
		Assert.Equal(2, viewer.GetStageIndex());
		Assert.Equal("6", price.text);
		Harness.Click(list.FindChild("btnPrev").gameObject);
		Assert.Equal(1, viewer.GetStageIndex());
		Assert.Equal("5", price.text);
		Assert.False(data.FindChild("btnBattle/Lock").gameObject.activeSelf);

		Harness.Click(data.FindChild("btnBattle").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_DEFENCE) && UIManager.Instance.Get<UIBattleDefence_Manager>().IsActivate));
		Assert.Equal(25, UserDataManager.Instance.users.Wing);
		Assert.Equal("1", Harness.Requests("/defence/start").Single().Params["defence_idx"].ToString());
		Assert.Equal(UIResult_Manager.BattleMode.DEFENCE, BattleManager.Instance.battleMode);
	}

	// The lobby's record button to the records screen with its defence tab's first row shown.
	static UIBattleRecord_Manager OpenRecords()
	{
		Harness.LoginAsGuest("modes");
		UIManager.Instance.Get<UILobby>().OnClickRecode();
		UIBattleRecord_Manager records = UIManager.Instance.Get<UIBattleRecord_Manager>();
		Assert.True(Harness.RunUntil(() => records.GetComponentInChildren<UIBattleRecord.List.UIBattleRecord_ListDefence>(true).GetSlotObject(0)?.activeInHierarchy == true));
		return records;
	}

	// The records' attack tab lists the user's attack; its replay button asks /pvp/replay for the record and plays it
	// (the record: the attacker's avatar with its skills and five minion slots, as the battle start writes it).
	[Fact]
	public void ARecordReplayPlaysItsRecord()
	{
		UIBattleRecord_Manager records = OpenRecords();
		Harness.Click(records.transform.FindChild("UI/Anim/Base/Top/Tab/Attack Tab").gameObject);
		GameObject row = null;
		Assert.True(Harness.RunUntil(() => (row = records.GetComponentInChildren<UIBattleRecord.List.UIBattleRecord_ListAttack>(true).GetSlotObject(0))?.activeInHierarchy == true));
		Assert.Equal("Victim", row.transform.FindChild("data/User/Table/target/Label").GetComponent<UILabel>().text);

		Harness.Click(row.transform.FindChild("data/Buttons/btnReplay").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/pvp/replay").Count == 1 && RequestHandler.Instance.GetQueue == 0));
		Assert.Equal("r1", Harness.Requests("/pvp/replay")[0].Params["replay_idx"].ToString());
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECORD_PLAY)));
		Assert.True(Harness.RunUntil(() => CommanderManager.instance.recordManager.IsPlay));

		// its back button ends the replay: the town, and the records screen again, asking for the records anew
		BattleModule_BackButton back = (BattleModule_BackButton)UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON];
		Harness.Click(back.transform.Find("Anim/BtnRetreat").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOBBY) && records.IsActivate && Harness.Requests("/pvp/log/defence").Count == 2));
		Assert.False(records.isProcessing);
	}

	// The lobby's record button opens the records (/pvp/log/attack, then /pvp/log/defence); the defence tab lists the
	// raid of its route; its revenge button searches the raider (/pvp/target/search.revenge) into the revenge recon, whose
	// attack starts the revenge battle (/pvp/start) and reaches the battle scene.
	[Fact]
	public void RecordsListTheRaidAndItsRevengeReachesTheBattle()
	{
		GameObject row = OpenRecords().GetComponentInChildren<UIBattleRecord.List.UIBattleRecord_ListDefence>(true).GetSlotObject(0);
		Assert.Equal(new[] { "/pvp/log/attack", "/pvp/log/defence" }, Harness.Requests().Select(r => r.Route).Where(r => r.StartsWith("/pvp/log")));
		Assert.Equal("Raider", row.transform.FindChild("data/User/Table/target/Label").GetComponent<UILabel>().text);

		Harness.Click(row.transform.FindChild("data/Buttons/btnRevenge").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_REVENGE_RECON) && UIManager.Instance.Get<UIBattleRevengeRecon>().IsActivate));
		GameServer.Request search = Harness.Requests("/pvp/target/search.revenge").Single();
		Assert.Equal("55", search.Params["target_idx"].ToString());
		Assert.Equal("9001", search.Params["revenge_game_token"].ToString());
		UIBattleRevengeRecon recon = UIManager.Instance.Get<UIBattleRevengeRecon>();
		Assert.Equal("Raider", recon.m_transTargetUserInfo.FindChild("lblUserName").GetComponent<UILabel>().text);

		Harness.Click(recon.btnAttack.gameObject);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE)));
		Assert.Single(Harness.Requests("/pvp/start"));
		Assert.Equal(29, UserDataManager.Instance.users.Wing);
		Assert.Equal(UIResult_Manager.BattleMode.REVENGE, BattleManager.Instance.battleMode);
	}

	// Each mode's battle, reached as its test above reaches it, reports its end (BattleManager.RequestFinish) on the
	// mode's finish route; the result screen opens for that mode, shows the gold its answer gives (the PvP plunder, nothing
	// on a loss, the defence repeat reward; the daily reward item in the treasure box that replaces the panels) and its
	// menu shows that mode's next-action buttons.
	[Theory]
	[InlineData(UIResult_Manager.BattleMode.PVP, true, "btnPVPLobby btnPVPSearch", "btnRevengeAgain", "/pvp/finish/success", "result_pvp", "150")]
	[InlineData(UIResult_Manager.BattleMode.REVENGE, false, "btnRevengeAgain", "btnPVPLobby btnPVPSearch", "/pvp/finish/failure", "result_pvp", "-")]
	[InlineData(UIResult_Manager.BattleMode.DAILY, true, "btnDungeonLobby", "", "/dungeon/daily/success", "result_daily", "x 300")]
	[InlineData(UIResult_Manager.BattleMode.DEFENCE, true, "btnDefenceLobby btnDefenceRetry btnDefenceNextStage", "", "/defence/finish/success", "result_defence", "100")]
	public void EachModesResultShowsItsNextActionButtons(UIResult_Manager.BattleMode mode, bool win, string shown, string hidden, string route, string panel, string gold)
	{
		switch (mode)
		{
			case UIResult_Manager.BattleMode.PVP:
				PvpLobbySearchesATargetAndTheSearchScreenShowsIt();
				Harness.Click(UIManager.Instance.Get<UIBattle_Search>().btnAttack.gameObject);
				Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE)));
				break;
			case UIResult_Manager.BattleMode.REVENGE: RecordsListTheRaidAndItsRevengeReachesTheBattle(); break;
			case UIResult_Manager.BattleMode.DAILY: DailyDungeonResetsItsEntriesAndStartsItsBattle(); break;
			case UIResult_Manager.BattleMode.DEFENCE: DefenceWarShowsTheStageAndStartsItsBattle(); break;
		}
		// The battle is played once its entry direction has handed it over.
		Assert.True(Harness.RunUntil(() => DefenceManager.Instance.state == DEFENCE_STATE.BATTLE));
		BattleManager.Instance.RequestFinish(win);
		Assert.True(Harness.RunUntil(() => GameObject.Find("btnTown") != null));
		Assert.Single(Harness.Requests(route));
		Assert.Equal(mode, UIResult_Manager.instance.battleMode);
		Assert.All(shown.Split(' '), name => Assert.NotNull(GameObject.Find(name)));
		Assert.All(hidden.Split(' ', System.StringSplitOptions.RemoveEmptyEntries), name => Assert.Null(GameObject.Find(name)));
		UI_Result.Result.Result_Base result = UIResult_Manager.instance.GetComponentInChildren<UI_Result.Result.Result_Base>(true);
		Assert.Equal(mode != UIResult_Manager.BattleMode.DAILY, result.gameObject.activeInHierarchy);
		Assert.Equal(panel, result.name);
		Transform reward = mode == UIResult_Manager.BattleMode.DAILY ? UIResult_Manager.instance.UI.tresurebox.transform.FindChild("Grid/Slot_0/Item/count Label")
			: UIResult_Manager.instance.GetComponentInChildren<UI_Result.Reward.Reward_Base>().transform.FindChild("infomation/reward/gold/lblValue");
		Assert.True(reward.gameObject.activeInHierarchy);
		Assert.Equal(gold, reward.GetComponent<UILabel>().text);
		if (mode == UIResult_Manager.BattleMode.PVP)
		{
			// the avatar's honor point attribute of the answer is shown on the honor slot, not on the rank point's
			Assert.Equal("+5", result.transform.FindChild("infomation/reward/honor/lblAttrBonus").GetComponent<UILabel>().text);
			Assert.False(result.transform.FindChild("infomation/reward/rankpoint/lblAttrBonus").gameObject.activeSelf);
		}
	}

	// The result screen is loaded for the battle it follows and goes when it closes: after a PvP result and the way
	// back to town, the daily battle's result is made anew with the daily panels and menu.
	[Fact]
	public void DailyResultAfterAPvpResultShowsItsOwnPanels()
	{
		EachModesResultShowsItsNextActionButtons(UIResult_Manager.BattleMode.PVP, true, "btnPVPLobby btnPVPSearch", "btnRevengeAgain", "/pvp/finish/success", "result_pvp", "150");
		Harness.Click("btnTown");
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOBBY)));
		UIManager.Instance.Get<UILobby>().OnClickSevenGate();
		Harness.Click("btnEntryReset");
		Harness.Click("btnPrice");
		Harness.Click("btnPlay");
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_DAILY) && UIManager.Instance.Get<UIBattleDaily_Manager>().IsActivate));
		Assert.True(Harness.RunUntil(() => DefenceManager.Instance.state == DEFENCE_STATE.BATTLE));
		BattleManager.Instance.RequestFinish(true);
		Assert.True(Harness.RunUntil(() => GameObject.Find("btnDungeonLobby") != null));
		Assert.Equal("result_daily", UIResult_Manager.instance.GetComponentInChildren<UI_Result.Result.Result_Base>(true).name);
		Assert.Null(GameObject.Find("btnPVPLobby"));
	}
}

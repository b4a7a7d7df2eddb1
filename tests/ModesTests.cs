using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 24, 26 and 29 of JOBS.md on the answers in tests/data/modes: the PvE world map, act, recon, sweep and act
// reward; the daily dungeon's entries and reset; the PvE battle result and its next-action buttons.
public class ModesTests : GameTest
{
	// The lobby's stage button (wired to UILobby.OnClickStage in its prefab) to the act screen of act 1.
	static UIActManager OpenAct()
	{
		Harness.LoginAsGuest("modes");
		UIActManager act = UIManager.Instance.Get<UIActManager>();
		// The first scene's UI root holds its NGUI camera as the child "Camera"; the host's scene has no children yet.
		if (UIManager.Instance.transform.FindChild("Camera") == null)
		{
			new GameObject("Camera", typeof(UICamera)).transform.parent = UIManager.Instance.transform;
		}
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

		Harness.Click(next);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON) && UIManager.Instance.Get<UIStageRecon>().StageIdx == 3));
	}

	// The lobby's seven-gate button opens the daily dungeon on the world map; its entries are used up, so reset shows.
	[Fact]
	public void DailyDungeonShowsEntriesAndResetsThem()
	{
		Harness.LoginAsGuest("modes");
		UIManager.Instance.Get<UILobby>().OnClickSevenGate();
		GameObject reset = null;
		Assert.True(Harness.RunUntil(() => (reset = GameObject.Find("btnEntryReset")) != null));
		Assert.Equal(1, Harness.Requests("/dungeon/daily/info").Count);
		Assert.Null(GameObject.Find("btnPlay"));

		Harness.Click(reset);
		Harness.Click("btnPrice");
		Assert.True(Harness.RunUntil(() => DungeonManager.Instance.GetDaily_ResetCount() == 1));
		Assert.Single(Harness.Requests("/dungeon/daily/entry.reset"));
		Assert.Equal(80, UserDataManager.Instance.users.Ruby);
		Assert.True(Harness.RunUntil(() => GameObject.Find("btnPlay") != null));
		Assert.Equal(0, DungeonManager.Instance.GetDaily_EntryCount());
	}

	// Job 25: the lobby's PvP button loads the league (/pvp/league/info) into the world map's PvP lobby; its search pays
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

	// Job 27: the lobby's defence-war button opens DEFENCE_LOBBY with the user's stage (defence_idx 1) selected; the list's
	// next/prev buttons show each stage's data (its wing price), and the battle button sends /defence/start for stage 1.
	// (On open the stage data is filled before the list's PostOpen selects the stage, so its price shows after a move.)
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
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users.Wing == 25));
		Assert.Equal("1", Harness.Requests("/defence/start").Single().Params["defence_idx"].ToString());
		Assert.Equal(UIResult_Manager.BattleMode.DEFENCE, BattleManager.Instance.battleMode);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A PVE battle started as the stage recon starts it, and the rules the battle rests on:
// buff (skill condition) maths, the target search, the unit's mode changes.
public class BattleTests : GameTest
{
	/// <summary>
	/// Holds login.json, the login answer that StartStageBattle applies before any battle.
	/// </summary>
	static readonly string Data = Path.Combine(Harness.Root, "tests", "data", "battle");

	// What GameMain.AfterLogin loads once a login is answered: the deck and avatar units, the bullet lists.
	static IEnumerator AfterLogin(Action done)
	{
		// done() runs only after both unit loads have finished and the bullet lists are set up, so
		// the wait on `loaded` covers all three.
		yield return UnitPool.Instance.Load_DeckUnit(true);
		yield return UnitPool.Instance.Load_AvatarUnit(true);
		BulletPool.Instance.Initialize();
		done();
	}

	// The login as GameMain's answer handler applies it, then stage `stage` started as the recon's start button
	// does; returns the battle screen once it plays.
	static UIBattlePVEP_Manager StartStageBattle(int stage)
	{
		Harness.ReachLogin("battle");
		// The login answer is applied before Collection_Refresh, so the refresh reads the stage,
		// deck and wing data from login.json.
		UserDataManager.Instance.UpdateData(LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(Data, "login.json"))));
		UserDataManager.Instance.Collection_Refresh(false);
		GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
		bool loaded = false;
		// The loads are coroutines, so they need a running MonoBehaviour. The test then pumps
		// frames until the callback sets the flag.
		main.StartCoroutine(AfterLogin(() => loaded = true));
		Assert.True(Harness.RunUntil(() => loaded));

		// RequestStart runs only once the recon scene is up, as the recon's start button would
		// call it there.
		main.ChangeScene(GameMain.SCENE.RECON, stage);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.RECON)));
		BattleManager.Instance.RequestStart(false, stage, null);
		UIBattlePVEP_Manager battle = UIManager.Instance.Get<UIBattlePVEP_Manager>();
		// PlayingState is a set of flags, so PLAYING is tested with a mask rather than by
		// equality.
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE) && (battle.PlayingState & PlayingStateList.PLAYING) != 0));
		return battle;
	}

	[Fact]
	public void StageBattleStartsOnStageStartAndItsTimerRuns()
	{
		UIBattlePVEP_Manager battle = StartStageBattle(1);

		// Exactly one /stage/start may go out. Its parameters are strings, so the stage index is
		// compared as "1".
		Assert.Equal("1", Harness.Requests("/stage/start").Single().Params["stage_idx"]);
		Assert.Equal(9, UserDataManager.Instance.users.Wing);
		Assert.True(BattleManager.Instance.isPlayingBattle);
		Assert.Equal(UIResult_Manager.BattleMode.PVE, BattleManager.Instance.battleMode);
		BattleModule_Timer timer = (BattleModule_Timer)battle.dicMoudle[BattleModule_Type.TIMER];
		float remain = timer.GetRemainTime;
		// The play time is 150 s. The range allows for the frames that ran while the battle was
		// starting.
		Assert.InRange(remain, 149f, 150f);
		RunFrames(60);
		Assert.True(timer.GetRemainTime < remain);
	}

	// Stage 1 holds one townhall (300 HP); the deck's minion (AP 20, a hit a second, 5 per call) destroys it.
	[Fact]
	public void DeckMinionsPlacedInTheSpawnAreaDestroyTheTownhallAndTheWinIsReported()
	{
		UIBattlePVEP_Manager battle = StartStageBattle(1);
		BattleModule_Minion minion = (BattleModule_Minion)battle.dicMoudle[BattleModule_Type.MINION];
		BattleModule_Summon summon = (BattleModule_Summon)battle.dicMoudle[BattleModule_Type.SUMMONGAUGE];
		ObjectBuilding townhall = UnityEngine.Object.FindObjectOfType<ObjectBuilding>();
		RunFrames(30);

		Harness.Click(minion.GetToggleMinions[0].trs.gameObject);
		// The toggle only arms placement. The units appear at the tap below.
		Assert.NotEqual(PlayingStateList.NONE, battle.PlayingState & PlayingStateList.MINION_STANDBY);
		// The tap as TouchProcessor hands it on, with a ground point inside the map's SpawnArea (the stand-in camera has none).
		UIManager.Instance.OnTabScreen(null, new Vector3(20f, 0f, 5f));

		Sample_Unit[] units = UnityEngine.Object.FindObjectsOfType<Sample_Unit>();
		// One placement spawns five units.
		Assert.Equal(5, units.Length);
		Assert.Equal(18, (int)summon.summonCurEnergy);
		Assert.True(Harness.RunUntil(() => townhall.Attr.HP.NowValue < 300));
		Assert.Contains(units, u => u.ThisMode == Global.UNIT_MODE.ATTACK);
		// Every hit takes exactly AP 20 off the 300 HP, so the damage dealt is always a multiple
		// of 20. For example, 3 hits leave 240.
		Assert.Equal(0, (300 - (int)townhall.Attr.HP.NowValue) % 20);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_RESULT)));

		Assert.Equal(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY, townhall.State);
		GameServer.Request finish = Harness.Requests("/stage/finish/success").Single();
		Assert.Equal("1", finish.Params["stage_idx"]);
		// A win with the townhall destroyed reports three stars.
		Assert.Equal("3", finish.Params["star"]);
		Assert.True(UIManager.Instance.Get<UIResult_Manager>().IsActivate);
		// A win moves the user on to the next stage.
		Assert.Equal(2, UserDataManager.Instance.users.Stage_IDX);
		// the mana the townhall gave still flies to the gauge: the battle stays under its result popup and takes it as over,
		// its timer stopped
		BattleModule_Timer timer = (BattleModule_Timer)battle.dicMoudle[BattleModule_Type.TIMER];
		float remain = timer.GetRemainTime;
		RunFrames(120);
		Assert.Equal(remain, timer.GetRemainTime);
	}

	// A stage battle lasts its stage's play_time (150 s): nobody attacks, the time runs out, the stage is lost with one star.
	[Fact]
	public void TimeOutLosesTheStageWithOneStar()
	{
		StartStageBattle(1);

		// This runs the whole 150 s play time as frames (150 × 30 = 4500). RunUntil then allows
		// the extra frames the result scene needs.
		RunFrames(150 * 30);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.BATTLE_RESULT)));

		GameServer.Request finish = Harness.Requests("/stage/finish/failure").Single();
		Assert.Equal("1", finish.Params["stage_idx"]);
		Assert.Equal("1", finish.Params["star"]);
		// A lost stage sends only the failure request.
		Assert.Empty(Harness.Requests("/stage/finish/success"));
		// A loss leaves the user on the same stage.
		Assert.Equal(1, UserDataManager.Instance.users.Stage_IDX);
	}

	// Stage 2 holds a tower (DefenceModel_Normal, range 8, 30 a shot, one shot a second, bullet 1) by the spawn area:
	// it takes a minion that enters its range and its bullets take the tower's damage off that minion's HP.
	[Fact]
	public void TowerShootsAMinionInItsRangeSlowsItAndTakesTheNextOnceItDies()
	{
		UIBattlePVEP_Manager battle = StartStageBattle(2);
		BattleModule_Minion minion = (BattleModule_Minion)battle.dicMoudle[BattleModule_Type.MINION];
		// Stage 2 holds more than one building. The tower is the one with bullet 1, and Single
		// fails the test if there is none or more than one.
		ObjectBuilding tower = UnityEngine.Object.FindObjectsOfType<ObjectBuilding>().Single(b => b.Attr.bulletIdx == 1);
		RunFrames(30);

		Harness.Click(minion.GetToggleMinions[0].trs.gameObject);
		UIManager.Instance.OnTabScreen(null, new Vector3(20f, 0f, 5f));

		Sample_Unit[] units = UnityEngine.Object.FindObjectsOfType<Sample_Unit>();
		// Minions start at 100 HP, so the first one below 100 is the one the tower shot.
		Assert.True(Harness.RunUntil(() => units.Any(u => u.Get_TargetHP() < 100)));
		Assert.NotEmpty(tower.DefenceController.listTarget);
		Sample_Unit hit = units.First(u => u.Get_TargetHP() < 100);
		// One shot does 100 − 30 = 70.
		Assert.Equal(70, hit.Get_TargetHP());
		// the bullet's condition (bullet_condition 1: SLOW, 50 %) slows the minion it hits
		Assert.NotNull(hit.BulletConditionGroup.Get_BulletCondition<BulletCondition_Slow>(Global.BulletCondition_Type.SLOW));
		// The 50 % slow halves attack speed from 1 to 0.5. An unhit minion keeps 1.
		Assert.Equal(0.5f, (float)hit.GetAttribute.ATT_SPEED.NowValue);
		Assert.Equal(1f, (float)units.First(u => u != hit).GetAttribute.ATT_SPEED.NowValue);
		// four shots kill it; once dead it leaves the tower's targets and the tower takes the next minion
		Assert.True(Harness.RunUntil(() => hit.ThisMode == Global.UNIT_MODE.DIE));
		Assert.True(Harness.RunUntil(() => !tower.DefenceController.listTarget.Contains(hit)));
		Assert.True(Harness.RunUntil(() => units.Any(u => u != hit && u.Get_TargetHP() < 100)));
	}

	// A minion as the battle spawns one: the project's minion prefab, its attribute given these stats, its unit set up with it.
	static Sample_Unit MakeUnit(string name, int att)
	{
		// The prefab is looked up under this folder, so the folder is set before the Load.
		Resources.Folder = Path.Combine(Harness.Root, "host", "resources");
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Unit/MinionGoblin01"));
		go.name = name;
		UnitAttribute attribute = go.GetComponent<UnitAttribute>();
		attribute.ATT.Init(att);
		// HP_MAX and HP are both set, so the unit starts at full health: 500 of 500.
		attribute.HP_MAX.Init(500);
		attribute.HP.Init(500);
		Sample_Unit unit = go.GetComponent<Sample_Unit>();
		// The stats are set before Set_Infomation, so the unit is set up with them.
		unit.Set_Infomation(ref attribute);
		return unit;
	}

	// The unit's modes as CommanderManager has UnitCreate give them to a minion of that name.
	static void SetModes(Sample_Unit unit, Global.UnitName name)
	{
		UnitAttribute attribute = unit.GetAttribute;
		// Empty AI data, the minion type and a search order of BATTLE only. Set_Mode takes every
		// argument by ref, hence the locals.
		TableAI.Data ai = new TableAI.Data();
		Global.DEF_UNIT_TYPE type = Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION;
		Global.SearchType[] order = { Global.SearchType.BATTLE };
		new UnitCreate().Set_Mode(ref name, ref unit, ref attribute, ref ai, ref type, ref order);
	}

	static SkillConditionBase.ConditionData Buff(string type, int value, int increase, int level)
	{
		// The value is `value` at level 1 plus `increase` for each further level. With 10 and 5:
		// level 3 gives 20, level 5 gives 30. The zero arguments stay unset.
		return new SkillConditionBase.ConditionData(type, "SKILL", "ALL", value, increase, 0, 0, 0, 0, 0, level);
	}

	// A hit first empties the absorb shield; the damage reduction (REDUCE_DAMAGE's percentage, as a defence buff sets it) cuts the rest.
	[Fact]
	public void HitIsAbsorbedByTheShieldThenCutByTheDamageReduction()
	{
		UnitAttribute attribute = MakeUnit("minion", 10).GetAttribute;
		attribute.REDUCE_DAMAGE.Init(0);
		// REDUCE_DAMAGE's percentage of −0.3 keeps 70 % of the damage that gets past the shield.
		attribute.REDUCE_DAMAGE.PctValue = -0.3f;
		// SendMessage reaches the attribute's method by name, as the shield skill sends it.
		attribute.SendMessage("SetArbsorbDamage", 30);

		// The shield takes 30 of 130. The remaining 100 × 0.7 = 70, leaving HP at 500 − 70 = 430.
		Assert.Equal(70, attribute.SetHit(130));
		Assert.Equal(430, (int)attribute.HP.NowValue);
		// The shield is empty now, so 50 × 0.7 = 35, leaving 430 − 35 = 395.
		Assert.Equal(35, attribute.SetHit(50));
		Assert.Equal(395, (int)attribute.HP.NowValue);
	}

	[Fact]
	public void AttackBuffAddsItsLevelValueKeepsTheStrongerAndIsTakenBackOnRelease()
	{
		Sample_Unit unit = MakeUnit("minion", 100);

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 3), unit);
		// Level 3 adds 10 + 5 × 2 = 20 to the base 100.
		Assert.Equal(120, (int)unit.Attribute.ATT.NowValue);

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 1), unit);
		// Level 1 would add only 10, so the stronger level-3 bonus stays.
		Assert.Equal(120, (int)unit.Attribute.ATT.NowValue);

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 5), unit);
		// Level 5 adds 10 + 5 × 4 = 30. It replaces the bonus rather than adding to it.
		Assert.Equal(130, (int)unit.Attribute.ATT.NowValue);

		unit.SkillConditionGroup.Remove_AllSkilltCondition();
		// Releasing all conditions takes the bonus back to the base 100.
		Assert.Equal(100, (int)unit.Attribute.ATT.NowValue);
	}

	[Fact]
	public void BuildingSearchTakesTheNearestLivingBuildingOfTheKind()
	{
		PlayerGroup enemy = new PlayerGroup();
		Sample_Unit near = MakeUnit("near", 1);
		Sample_Unit far = MakeUnit("far", 1);
		Sample_Unit dead = MakeUnit("dead", 1);
		near.transform.position = new Vector3(5f, 0f, 0f);
		far.transform.position = new Vector3(20f, 0f, 0f);
		// The dead unit is the closest to the search point. Only its HP of 0 keeps it from being
		// chosen.
		dead.transform.position = new Vector3(1f, 0f, 0f);
		dead.GetAttribute.HP.NowValue = 0;
		// The list puts the far one first and the near one last, so the result cannot come from
		// list order.
		enemy.DicSearchInfomations = new Dictionary<Global.BldgType, List<IUnitTargetInfomation>>
		{
			{ Global.BldgType.BATTLE, new List<IUnitTargetInfomation> { far, dead, near } },
		};
		Sample_Unit searcher = MakeUnit("searcher", 1);
		SetModes(searcher, Global.UnitName.MinionGoblin01);
		UnitMode_TargetSearch search = searcher.GetComponent<UnitMode_TargetSearch>();

		IUnitTargetInfomation found = search.Find_BuildingTarget(Vector3.zero, ref enemy, Global.SearchType.BATTLE);

		Assert.Same(near, found);
		// The enemy has no RESOURCE entry, so the search finds nothing rather than falling back to
		// BATTLE.
		Assert.Null(search.Find_BuildingTarget(Vector3.zero, ref enemy, Global.SearchType.RESOURCE));
	}

	[Fact]
	public void UnitGoesFromSearchToMoveToAttackAndBackWhenItsTargetIsLost()
	{
		Sample_Unit unit = MakeUnit("minion", 10);
		Sample_Unit target = MakeUnit("enemy", 10);
		// a rolling bug's modes: no search of its own, a straight move, an attack
		SetModes(unit, Global.UnitName.MinionWrollingbuga);
		unit.Spawn(Global.UNIT_MODE.TARGETSEARCH);

		// Setting a target switches the mode at once, with no frame needed.
		unit.TargetObject = target.transform;
		Assert.Equal(Global.UNIT_MODE.TARGETMOVE, unit.ThisMode);
		Assert.True(unit.GetComponent<UnitMode_StraightMove>().enabled);

		unit.onTargetReached = true;
		Assert.Equal(Global.UNIT_MODE.ATTACK, unit.ThisMode);
		// Reaching the target stops the straight move, so the unit attacks where it stands.
		Assert.False(unit.GetComponent<UnitMode_StraightMove>().enabled);

		unit.TargetObject = null;
		// Clearing the target sends the unit back to searching.
		Assert.Equal(Global.UNIT_MODE.TARGETSEARCH, unit.ThisMode);
	}
}

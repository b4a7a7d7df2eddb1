using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Job 28 of JOBS.md (a PVE battle started as the stage recon starts it) and the rules the battle rests on:
// buff (skill condition) maths, the target search, the unit's mode changes.
public class BattleTests : GameTest
{
	static readonly string Data = Path.Combine(Harness.Root, "tests", "data", "battle");

	// Frames with a short real pause each: the server stand-in answers over real HTTP.
	static bool Wait(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(1);
		}
		return condition();
	}

	// What GameMain.AfterLogin loads once a login is answered: the deck and avatar units, the bullet lists.
	static IEnumerator AfterLogin(Action done)
	{
		yield return UnitPool.Instance.Load_DeckUnit(true);
		yield return UnitPool.Instance.Load_AvatarUnit(true);
		BulletPool.Instance.Initialize();
		done();
	}

	[Fact]
	public void StageBattleStartsOnStageStartAndItsTimerRuns()
	{
		Harness.StartGame("battle");
		Assert.True(Wait(() => GameObject.Find("btnYes") != null));
		Harness.Click("btnYes");
		Assert.True(Wait(() => Harness.InScene(GameMain.SCENE.LOGIN)));
		UserDataManager.Instance.UpdateData(LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(Data, "login.json"))));
		GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
		bool loaded = false;
		main.StartCoroutine(AfterLogin(() => loaded = true));
		Assert.True(Wait(() => loaded));

		// The stage recon, then its start button's call.
		main.ChangeScene(GameMain.SCENE.RECON, 1);
		Assert.True(Wait(() => Harness.InScene(GameMain.SCENE.RECON)));
		BattleManager.Instance.RequestStart(false, 1, null);
		UIBattlePVEP_Manager battle = UIManager.Instance.Get<UIBattlePVEP_Manager>();
		Assert.True(Wait(() => Harness.InScene(GameMain.SCENE.BATTLE) && (battle.PlayingState & PlayingStateList.PLAYING) != 0));

		Assert.Equal("1", Harness.Requests("/stage/start").Single().Params["stage_idx"]);
		Assert.Equal(9, UserDataManager.Instance.users.Wing);
		Assert.True(BattleManager.Instance.isPlayingBattle);
		Assert.Equal(UIResult_Manager.BattleMode.PVE, BattleManager.Instance.battleMode);
		BattleModule_Timer timer = (BattleModule_Timer)battle.dicMoudle[BattleModule_Type.TIMER];
		float remain = timer.GetRemainTime;
		RunFrames(60);
		Assert.True(timer.GetRemainTime < remain);
	}

	static Sample_Unit MakeUnit(string name, int att)
	{
		GameObject go = new GameObject(name);
		UnitAttribute attribute = go.AddComponent<UnitAttribute>();
		attribute.ATT.Init(att);
		attribute.HP_MAX.Init(500);
		attribute.HP.Init(500);
		Sample_Unit unit = go.AddComponent<Sample_Unit>();
		unit.Set_Infomation(ref attribute);
		return unit;
	}

	static SkillConditionBase.ConditionData Buff(string type, int value, int increase, int level)
	{
		return new SkillConditionBase.ConditionData(type, "SKILL", "ALL", value, increase, 0, 0, 0, 0, 0, level);
	}

	[Fact]
	public void AttackBuffAddsItsLevelValueKeepsTheStrongerAndIsTakenBackOnRelease()
	{
		Sample_Unit unit = MakeUnit("minion", 100);
		// The effect manager's serialized settings, as a prefab without buff effects gives them.
		JalroRio.SingletonBase<EffectManager>.Instance.SkillConditionEffects = new SkillConditions { ATTACK = new EffectData[0] };

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 3), unit);
		Assert.Equal(120, (int)unit.Attribute.ATT.NowValue);

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 1), unit);
		Assert.Equal(120, (int)unit.Attribute.ATT.NowValue);

		SkillConditionManager.instance.Add_BuffCondition(Buff("ATTACK", 10, 5, 5), unit);
		Assert.Equal(130, (int)unit.Attribute.ATT.NowValue);

		unit.SkillConditionGroup.Remove_AllSkilltCondition();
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
		dead.transform.position = new Vector3(1f, 0f, 0f);
		dead.GetAttribute.HP.NowValue = 0;
		enemy.DicSearchInfomations = new Dictionary<Global.BldgType, List<IUnitTargetInfomation>>
		{
			{ Global.BldgType.BATTLE, new List<IUnitTargetInfomation> { far, dead, near } },
		};
		UnitMode_TargetSearch search = new GameObject("searcher").AddComponent<UnitMode_TargetSearch>();

		IUnitTargetInfomation found = search.Find_BuildingTarget(Vector3.zero, ref enemy, Global.SearchType.BATTLE);

		Assert.Same(near, found);
		Assert.Null(search.Find_BuildingTarget(Vector3.zero, ref enemy, Global.SearchType.RESOURCE));
	}

	[Fact]
	public void UnitGoesFromSearchToMoveToAttackAndBackWhenItsTargetIsLost()
	{
		Sample_Unit unit = MakeUnit("minion", 10);
		Sample_Unit target = MakeUnit("enemy", 10);
		unit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, unit.gameObject.AddComponent<UnitMode_NoneSearch>(), Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION);
		unit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, unit.gameObject.AddComponent<UnitMode_StraightMove>(), Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION);
		unit.Add_Condition(Global.UNIT_MODE.ATTACK, unit.gameObject.AddComponent<UnitMode_MinionAttack>(), Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION);
		unit.Spawn(Global.UNIT_MODE.TARGETSEARCH);

		unit.TargetObject = target.transform;
		Assert.Equal(Global.UNIT_MODE.TARGETMOVE, unit.ThisMode);
		Assert.True(unit.GetComponent<UnitMode_StraightMove>().enabled);

		unit.onTargetReached = true;
		Assert.Equal(Global.UNIT_MODE.ATTACK, unit.ThisMode);
		Assert.False(unit.GetComponent<UnitMode_StraightMove>().enabled);

		unit.TargetObject = null;
		Assert.Equal(Global.UNIT_MODE.TARGETSEARCH, unit.ThisMode);
	}
}

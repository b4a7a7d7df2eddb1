using System.Linq;
using UnityEngine;
using Xunit;

// Lobby and town, construction and buildings, barracks on the answers in tests/data/lobby:
// a town hall (1), a gold mine (2) that the login reports upgraded, an empty barrack (3) and a goblin minion (101).
public class LobbyTests : GameTest
{
	// The guest's way into the lobby, then the queued pop-ups dismissed as a player does: the upgrade report, then the daily ruby.
	static UILobby EnterLobby()
	{
		// Order matters: the ruby popup waits until the report closes. The 30 frames after btnYes
		// let that popup go before a test's own Harness.Click("btnYes"), which finds its target by
		// name, could land on it.
		Harness.LoginAsGuest("lobby");
		UIBuildingComplete complete = UIManager.Instance.Get<UIBuildingComplete>();
		Assert.True(Harness.RunUntil(() => complete.IsActivate, 300));
		complete.OnClickBack();
		Assert.True(Harness.RunUntil(() => PopupManager.instance.popup != null, 300));
		Harness.Click("btnYes");
		Harness.RunFrames(30);
		return UIManager.Instance.Get<UILobby>();
	}

	// The value a slider of the resource bar shows.
	static string Bar(string name)
	{
		// Reads the label's text, so values arrive formatted, e.g. 1200 gold as "1,200". Names
		// such as Change/FP are paths under Grid.
		return UIUserResouce_Manager.instance.transTop.Find("Grid/" + name).GetComponent<UISliderInfo>().label.text;
	}

	// Selects a town building as a tap on it does.
	static void Select(UILobby lobby, int usersBldgIdx)
	{
		// Hands the lobby both the users_bldg index and the town object it maps to, as the tap
		// handler receives them.
		lobby.SetSelectBuilding(usersBldgIdx, ObjectManager.Instance.GetObjectBuilding(usersBldgIdx));
	}

	[Fact]
	public void TownSpawnsFromThePlayerDataAndTheBarsShowItsValues()
	{
		UILobby lobby = EnterLobby();

		// Sorted before comparing, so spawn order does not matter.
		Assert.Equal(new[] { 1001, 1002, 1040 }, ObjectManager.Instance.ObjectBuildingArray.Select(b => b.Bldgidx).OrderBy(i => i));
		Assert.Equal(1, ObjectManager.Instance.Get_TownHall().UsersBldgIdx);
		Assert.Equal("1,200", Bar("Gold"));
		Assert.Equal("800", Bar("Lime"));
		Assert.Equal("Mayor", lobby.userInfoTransform.Find("NameLabel").GetComponent<UILabel>().text);
		// Searched among all resource labels, inactive ones included.
		Assert.Contains(lobby.m_userResource.GetComponentsInChildren<UILabel>(true), l => l.text == "300");
	}

	[Fact]
	public void QueuedLobbyPopupsOpenInOrder()
	{
		Harness.LoginAsGuest("lobby");
		UIBuildingComplete complete = UIManager.Instance.Get<UIBuildingComplete>();
		Assert.True(Harness.RunUntil(() => complete.IsActivate, 300));
		// Unlike EnterLobby, the report stays open for 30 frames to show the ruby receive is not
		// sent while an earlier pop-up is up.
		Harness.RunFrames(30);
		Assert.Empty(Harness.Requests("/user/ruby_pkg/receive"));

		complete.OnClickBack();

		Assert.True(Harness.RunUntil(() => PopupManager.instance.popup != null, 300));
		Assert.Single(Harness.Requests("/user/ruby_pkg/receive"));
		// The user data already holds the received ruby while the popup is up; the bar is checked
		// only after it is dismissed.
		Assert.Equal(150, UserDataManager.Instance.users.Ruby);
		Harness.Click("btnYes");
		Harness.RunFrames(30);
		Assert.Null(PopupManager.instance.popup);
		Assert.Equal("150", Bar("Ruby"));
	}

	// A receive that the server refuses is not sent again: the queue goes on past the daily reward.
	[Fact]
	public void RefusedRubyPackageReceiveIsNotSentAgain()
	{
		Harness.LoginAsGuest("lobby");
		System.IO.File.WriteAllText(System.IO.Path.Combine(Harness.Server.DataFolder, "user", "ruby_pkg", "receive.json"), "{\"error_code\":1}");
		UIBuildingComplete complete = UIManager.Instance.Get<UIBuildingComplete>();
		Assert.True(Harness.RunUntil(() => complete.IsActivate, 300));
		complete.OnClickBack();
		// 300 frames leave room for a retry to appear; Single proves there was none.
		Harness.RunFrames(300);
		Assert.Single(Harness.Requests("/user/ruby_pkg/receive"));
	}

	[Fact]
	public void ConstructPlacesTheBoughtBuildingInTheTown()
	{
		UILobby lobby = EnterLobby();
		lobby.OnClickConstruct();
		UIConstruct_Manager construct = UIManager.Instance.Get<UIConstruct_Manager>();
		GameObject item = null;
		// The shop list fills after the screen opens, so its first item is waited for.
		Assert.True(Harness.RunUntil(() => (item = construct.UI.m_ListView.GetItem(0)) != null, 300));

		Harness.Click(item);
		Assert.True(Harness.RunUntil(() => ObjectManager.Instance.IsConstruct, 300));
		// The stand-in camera gives no ground point, so the new building starts on the town hall: drag it to free ground as a player does.
		Transform building = ObjectManager.Instance.ConstructBuilding;
		// SendMessage drives the building's own drag handlers. Adding half a unit on x and z aims
		// at cell centres, moving it from cell (0,0) to (10,10).
		building.SendMessage("OnDragStart", CellManager.Instance.GetWorldPosition(0, 0) + new Vector3(0.5f, 0, 0.5f));
		building.SendMessage("OnDragUpdate", CellManager.Instance.GetWorldPosition(10, 10) + new Vector3(0.5f, 0, 0.5f));
		building.SendMessage("OnDragEnd", Vector3.zero);
		UIManager.Instance.Get<UIHUD>().OnClickConstructOk();
		// The construct answer gives the new building index 4, next after the three in the data.
		Assert.True(Harness.RunUntil(() => ObjectManager.Instance.GetObjectBuilding(4) != null, 300));

		GameServer.Request sent = Harness.Requests("/bldg/construct").Single();
		Assert.Equal("501", sent.Params["shop_idx"].ToString());
		Assert.Equal("N", sent.Params["cash_yn"].ToString());
		Assert.Equal("210", sent.Params["pos"].ToString());
		Assert.False(ObjectManager.Instance.IsConstruct);
		Assert.Equal(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT, UserDataManager.Instance.users_bldgs[4].Status);
		// Gold falls from 1,200 to 1,100 with the purchase of shop item 501.
		Assert.Equal("1,100", Bar("Gold"));
	}

	[Fact]
	public void UpgradeSpeedUpAndCompleteSendTheirRoutesAndLevelTheBuilding()
	{
		UILobby lobby = EnterLobby();
		Select(lobby, 2);
		lobby.OnClickUpgradeInfo();
		UILobbyDetail detail = UIManager.Instance.Get<UILobbyDetail_Manager>().transform.Find("Anim/Content").GetComponent<UILobbyDetail>();
		// The detail content is reached by its path under the manager, and 30 frames let it fill
		// before OnClickUpgrade.
		Harness.RunFrames(30);

		detail.OnClickUpgrade();
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_bldgs[2].Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE, 300));
		// Selected again once the status is UPGRADE, as a tap after the upgrade starts would be,
		// so the speed-up and complete calls act on the upgrading building.
		Select(lobby, 2);
		lobby.OnClickBuildTimeDecrease01();
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_bldgs[2].Speed_Up_Cnt == 1, 300));
		Assert.Equal("200", Bar("Change/FP"));
		lobby.OnClickDirectComplete();
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_bldgs[2].Bldg_Level == 2, 300));

		Assert.Equal("2", Harness.Requests("/bldg/upgrade").Single().Params["users_bldg_idx"].ToString());
		Assert.Single(Harness.Requests("/bldg/speed_up"));
		// The direct complete goes with cash_yn Y, where the construct above sent N.
		Assert.Equal("Y", Harness.Requests("/bldg/complete").Single().Params["cash_yn"].ToString());
		Assert.Equal(2, ObjectManager.Instance.GetObjectBuilding(2).Level);
		Assert.Equal(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE, UserDataManager.Instance.users_bldgs[2].Status);
	}

	[Fact]
	public void UpgradeCancelledAndConfirmedPutsTheBuildingBack()
	{
		UILobby lobby = EnterLobby();
		Select(lobby, 2);
		lobby.OnClickUpgradeInfo();
		Harness.RunFrames(30);
		UIManager.Instance.Get<UILobbyDetail_Manager>().transform.Find("Anim/Content").GetComponent<UILobbyDetail>().OnClickUpgrade();
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_bldgs[2].Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE, 300));
		Select(lobby, 2);

		lobby.OnClickBuildCancel();
		// Nothing is sent before the confirm: the cancel first only asks.
		Assert.Empty(Harness.Requests("/bldg/cancel"));
		Harness.Click("btnYes");
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users_bldgs[2].Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE, 300));
		// Ten more frames pass before the town object's level is read.
		Harness.RunFrames(10);

		Assert.Equal("2", Harness.Requests("/bldg/cancel").Single().Params["users_bldg_idx"].ToString());
		Assert.Equal(1, UserDataManager.Instance.users_bldgs[2].Bldg_Level);
		Assert.Equal(1, ObjectManager.Instance.GetObjectBuilding(2).Level);
		// The game's cancel answer refreshes no resource bar (ObjectManager.OnResponseBldgCancel), so the refund is read from the user data.
		Assert.Equal(1200, UserDataManager.Instance.users.Gold);
	}

	[Fact]
	public void RemoveAskedAndConfirmedTakesTheBuildingOutOfTheTown()
	{
		UILobby lobby = EnterLobby();
		Select(lobby, 2);

		lobby.OnClickBuildRemove();
		Assert.Empty(Harness.Requests("/bldg/remove"));
		Harness.Click("btnYes");
		Assert.True(Harness.RunUntil(() => ObjectManager.Instance.GetObjectBuilding(2) == null, 300));

		Assert.Equal("2", Harness.Requests("/bldg/remove").Single().Params["users_bldg_idx"].ToString());
		Assert.False(UserDataManager.Instance.users_bldgs.ContainsKey(2));
		// Three buildings less the removed one.
		Assert.Equal(2, ObjectManager.Instance.ObjectBuildingArray.Length);
	}

	[Fact]
	public void SpeedUpUsedOnceIsRefusedWithoutARequest()
	{
		UILobby lobby = EnterLobby();
		// Puts building 2 into the used-once state straight into user data, with no request, so
		// any /bldg/speed_up afterwards could only come from the click.
		UserDataManager.Instance.users_bldgs[2].UpdateData(LitJson.JsonMapper.ToObject("{\"users_bldg_idx\":2,\"status\":2,\"speed_up_cnt\":1,\"status_end_time\":1700000600}"));
		Select(lobby, 2);

		lobby.OnClickBuildTimeDecrease01();
		// Ten frames give a request time to go out before checking that none did.
		Harness.RunFrames(10);

		Assert.Empty(Harness.Requests("/bldg/speed_up"));
	}

	[Fact]
	public void MinionIsAssignedToTheBarrack()
	{
		UILobby lobby = EnterLobby();
		UIBarrack barrack = UIManager.Instance.Get<UIBarrack>();
		// The list is fetched before the barrack opens: Transform.Find reaches children that are
		// still inactive.
		UIBarrack_ListMinion list = barrack.transform.Find("Anim/Content/ListMinion").GetComponent<UIBarrack_ListMinion>();
		Select(lobby, 3);

		lobby.OnClickBarrack();
		GameObject slot = null;
		Assert.True(Harness.RunUntil(() => (slot = list.m_ListView.GetItem(0)) != null, 300));
		Harness.Click(slot);
		// Clicking the slot only selects the minion; the set request goes out when the barrack
		// closes.
		Assert.Equal(101, barrack.SelectUnitIndex);
		barrack.OnClickBack();
		Assert.True(Harness.RunUntil(() => Harness.Requests("/bldg/minion/set").Count == 1, 300));
		Harness.RunFrames(10);

		Assert.Equal("101", Harness.Requests("/bldg/minion/set").Single().Params["minion_idx"].ToString());
		// The barrack's Save_Data holds the assigned minion index after the answer.
		Assert.Equal(101, UserDataManager.Instance.users_bldgs[3].Save_Data);
		Assert.False(barrack.IsActivate);
	}
}

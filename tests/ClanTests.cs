using System.Linq;
using UIClan;
using UnityEngine;
using Xunit;

// Jobs 12-15 of JOBS.md (clan): lobby, create, info, search and join; members; donation, lab, shop; clan war.
// A prefab's button calls its page's public handler: the tests send that handler (SendMessage) as the button would.
public class ClanTests : GameTest
{
	static UIClanManager Clan
	{
		get { return UIManager.Instance.Get<UIClanManager>(); }
	}

	// The lobby's clan button, then the clan's main lobby page once /clan/lobby has answered.
	static void OpenClan(string data = "clan")
	{
		Harness.LoginAsGuest(data);
		UIManager.Instance.Get<UILobby>().OnClickClan();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.CLAN) && Harness.Requests("/clan/lobby").Count > 0));
		Harness.RunFrames(5);
	}

	static T Page<T>(ECLAN_PAGE type) where T : UIClanBase
	{
		T page = null;
		Assert.True(Harness.RunUntil(() => (page = Clan.GetPage(type) as T) != null && page.IsActive, 300));
		return page;
	}

	// A child that the code made (Find would make a missing one in a placeholder), or null.
	static Transform Made(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i).name == name)
			{
				return parent.GetChild(i);
			}
		}
		return null;
	}

	// The main lobby's shown part: Independent (no clan) or Subject (in a clan), each a UIClanCircleFrame.
	static GameObject LobbyPart()
	{
		GameObject part = null;
		Assert.True(Harness.RunUntil(() => (part = Page<UIClan_MainLobby>(ECLAN_PAGE.MAIN_LOBBY).GetComponentsInChildren<UIClanCircleFrame>(true).Select(c => c.gameObject).FirstOrDefault(go => go.activeSelf)) != null, 300));
		return part;
	}

	static UILabel Label(Component page, string path)
	{
		return page.transform.FindChild(path).GetComponent<UILabel>();
	}

	[Fact]
	public void CreateClanThenItsLobbyAndInfoShow()
	{
		OpenClan("clan/newcomer");
		LobbyPart().SendMessage("OnClickCreate");
		UIClan_Create create = Page<UIClan_Create>(ECLAN_PAGE.CREATE);
		create.transform.FindChild("Anim/Content/ClanName/Input").GetComponent<UIInput>().value = "Wolves";
		create.SendMessage("OnClickClanCreate");

		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/create").Count == 1 && Clan.GetPage(ECLAN_PAGE.MAIN_LOBBY).IsActive));
		Assert.Equal("Wolves", Harness.Requests("/clan/create")[0].Params["clan_name"]);
		Assert.Equal(7, UserDataManager.Instance.UsersClan.ClanIdx);
		Assert.Equal(Global.USER_CLAN_GRADE.MASTER, UserDataManager.Instance.UsersClan.ClanGrade);
		Harness.RunFrames(5);
		GameObject subject = LobbyPart();
		Assert.Contains("Wolves", Label(subject.transform, "ClanInfo/lblClanLevelName").text);

		subject.SendMessage("OnClickInfo");
		UIClan_Info info = Page<UIClan_Info>(ECLAN_PAGE.INFO);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/info").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("Tester", Label(info, "Anim/Content/ClanInfo/lblMasterName").text);
	}

	// The master raises a member's grade, then allows a join request (Members prefab: tabs and the two lists' slots).
	[Fact]
	public void MasterRaisesAMemberAndAllowsAJoinRequest()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickMemberList");
		UIClanMembers members = Page<UIClanMembers>(ECLAN_PAGE.MEMBER_LIST);
		Transform list = members.transform.FindChild("Anim/Content/MemberList/List");
		Transform bob = null;
		Assert.True(Harness.RunUntil(() => (bob = Made(list, "Slot_1")) != null));
		Assert.Equal("Bob", Label(bob, "Info/lblUserName").text);

		Harness.Click(bob.FindChild("GridBtns/btn1").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/grade/change").Count == 1));
		Assert.Equal("2002", Harness.Requests("/clan/grade/change")[0].Params["target_idx"]);
		Assert.Equal("2", Harness.Requests("/clan/grade/change")[0].Params["target_grade"]);

		Transform tabs = members.transform.FindChild("Anim/Content/Top/Tab");
		tabs.GetChild(1).GetComponent<UIToggle>().value = true;
		Transform requests = members.transform.FindChild("Anim/Content/JoinRequestList/List");
		Transform carol = null;
		Assert.True(Harness.RunUntil(() => (carol = Made(requests, "Slot_0")) != null));
		Assert.Equal("Carol", Label(carol, "Info/lblUserName").text);

		Harness.Click(carol.FindChild("GridBtns/btn1").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/join/allow").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("3003", Harness.Requests("/clan/join/allow")[0].Params["target_idx"]);
		Assert.Equal(0, UserDataManager.Instance.UsersClan.ClanData.m_clanInfo.JoinRequestCount);
		Assert.Null(Made(requests, "Slot_0"));
	}

	// Job 14: the lobby's shop button opens the clan shop; its slots are made from Grid/Slot; buying slot 0 (the handler
	// the confirm popup calls) sends /clan/shop/buy, spends the member's clan points and marks the slot bought.
	[Fact]
	public void ClanShopShowsItsSlotAndBuysIt()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickShop");
		UIClanShop shop = Page<UIClanShop>(ECLAN_PAGE.SHOP);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/shop").Count == 1 && shop.m_datas != null));
		Harness.RunFrames(5);
		Transform grid = shop.m_ClanShopList.transform.FindChild("Grid");
		Transform slot = grid.GetChild(1);
		Assert.Equal(1 + ClanShopData.fMaxSlotCount, grid.childCount);
		Assert.True(slot.FindChild("BuyNo").gameObject.activeSelf);
		Assert.True(grid.GetChild(2).FindChild("Lock").gameObject.activeSelf);

		shop.SendMessage("OnClickItemBuy", 0);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/shop/buy").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("0", Harness.Requests("/clan/shop/buy")[0].Params["slot_num"]);
		Assert.Equal(200, UserDataManager.Instance.UsersClan.ClanData.m_clanUsers.ClanContributePoint);
		Assert.False(shop.m_datas[0].buy_yn);
		Assert.True(slot.FindChild("BuyYes").gameObject.activeSelf);
		Assert.False(slot.FindChild("BuyNo").gameObject.activeSelf);
	}

	// Job 15: the lobby's clan-war button opens the war page; /clan/war/lobby answers a war appointed for later,
	// so the state shows the schedule (not the empty state), the appointed part and both clans' scores.
	[Fact]
	public void ClanWarLobbyShowsTheAppointedWar()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickClanBattle");
		UIClan_ClanWar war = Page<UIClan_ClanWar>(ECLAN_PAGE.CLAN_WAR);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/war/lobby").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("7", Harness.Requests("/clan/war/lobby")[0].Params["clan_idx"]);
		Assert.True(UserDataManager.Instance.UsersClan.ClanData.ClanWar.IsClanWarSchedule);
		Assert.Equal("Bears", UserDataManager.Instance.UsersClan.ClanData.ClanWar.TargetClanName);
		Transform state = war.transform.FindChild("Anim/Content/WarState");
		Assert.False(state.FindChild("Empty").gameObject.activeSelf);
		Assert.True(state.FindChild("GetSchedule").gameObject.activeSelf);
		Assert.True(state.FindChild("GetSchedule/Appointed").gameObject.activeSelf);
		Assert.False(state.FindChild("GetSchedule/During").gameObject.activeSelf);
		Assert.Equal("500", Label(state, "GetSchedule/Common/TeamInfo01/lblPoint").text);
		Assert.Equal("1,234", Label(state, "GetSchedule/Common/TeamInfo02/lblPoint").text);
	}
}

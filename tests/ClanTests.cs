using System.Linq;
using JalroRio;
using UIClan;
using UnityEngine;
using Xunit;

// Clan: lobby, create, info, search and join; members; donation, lab, shop; clan war.
// A prefab's button calls its page's public handler: the tests send that handler (SendMessage) as the button would.
public class ClanTests : GameTest
{
	static UIClanManager Clan
	{
		// This is looked up on every use, since the manager is only found once the clan scene is
		// up.
		get { return UIManager.Instance.Get<UIClanManager>(); }
	}

	// The lobby's clan button, then the clan's main lobby page once /clan/lobby has answered.
	static void OpenClan(string data = "clan")
	{
		// The default "clan" data is a user already in a clan. The "clan/newcomer" data has none.
		Harness.LoginAsGuest(data);
		UIManager.Instance.Get<UILobby>().OnClickClan();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.CLAN) && Harness.Requests("/clan/lobby").Count > 0));
		// The lobby fills its parts from the answer over the following frames.
		Harness.RunFrames(5);
	}

	// A page, or a popup page (the manager keeps those apart), once it shows.
	static T Page<T>(ECLAN_PAGE type) where T : UIClanBase
	{
		T page = null;
		// GetPage covers pages only. Popup pages are found among the manager's children, inactive
		// ones included, and the wait lasts until the page is active.
		Assert.True(Harness.RunUntil(() => (page = Clan.GetPage(type) as T ?? Clan.GetComponentInChildren<T>(true)) != null && page.IsActive, 300));
		return page;
	}

	// A child that the code made (Find would make a missing one in a placeholder), or null.
	static Transform Made(Transform parent, string name)
	{
		// Only direct children are checked, by exact name, so a slot nested deeper is not found.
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
		// Only one of the two parts is active, and that is the one returned.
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
		// The newcomer shows Independent, whose create button this is.
		LobbyPart().SendMessage("OnClickCreate");
		UIClan_Create create = Page<UIClan_Create>(ECLAN_PAGE.CREATE);
		create.transform.FindChild("Anim/Content/ClanName/Input").GetComponent<UIInput>().value = "Wolves";
		create.SendMessage("OnClickClanCreate");

		// The lobby comes back only after the create answer, so both are waited for together.
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/create").Count == 1 && Clan.GetPage(ECLAN_PAGE.MAIN_LOBBY).IsActive));
		Assert.Equal("Wolves", Harness.Requests("/clan/create")[0].Params["clan_name"]);
		Assert.Equal(7, UserDataManager.Instance.UsersClan.ClanIdx);
		// The user who creates the clan becomes its master.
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

	// The lobby's search button opens the search page on the clan ranking; recommend and a name search fill the
	// other list; a found clan chosen shows its details, and its join button sends /clan/join; the answer is a waiting
	// request (status 0) and the page goes back to the main lobby, which shows the request as waiting.
	[Fact]
	public void SearchAClanAndJoinIt()
	{
		OpenClan("clan/newcomer");
		LobbyPart().SendMessage("OnClickSearch");
		UIClan_Search search = Page<UIClan_Search>(ECLAN_PAGE.SEARCH);
		Transform right = search.transform.FindChild("Anim/Content/Right");
		Transform slot = null;
		// The ranking list is filled on opening, before any button is used.
		Assert.True(Harness.RunUntil(() => (slot = Made(right.FindChild("Drag_Rank/List"), "Slot_0")) != null));
		Assert.Equal("Bears", Label(slot, "Info/lblClanName").text);
		Assert.Equal("1", Label(slot, "Info/ClanRank/lblRank").text);

		Harness.Click(right.FindChild("btnRecommend").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/recommend").Count == 1 && Made(right.FindChild("Drag_Normal/List"), "Slot_0") != null));
		// The user's townhall level goes with the recommend request.
		Assert.Equal("1", Harness.Requests("/clan/recommend")[0].Params["townhall_level"]);
		Assert.Equal("Owls", Label(right, "Drag_Normal/List/Slot_0/Info/lblClanName").text);

		right.FindChild("Input").GetComponent<UIInput>().value = "Wolves";
		Harness.Click(right.FindChild("btnSearch").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/search").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("Wolves", Harness.Requests("/clan/search")[0].Params["clan_name"]);
		// The name search's results replace the recommended list, so Slot_0 is now the found clan.
		Harness.Click(Made(right.FindChild("Drag_Normal/List"), "Slot_0").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/search/info").Count == 1));
		Harness.RunFrames(5);
		Transform left = search.transform.FindChild("Anim/Content/Left");
		Assert.Equal("Alice", Label(left, "lblMasterName").text);

		Harness.Click(left.FindChild("Join/btnJoinRequest").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/join").Count == 1 && Clan.GetPage(ECLAN_PAGE.MAIN_LOBBY).IsActive));
		// The join goes to the clan the search found, clan 7.
		Assert.Equal("7", Harness.Requests("/clan/join")[0].Params["clan_idx"]);
		Assert.True(UserDataManager.Instance.UsersClan.IsHaveRequestJoin);
		Harness.RunFrames(5);
		Assert.Equal("Wolves waiting", Label(LobbyPart().transform, "ClanInfo/lblRequestState").text);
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
		// Bob's slot is the second in the member list.
		Assert.True(Harness.RunUntil(() => (bob = Made(list, "Slot_1")) != null));
		Assert.Equal("Bob", Label(bob, "Info/lblUserName").text);

		Harness.Click(bob.FindChild("GridBtns/btn1").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/grade/change").Count == 1));
		Assert.Equal("2002", Harness.Requests("/clan/grade/change")[0].Params["target_idx"]);
		Assert.Equal("2", Harness.Requests("/clan/grade/change")[0].Params["target_grade"]);

		Transform tabs = members.transform.FindChild("Anim/Content/Top/Tab");
		// Setting the toggle switches the tab as a tap would. Tab 1 is the join request list.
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
		// An allowed request's slot is removed, and the clan's request count drops to 0.
		Assert.Null(Made(requests, "Slot_0"));

		// the manage tab shows the join settings of /clan/join/info; auto join turned on and a new introduction are applied
		tabs.GetChild(2).GetComponent<UIToggle>().value = true;
		Transform manage = members.transform.FindChild("Anim/Content/Manage");
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/join/info").Count == 1 && manage.gameObject.activeInHierarchy));
		UIInput introduce = manage.FindChild("ClanIntroduce/Input").GetComponent<UIInput>();
		Assert.Equal("Hunters", introduce.value);
		// Stepping the join type forward turns on auto join, which is sent as "Y".
		Harness.Click(manage.FindChild("JoinType/SelectList/btnNext").gameObject);
		introduce.value = "We hunt";
		Harness.Click(manage.FindChild("btnApply").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/join/edit").Count == 1));
		GameServer.Request edit = Harness.Requests("/clan/join/edit")[0];
		// The three values are compared in this key order, each converted to text.
		Assert.Equal(new[] { "We hunt", "10", "Y" }, new[] { "introduce", "condition", "auto_join_yn" }.Select(k => edit.Params[k].ToString()));
	}

	// The lobby's shop button opens the clan shop; its slots are made from Grid/Slot; buying slot 0 (the handler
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
		// Child 0 is the Grid/Slot template, so data slot 0 is child 1. That is why the count is
		// one more than fMaxSlotCount.
		Transform slot = grid.GetChild(1);
		Assert.Equal(1 + ClanShopData.fMaxSlotCount, grid.childCount);
		Assert.True(slot.FindChild("BuyNo").gameObject.activeSelf);
		// The next slot shows as locked.
		Assert.True(grid.GetChild(2).FindChild("Lock").gameObject.activeSelf);

		// The confirm popup's handler is sent directly, so the popup itself is skipped.
		shop.SendMessage("OnClickItemBuy", 0);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/shop/buy").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("0", Harness.Requests("/clan/shop/buy")[0].Params["slot_num"]);
		Assert.Equal(200, UserDataManager.Instance.UsersClan.ClanData.m_clanUsers.ClanContributePoint);
		Assert.False(shop.m_datas[0].buy_yn);
		Assert.True(slot.FindChild("BuyYes").gameObject.activeSelf);
		Assert.False(slot.FindChild("BuyNo").gameObject.activeSelf);
	}

	// The lobby's board button opens the board on /clan/bbs/select's posts; a comment written and submitted
	// sends /clan/bbs/write and the list shows the answer's posts, the new one first.
	[Fact]
	public void BoardShowsItsPostsAndWritesOne()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickBoard");
		UIClanBoard board = Page<UIClanBoard>(ECLAN_PAGE.BOARD);
		Transform list = board.transform.FindChild("Anim/Content/List/Grid");
		Assert.True(Harness.RunUntil(() => Made(list, "Slot_0") != null));
		Assert.Equal("Hello", Label(list, "Slot_0/Info/lblComment").text);
		Assert.Equal("Bob", Label(list, "Slot_0/Info/lblUserName").text);

		board.transform.FindChild("Anim/Content/BoardSubmit/Input").GetComponent<UIInput>().value = "Attack at dawn";
		Harness.Click(board.transform.FindChild("Anim/Content/BoardSubmit/btnSubmit").gameObject);
		// The list holds two posts after the write, so the wait is for Slot_1.
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/bbs/write").Count == 1 && Made(list, "Slot_1") != null));
		Assert.Equal("Attack at dawn", Harness.Requests("/clan/bbs/write")[0].Params["comment"]);
		// The written post comes first, and the older one moves down to Slot_1.
		Assert.Equal("Attack at dawn", Label(list, "Slot_0/Info/lblComment").text);
		Assert.Equal("Hello", Label(list, "Slot_1/Info/lblComment").text);
	}

	// A buff slot of the lobby opens the buff page: the attack buff that the login reports runs (its member shows),
	// the attack-speed slot's exercise button sends /clan/buff/enable and the answer's buff turns that slot on.
	[Fact]
	public void BuffPageShowsTheRunningBuffAndEnablesAnother()
	{
		OpenClan();
		// Any buff slot of the lobby opens the same page.
		Harness.Click(LobbyPart().GetComponentInChildren<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>().gameObject);
		UIClan_Buff buff = Page<UIClan_Buff>(ECLAN_PAGE.BUFF);
		UIClan.MainLobby.UIClan_MainLobby_BuffSlot[] slots = buff.GetComponentsInChildren<UIClan.MainLobby.UIClan_MainLobby_BuffSlot>(true);
		// The page shows all four buff slots, whether they are running or not.
		Assert.Equal(4, slots.Length);
		Assert.True(slots[0].transform.FindChild("Activate").gameObject.activeSelf);
		Assert.Equal("Bob", Label(slots[0], "Activate/lblActuator").text);
		Assert.Equal("Attack +10%", Label(slots[0], "lblDesc").text);
		Assert.False(slots[1].transform.FindChild("Activate").gameObject.activeSelf);

		Harness.Click(slots[1].transform.FindChild("Deactivate/btnExercise").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/buff/enable").Count == 1));
		Harness.RunFrames(5);
		// Assert.Single also fails the test if the button sent more than one request.
		Assert.Equal("1", Assert.Single(Harness.Requests("/clan/buff/enable")).Params["slot_num"]);
		Assert.True(slots[1].transform.FindChild("Activate").gameObject.activeSelf);
		Assert.Equal("Guest", Label(slots[1], "Activate/lblActuator").text);
		Assert.Equal(50, UserDataManager.Instance.users.Ruby);
	}

	// Donation then lab. The donation page lists clan__donation's gold row; its slot and the price popup's button send
	// /clan/donation/resource and the count left shows 2. The lab lists the researches at /clan/lab's levels; gold bonus chosen,
	// its upgrade (clan__lab's cap price) sends /clan/lab/upgrade and the detail shows the answer's new level.
	[Fact]
	public void DonateGoldThenUpgradeTheGoldBonusInTheLab()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickDonation");
		UIClan_Donation donation = Page<UIClan_Donation>(ECLAN_PAGE.DONATION);
		Transform slot = null;
		Assert.True(Harness.RunUntil(() => (slot = Made(donation.transform.FindChild("Anim/Content/Resource/List"), "Slot_0")) != null));
		Assert.Equal("100", slot.FindChild("Price").GetComponent<UICard.UIItemInfo>().m_lblPrice.text);
		// the clan points the row gives: the slot's two rewards, then the popup that the answer opens
		Assert.Equal("+10", slot.FindChild("Reward/Reward01").GetComponent<UICard.UIItemInfo>().m_lblCount.text);
		Assert.Equal("+20", slot.FindChild("Reward/Reward02").GetComponent<UICard.UIItemInfo>().m_lblCount.text);
		Harness.Click(slot.gameObject);
		// The price popup's button is found by name, as it is not part of the donation page.
		Harness.Click("btnPrice");
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/donation/resource").Count == 1));
		Harness.RunFrames(5);
		// The popup the answer opens shows the same two rewards as the slot.
		Assert.Equal(new[] { "+10", "+20" }, PopupManager.instance.popup.GetComponentsInChildren<UICard.UIItemInfo>().Select(i => i.m_lblCount.text));
		Assert.Equal("1", Harness.Requests("/clan/donation/resource")[0].Params["donation_idx"]);
		Assert.Equal("2", donation.transform.FindChild("Anim/Content/DonationCount").GetComponent<UISliderInfo>().label.text);
		Assert.Equal(520, UserDataManager.Instance.UsersClan.CAP);

		// Going back to the main lobby is what makes its lab button reachable.
		donation.OnClickBack();
		LobbyPart().SendMessage("OnClickLab");
		UIClan_Lab lab = Page<UIClan_Lab>(ECLAN_PAGE.LAB);
		Transform list = lab.transform.FindChild("Anim/Content/Center/List");
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/lab").Count == 1 && Made(list, "Slot_0") != null));
		Harness.RunFrames(5);
		// GetLevelString builds the label's own level text, so the expectation follows its format.
		Assert.Equal(UITool.GetLevelString(1), Label(list, "Slot_0/UnLock/lblResearchLevel").text);
		Harness.Click(Made(list, "Slot_0").gameObject);
		Transform detail = lab.transform.FindChild("Anim/Content/Right");
		Assert.True(detail.FindChild("btnUpgrade").gameObject.activeSelf);
		Harness.Click(detail.FindChild("btnUpgrade").gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/lab/upgrade").Count == 1));
		Harness.RunFrames(5);
		Assert.Equal("0", Harness.Requests("/clan/lab/upgrade")[0].Params["slot_num"]);
		// The detail and the list slot both show the new level.
		Assert.Equal(UITool.GetLevelString(2), Label(detail, "Top/lblResearchLevel").text);
		Assert.Equal(UITool.GetLevelString(2), Label(list, "Slot_0/UnLock/lblResearchLevel").text);
	}

	// The lobby's clan-war button opens the war page; /clan/war/lobby answers a war appointed for later,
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

	// The war page's users button opens its pop-up, listing /clan/war/enter_user's members with the count of the
	// clan's places; its records button opens the records pop-up, listing /clan/war/record's wars.
	[Fact]
	public void ClanWarUsersAndRecordsShowTheirLists()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickClanBattle");
		Transform buttons = Page<UIClan_ClanWar>(ECLAN_PAGE.CLAN_WAR).transform.FindChild("Anim/Content/LeftButtons/Grid");
		// The queue must be empty before the button is used, so the war page's own request is not
		// still waiting ahead of the next one.
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/war/lobby").Count == 1 && RequestHandler.Instance.GetQueue == 0));
		Harness.Click(buttons.FindChild("btnUsers").gameObject);
		UIClan_ClanWar_Users users = Page<UIClan_ClanWar_Users>(ECLAN_PAGE.CLAN_WAR_USERS);
		Transform list = users.transform.FindChild("Anim/Content/List/Grid");
		Assert.True(Harness.RunUntil(() => Made(list, "Slot_1") != null));
		Assert.Equal("7", Harness.Requests("/clan/war/enter_user")[0].Params["clan_idx"]);
		// The count shows the members listed against the clan's places: 2 of 20.
		Assert.Equal("2/20", Label(users, "Anim/Content/lblUserCount").text);
		Assert.Equal("Bob", Label(list, "Slot_1/Info/lblUserName").text);
		Assert.Equal("5", Label(list, "Slot_1/Info/lblMaxStage").text);

		Harness.Click(buttons.FindChild("btnRecord").gameObject);
		list = Page<UIClan_ClanWar_Record>(ECLAN_PAGE.CLAN_WAR_RECORD).transform.FindChild("Anim/Content/List/Grid");
		Assert.True(Harness.RunUntil(() => Made(list, "Slot_0") != null));
		Assert.Equal("7", Harness.Requests("/clan/war/record")[0].Params["clan_idx"]);
		Assert.Equal("Owls Lv4: 1200 to 900", Label(list, "Slot_0/Info/lblDesc").text);
	}

	// The master's declaration button opens the declaration page; after its search animation it sends
	// /clan/war/target_match and shows the matched clan with the confirm button.
	[Fact]
	public void ClanWarDeclarationMatchesATarget()
	{
		OpenClan();
		LobbyPart().SendMessage("OnClickClanBattle");
		UIClan_ClanWar war = Page<UIClan_ClanWar>(ECLAN_PAGE.CLAN_WAR);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/war/lobby").Count == 1 && RequestHandler.Instance.GetQueue == 0));
		Harness.Click(war.transform.FindChild("Anim/Content/RightButtons/btnDeclaration").gameObject);
		UIClan.ClanWar.UIClan_ClanWar_Declaration declaration = Page<UIClan.ClanWar.UIClan_ClanWar_Declaration>(ECLAN_PAGE.CLAN_WAR_DECLARATION);
		Transform content = declaration.transform.FindChild("Anim/Content");
		// The confirm button stays hidden until the match has answered.
		Assert.False(content.FindChild("btnConfirm").gameObject.activeSelf);

		Assert.True(Harness.RunUntil(() => Harness.Requests("/clan/war/target_match").Count == 1 && content.FindChild("btnConfirm").gameObject.activeSelf));
		Assert.Equal("7", Harness.Requests("/clan/war/target_match")[0].Params["clan_idx"]);
		// The label is the level text from GetLevelString followed by the clan's name.
		Assert.Equal(UITool.GetLevelString(4, 0) + " Owls", Label(content, "Team02/lblLevelName").text);
		// The search animation's progress part is hidden once the match shows.
		Assert.False(content.FindChild("Progress").gameObject.activeSelf);
	}
}

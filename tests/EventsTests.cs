using System.Linq;
using UnityEngine;
using Xunit;

// Attendance, mailbox, friends and visiting, mini-games, chat, quests, options, ads.
public class EventsTests : GameTest
{
	/// <summary>
	/// Looked up on each read rather than stored, so it always comes from the UIManager of the
	/// scene the current test started.
	/// </summary>
	static UILobby Lobby
	{
		get { return UIManager.Instance.Get<UILobby>(); }
	}

	// The child of that name under a screen, active or not.
	static GameObject Child(Component root, string name)
	{
		// Passing true includes inactive objects, which lets tests assert that a child's
		// activeSelf is false. First throws when no child has the name, so a missing object fails
		// the test at once. When names repeat, the first one found wins.
		return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
	}

	static GameObject Child(Component root, string parent, string name)
	{
		// Narrows to a named parent first, since slots share child names such as Activate or
		// Block: Child(page, "Slot_01", "Activate") never returns Slot_00's Activate.
		return Child(Child(root, parent).transform, name);
	}

	// The socket stand-in answers on its own thread in real time: frames run with a short sleep, up to 10 s.
	static bool OverTheSocket(System.Func<bool> condition)
	{
		// 2000 frames at a 5 ms sleep each come to about 10 s of wall time. RunUntil also keeps
		// running past maxFrames until 10 s have passed, so the two bounds meet.
		return Harness.RunUntil(() =>
		{
			// The sleep sits inside the condition, so it runs once per frame before the check and
			// gives the socket thread real time between frames.
			System.Threading.Thread.Sleep(5);
			return condition();
		}, 2000);
	}

	// Runs frames until a page of that type shows under the screen, then half a second as a player would before touching it
	// (looked up only among what exists: on a placeholder, GetComponentInChildren of a missing component would add one).
	static T Shown<T>(Component root) where T : JalroRio.UIObjectBase
	{
		T found = null;
		// The assignment inside the lambda keeps the page found on the last try. Without the
		// inactive flag, GetComponentsInChildren sees only active objects, and the page's own
		// IsActive flag must hold as well.
		Assert.True(Harness.RunUntil(() => (found = root.GetComponentsInChildren<T>().FirstOrDefault()) != null && found.IsActive, 300));
		Harness.RunFrames(15);
		return found;
	}

	/// <summary>
	/// With the events data, the new-user page has three slots: the first already received (Block
	/// on) and the second today's (Activate on, its index label showing 2). Clicking today's slot
	/// sends one reward.new request. The answer raises the count to 2, sets the received flag and
	/// swaps the slot's Activate for Block.
	/// </summary>
	[Fact]
	public void NewUserAttendanceShowsDaysAndTodaysRewardIsReceived()
	{
		Harness.LoginAsGuest("events");
		Lobby.OnClickAttendanceNR();
		UIAttendance_NR_Controller page = UIManager.Instance.Get<UIAttendance_NR_Controller>();
		// Slots are built only after the page's data arrives, so their count is waited for rather
		// than read once.
		Assert.True(Harness.RunUntil(() => page.GetComponentsInChildren<UIAttendance_NR.Sub.UIAttendance_NR_Slot>().Length == 3, 300));
		Assert.Equal("2", Child(page, "Slot_01", "lblIdx").GetComponent<UILabel>().text);
		Assert.True(Child(page, "Slot_00", "Block").activeSelf);
		Assert.True(Child(page, "Slot_01", "Activate").activeSelf);

		Harness.Click(Child(page, "Slot_01", "Activate"));

		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.UsersEvent.AttendanceNewCount == 2, 300));
		// Single also proves the click sent the request only once.
		Assert.Single(Harness.Requests("/event/attendance/reward.new"));
		Assert.True(UserDataManager.Instance.UsersEvent.AttendanceNewYN);
		Assert.True(Child(page, "Slot_01", "Block").activeSelf);
		Assert.False(Child(page, "Slot_01", "Activate").activeSelf);
	}

	// Not yet received today, the lobby's pop-up queue opens the monthly page; closed after the reward, the queue goes on to
	// the daily ruby. The event page opens it again from its own button.
	[Fact]
	public void MonthlyAttendanceOpensFromTheEventPageAndTodaysRewardIsReceived()
	{
		Harness.LoginAsGuest("events");
		UIAttendance_Controller page = UIManager.Instance.Get<UIAttendance_Controller>();
		// No click opens the monthly page here: Shown waits for the lobby's pop-up queue to bring
		// it up after login.
		UIAttendance.Sub.UIAttendance_Monthly monthly = Shown<UIAttendance.Sub.UIAttendance_Monthly>(page);
		Assert.True(Harness.RunUntil(() => monthly.GetComponentsInChildren<UIAttendance.Sub.UIAttendance_Slot>().Length == 4, 300));
		Assert.Equal("+200", Child(monthly, "Slot_01", "ItemInfo").GetComponent<UICard.UIItemInfo>().m_lblCount.text);
		GameObject today = Child(monthly, "Slot_02", "Activate");
		Assert.True(today.activeSelf);
		Harness.Click(today);

		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.UsersEvent.AttendanceYN, 300));
		Assert.Single(Harness.Requests("/event/attendance/reward"));
		Assert.False(Child(monthly, "Slot_02", "Activate").activeSelf);
		// While the monthly page is still open no ruby receive has gone out, because the queue
		// holds its next pop-up until this one closes.
		Assert.Empty(Harness.Requests("/user/ruby_pkg/receive"));
		monthly.OnClickBack();
		// The receive and the page going inactive are awaited together, since both follow the
		// close.
		Assert.True(Harness.RunUntil(() => Harness.Requests("/user/ruby_pkg/receive").Count == 1 && !page.IsActivate, 300));

		Lobby.OnClickEvent();
		UIAttendance.Sub.UIAttendance_Main main = Shown<UIAttendance.Sub.UIAttendance_Main>(page);
		Assert.Single(Harness.Requests("/event/attendance/list.term"));
		// Only buttons whose parent is named Grid count as page buttons, so other buttons on the
		// main page are left out of the three.
		UIButton[] pages = main.GetComponentsInChildren<UIButton>().Where(b => b.transform.parent.name == "Grid").ToArray();
		Assert.Equal(3, pages.Length);
		Harness.Click(pages[0].gameObject);
		// Assert.Same shows the event page reuses the monthly instance, and the slot still off
		// shows the received state survived the reopen.
		Assert.Same(monthly, Shown<UIAttendance.Sub.UIAttendance_Monthly>(page));
		Assert.False(Child(monthly, "Slot_02", "Activate").activeSelf);
	}

	[Fact]
	public void MailboxListsGiftsThenOneAndAllAreReceived()
	{
		Harness.LoginAsGuest("events");
		// Gold is read after login so the check stays relative: gold + 100 after the first gift.
		int gold = UserDataManager.Instance.users.Gold;
		Lobby.OnClickMailBox();
		UIMailBox mailbox = UIManager.Instance.Get<UIMailBox>();
		Assert.True(Harness.RunUntil(() => mailbox.mailList.GetComponentsInChildren<MailBox.UIMailBoxSlot_Mail>().Length == 2, 300));
		Assert.Equal("From admin", Child(mailbox.mailList, "m_Item_0", "FromLabel").GetComponent<UILabel>().text);

		Harness.Click(Child(mailbox.mailList, "m_Item_0", "btnReceive"));
		// The receive list showing is the sign the answer arrived; the checks after it read state
		// that answer set.
		Assert.True(Harness.RunUntil(() => mailbox.receiveList.IsActive, 300));
		Assert.Equal("1", Harness.Requests("/gift/receive").Single().Params["gift_idx"]);
		Assert.Equal(gold + 100, UserDataManager.Instance.users.Gold);
		Assert.Single(mailbox.mailList.GetComponentsInChildren<MailBox.UIMailBoxSlot_Mail>());

		GameObject all = Child(mailbox, "BtnReceiveAll");
		Harness.Click(all);
		// Waiting on both the gift count and the request keeps the next checks from running
		// between the send and the answer.
		Assert.True(Harness.RunUntil(() => GiftManager.Instance.GiftCount == 0 && Harness.Requests("/gift/receive/all").Count == 1, 300));
		Assert.Empty(GiftManager.Instance.MailIdxData);
		// the empty box's receive-all button is off: a click sends nothing
		Harness.Click(all);
		// Ten frames give a stray request time to appear before Single confirms only the earlier
		// one exists.
		Harness.RunFrames(10);
		Assert.Single(Harness.Requests("/gift/receive/all"));
	}

	[Fact]
	public void FriendsListShowsPointsAreSentAndARequestIsAccepted()
	{
		Harness.LoginAsGuest("events");
		Lobby.OnClickFriend();
		UIFriendManager friends = UIManager.Instance.Get<UIFriendManager>();
		UIFriendSlot friend = null;
		// The lambda keeps the first slot found, which with the events data is Alice.
		Assert.True(Harness.RunUntil(() => (friend = friends.GetComponentsInChildren<UIFriendSlot>().FirstOrDefault()) != null, 300));
		// the list asks twice as it opens (its Init sorts and asks, then PrevOpen): a player waits out the loading lock
		Assert.True(Harness.RunUntil(() => RequestHandler.Instance.GetQueue == 0, 300));
		Assert.Equal("Alice", Child(friend, "BaseInfo", "name").GetComponent<UILabel>().text);
		Assert.True(Child(friend, "btn_PresentFriendPoint").activeSelf);

		Harness.Click(Child(friend, "btn_PresentFriendPoint"));
		// The disabled button marks the answer's arrival. The send carries Alice's friend_idx
		// 2001, and the popup that follows is dismissed with btnYes.
		Assert.True(Harness.RunUntil(() => !Child(friend, "btn_PresentFriendPoint").GetComponent<UIButton>().isEnabled, 300));
		Assert.Equal("2001", Harness.Requests("/friend/fp/send").Single().Params["friend_idx"]);
		Harness.Click("btnYes");

		Harness.Click(Child(friends, "button 3"));
		UIFriendSlot request = null;
		// Slots are picked by Data.Name, not position, because the tab's list is rebuilt after the
		// click.
		Assert.True(Harness.RunUntil(() => (request = friends.GetComponentsInChildren<UIFriendSlot>().FirstOrDefault(s => s.Data.Name == "Bob")) != null, 300));
		Assert.True(Child(request, "btn_OtherRequestConfirm").activeSelf);
		Harness.Click(Child(request, "btn_OtherRequestConfirm"));
		Assert.True(Harness.RunUntil(() => friends.GetComponentsInChildren<UIFriendSlot>().Length == 0, 300));
		// Accepting sends request_idx 2002, empties the list and sets the received-request count
		// back to 0.
		Assert.Equal("2002", Harness.Requests("/friend/receive/allow").Single().Params["request_idx"]);
		Assert.Equal(0, SocialManager.Instance.Friend_Receive_Cnt);

		// the manage list (the fifth tab) deletes a friend once its popup is confirmed
		Harness.Click(Child(friends, "button 5"));
		UIFriendSlot manage = null;
		// Also waits for the request queue to drain, so the delete click is not swallowed by the
		// tab's own loading.
		Assert.True(Harness.RunUntil(() => (manage = friends.GetComponentsInChildren<UIFriendSlot>().FirstOrDefault(s => s.Data.Name == "Alice")) != null && RequestHandler.Instance.GetQueue == 0, 300));
		Harness.Click(Child(manage, "btn_DeleteFriend"));
		Harness.Click("btnYes");
		Assert.True(Harness.RunUntil(() => !friends.GetComponentsInChildren<UIFriendSlot>().Any(s => s.Data.Name == "Alice"), 300));
		// The delete sends Alice's 2001 as request_idx, the same number the point send used as
		// friend_idx.
		Assert.Equal("2001", Harness.Requests("/friend/delete").Single().Params["request_idx"]);
	}

	[Fact]
	public void FriendsTownVisitedAndItsMiniGamePlayedAgainstTheTimerForAStar()
	{
		Harness.LoginAsGuest("events");
		Lobby.OnClickFriend();
		UIFriendManager friends = UIManager.Instance.Get<UIFriendManager>();
		UIFriendSlot friend = null;
		Assert.True(Harness.RunUntil(() => (friend = friends.GetComponentsInChildren<UIFriendSlot>().FirstOrDefault()) != null && RequestHandler.Instance.GetQueue == 0, 300));
		Harness.Click(Child(friend, "btn_VisitTown"));
		// Given twice the usual 300 frames, because this waits on a whole scene change.
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.OTHER_USER), 600));
		Assert.Equal("2001", Harness.Requests("/user/target/town").Single().Params["target_idx"]);
		UILobbyOtherUser town = UIManager.Instance.Get<UILobbyOtherUser>();
		// activeInHierarchy, not activeSelf, so the button counts only once the town screen and
		// all its parents are shown.
		Assert.True(Harness.RunUntil(() => town.IsActivate && Child(town, "btn_Minigame").activeInHierarchy, 300));

		Harness.Click(Child(town, "btn_Minigame"));
		UIMinigameManager minigame = UIManager.Instance.Get<UIMinigameManager>();
		Minigame.UIMinigame_Select select = Shown<Minigame.UIMinigame_Select>(minigame);
		Assert.Equal("Cloud shower", Child(select, "Slot0", "m_lblName").GetComponent<UILabel>().text);
		// the arrows show the next building's games, and back
		Harness.Click(Child(select, "btnNext"));
		Assert.Equal("Balloon pop", Child(select, "Slot0", "m_lblName").GetComponent<UILabel>().text);
		Harness.Click(Child(select, "btnPrev"));
		Assert.Equal("Cloud shower", Child(select, "Slot0", "m_lblName").GetComponent<UILabel>().text);
		Harness.Click(Child(select, "Slot0"));
		Minigame.UIMinigame_Explain explain = Shown<Minigame.UIMinigame_Explain>(minigame);
		Assert.Equal("Pop the clouds", Child(explain, "lblDescGoal").GetComponent<UILabel>().text);
		Harness.Click(Child(explain, "btnGameStart"));

		Minigame.UIMinigame_InGame game = Shown<Minigame.UIMinigame_InGame>(minigame);
		Assert.Equal("1", Harness.Requests("/friend/mini_game/start").Single().Params["mini_game_idx"]);
		// The start sends mini_game_idx 1, and the timer label reads two seconds, the run the test
		// then lets expire.
		Assert.Equal("00 : 02", Child(game, "lblRemainTime").GetComponent<UILabel>().text);
		// no cloud popped before the 2 s run out: one star, the finish carries the game's token
		Minigame.UIMinigame_Reward reward = Shown<Minigame.UIMinigame_Reward>(minigame);
		GameServer.Request finish = Harness.Requests("/friend/mini_game/finish").Single();
		Assert.Equal("1", finish.Params["star"]);
		Assert.Equal("77", finish.Params["game_token"]);
		// Star sprites are read with inactive ones, in hierarchy order. One Icon_Star_big followed
		// by two _Back sprites matches the star 1 sent in the finish.
		Assert.Equal(new[] { "Icon_Star_big", "Icon_Star_big_Back", "Icon_Star_big_Back" }, reward.GetComponentsInChildren<UISprite>(true).Where(i => i.name.StartsWith("Star")).Select(i => i.spriteName));
		Assert.Equal("+50", reward.transform.Find("RewardGroup/Slot/Item/lblCount").GetComponent<UILabel>().text);
	}

	[Fact]
	public void DailyQuestsShowAndACompletedOneIsClaimed()
	{
		Harness.LoginAsGuest("events");
		int gold = UserDataManager.Instance.users.Gold;
		Lobby.OnClickAchievement();
		UIQuestManager quests = UIManager.Instance.Get<UIQuestManager>();
		UIQuest.UIQuestList_Daily daily = Shown<UIQuest.UIQuestList_Daily>(quests);
		Assert.True(Harness.RunUntil(() => daily.GetComponentsInChildren<UIQuest.UIQuestSlot>().Length == 3, 300));
		// The slot is picked by quest code rather than position, and a slot whose Data is still
		// null is passed over.
		UIQuest.UIQuestSlot done = daily.GetComponentsInChildren<UIQuest.UIQuestSlot>().Single(s => s.Data != null && s.Data.Code == "DAILY_BATTLE");
		Assert.True(Child(done, "Complete").activeSelf);

		Harness.Click(Child(done, "btnReceive"));

		// The claim is checked first in QuestManager's data (Reward set), then through its request
		// quest_idx 2 and the +50 gold. The slot's Completed marker is awaited separately with a
		// shorter bound.
		Assert.True(Harness.RunUntil(() => QuestManager.Instance.GetQuestList(Global.EQuestType.Daily).Any(q => q.Code == "DAILY_BATTLE" && q.Reward), 300));
		Assert.Equal("2", Harness.Requests("/quest/complete").Single().Params["quest_idx"]);
		Assert.Equal(gold + 50, UserDataManager.Instance.users.Gold);
		Assert.True(Harness.RunUntil(() => Child(done, "Completed").activeSelf, 100));
	}

	[Fact]
	public void OptionsSetVolumeAndPushThenChangeTheNickname()
	{
		Harness.LoginAsGuest("events");
		Lobby.OnClickOption();
		UIOption option = UIManager.Instance.Get<UIOption>();
		Option.UIOption_Setting setting = Shown<Option.UIOption_Setting>(option);

		// Assigning the slider's value stands in for a drag. Reading it back with a default of 1
		// means an unsaved volume fails the check.
		Child(setting, "BGM").GetComponent<UISlider>().value = 0.25f;
		Assert.Equal(0.25f, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("Opt_VolumeBGM", 1f));
		setting.transform.Find("Push/Push").GetComponent<UIToggle>().value = true;
		// The push toggle goes to the server: push_yn Y is sent, and Push_Yn turns true only when
		// the answer comes back.
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users.Push_Yn, 300));
		Assert.Equal("Y", Harness.Requests("/user/push_yn").Single().Params["push_yn"]);

		Harness.Click(Child(option, "tab 2"));
		Option.UIOption_Account account = Shown<Option.UIOption_Account>(option);
		Harness.Click(Child(account, "btnChange"));
		// The nickname popup is looked for under the account page, where it opens.
		UIOption_PopupChangeNickname popup = Shown<UIOption_PopupChangeNickname>(account);
		Child(popup, "input").GetComponent<UIInput>().value = "Renamed";
		Harness.Click(Child(popup, "btnChangeRuby"));

		// User_Name changes only after the /user/name/change answer, so it is waited for.
		Assert.True(Harness.RunUntil(() => UserDataManager.Instance.users.User_Name == "Renamed", 300));
		Assert.Equal("Renamed", Harness.Requests("/user/name/change").Single().Params["change_name"]);
	}

	[Fact]
	public void ChoosingAnotherLanguageLogsOutToTheLogin()
	{
		Harness.LoginAsGuest("events");
		Lobby.OnClickOption();
		UIOption option = UIManager.Instance.Get<UIOption>();
		Assert.True(Harness.RunUntil(() => option.IsActivate, 300));
		Harness.Click(Child(option, "tab 4"));
		Option.UIOption_Language language = Shown<Option.UIOption_Language>(option);
		JalroRio.ResourceLoader.LANGUAGE before = JalroRio.ResourceLoader.language;
		// Single requires exactly one enabled language button, which the test takes as the
		// language to switch to.
		UIButton other = language.GetComponentsInChildren<UIButton>().Single(b => b.isEnabled);

		Harness.Click(other.gameObject);
		Harness.Click("btnYes");

		// The language has already changed when the confirm returns, before the logout's scene
		// change is waited for.
		Assert.NotEqual(before, JalroRio.ResourceLoader.language);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOGIN)));
		// The language is static on ResourceLoader, so it is set back by hand for the tests that
		// follow.
		JalroRio.ResourceLoader.language = before;
	}

	[Fact]
	public void ChatMessageSentComesBackThroughTheSocketAndShows()
	{
		Harness.LoginAsGuest("events");
		// Waits for both the connection and the c2s_login event, so the chat is not sent before
		// the socket login.
		Assert.True(OverTheSocket(() => SocketIOManager.Instance.IsConnected && Harness.Requests("c2s_login").Count == 1));
		UIUserResouce_Manager.instance.OnChatting();
		UIChatting.UIChattingManager chat = UIManager.Instance.Get<UIChatting.UIChattingManager>();
		Assert.True(Harness.RunUntil(() => chat.IsActivate, 300));

		chat.inputMsg.value = "hello town";
		Harness.Click(Child(chat, "btnSend"));

		Assert.True(OverTheSocket(() => chat.textList.textLabel.text.Contains("hello town")));
		// The label holds exactly one line: the sender prefix, then the text. c2s_chat carries
		// only the text, and the input is cleared after the send.
		Assert.Equal("1001: hello town", chat.textList.textLabel.text);
		Assert.Equal("hello town", Harness.Requests("c2s_chat").Single().Data);
		Assert.Equal("", chat.inputMsg.value);

		// The server going down with the socket open closes it cleanly: the client logs no fatal frame error.
		Harness.Stop();
		// Half a second of real time lets the socket thread see the close while this test's log is
		// still captured; GameTest.Dispose then fails the test on any logged Exception.
		System.Threading.Thread.Sleep(500);
	}

	[Fact]
	public void RewardedAdAskedForGetsNoAdReadyFromTheStandIns()
	{
		// Reaching the login is enough here; no guest is logged in.
		Harness.ReachLogin("events");
		AdsSDKManager.RESULT_ADS? result = null;

		// No frame runs between the call and the assertion, so the callback must fire within
		// ShowAds for result to be set.
		AdsSDKManager.Instance.ShowAds(r => result = r, 0, "reward_video");

		Assert.Equal(AdsSDKManager.RESULT_ADS.NOT_READY, result);
	}
}

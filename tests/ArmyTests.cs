/*
 * Each test plays a screen the way a player would. It logs in as a guest, opens the screen from
 * the lobby, then clicks its buttons or calls its handlers. Afterwards it checks the requests sent
 * to the server, the player's data in UserDataManager, and what the screen shows. Single on a
 * route's requests also proves the route was sent exactly once. The helpers keep the order a
 * screen needs: log in, open and wait for the scene or list, act, then wait until the route was
 * sent and the request queue is empty before checking.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Army, avatars, gacha, shop and billing on the answers in tests/data/army.
public class ArmyTests : GameTest
{
	/// <summary>
	/// Logs in and opens the shop from the lobby. It returns only once the shop's model holds the
	/// three items of these answers, so callers can use indexes 0 to 2 at once. The null test comes
	/// first so Count is never read before the list arrives.
	/// </summary>
	static UIShop_Manager OpenShop()
	{
		Harness.LoginAsGuest("army");
		UIManager.Instance.Get<UILobby>().OnClickShop();
		UIShop_Manager shop = UIManager.Instance.Get<UIShop_Manager>();
		Assert.True(Harness.RunUntil(() => shop.Model.m_itemList != null && shop.Model.m_itemList.Count == 3));
		return shop;
	}

	// Buys the list's item at that place: its button, then the price button of the buy popup.
	static void BuyItem(UIShop_Manager shop, int index)
	{
		// The index picks the list entry: 0 is the ruby-priced wing (shop_idx 3001) and 1 the
		// real-money ruby pack (1001). The second click goes to the popup's price button by its
		// name, so the popup must be open after the first click.
		Harness.Click(shop.UI.m_ListView.GetItem(index));
		Harness.Click("btnPrice");
		// BuyItem waits no longer than these ten frames. A caller that needs the server's answer
		// waits on its own, as the real-money test does.
		Harness.RunFrames(10);
	}

	/// <summary>
	/// The shop asks for list type 3. The ruby balance goes from 500 (the balance the unpaid
	/// purchase test still finds) to 400, so the wing costs 100. Its bought count becomes 1 and a
	/// popup reports the result.
	/// </summary>
	[Fact]
	public void ShopWingBoughtWithRubyGoesThroughAndShowsTheNewAmounts()
	{
		UIShop_Manager shop = OpenShop();
		GameServer.Request list = Harness.Requests("/shop/list").Last();
		Assert.Equal("3", list.Params["shop_type"].ToString());

		BuyItem(shop, 0);

		Assert.Equal("3001", Harness.Requests("/shop/wing/buy").Single().Params["shop_idx"].ToString());
		Assert.Equal(400, UserDataManager.Instance.users.Ruby);
		Assert.Equal(1, shop.Model.m_itemList[0].BuyCNT);
		Assert.NotNull(PopupManager.instance.popup);
	}

	[Fact]
	public void RealMoneyBuyIsAnsweredUnpaidByTheStoreThenOncePaidTheRubyIsCredited()
	{
		UIShop_Manager shop = OpenShop();

		BuyItem(shop, 1);

		// Without a test purchase the store answers unpaid. No ruby route is sent, the balance
		// stays 500, and the shop leaves its processing state, which lets the second tap below go
		// through.
		Assert.Empty(Harness.Requests("/shop/ruby/buy"));
		Assert.Equal(500, UserDataManager.Instance.users.Ruby);
		Assert.False(shop.isProcessing);

		// From here the store answers as paid, and only then is /shop/ruby/buy sent. The wait also
		// needs an empty request queue so the answer has been applied: 500 plus the 100 credited
		// gives 600.
		Billing.StoreManagerBase.SetTestPurchase(1.1);
		BuyItem(shop, 1);
		Assert.True(Harness.RunUntil(() => Harness.Requests("/shop/ruby/buy").Count == 1 && RequestHandler.Instance.GetQueue == 0));
		Assert.Equal("1001", Harness.Requests("/shop/ruby/buy").Single().Params["shop_idx"].ToString());
		Assert.Equal(600, UserDataManager.Instance.users.Ruby);
	}

	[Fact]
	public void GachaBoxIsBoughtWithRubyAndItsCardShowsTheMinion()
	{
		Harness.LoginAsGuest("army");
		UIGachaShop_Manager gacha = UIManager.Instance.Get<UIGachaShop_Manager>();
		// the box button of host/resources/UI/GachaShop.prefab.json: ruby, one card
		UIGachaShop_ItemButton button = gacha.UI.ItemButtons.Single();

		// The button was taken before the scene opens. The wait needs both its shop data, from the
		// list request of type 2, and the gacha scene.
		UIManager.Instance.Get<UILobby>().OnClickGachaShop();
		Assert.True(Harness.RunUntil(() => button.shopData != null && Harness.InScene(GameMain.SCENE.GACHA_SHOP)));
		Assert.Equal("2", Harness.Requests("/shop/list").Last().Params["shop_type"].ToString());
		Harness.Click(button.gameObject);
		Harness.Click("btnPrice");

		// The buy is done once the manager reaches CardBuyed. It leaves 450 rubies, and the
		// revealed card's front shows minion 102.
		Assert.True(Harness.RunUntil(() => gacha.CurrentType == UIGachaShop_Manager.EVENT_TYPE.CardBuyed, 300));
		Assert.Equal("2001", Harness.Requests("/shop/minion_box/buy").Single().Params["shop_idx"].ToString());
		Assert.Equal(450, UserDataManager.Instance.users.Ruby);
		UICard.UIMinionInfo card = gacha.gachaDirection.transform.FindChild("Single Card/Card/Front").GetComponent<UICard.UIMinionInfo>();
		Assert.Equal(102, card.UnitData.idx);
	}

	// The minion popup's "to the deck" button (UIDeckManager.OnUnitDeckSettingWant) picks the unit, then the player clicks a deck slot.
	static void PutInSlot(UIDeckManager deck, int unitIndex, int slot)
	{
		// SlotSelect plays the part of the popup's button. Slot is zero-based while the children
		// are named from Slot1, so slot 1 clicks Slot2. Waiting for an empty request queue makes
		// each call finish its server round before the next begins.
		deck.m_armyUnitChange.SlotSelect(unitIndex);
		Harness.Click(deck.m_armyUnitChange.transform.Find("Deck/Slot" + (slot + 1)).gameObject);
		Assert.True(Harness.RunUntil(() => RequestHandler.Instance.GetQueue == 0));
		Harness.RunFrames(10);
	}

	static int[] DeckShown(UIDeckManager deck)
	{
		// Reads every slot, inactive ones too, in child order. It gives the unit index shown in
		// each slot and 0 for an empty one.
		return deck.m_armyDeck.m_transDeck.GetComponentsInChildren<UIMinionSlot>(true).Select(s => s.UnitIndex).ToArray();
	}

	[Fact]
	public void DeckSlotInSwapAndOutSendTheirRoutesAndShowTheNewDeck()
	{
		Harness.LoginAsGuest("army");
		UIManager.Instance.Get<UILobby>().OnClickArmyDeck();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.DECK)));
		UIDeckManager deck = UIManager.Instance.Get<UIDeckManager>();
		deck.ChangePage(UIDeckManager.DeckPage.EDIT);
		Harness.RunFrames(30);
		// The army answers start deck 0 with minion 101 in its first slot.
		Assert.Equal(new[] { 101, 0, 0, 0, 0 }, DeckShown(deck));

		// Traced step by step. 102 into empty slot 1 sends slot.in (102, 1), giving 101,102,0,0,0.
		// 101 into slot 2, while it sits in slot 0, sends slot.swap (0 to 2), giving
		// 0,102,101,0,0. 102 into its own slot 1 sends slot.out (1), giving 0,0,101,0,0.
		PutInSlot(deck, 102, 1);
		PutInSlot(deck, 101, 2);
		PutInSlot(deck, 102, 1);

		GameServer.Request slotIn = Harness.Requests("/minion/deck/slot.in").Single();
		Assert.Equal("102", slotIn.Params["unit_idx"].ToString());
		Assert.Equal("1", slotIn.Params["slot_num"].ToString());
		GameServer.Request swap = Harness.Requests("/minion/deck/slot.swap").Single();
		Assert.Equal("0", swap.Params["slot_num"].ToString());
		Assert.Equal("2", swap.Params["target_slot_num"].ToString());
		Assert.Equal("1", Harness.Requests("/minion/deck/slot.out").Single().Params["slot_num"].ToString());
		Assert.Equal(new[] { 0, 0, 101, 0, 0 }, DeckShown(deck));
		// The saved deck holds only occupied slots: a single entry, at slot number 2, for unit
		// 101.
		Assert.Equal(101, UserDataManager.Instance.users_minion_decks[0][2].Unit_IDX);
		Assert.Single(UserDataManager.Instance.users_minion_decks[0]);

		// the second deck's tab turns the first off and shows its empty deck; select makes it the deck in use
		Transform tabs = deck.m_armyDeck.m_transToggle;
		Harness.Click(tabs.Find("Deck2").gameObject);
		Assert.False(tabs.Find("Deck1").GetComponent<UIToggle>().value);
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, DeckShown(deck));
		Harness.Click(deck.m_armyDeck.m_btnSelect.gameObject);
		WaitAnswer("/minion/deck/change");
		// deck_num is zero-based: the second tab sends 1, and the user's selected deck number
		// becomes 1 as well.
		Assert.Equal("1", Harness.Requests("/minion/deck/change").Single().Params["deck_num"].ToString());
		Assert.Equal(1, UserDataManager.Instance.users.Unit_Deck_Select_Num);
	}

	[Fact]
	public void ComposeSendsTheRecipeSpendsLimeAndShowsTheNewMinion()
	{
		Harness.LoginAsGuest("army");
		UIManager.Instance.Get<UILobby>().OnClickArmyDeckWithTab(UIDeckManager.DeckPage.COMPOSE);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.DECK)));
		UIDeckManager deck = UIManager.Instance.Get<UIDeckManager>();
		Harness.RunFrames(30);
		// the compose list's pick of recipe 1 (101 -> 102), then the compose button
		deck.m_composeList.onSelectMinion(TableManager.Instance.Get<TableUnitCompose>().GetData(1));
		UIButton compose = deck.m_composeDetail.transform.Find("HideGroup/ComposeGroup/Buttons/btnCompose").GetComponent<UIButton>();
		Assert.True(compose.isEnabled);
		Harness.Click(compose.gameObject);

		// The compose ends when the minion popup is up and the detail no longer marks a compose
		// running. By then recipe 1 has been sent once, the lime balance is 900 and minion 102 is
		// at level 2.
		Assert.True(Harness.RunUntil(() => deck.m_popupMinion.IsActive && !deck.m_composeDetail.isRunCompose, 300));
		Assert.Equal("1", Harness.Requests("/minion/compose").Single().Params["compose_idx"].ToString());
		Assert.Equal(900, UserDataManager.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.LIME));
		Assert.Equal(2, UserDataManager.Instance.users_minions[102].Unit_Level);
	}
	/// <summary>
	/// Logs in and opens the avatar screen from the lobby. It waits for the scene, then ten frames
	/// for its lists to fill.
	/// </summary>
	static AvatarManagement_Manager OpenAvatars()
	{
		Harness.LoginAsGuest("army");
		// /shop/list answers the shop's list; the avatar shop's own answer is laid in the server's folder for this step.
		string folder = Harness.Server.DataFolder;
		// Overwrites the shop list answer with the avatar shop's, so the avatar screen's
		// /shop/list request gets avatar items. The change stays in that folder after this call.
		// The true argument lets the copy replace an existing list.json, where File.Copy would
		// otherwise throw IOException.
		System.IO.File.Copy(System.IO.Path.Combine(folder, "avatar", "shop_list.json"), System.IO.Path.Combine(folder, "shop", "list.json"), true);
		UIManager.Instance.Get<UILobby>().OnClickArmyAvatar();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.AVATARMANAGEMENT)));
		AvatarManagement_Manager avatars = UIManager.Instance.Get<AvatarManagement_Manager>();
		Harness.RunFrames(10);
		return avatars;
	}

	static Mode_AvatarSelect AvatarMode(AvatarManagement_Manager avatars)
	{
		// The cast throws InvalidCastException, failing the test, if that entry holds another mode
		// type.
		return (Mode_AvatarSelect)avatars.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode];
	}

	static void WaitAnswer(string route)
	{
		// Count == 1 means a second send of the route keeps this wait from ever succeeding. The
		// empty queue means its answer has been handled.
		Assert.True(Harness.RunUntil(() => Harness.Requests(route).Count == 1 && RequestHandler.Instance.GetQueue == 0));
		Harness.RunFrames(10);
	}

	// Taps a buy button, then the price button of its popup; the route is sent with that shop item.
	static void BuyThroughPricePopup(UIButton buy, string route, string shopIdx)
	{
		// The shop_idx sent must match the item bought. The caller checks balances and buttons
		// afterwards.
		Harness.Click(buy.gameObject);
		Harness.Click("btnPrice");
		WaitAnswer(route);
		Assert.Equal(shopIdx, Harness.Requests(route).Single().Params["shop_idx"].ToString());
	}

	[Fact]
	public void AvatarManagementListsTheAvatarsAndChangeSendsItsRouteAndSelectsTheNewOne()
	{
		AvatarManagement_Manager avatars = OpenAvatars();
		// Shop type 1 is the avatar list; its answer comes from the copied file.
		Assert.Equal("1", Harness.Requests("/shop/list").Last().Params["shop_type"].ToString());
		Assert.Equal(new[] { 1001, 1002 }, avatars.AvatarManagementDatas.Select(d => d.idx).ToArray());

		// the costume page lists the avatar's costumes; another owned one picked and selected is sent and worn
		avatars.UI.onClicked_Costume();
		GameObject costume = null;
		// The lambda stores the second list entry in costume each time it polls. It also waits
		// until the screen is no longer processing.
		Assert.True(Harness.RunUntil(() => (costume = avatars.Model.CCostumeListView.m_ListView.GetItem(1)) != null && !avatars.IsProcessing));
		Assert.Equal("costume_1011", costume.GetComponent<CostumeSlot>().IconSprite.spriteName);
		Harness.Click(costume);
		Mode_CostumeSelect costumes = (Mode_CostumeSelect)avatars.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode];
		Harness.Click(costumes.SelectButton.gameObject);
		// Selecting asks for a yes first. Costume 1011 is then sent and worn, and its using mark
		// shows.
		Harness.Click("btnYes");
		WaitAnswer("/avatar/costume/change");
		Assert.Equal("1011", Harness.Requests("/avatar/costume/change").Single().Params["costume_idx"].ToString());
		Assert.Equal(1011, UserDataManager.Instance.GetSelectedAvatarCostumeIdx());
		Assert.True(costumes.UsingTransform.gameObject.activeSelf);

		// a costume not yet owned is bought through its buy button and the price popup (the popup shows its avatar)
		Harness.Click(avatars.Model.CCostumeListView.m_ListView.GetItem(2));
		// The third costume is not owned, so its buy button shows. Shop item 4012 leaves 420
		// rubies and adds costume 1012 to avatar 1001's set. Afterwards the select button shows.
		Assert.True(costumes.BuyButton.gameObject.activeSelf);
		BuyThroughPricePopup(costumes.BuyButton, "/avatar/costume/buy", "4012");
		Assert.Equal(420, UserDataManager.Instance.users.Ruby);
		Assert.True(UserDataManager.Instance.users_avatar_costumes[1001].ContainsKey(1012));
		Assert.True(costumes.SelectButton.gameObject.activeSelf);

		// Index 1 is avatar 1002, and opening its use popup sends /avatar/change. Afterwards the
		// select mode marks it in use and hides its select button.
		avatars.Model.CAvatarListView.ChangeSelectIndex(1);
		avatars.Model.OpenPopup_AvatarUsed();
		Assert.True(Harness.RunUntil(() => Harness.Requests("/avatar/change").Count == 1 && !avatars.IsProcessing));

		Assert.Equal("1002", Harness.Requests("/avatar/change").Single().Params["unit_idx"].ToString());
		Assert.Equal(1002, UserDataManager.Instance.GetSelectedAvatarIDX());
		Mode_AvatarSelect mode = AvatarMode(avatars);
		Assert.True(mode.UsingTransform.gameObject.activeSelf);
		Assert.False(mode.SelectButton.gameObject.activeSelf);
	}

	/// <summary>
	/// Logs in and opens the deck scene on the given page. It waits for the scene and thirty frames
	/// before returning the manager.
	/// </summary>
	static UIDeckManager OpenDeckPage(UIDeckManager.DeckPage page)
	{
		Harness.LoginAsGuest("army");
		UIManager.Instance.Get<UILobby>().OnClickArmyDeckWithTab(page);
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.DECK)));
		Harness.RunFrames(30);
		return UIManager.Instance.Get<UIDeckManager>();
	}

	[Fact]
	public void RandomComposeShowsTheChancesOfItsMinionsAndRevealsTheRecruit()
	{
		UIDeckManager deck = OpenDeckPage(UIDeckManager.DeckPage.COMPOSE_RANDOM);
		Transform content = deck.m_composeRandom.m_hideGroup.transform.Find("Content");
		UIButton compose = content.Find("Buttons/btnCompose").GetComponent<UIButton>();
		// twice: the regist list's pick of minion 101 (two cards of one slot point), then the minion popup's regist button;
		// one minion alone makes no recipe
		for (int i = 0; i < 2; i++)
		{
			Assert.False(compose.isEnabled);
			deck.m_lstRegist.onSelectMinion(101);
			Harness.Click(deck.m_popupMinion.m_armyRegist.transInfo.Find("Regist/btnRegist").gameObject);
		}
		Harness.RunFrames(5);
		// Two picks of 101 fill the first two victim slots, and the third stays 0. The chances
		// shown are 60, 30, 10 and 0 percent.
		Assert.True(compose.isEnabled);
		Assert.Equal(new[] { 101, 101, 0 }, content.Find("Victim").GetComponentsInChildren<UIMinionSlot>(true).Select(s => s.UnitIndex));
		Assert.Equal(new[] { "60%", "30%", "10%", "0%" }, content.Find("ResultPercent").GetComponentsInChildren<UIArmy.RandomFusion.UIArmy_UnitComposeRandom_ResultPercent>(true)
			.Select(r => r.transform.Find("Active/lblValue").GetComponent<UILabel>().text));
		Harness.Click(compose.gameObject);

		// The compose opens the recruit screen, and the wait ends once its front card has unit
		// data. The card shows minion 102, the minions were sent as the JSON list [101,101], and
		// 800 gold is left.
		UIMinionRecruit recruit = UIManager.Instance.Get<UIMinionRecruit>();
		UICard.UIMinionInfo card = recruit.gachaDirection.transform.Find("Single Card/Card/Front").GetComponent<UICard.UIMinionInfo>();
		Assert.True(Harness.RunUntil(() => recruit.IsActivate && card.UnitData != null, 300));
		Assert.Equal(102, card.UnitData.idx);
		Assert.Equal("[101,101]", Harness.Requests("/minion/compose/random").Single().Params["minions"]);
		Assert.Equal(800, UserDataManager.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.GOLD));
	}

	// A minion picked on the home page opens its training: two rare stones fill its experience, then level up sends them.
	[Fact]
	public void MinionTrainedWithStonesLevelsUp()
	{
		UIDeckManager deck = OpenDeckPage(UIDeckManager.DeckPage.HOME);
		// Picking minion 102 on the home page opens its training popup.
		deck.m_armyMinion.onSelectMinion(102);
		Transform training = deck.m_popupMinion.m_armyMinionTraining.transform;
		Assert.True(Harness.RunUntil(() => deck.m_popupMinion.m_armyMinionTraining.IsActive, 300));
		GameObject stone = training.Find("HaveGem/Stone1").gameObject;
		// One click of the first rare stone adds 2 experience, and the second click adds another
		// stone. Level up sends the counts per stone type: 0 of type 0 and 2 of type 1.
		Harness.Click(stone);
		Assert.Equal("+2", training.Find("EXP/lblAddEXP").GetComponent<UILabel>().text);
		Harness.Click(stone);
		Harness.Click(training.Find("btnLevelup").gameObject);
		WaitAnswer("/minion/level/up");

		GameServer.Request up = Harness.Requests("/minion/level/up").Single();
		Assert.Equal(new[] { "102", "0", "2" }, new[] { "unit_idx", "stone_0_cnt", "stone_1_cnt" }.Select(k => up.Params[k].ToString()));
		Assert.Equal(2, UserDataManager.Instance.users_minions[102].Unit_Level);
		// The level-up effect lists the HP gained for the new level 2, ending in +10.
		Assert.EndsWith("+10", training.Find("m_effLevelup/Anim/AddStatus/Hp").GetComponent<UILabel>().text);
	}

	[Fact]
	public void LabAttributeChangeSpendsATicketAndShowsTheNewAttributeInItsRange()
	{
		UIDeckManager deck = OpenDeckPage(UIDeckManager.DeckPage.UNIT_LAB_ATTR);
		deck.m_armyMinion.onSelectMinion(101);
		Transform hide = deck.m_labAttr.m_hideGroup.transform;
		// Develop spends the only attribute ticket (0 left), and the answer gives the attribute Hp
		// Over Pct.
		Harness.Click(hide.Find("Buttons/btnDevelop").gameObject);
		WaitAnswer("/minion/attr/change");

		Assert.Equal("101", Harness.Requests("/minion/attr/change").Single().Params["unit_idx"].ToString());
		Assert.Equal(0, UserDataManager.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.ATT_TICKET));
		UIArmy_UnitLabAttrSlot slot = hide.Find("AttributeSlotPosition").GetComponentInChildren<UIArmy_UnitLabAttrSlot>();
		Assert.Equal("Hp Over Pct", slot.transform.Find("lblTitle").GetComponent<UILabel>().text);
		// The bar's value matches the current value's place in its range: (3 − 1) / (5 − 1) = 0.5,
		// checked to three decimals.
		Assert.Equal(new[] { "3%", "1%", "5%" }, new[] { "lblCurrent", "lblMin", "lblMax" }.Select(n => slot.transform.Find("progress/" + n).GetComponent<UILabel>().text));
		Assert.Equal(0.5f, slot.transform.Find("progress").GetComponent<UIProgressBar>().value, 3);
	}

	[Fact]
	public void AttackOrderMovedUpShowsTheNewOrderAndSavesIt()
	{
		UIDeckManager deck = OpenDeckPage(UIDeckManager.DeckPage.ATTACK_SEQUENCE);
		// the minion list's pick
		deck.m_armyMinion.onSelectMinion(102);
		Transform screen = deck.m_atkSequence.transform.Find("AttackSequence");
		UILabel order = screen.Find("Content/lblSequence").GetComponent<UILabel>();
		// The order starts Center > Battle > Unit. Moving list entry 1 (Battle) up swaps it with
		// Center.
		Assert.Equal("Center > Battle > Unit", order.text);

		UIArmy.AttackSequence.UIArmy_AttackSequenceList list = screen.Find("Content/List").GetComponent<UIArmy.AttackSequence.UIArmy_AttackSequenceList>();
		Harness.Click(list.m_ListView.GetItem(1).transform.Find("btnUpper").gameObject);
		Assert.Equal("Battle > Center > Unit", order.text);
		Harness.Click(screen.Find("Content/btnSave").gameObject);
		Harness.Click("btnYes");
		WaitAnswer("/minion/search/change");

		// Saving asks for a yes and sends the order as s_1, leaving 470 rubies. The minion's first
		// search target is now Battle.
		Assert.Equal("2;0;6", Harness.Requests("/minion/search/change").Single().Params["s_1"].ToString());
		Assert.Equal(470, UserDataManager.Instance.users.Ruby);
		Assert.Equal(Global.SearchType.BATTLE, UserDataManager.Instance.users_minions[102].SearchList[0]);
	}

	[Fact]
	public void CollectionBuffOfTheOwnedAvatarShowsInTheActiveBuffList()
	{
		Harness.LoginAsGuest("army");
		UIManager.Instance.Get<UILobby>().OnClickUnitCollection();
		UIUnitCollection collection = UIManager.Instance.Get<UIUnitCollection>();
		UIArmy.UIUnitCollection.UIUnitCollectionViewer viewer = (UIArmy.UIUnitCollection.UIUnitCollectionViewer)collection.Viewer();
		Assert.True(Harness.RunUntil(() => viewer.IsActive && !collection.isProcessing, 300));

		// The owned avatar completes collection 1. Its attack bonus is stored as 500 and listed as
		// Attack +5%.
		Assert.Equal(new[] { 1 }, UserDataManager.Instance.Get_Collection());
		Assert.Equal(500, (int)UserDataManager.Instance.dicMinionCollectionData[Global.COLLECTIONTYPE.UCol_AtkPct]);
		Assert.Equal("Minions: Attack +5%", viewer.m_activeBuff.transform.Find("CollectionList").GetComponent<UITextList>().textLabel.text);
	}

	[Fact]
	public void AvatarBuyWithRubySendsTheShopItemAndShowsTheAvatarAsOwned()
	{
		AvatarManagement_Manager avatars = OpenAvatars();
		Mode_AvatarSelect mode = AvatarMode(avatars);
		Harness.Click(avatars.Model.CAvatarListView.m_ListView.GetItem(1));
		Assert.True(mode.BuyButton.gameObject.activeSelf);

		// Item 1 is avatar 1002, not yet owned. Shop item 4002 leaves 400 rubies, and the avatar
		// then shows select in place of buy.
		BuyThroughPricePopup(mode.BuyButton, "/avatar/buy", "4002");
		Assert.Equal(400, UserDataManager.Instance.users.Ruby);
		Assert.True(UserDataManager.Instance.users_avatars.ContainsKey(1002));
		Assert.False(mode.BuyButton.gameObject.activeSelf);
		Assert.True(mode.SelectButton.gameObject.activeSelf);
	}

	[Fact]
	public void AvatarSkillUpAndResetSendTheirRoutesAndShowTheSkillLevel()
	{
		AvatarManagement_Manager avatars = OpenAvatars();
		AvatarMode(avatars).onClicked_Skill1();
		Transform popup = avatars.UI.transform.Find("PopUp/SkillPopup/Anim/Content");
		UILabel name = popup.Find("lblSkillName").GetComponent<UILabel>();
		Assert.True(Harness.RunUntil(() => name.text.StartsWith("Lv.1"), 300));
		// Skill 1 opens at level 1, where reset is disabled. One level-up (skill 100102) reaches
		// level 2 and disables level-up. Reset, with a yes, returns it to level 1 and leaves 1
		// skill point.
		Assert.False(popup.Find("btnReset").GetComponent<UIButton>().isEnabled);

		Harness.Click(popup.Find("btnLevelUp").gameObject);
		WaitAnswer("/avatar/skill/up");
		Assert.Equal("100102", Harness.Requests("/avatar/skill/up").Single().Params["skill_idx"].ToString());
		Assert.StartsWith("Lv.2", name.text);
		Assert.False(popup.Find("btnLevelUp").GetComponent<UIButton>().isEnabled);

		Harness.Click(popup.Find("btnReset").gameObject);
		Harness.Click("btnYes");
		WaitAnswer("/avatar/skill/reset");
		Assert.Equal("1001", Harness.Requests("/avatar/skill/reset").Single().Params["unit_idx"].ToString());
		Assert.StartsWith("Lv.1", name.text);
		Assert.Equal(1, UserDataManager.Instance.users_avatars[1001].Skill_Point);

		// back closes the popup, and the screen takes the next tap: the skill opens it again
		avatars.OnClickBack();
		Assert.True(Harness.RunUntil(() => !popup.gameObject.activeInHierarchy, 300));
		AvatarMode(avatars).onClicked_Skill1();
		Assert.True(Harness.RunUntil(() => popup.gameObject.activeInHierarchy, 300));
	}

	[Fact]
	public void AvatarHealWithLimeSendsItsRouteAndTheAvatarIsWholeAgain()
	{
		AvatarManagement_Manager avatars = OpenAvatars();
		Mode_AvatarSelect mode = AvatarMode(avatars);
		// Avatar 1001 has lost HP in these answers, so the recovery button shows.
		Assert.True(mode.RecoveryButton.gameObject.activeSelf);

		Harness.Click(mode.RecoveryButton.gameObject);
		UIAvatarHeal heal = UIManager.Instance.Get<UIAvatarHeal>();
		Assert.True(Harness.RunUntil(() => heal.IsActivate, 300));
		int lime = UserDataManager.Instance.GetLimeRecoveryHP(1001);
		// The heal popup's price is the lime cost GetLimeRecoveryHP gives for avatar 1001. Paying
		// it sends cash_yn N, zeroes HP_Decrease, hides the recovery button and closes the popup.
		Assert.Equal(lime.ToString(), heal.transform.Find("Anim/Content/btnPrice").GetComponent<UICard.UIItemInfo>().m_lblPrice.text);
		Harness.Click(heal.transform.Find("Anim/Content/btnPrice").gameObject);
		WaitAnswer("/avatar/hp/recovery");

		GameServer.Request request = Harness.Requests("/avatar/hp/recovery").Single();
		Assert.Equal("1001", request.Params["unit_idx"].ToString());
		Assert.Equal("N", request.Params["cash_yn"].ToString());
		Assert.Equal(0, UserDataManager.Instance.users_avatars[1001].HP_Decrease);
		Assert.False(mode.RecoveryButton.gameObject.activeSelf);
		Assert.True(Harness.RunUntil(() => !heal.IsActivate, 300));
	}

	[Fact]
	public void DefenceAvatarPickedForTheArmyBuildingSendsItsRouteAndIsSaved()
	{
		Harness.LoginAsGuest("army");
		UILobby lobby = UIManager.Instance.Get<UILobby>();
		// Building 1 is selected before the defence avatar screen opens. Its index is what
		// /bldg/avatar/set sends as users_bldg_idx.
		lobby.SetSelectBuilding(1, ObjectManager.Instance.GetObjectBuilding(1));
		lobby.OnClickArmyDefenceAvatar();
		UIArmy_DefenceAvatar defence = UIManager.Instance.Get<UIArmy_DefenceAvatar>();
		UIArmy.UIArmy_DefenceAvatarList list = defence.transform.Find("Anim/Content").GetComponent<UIArmy.UIArmy_DefenceAvatarList>();
		Assert.True(Harness.RunUntil(() => defence.IsActivate && list.m_ListView.GetItem(0) != null, 300));
		Assert.Equal(1, list.GetItemCount());
		Transform slot = list.m_ListView.GetItem(0).transform;
		// The one avatar in the list shows the select view. Selecting it saves 1001 as the
		// building's data and closes the screen.
		Assert.True(slot.Find("ViewType/Select").gameObject.activeSelf);

		Harness.Click(slot.Find("ViewType/Select/btnSelect").gameObject);
		WaitAnswer("/bldg/avatar/set");

		GameServer.Request request = Harness.Requests("/bldg/avatar/set").Single();
		Assert.Equal("1", request.Params["users_bldg_idx"].ToString());
		Assert.Equal("1001", request.Params["avatar_idx"].ToString());
		Assert.Equal(1001, UserDataManager.Instance.users_bldgs[1].Save_Data);
		Assert.True(Harness.RunUntil(() => !defence.IsActivate, 300));
	}
}

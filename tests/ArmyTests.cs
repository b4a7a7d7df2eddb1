using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 16-20 of JOBS.md (army, avatars, gacha, shop and billing) on the answers in tests/data/army.
public class ArmyTests : GameTest
{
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
		Harness.Click(shop.UI.m_ListView.GetItem(index));
		Harness.Click("btnPrice");
		Harness.RunFrames(10);
	}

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
	public void RealMoneyBuyIsAnsweredUnpaidByTheStoreAndNothingIsBought()
	{
		UIShop_Manager shop = OpenShop();

		BuyItem(shop, 1);

		Assert.Empty(Harness.Requests("/shop/ruby/buy"));
		Assert.Equal(500, UserDataManager.Instance.users.Ruby);
		Assert.False(shop.isProcessing);
	}

	[Fact]
	public void GachaBoxIsBoughtWithRubyAndItsCardShowsTheMinion()
	{
		Harness.LoginAsGuest("army");
		UIGachaShop_Manager gacha = UIManager.Instance.Get<UIGachaShop_Manager>();
		// What the prefab holds and a placeholder lacks: the box button (ruby, one card) and the card frames by rarity.
		GameObject box = new GameObject("btnBox");
		box.transform.parent = gacha.UI.transform;
		UIGachaShop_ItemButton button = box.AddComponent<UIGachaShop_ItemButton>();
		button.m_cashType = Global.EDEF_CASH_TYPE.RUBY;
		button.m_itemCnt = 1;
		gacha.UI.ItemButtons = new[] { button };
		gacha.rarityFrames = new Texture2D[4];

		UIManager.Instance.Get<UILobby>().OnClickGachaShop();
		Assert.True(Harness.RunUntil(() => button.shopData != null && Harness.InScene(GameMain.SCENE.GACHA_SHOP)));
		Assert.Equal("2", Harness.Requests("/shop/list").Last().Params["shop_type"].ToString());
		Harness.Click(box);
		Harness.Click("btnPrice");

		Assert.True(Harness.RunUntil(() => gacha.CurrentType == UIGachaShop_Manager.EVENT_TYPE.CardBuyed, 300));
		Assert.Equal("2001", Harness.Requests("/shop/minion_box/buy").Single().Params["shop_idx"].ToString());
		Assert.Equal(450, UserDataManager.Instance.users.Ruby);
		UICard.UIMinionInfo card = gacha.gachaDirection.transform.FindChild("Single Card/Card/Front").GetComponent<UICard.UIMinionInfo>();
		Assert.Equal(102, card.UnitData.idx);
	}

	// The minion popup's "to the deck" button (UIDeckManager.OnUnitDeckSettingWant) picks the unit, then the player clicks a deck slot.
	static void PutInSlot(UIDeckManager deck, int unitIndex, int slot)
	{
		deck.m_armyUnitChange.SlotSelect(unitIndex);
		Harness.Click(deck.m_armyUnitChange.transform.Find("Deck/Slot" + (slot + 1)).gameObject);
		Assert.True(Harness.RunUntil(() => RequestHandler.Instance.GetQueue == 0));
		Harness.RunFrames(10);
	}

	static int[] DeckShown(UIDeckManager deck)
	{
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
		Assert.Equal(new[] { 101, 0, 0, 0, 0 }, DeckShown(deck));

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
		Assert.Equal(101, UserDataManager.Instance.users_minion_decks[0][2].Unit_IDX);
		Assert.Single(UserDataManager.Instance.users_minion_decks[0]);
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

		Assert.True(Harness.RunUntil(() => deck.m_popupMinion.IsActive && !deck.m_composeDetail.isRunCompose, 300));
		Assert.Equal("1", Harness.Requests("/minion/compose").Single().Params["compose_idx"].ToString());
		Assert.Equal(900, UserDataManager.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.LIME));
		Assert.Equal(2, UserDataManager.Instance.users_minions[102].Unit_Level);
	}
	[Fact]
	public void AvatarManagementListsTheAvatarsAndChangeSendsItsRouteAndSelectsTheNewOne()
	{
		Harness.LoginAsGuest("army");
		// /shop/list answers the shop's list; the avatar shop's own answer is laid in the server's folder for this step.
		string folder = Harness.Server.DataFolder;
		System.IO.File.Copy(System.IO.Path.Combine(folder, "avatar", "shop_list.json"), System.IO.Path.Combine(folder, "shop", "list.json"), true);
		UIManager.Instance.Get<UILobby>().OnClickArmyAvatar();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.AVATARMANAGEMENT)));
		Assert.Equal("1", Harness.Requests("/shop/list").Last().Params["shop_type"].ToString());
		AvatarManagement_Manager avatars = UIManager.Instance.Get<AvatarManagement_Manager>();
		Harness.RunFrames(10);
		Assert.Equal(new[] { 1001, 1002 }, avatars.AvatarManagementDatas.Select(d => d.idx).ToArray());

		avatars.Model.CAvatarListView.ChangeSelectIndex(1);
		avatars.Model.OpenPopup_AvatarUsed();
		Assert.True(Harness.RunUntil(() => Harness.Requests("/avatar/change").Count == 1 && !avatars.IsProcessing));

		Assert.Equal("1002", Harness.Requests("/avatar/change").Single().Params["unit_idx"].ToString());
		Assert.Equal(1002, UserDataManager.Instance.GetSelectedAvatarIDX());
		Mode_AvatarSelect mode = (Mode_AvatarSelect)avatars.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode];
		Assert.True(mode.UsingTransform.gameObject.activeSelf);
		Assert.False(mode.SelectButton.gameObject.activeSelf);
	}
}

/*
 * Drives the lobby's stage map, weapon, survivor, charge, package and item shops through UI taps.
 * After each step it checks labels, sprites and the values saved on the shared
 * Common.mainUserInfo. Each test starts from Lobby, which opens the lobby and then overwrites
 * gold, cash and stage index, so those values are set only after the lobby exists. A tap names a
 * scene path and a handler, and each purchase is confirmed through PopupDialog OnClickOK.
 * Engine.Run advances time for animations, loading and store replies before the next assertion.
 */
using System.Linq;
using UnityEngine;

public class LobbyShopTests
{
    /// <summary>
    /// Writes gold, cash and stage index after Game.ToLobby returns. With the defaults of zero the
    /// player has no money and sits at stage index 0.
    /// </summary>
    static MainLobbyController Lobby(int gold = 0, int cash = 0, int stage = 0)
    {
        MainLobbyController lobby = Game.ToLobby();
        Common.mainUserInfo.gold = gold;
        Common.mainUserInfo.cash = cash;
        Common.mainUserInfo.currentStageIndex = stage;
        return lobby;
    }

    [Fact]
    public void StageMapShowsChaptersLocksAndTheStageInfo()
    {
        // Stage index 12 is the thirteenth stage, so the map opens on the second chapter page
        // (page 1). There item 12 is labelled 13 and item 13 is still locked.
        Lobby(stage: 12);
        // Medals are stored per stage index, so slot 3 shows up on page 0, item 3.
        Common.mainUserInfo.currentMedalTypes[3] = MedalType.Mark_SilverSkull;
        Game.Tap("Lobby/battleViewContainer", "OnClickStage");
        const string map = "Lobby/stageViewContainer/scrollView/";
        Assert.Equal("CHAPTER 2", Game.Text(map + "1/TopBG/TitleBG/Label"));
        Assert.Equal("13", Game.Text(map + "1/12/stageNumberLabel"));
        Assert.NotNull(Game.Find(map + "1/13/lockObject"));
        Assert.Equal("Mark_SilverSkull", Game.Find(map + "0/3/medalSprite").GetComponent<UISprite>().spriteName);
        // Page 1 sits at x = -720 here and page 0 at 0 after going back, so the pages are 720
        // apart along the scroll view.
        Assert.Equal(-720f, Game.Find("Lobby/stageViewContainer/scrollView").transform.localPosition.x);
        Assert.Null(Game.Find("Lobby/stageViewContainer/Select/Next"));

        // Tapping stage item 3 opens the info popup for the fourth stage, showing its score, its
        // prize and the medal set above.
        Game.Tap(map + "0/3", "OnClick");
        const string info = "Lobby/stageViewContainer/stageInfoPopup/";
        Assert.Equal("STAGE 4", Game.Text(info + "TopBG/TitleBG/Label"));
        Assert.Equal("180", Game.Text(info + "Grid/Gold/ScoreLabel"));
        Assert.Equal("480", Game.Text(info + "Grid/Gold/PrizeLabel"));
        Assert.Equal("Mark_SilverSkull", Game.Find(info + "TopBG/LastMedalSprite").GetComponent<UISprite>().spriteName);

        // Moving back a page animates the scroll view. Running 0.6 s lets it reach page 0 before
        // its position is read; on that first page Pre is hidden and Next is shown.
        Game.Tap("Lobby/stageViewContainer", "OnPrevStage");
        Engine.Run(0.6f);
        Assert.Equal(0f, Game.Find("Lobby/stageViewContainer/scrollView").transform.localPosition.x);
        Assert.Null(Game.Find("Lobby/stageViewContainer/Select/Pre"));
        Assert.NotNull(Game.Find("Lobby/stageViewContainer/Select/Next"));

        // Quick start opens the popup for the current stage (index 12, shown as STAGE 13), not for
        // the one tapped last.
        Game.Tap("Lobby/stageViewContainer", "OnQuickStartStage");
        Assert.Equal("STAGE 13", Game.Text(info + "TopBG/TitleBG/Label"));
        // Starting shows the loading panel first. After 1.2 s the game is in single mode, with
        // stage data index 12 and the Map_2 scene active.
        Game.Tap("Lobby/stageViewContainer", "OnStartStage");
        Assert.NotNull(Game.Find("Lobby/loadingTopPanel"));
        Engine.Run(1.2f);
        Assert.Equal(GamePlayMode.Single, GameManager.Instance.gamePlayMode);
        Assert.Equal(12, (int)Common.nowStageData.index);
        Assert.Equal("Map_2", UnityEngine.SceneManagement.SceneManager.activeScene);
    }

    [Fact]
    public void WeaponsAreListedEquippedAndBought()
    {
        // Gold 500 with stage index 2 lets the weapon list be browsed but not weapon 2, which
        // costs 1,000.
        Lobby(gold: 500, stage: 2);
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Weapon");
        WeaponViewContainer view = MainLobbyController._instance.weaponViewContainer;
        WeaponViewItemContainer[] items = view.grid.GetComponentsInChildren<WeaponViewItemContainer>();
        // The grid lists weapons in index order 0 to 5. Item 4 is locked behind a package and item
        // 5 behind stage 10, and the model view starts on the first weapon with its clip size.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, items.Select(i => (int)i.weaponData.index));
        Assert.Equal("SLOT 2", items[1].weaponSlotLabel.text);
        Assert.True(items[4].lockObject.activeSelf && items[4].unLockPackageLabel.gameObject.activeSelf);
        Assert.Equal("Stage 10", items[5].unLockStageLabel.text);
        Assert.Equal("Rifle", view.modelViewContainerNameLabel.text);
        Assert.Equal("30", view.weaponClipSizeLabel.text);

        // The console route to OnClickItem reports success. The tap on grid item 2 that follows
        // selects the weapon priced 1,000.
        Assert.True(Host.Commands.Run("send Lobby/weaponViewContainer OnClickItem 2"));
        const string grid = "Lobby/weaponViewContainer/grid/WeaponViewItemContainer(Clone)";
        Game.Tap(grid + "[2]", "OnClickItem");
        Assert.Equal("1,000", Game.Text("Lobby/weaponViewContainer/buyWeaponButton/PriceLabel"));
        // With 500 of 1,000 gold the buy shows the shortage popup, and OK jumps to the charge shop
        // with its Gold tab selected.
        Game.Tap("Lobby/weaponViewContainer", "OnBuyWeaponButton");
        Assert.Equal("Not enough Gold. Go to the shop?", Game.Text("PopupDialog/messageLabel"));
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.NotNull(Game.Find("Lobby/chargeShopContainer/mainButtons/_Gold/Select"));

        // Gold is raised to 1,500 and the weapon view reopened, so the same buy goes through.
        // 1,500 - 1,000 leaves 500, weapon 2 is marked owned and the lobby gold label follows.
        Common.mainUserInfo.gold = 1500;
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Weapon");
        Game.Tap(grid + "[2]", "OnClickItem");
        Game.Tap("Lobby/weaponViewContainer", "OnBuyWeaponButton");
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(500, (int)Common.mainUserInfo.gold);
        Assert.Equal(1, (int)Common.mainUserInfo.weapon[2]);
        Assert.Equal("500", Game.Text("Lobby/goldLabel"));
        // This second OK closes the purchase result popup.
        Game.Tap("PopupDialog", "OnClickOK");

        // The second equip slot (Weapon_2, array index 1) is chosen before equipping, so the
        // selected weapon 2 goes there and its name is shown.
        Game.Tap("Lobby/weaponViewContainer", "OnClickCurrentWeaponSlot", "Lobby/weaponViewContainer/currentWeapons/Weapon_2");
        Game.Tap("Lobby/weaponViewContainer", "OnEquipWeaponButton");
        Assert.Equal(2, (int)Common.mainUserInfo.currentWeapons[1]);
        Assert.Equal("Carbine", view.currentWeaponNameLabel[1].text);

        // With stage index 4 and no cash, buying weapon 3 reports a Dia shortage rather than a
        // gold one. OK then opens the charge shop on its Dia tab.
        Common.mainUserInfo.currentStageIndex = 4;
        Game.Tap(grid + "[3]", "OnClickItem");
        Game.Tap("Lobby/weaponViewContainer", "OnBuyWeaponButton");
        Assert.Equal("Not enough Dia. Go to the shop?", Game.Text("PopupDialog/messageLabel"));
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.NotNull(Game.Find("Lobby/chargeShopContainer/mainButtons/_Dia/Select"));
    }

    [Fact]
    public void SurvivorsEquipAndCompose()
    {
        // Gold 1,000 pays for the compose below, which leaves exactly 0. With survivor 3 also
        // owned, the grid holds three cards.
        Lobby(gold: 1000);
        Common.mainUserInfo.survivors[3] = 1;
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Survivor");
        // The first visit shows the survivor tutorial after its 0.6 s transition, and stepping to
        // OnNextTuto4 marks the tutorial cleared in user info.
        Engine.Run(0.6f);
        Assert.NotNull(Game.Find("Lobby/survivorsViewContainer/tutorialObject"));
        Game.Tap("Lobby/survivorsViewContainer", "OnNextTuto4");
        Assert.True(Common.mainUserInfo.isClearSurvivorTuto);
        SurvivorsViewContainer view = MainLobbyController._instance.survivorsViewContainer;
        SurvivorsViewItemContainer[] items = view.grid.GetComponentsInChildren<SurvivorsViewItemContainer>();
        Assert.Equal(3, items.Length);
        const string grid = "Lobby/survivorsViewContainer/grid/";
        // Grid item 2 equips survivor 3 into the first current slot and raises the shooter ability
        // to 20 %. Tapping Current_1 removes it again, leaving -1 and 0 %.
        Game.Tap(grid + "2", "OnClickItem");
        Assert.Equal(3, (int)Common.mainUserInfo.currentSurvivors[0]);
        Assert.Equal("20 %", view.abilityShooterLabel.text);
        Engine.Run(0.6f);
        Game.Tap("Lobby/survivorsViewContainer", "OnClickCurrentSlot", "Lobby/survivorsViewContainer/currentSurvivors/Current_1");
        Assert.Equal(-1, (int)Common.mainUserInfo.currentSurvivors[0]);
        Assert.Equal("0 %", view.abilityShooterLabel.text);
        Engine.Run(0.6f);

        // On the compose tab an item tap moves a card into a compose slot instead of equipping it.
        Game.Tap("Lobby/survivorsViewContainer", "OnTapButton", "Lobby/survivorsViewContainer/tapButton/COMPOSE");
        Engine.Run(0.6f);
        // Two cards of one rarity share a name; a card put into compose leaves the list.
        Game.Tap(grid + "1[0]", "OnClickItem");
        Game.Tap(grid + "1[0]", "OnClickItem");
        // The second card lands in Compose_2 and shows its sprite there.
        Assert.Equal("Survivor_Normal_1", Game.Find("Lobby/survivorsViewContainer/composeSurvivors/Compose_2/Current/Icon").GetComponent<UISprite>().spriteName);
        // Seeding Unity's random generator makes the compose outcome the same on every run.
        Random.InitState(3);
        Game.Tap("Lobby/survivorsViewContainer", "OnComposeButton");
        Game.Tap("PopupDialog", "OnClickOK");
        // After 6 s the compose has spent all 1,000 gold, used up the cards at survivor indexes 0
        // and 1, and shown its result panel.
        Engine.Run(6f);
        Assert.Equal(0, (int)Common.mainUserInfo.gold);
        Assert.Equal(0, (int)Common.mainUserInfo.survivors[0] + (int)Common.mainUserInfo.survivors[1]);
        Assert.NotNull(Game.Find("Lobby/survivorsViewContainer/composeDisplayPanel"));

        // Rarity sort and the ability info button are exercised after the compose; only the info
        // object is asserted.
        Game.Tap("Lobby/survivorsViewContainer", "OnRareSort");
        Game.Tap("Lobby/survivorsViewContainer", "OnClickAbilityInfoButton");
        Assert.NotNull(Game.Find("Lobby/survivorsViewContainer/abilityInfoObject"));
    }

    [Fact]
    public void ChargeShopExchangesGoldAndSendsDiaToTheStore()
    {
        // Cash 20 covers one 10-Dia gold pack but not the pack after it.
        Lobby(cash: 20);
        Game.Tap("Lobby", "OnChargeButton", "Lobby/ChargeButtons/_Gold");
        ChargeItemContainer[] items = MainLobbyController._instance.chargeShopContainer.itemGrid.GetComponentsInChildren<ChargeItemContainer>();
        // The Gold tab lists two packs. The second pack's bonus label splits 6,000 into 5,000 base
        // plus 1,000 bonus, with the bonus wrapped in a colour tag.
        Assert.Equal(new[] { "1,000", "6,000" }, items.Select(i => i.valueLabel.text));
        Assert.Equal("(5,000 + [FFB900FF]1,000[-])", items[1].bonusLabel.text);
        const string row = "Lobby/chargeShopContainer/itemGrid/ChargeItemContainer(Clone)";
        // Confirming the first pack trades 10 of the 20 Dia for 1,000 gold, and the second OK
        // closes the result popup.
        Game.Tap(row + "[0]", "OnClickBuyItem");
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(10, (int)Common.mainUserInfo.cash);
        Assert.Equal(1000, (int)Common.mainUserInfo.gold);
        Game.Tap("PopupDialog", "OnClickOK");

        // The 6,000 pack costs more than the 10 Dia left, so the shortage popup appears and OK
        // moves to the Dia tab.
        Game.Tap(row + "[1]", "OnClickBuyItem");
        Assert.Equal("Not enough Dia. Go to the shop?", Game.Text("PopupDialog/messageLabel"));
        Game.Tap("PopupDialog", "OnClickOK");
        // One frame is stepped so the grid is rebuilt with Dia items before they are read.
        Engine.Step();
        items = MainLobbyController._instance.chargeShopContainer.itemGrid.GetComponentsInChildren<ChargeItemContainer>();
        Assert.Equal(new[] { "$0.99", "$4.99" }, items.Select(i => i.priceInAppLabel.text));
        // Buying a Dia pack goes to the store. Without a Billing.PayNext call first, as the
        // package test makes, the store's reply after 0.1 s is a failure and cash stays at 10.
        Game.Tap(row + "[1]", "OnClickBuyItem");
        Engine.Run(0.1f);
        Assert.Equal("The purchase failed.", Game.Text("PopupDialog/messageLabel"));
        Assert.Equal(10, (int)Common.mainUserInfo.cash);
    }

    [Fact]
    public void PackageShopListsUnownedPackagesAndTodayNoShow()
    {
        // At stage index 1 the Store view's package grid lists two unowned packages with their
        // store prices.
        Lobby(stage: 1);
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Store");
        PackageItemContainer[] items = MainLobbyController._instance.packageShopContainer.itemGrid.GetComponentsInChildren<PackageItemContainer>();
        Assert.Equal(new[] { "$2.99", "$19.99" }, items.Select(i => i.priceInAppLabel.text));
        Assert.Equal("Starter package", items[0].packageTitleLabel.text);
        // The first try at package 1 fails, and its owned flag stays false.
        Game.Tap("Lobby/packageShopContainer/itemGrid/PackageItemContainer(Clone)[1]", "OnClickBuyItem");
        Engine.Run(0.1f);
        Assert.Equal("The purchase failed.", Game.Text("PopupDialog/messageLabel"));
        Assert.False(Common.mainUserInfo.package[1]);

        Game.Tap("PopupDialog", "OnClickOK");
        Game.Tap("Lobby", "OnShowLeaderboard");
        Engine.Run(0.1f);
        // A price reply is pushed into the store object through Unity's SendMessage, and
        // Billing.PayNext is called. The repeated buy then succeeds, shows the green package title
        // and sets package[1].
        VelrovoGoogleIAB.Instance.SendMessage("onRecivedSKUAmountPrice", "USD" + string.Concat(Enumerable.Repeat("@Item@2990000", 20)));
        Billing.PayNext();
        Game.Tap("Lobby/packageShopContainer/itemGrid/PackageItemContainer(Clone)[1]", "OnClickBuyItem");
        Engine.Run(0.1f);
        Assert.StartsWith("[00ff00]Weapon package[-]", Game.Text("PopupDialog/messageLabel"));
        Assert.True(Common.mainUserInfo.package[1]);

        // OnTodayNoShow toggles. The first tap stores today's date as yyyyMMdd, and after the
        // second the key reads back as the default Show.
        Game.Tap("Lobby/packageShopContainer", "OnTodayNoShow");
        Assert.Equal(System.DateTime.Now.ToString("yyyyMMdd"), Prefs.GetString(PrefsKeys.PackageTodayNoShow, "Show"));
        Game.Tap("Lobby/packageShopContainer", "OnTodayNoShow");
        Assert.Equal("Show", Prefs.GetString(PrefsKeys.PackageTodayNoShow, "Show"));
    }

    [Fact]
    public void ItemShopSellsGachaTntAndHp()
    {
        // The three buys spend exactly this money: item 0 costs the 30 Dia, and items 1 and 2
        // together cost the 2,500 gold.
        Lobby(gold: 2500, cash: 30, stage: 1);
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Store");
        // Item 0 draws survivors. After OK the survivor counts add up to 3, and the gacha panel
        // stays until it is closed.
        Game.Tap("Lobby/itemShopContainer", "OnBuyItem", "0");
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(0, (int)Common.mainUserInfo.cash);
        Assert.Equal(3, Common.mainUserInfo.survivors.Sum(s => (int)s));
        Assert.NotNull(Game.Find("Lobby/itemShopContainer/gachaDisplayPanel"));
        Game.Tap("Lobby/itemShopContainer", "OnCloseGachaDisplayPanel");

        // Item 1 raises the TNT count to 6 and item 2 raises HP to 120; each result popup needs
        // its own OK.
        Game.Tap("Lobby/itemShopContainer", "OnBuyItem", "1");
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(6, (int)Common.mainUserInfo.currentTNTCount);
        Game.Tap("PopupDialog", "OnClickOK");
        Game.Tap("Lobby/itemShopContainer", "OnBuyItem", "2");
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(120, (int)Common.mainUserInfo.currentHP);
        Assert.Equal(0, (int)Common.mainUserInfo.gold);
        Game.Tap("PopupDialog", "OnClickOK");

        // With HP already at 120, buying item 2 again opens no dialog even with 5,000 gold. Item
        // 0, with no Dia left, reports the shortage.
        Common.mainUserInfo.gold = 5000;
        Game.Tap("Lobby/itemShopContainer", "OnBuyItem", "2");
        Assert.Null(Game.Find("PopupDialog"));
        Game.Tap("Lobby/itemShopContainer", "OnBuyItem", "0");
        Assert.Equal("Not enough Dia. Go to the shop?", Game.Text("PopupDialog/messageLabel"));
    }
}

/*
 * Purchase tests: each one starts a story level or the base through ClientHost, drives the UI by
 * calling button handlers, and waits with RunUntil for crystals, inventory counts or the top
 * window to reach the expected state. Market purchases go through Soomla's StoreEvents. A purchase
 * started from the UI ends in a market cancellation, and CompletePurchaseForTest then delivers it
 * directly, so a test can check that the cancel credits nothing and the completion credits exactly
 * once. Static store handlers are reset before each start, and NoException scans the engine log at
 * the end.
 */
using Soomla.Store;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests.Client
{
    /// <summary>The in-level store, the IAP catalogue, the gold shop, offers, the magic box, the daily bonus and VIP.</summary>
    public class StoreAndOffersTests : ClientHost
    {
        [Fact]
        public void TheInLevelCrystalStoreListsThePackWhichOnlyTheStoreSells()
        {
            StartInLevelWithStore();
            var cancelled = new List<string>();
            // Records each market cancellation, so the test knows the UI purchase has ended before
            // it checks that no crystals were credited.
            StoreEvents.OnMarketPurchaseCancelled += pvi => cancelled.Add(pvi.ItemId);
            IAPContainer pack = Container(SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID);
            int crystals = GlobalPlayerData.S.Crystals;

            // The HUD's crystal store: it lists the packs once the server is reached; the player buys one and confirms.
            UIShopItem item = OpenStore(ShopWindow.Filters.SPECIAL_IAP_CRYSTALS, i => i.CurrentIAPContainer == pack);
            item.ActionButton.onClick();
            Confirm();
            Assert.True(RunUntil(() => cancelled.Count == 1));
            // Another half second gives any late credit time to land before the crystals are
            // compared.
            EngineHost.RunFor(0.5f);
            Assert.Equal(crystals, GlobalPlayerData.S.Crystals);

            // Completing the same pack directly must credit exactly pack.Amount on top of the
            // balance read before.
            SoomlaStore.CompletePurchaseForTest(SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID);
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == crystals + pack.Amount));
            NoException();
        }

        [Fact]
        public void EveryStoreGoodHasAContainerAndACompletedGoodCreditsIt()
        {
            StartInLevelWithStore();
            // Every good the launcher registers with the store must resolve to a non-null
            // container through the name lookup.
            Assert.All(GameLauncher.SoomlaGoods, g => Assert.NotNull(Container(g.ItemId)));
            int crystals = GlobalPlayerData.S.Crystals;
            int bandages = Count(3);

            SoomlaStore.CompletePurchaseForTest(SoomlaAssets.PREMIUM_BIG_CRYSTALS_SET_ITEM_ID);
            SoomlaStore.CompletePurchaseForTest(SoomlaAssets.PREMIUM_PROTECTIVE_SET_ITEM_ID);
            // Both completions are awaited together: the big crystal set adds 250 crystals and the
            // protective set adds 10 of item 3.
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == crystals + 250 && Count(3) == bandages + 10));
            NoException();
        }

        [Fact]
        public void ABoughtPacksCrystalsAreNotPaidAgainWhenAnotherModeIsStarted()
        {
            StartInLevelWithStore();
            int crystals = GlobalPlayerData.S.Crystals, bandages = Count(3);
            SoomlaStore.CompletePurchaseForTest(SoomlaAssets.STARTER_PACK_OFFER_ITEM_ID);
            // The starter pack gives 5 of item 3. The crystal count read before the purchase is
            // compared again once the second story has started.
            Assert.True(RunUntil(() => Count(3) == bandages + 5));

            // Left by the pause menu for the menu, where the player starts the second story: its start gives the pack's supplies
            // again, not its crystals.
            HUD.Instance.PauseButton.SendMessage("OnClick");
            TutorialTests.Press(LevelWindowsTests.Opened<UIIngameMenuWindow>(), "UI/Settings/ReturnToMenu");
            LevelWindowsTests.Opened<UIMessageBox>().RightButton.SendMessage("OnClick");
            // OpenMenu(null) and Click select the first STORY2 map on the story tab, then the
            // start button is awaited until it is visible and enabled.
            UIGameMenu menu = StartNetworkMenuTests.OpenMenu(null);
            StartNetworkMenuTests.Click(menu, UIGameMenu.States.STORY, MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.STORY2).ID);
            Assert.True(RunUntil(() => menu.LeftButton.Visible && !menu.LeftButton.IsDisabled));
            menu.LeftButton.onClick();
            // This allows up to 40 seconds for the new level. Reaching 5 or more of item 3 shows
            // that the pack's supplies were given again on this start.
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && Count(3) >= 5, 40f));
            EngineHost.RunFor(1f);
            Assert.Equal(global::CommonNetwork.GameModes.STORY2, GlobalPlayerData.S.CurrentGameMode);
            Assert.Equal(crystals, GlobalPlayerData.S.Crystals);
            NoException();
        }

        [Fact]
        public void TwoItemsAreBoughtWithCrystalsTooFewCrystalsAreRefusedAndAnAdItemNeedsAWatchedAd()
        {
            StartInLevelWithStore();
            // Gaining 50 minus the current balance sets crystals to exactly 50 whatever the start
            // value: with 120 it gains -70.
            GlobalPlayerData.S.GainCurrency(global::CommonNetwork.CurrencyType.CRYSTALS, 50 - GlobalPlayerData.S.Crystals, global::CommonNetwork.CurrencyChangeReason.IAPPurchase);
            int bandages = Count(3), food = Count(4), firewood = Count(1);

            Buy(Container("BANDAGES_FOR_CRYSTALS"), confirm: true);
            // Bandages cost 20 crystals: 50 drops to 30, and item 3 grows by 3.
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == 30 && Count(3) == bandages + 3));
            Buy(Container("CANNED_FOOD_FOR_CRYSTALS"), confirm: true);
            // Canned food costs the remaining 30 crystals: 30 drops to 0, and item 4 grows by 2.
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == 0 && Count(4) == food + 2));
            // At 0 crystals the third buy is refused with a message box instead of a confirmation,
            // so no Confirm is pressed.
            Buy(Container("BANDAGES_FOR_CRYSTALS"), confirm: false);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            Assert.Equal(bandages + 3, Count(3));
            ((UIMessageBox)UIWindowsManager.TopWindow).LeftButton.onClick();

            // The ad item, once ads are set up as the launcher sets them up: a watched ad grants it.
            Advertisement.Initialize(GameSettings.S.UnityAdsAndroidGameID);
            // The flag the launcher sets once ads are initialized; the ad is made ready and set to
            // report a finished view.
            GameLauncher.IsUnityAdsInitialized = true;
            Advertisement.SetReadyForTest(true);
            Advertisement.SetShowResultForTest(ShowResult.Finished);
            // The ad state and the launcher flag are static, so the finally block puts them back
            // and later tests in the process start with no ads ready.
            try
            {
                Buy(Container("FIREWOOD_FOR_AD"), confirm: false);
                // A finished ad grants the firewood item: item 1 grows by 5.
                Assert.True(RunUntil(() => Count(1) == firewood + 5));
            }
            finally
            {
                GameLauncher.IsUnityAdsInitialized = false;
                Advertisement.SetReadyForTest(false);
                Advertisement.SetShowResultForTest(ShowResult.Skipped);
            }
            NoException();
        }

        [Fact]
        public void TheBaseGoldShopSellsItsItemsAndRefusesTooLittleGold()
        {
            StartInBase();
            PlayerData data = GameClient.player.PlayerData;
            // Exactly 10 gold pays for one rope (1600) and one nails (1601) and leaves 0.
            data.SoftCurrency = 10;

            UIShopItem rope = OpenStore(ShopWindow.Filters.RESOURCES, i => i.CurrentItem != null && i.CurrentItem.ID == 1600, special: false);
            // The nails entry is read from the window that is already open, on the same resources
            // filter.
            UIShopItem nails = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().First(i => i.CurrentItem != null && i.CurrentItem.ID == 1601);
            rope.ActionButton.onClick();
            nails.ActionButton.onClick();
            Assert.True(RunUntil(() => Count(1600) == 1 && Count(1601) == 1 && data.SoftCurrency == 0));
            // A second rope at 0 gold must show NotEnoughMoney and leave the rope count at 1.
            rope.ActionButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Shop/NotEnoughMoney")));
            Assert.Equal(1, Count(1600));
            NoException();
        }

        [Fact]
        public void FromDayTwoTheHudShowsThePackOfferBoughtThroughTheStoreAndThePartnerOfferPaysItsReward()
        {
            StartInLevelWithStore();
            var cancelled = new List<string>();
            StoreEvents.OnMarketPurchaseCancelled += pvi => cancelled.Add(pvi.ItemId);
            int crystals = GlobalPlayerData.S.Crystals, bandages = Count(3);
            // Day 2 lets the HUD's tick activate that day's offers.
            GameClient.player.PlayerData.Day = 2;

            // The HUD's tick activates the day's offers and shows the first: the starter pack, bought through the store.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is SpecialOfferWindow && !UIWindowsManager.IsAnimating));
            ((SpecialOfferWindow)UIWindowsManager.TopWindow).ActionButton.onClick();
            Confirm();
            Assert.True(RunUntil(() => cancelled.Count == 1));
            // As with the store pack, the UI purchase is cancelled, and the direct completion then
            // credits the starter pack's 5 of item 3. Its offer, id 1600, then leaves the active
            // offers.
            SoomlaStore.CompletePurchaseForTest(SoomlaAssets.STARTER_PACK_OFFER_ITEM_ID);
            Assert.True(RunUntil(() => Count(3) == bandages + 5));
            Assert.DoesNotContain(GameClient.player.PlayerOffers.GetActiveOffers().Keys, o => o.ID == 1600);

            // Then the partner-game offer (the advanced pack, offered to paying customers, may come first: the player
            // closes it): its button opens the partner's store page and pays the reward once, also when the window was
            // left open until the offer's time ran out.
            Assert.True(RunUntil(() =>
            {
                // An advanced pack window may be on top first; closing it lets the partner-game
                // offer window come up.
                if (UIWindowsManager.TopWindow is SpecialOfferWindow advanced && !UIWindowsManager.IsAnimating)
                    advanced.CloseButton.onClick();
                return UIWindowsManager.TopWindow is SpecialGameAdOfferWindow && !UIWindowsManager.IsAnimating;
            }));
            // The expiration times are changed and ticked, so the offer's time runs out while its
            // window is still open.
            GameClient.player.PlayerOffers.DebugChangeExpirationTimes(1000);
            GameClient.player.PlayerOffers.Tick();
            ((SpecialGameAdOfferWindow)UIWindowsManager.TopWindow).ActionButton.onClick();
            Assert.Equal(crystals + 50, GlobalPlayerData.S.Crystals);
            Assert.True(Logged("Application.OpenURL: market://"));
            ((SpecialGameAdOfferWindow)UIWindowsManager.TopWindow).ActionButton.onClick();
            // The second press pays nothing more and closes the window, and completion is recorded
            // for offer 1602.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.True(GlobalPlayerData.S.WasSpecialGameAdOfferCompleted(1602));
            NoException();
        }

        [Fact]
        public void AMagicBoxShowsItsContentsIsBoughtWithCrystalsRollsItsItemsAndReportsThem()
        {
            StartInLevelWithStore();
            // Setting the balance to 60 crystals means the 50-crystal box leaves 10.
            GlobalPlayerData.S.GainCurrency(global::CommonNetwork.CurrencyType.CRYSTALS, 60 - GlobalPlayerData.S.Crystals, global::CommonNetwork.CurrencyChangeReason.IAPPurchase);
            IAPContainer box = Container("MAGIC_BOX_FOR_CRYSTALS");
            int supplies = Count(3) + Count(4), materials = Count(1600) + Count(1601);

            // The player taps the box in the items store: its window lists what it may hold; the player buys it.
            Buy(box, confirm: false, press: i => i.SendMessage("OnClick"));
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is MagicBoxWindow && !UIWindowsManager.IsAnimating));
            var window = (MagicBoxWindow)UIWindowsManager.TopWindow;
            // Four entries are expected in the first group of possible contents.
            Assert.Equal(4, window.FirstContentsGroup.GetComponentsInChildren<UICustomButton>().Length);
            window.ActionButton.onClick();
            Confirm();

            // The box opens at once: one roll of each loot group, then the report of what it gave.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is MagicBoxReportWindow && !UIWindowsManager.IsAnimating));
            Assert.Equal(10, GlobalPlayerData.S.Crystals);
            // One roll per loot group: 1 to 2 supplies (items 3 and 4), 2 to 5 materials (1600 and
            // 1601), and the report lists the two entries.
            Assert.InRange(Count(3) + Count(4) - supplies, 1, 2);
            Assert.InRange(Count(1600) + Count(1601) - materials, 2, 5);
            Assert.Equal(2, ((MagicBoxReportWindow)UIWindowsManager.TopWindow).FirstContentsGroup.GetComponentsInChildren<UICustomButton>().Length);
            ((MagicBoxReportWindow)UIWindowsManager.TopWindow).CloseButton.onClick();

            // A second box with 10 crystals left is refused.
            Buy(box, confirm: false, press: i => i.SendMessage("OnClick"));
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is MagicBoxWindow && !UIWindowsManager.IsAnimating));
            ((MagicBoxWindow)UIWindowsManager.TopWindow).ActionButton.onClick();
            // With 10 crystals left, below the 50 price, the box is refused with NotEnoughCrystals
            // and the balance stays at 10.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Global/NotEnoughCrystals")));
            Assert.Equal(10, GlobalPlayerData.S.Crystals);
            NoException();
        }

        [Fact]
        public void ADayAfterTheGameStartsTheDailyBonusWindowShowsTheRewardsAndTakesTheDaysOne()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            PlayerData data = GameClient.player.PlayerData;
            // The test waits until the first start has set the index to 0 before it moves the
            // bonus time.
            Assert.True(RunUntil(() => data.NextDailyBonusIndex == 0));
            int crystals = GlobalPlayerData.S.Crystals, bandages = Count(3);

            // A day later the HUD opens the window; the player takes the first day's crystals, then the next day's bandages.
            data.NextDailyBonusTime = Useful.GetCurrentTime().AddMinutes(-1);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is DailyBonusWindow && !UIWindowsManager.IsAnimating));
            var window = (DailyBonusWindow)UIWindowsManager.TopWindow;
            // The window lists five days of rewards.
            Assert.Equal(5, window.RewardsGroup.GetComponentsInChildren<UICustomButton>().Length);
            window.ActionButton.onClick();
            // The first day's reward is 10 crystals, and taking it closes the window.
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == crystals + 10 && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Taking the bonus pushes the next one more than 23 hours ahead.
            Assert.True(data.NextDailyBonusTime > Useful.GetCurrentTime().AddHours(23));

            // Setting the time one minute into the past makes the HUD open the window again
            // without waiting a real day.
            data.NextDailyBonusTime = Useful.GetCurrentTime().AddMinutes(-1);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is DailyBonusWindow && !UIWindowsManager.IsAnimating));
            ((DailyBonusWindow)UIWindowsManager.TopWindow).ActionButton.onClick();
            // The second day gives 2 of item 3 and moves the index on to 2.
            Assert.True(RunUntil(() => Count(3) == bandages + 2 && data.NextDailyBonusIndex == 2));
            NoException();
        }

        [Fact]
        public void AVipPassBoughtInTheBaseShopDoublesTheExperienceUntilItExpires()
        {
            StartInBase();
            PlayerData data = GameClient.player.PlayerData;
            // 500 gold is the pass's price, so the balance is expected to drop to 0.
            data.SoftCurrency = 500;

            UIShopItem vip = OpenStore(ShopWindow.Filters.ARTIFACTS, i => i.CurrentItem != null && i.CurrentItem.Type == Item.Types.VIP, special: false);
            vip.ActionButton.onClick();
            // A multiplier of 200 doubles experience: AddExperience(10) adds 20.
            Assert.True(RunUntil(() => data.SoftCurrency == 0 && data.ExperienceMultiplier == 200));
            long experience = data.Experience;
            data.AddExperience(10);
            Assert.Equal(experience + 20, data.Experience);

            // A day later the pass has expired.
            ((VIPItem)GameClient.player.Inventory.GetItemsByType(Item.Types.VIP)[0]).ExpirationRealTime = ServerTime.Now.AddMinutes(-1);
            // Once the expiration is set one minute into the past, the multiplier reads 100 at
            // once, with no engine step in between.
            Assert.Equal(100, data.ExperienceMultiplier);
            NoException();
        }

        /// <summary>The story level, then the base, as the player returns to it.</summary>
        private void StartInBase()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer.Instance.ReturnToBase();
            // The test waits up to 40 seconds for the base controller, an initialized player, and
            // no open or animating window.
            Assert.True(RunUntil(() => BaseModeController.Instance != null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating, 40f));
        }

        private void StartInLevelWithStore()
        {
            // Cleared before the start, so that only this test's launcher handles the purchase
            // events.
            ForgetStoreHandlers();
            StartInStoryLevel(untilPlayerIsReady: true);
            // The story's store opens once the tutorial is over.
            GameClient.player.PlayerData.IsTutorialOver = true;
        }

        /// <summary>
        /// Maps the container's name to its id through IAPIdentifiers, then reads that container
        /// from IAPData.
        /// </summary>
        private static IAPContainer Container(string name) => IAPData.S[IAPIdentifiers.S.FindIDByValue(name)];

        /// <summary>
        /// Sums Amount over every stack with the id; when there are no items, the null result
        /// counts as 0.
        /// </summary>
        private static int Count(int itemID) => GameClient.player.Inventory.GetItemsByID(itemID)?.Sum(i => i.Amount) ?? 0;

        private static UIShopItem OpenStore(ShopWindow.Filters filter, Func<UIShopItem, bool> which, bool special = true)
        {
            // A new window takes its filter and special mode from these statics, so they are set
            // before OpenWindow. An open window only switches its filter.
            if (ShopWindow.Instance == null)
            {
                ShopWindow.RequestedFilter = filter;
                ShopWindow.SpecialShopMode = special;
                UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
            }
            else
                ShopWindow.Instance.SwitchToMode(filter);
            UIShopItem item = null;
            // The condition assigns item as it polls, so the returned value is the match found on
            // the last check, with no animation running.
            Assert.True(RunUntil(() => ShopWindow.Instance != null && (item = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().FirstOrDefault(which)) != null && !UIWindowsManager.IsAnimating));
            return item;
        }

        /// <summary>Opens the items store scrolled to the container, as the warehouse asks for one, and presses its buy button.</summary>
        private static void Buy(IAPContainer container, bool confirm, Action<UIShopItem> press = null)
        {
            // Waits for any message box to go, then closes the shop, so that reopening it applies
            // RequestedIAPContainersList and lists only this container.
            Assert.True(RunUntil(() => !(UIWindowsManager.TopWindow is UIMessageBox) && !UIWindowsManager.IsAnimating));
            ShopWindow.Instance?.Close();
            Assert.True(RunUntil(() => ShopWindow.Instance == null && !UIWindowsManager.IsAnimating));
            ShopWindow.RequestedIAPContainersList = new List<IAPContainer> { container };
            UIShopItem item = OpenStore(ShopWindow.Filters.SPECIAL_IAP_ITEMS, i => i.CurrentIAPContainer == container);
            (press ?? (i => i.ActionButton.onClick()))(item);
            if (confirm)
                Confirm();
        }

        /// <summary>Presses "Yes" on the premium purchase confirmation once it is shown.</summary>
        private static void Confirm()
        {
            // Only the text before the first '{' is matched, so the formatted item and price do
            // not matter: "Buy {0}?" gives "Buy ".
            string prefix = Locale.Instance.Get("UI/Store/PremiumItemPurchaseConfirmation").Split('{')[0];
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating && UIMessageBox.settings.Message.StartsWith(prefix)));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.onClick();
        }

        /// <summary>No exception, and no message box showing a raw locale key.</summary>
        private static void NoException() =>
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("UIMessageBox: UI/"));

        /// <summary>A new process starts with no store handlers; the launcher adds its own in each earlier test.</summary>
        private static void ForgetStoreHandlers()
        {
            // Each event gets an empty delegate, which drops every handler added before.
            StoreEvents.OnMarketPurchaseStarted = delegate { };
            StoreEvents.OnMarketPurchaseCancelled = delegate { };
            StoreEvents.OnMarketPurchase = delegate { };
            StoreEvents.OnGoodBalanceChanged = delegate { };
        }
    }
}

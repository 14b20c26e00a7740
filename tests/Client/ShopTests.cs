/*
 * Drives the client's shops through their real windows: the host is started and the startup sync
 * awaited, a shop window is opened by its filter tab, row buttons are pressed, and RunUntil polls
 * until inventory, currency and the server's per-user records show the result. StartInBaseShop
 * brings a fresh game to the base with its shop open. Tab, Rows, List and Entries locate the
 * shop's tabs, its visible rows and every entry of its scrolling list, the last two through a
 * private field. ForgetStoreHandlers resets the static store callbacks that earlier tests in the
 * same process left subscribed.
 */
using CommonNetwork;
using Debuffs;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class ShopTests : ClientHost
    {
        [Fact]
        public void BuyingAnItemForCrystalsGrantsItSpendsTheCrystalsAndReportsThePurchase()
        {
            Host.Start();
            // Waits for a successful startup sync and for ServerCurrencyStatisticsManager to
            // exist, because the server-side checks at the end look for records of this purchase.
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            // A survival game is on (the HUD's store is open in a game), with 100 crystals.
            GlobalPlayerData.S.CurrentGameMode = GameModes.SURVIVAL;
            // Starts from 100 crystals. The purchase below leaves 70, so the item costs 30, which
            // matches the server record of delta -30.
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 100, CurrencyChangeReason.IAPPurchase);
            IAPContainer food = IAPData.S[IAPIdentifiers.S.FindIDByValue("CANNED_FOOD_FOR_CRYSTALS")];

            // As the HUD opens the premium items store; the player presses the item's buy button and confirms.
            ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
            ShopWindow.SpecialShopMode = true;
            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
            UIShopItem item = null;
            // The assignment inside the predicate keeps the row once it is found. The check also
            // waits until no window is animating, so the click lands on a settled window.
            Assert.True(RunUntil(() => ShopWindow.Instance != null && (item = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.CurrentIAPContainer == food)) != null && !UIWindowsManager.IsAnimating));
            // Invokes the button's click delegate directly, which is what a tap ends up calling.
            item.ActionButton.onClick();
            // A premium item asks for confirmation before anything is spent; Confirm presses its
            // "Yes".
            Confirm();

            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == 70));
            // The bought amount may be split over several stacks, so the stack amounts are summed
            // before comparing with the container's Amount.
            Assert.Equal(food.Amount, GameClient.player.Inventory.GetItemsByID(food.EntityID).Sum(i => i.Amount));
            uint userId = ServerConnection.UserId;
            // The purchase is recorded under the string form of the container's ID and the crystal
            // currency, with a separate currency record of -30 for the cross-currency reason.
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Purchases.Any(p => p.Record.productId == food.ID.ToString() && p.Record.currency == CurrencyType.CRYSTALS)
                && Host.Server.GetUser(userId).Currency.Any(c => c.Record.delta == -30 && c.Record.reason == CurrencyChangeReason.IAPCrossCurrencyPurchase)));
            // Scans the whole log, so a fault logged at startup also fails the test.
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        [Fact]
        public void ARealMoneyPurchaseIsCancelledByTheStoreAndWhenCompletedGrantsTheCrystals()
        {
            // Runs before Start so that only the handlers subscribed during this test remain on
            // the static store events.
            ForgetStoreHandlers();
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            // What the launcher does once the build check has passed, then the menu.
            PastTheBuildCheck();
            GlobalPlayerData.S.WasTutorialModeCompleted = true;
            UIGameMenu.AddToScene();
            UIGameMenu menu = UIGameMenu.Instance;
            // The menu leaves NONE once it has built its first state; the store state is set only
            // after that.
            Assert.True(RunUntil(() => menu.CurrentState != UIGameMenu.States.NONE));
            IAPContainer pack = IAPData.S[IAPIdentifiers.S.FindIDByValue(SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID)];
            var cancelled = new List<string>();
            // Collects the ids of cancelled purchases. The event is static, so this handler stays
            // attached after the test ends.
            StoreEvents.OnMarketPurchaseCancelled += pvi => cancelled.Add(pvi.ItemId);

            // The player picks the menu's store (below the list's visible rows, so set as its button sets it); it lists the
            // market's goods; the player buys the pack (a real-money good goes to the store with no confirmation).
            menu.CurrentState = UIGameMenu.States.STORE;
            UIShopItem item = null;
            Assert.True(RunUntil(() => (item = menu.ShopItemsListView.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.CurrentIAPContainer == pack)) != null));
            item.ActionButton.onClick();
            // The store cancels the purchase on its own; the test only waits for that one
            // cancellation.
            Assert.True(RunUntil(() => cancelled.Count == 1));
            // Runs half a second more, so a grant that arrived late after the cancel would still
            // show up in the two checks below.
            EngineHost.RunFor(0.5f);
            Assert.Equal(0, GlobalPlayerData.S.Crystals);
            Assert.Equal(0, item.IAPProductData.GetBalance());

            // Completes the same good through the store's test entry point, which is how a
            // finished real-money purchase reaches the client.
            SoomlaStore.CompletePurchaseForTest(item.IAPProductData.ItemId);
            // From 0 crystals, the balance must become exactly the pack's Amount.
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == pack.Amount));
            // 1, not 2: the cancelled attempt is not counted as a real-money purchase.
            Assert.Equal(1, GlobalPlayerData.S.RealMoneyPurchasesCount);
            uint userId = ServerConnection.UserId;
            // The server must record the purchase under the pack's store item id and a currency
            // gain of exactly the pack's Amount for the purchase reason.
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Purchases.Any(p => p.Record.productId == SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID)
                && Host.Server.GetUser(userId).Currency.Any(c => c.Record.delta == pack.Amount && c.Record.reason == CurrencyChangeReason.IAPPurchase)));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        [Fact]
        public void TheBaseWeaponsTabListsTheRifleItsRoundsAndTheRodAndSellsTheRifle()
        {
            StartInBaseShop();
            PlayerData data = GameClient.player.PlayerData;
            // 300 pays for one 1703 exactly; the final check that 0 is left pins its price at 300.
            data.SoftCurrency = 300;

            // SendMessage("OnClick") reaches the tab the same way the engine's press does.
            Tab(ShopWindow.Filters.WEAPONS).SendMessage("OnClick");
            // The ids are sorted before comparing, so the tab's display order does not matter; the
            // tab must list exactly these three ids and nothing else.
            Assert.Equal(new[] { 1702, 1703, 1750 }, Rows().Select(i => i.CurrentItem.ID).OrderBy(id => id));
            Rows().Single(i => i.CurrentItem.ID == 1703).ActionButton.onClick();
            Assert.True(RunUntil(() => GameClient.player.Inventory.GetTotalAmount(1703) == 1 && data.SoftCurrency == 0));
        }

        [Fact]
        public void PickingTheBaseGoldShopsTabsListsThemAndLogsNoFault()
        {
            StartInBaseShop();
            // The log size is taken here, so the check at the end only sees lines logged by the
            // two tab switches.
            int logged = EngineHost.LogLines.Count;

            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            Tab(ShopWindow.Filters.ARTIFACTS).SendMessage("OnClick");
            // Half a second lets the tab's rows finish filling before they are read.
            EngineHost.RunFor(0.5f);
            // The visible rows must equal shop 3's item list, element for element and in order.
            Assert.Equal(ShopsManager.S.GetShopData(3).ItemsList.ToArray(), Rows().Select(i => i.CurrentItem));
            // Switching tabs must not raise a message box.
            Assert.Null(UIWindowsManager.TopWindow as UIMessageBox);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Error]") || l.StartsWith("[Exception]"));
        }

        [Fact]
        public void TheBasesTabsListNeitherTheDefaultBackpackNorTheCrystals()
        {
            StartInBaseShop();
            // Every tab is visited in turn, and Entries covers rows scrolled out of view as well
            // as those on screen.
            foreach (UICheckButton tab in ShopWindow.Instance.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>())
            {
                tab.SendMessage("OnClick");
                // Entries without an item are skipped; any entry that is item 1800 or a crystals
                // special item fails the test.
                Assert.DoesNotContain(Entries(), e => e.CurrentItem != null && (e.CurrentItem.ID == 1800 || e.CurrentItem is SpecialItem s && s.SpecialType == SpecialItem.Types.CRYSTALS));
            }
        }

        [Fact]
        public void AGoodScrolledToFarDownTheEquipmentTabIsBoughtWithNoFault()
        {
            StartInBaseShop();
            // 3 pays for exactly one 1704 with nothing left over.
            GameClient.player.PlayerData.SoftCurrency = 3;
            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            int logged = EngineHost.LogLines.Count;
            // The player drags the rows down to the fish, past the first screen, and taps it.
            ShopItemsListConfigurator fish = Entries().Single(e => e.CurrentItem.ID == 1704);
            // The fish's index is at least the list view's row count, so it starts below the first
            // screen; without ScrollToItem it would not appear among Rows.
            Assert.True(Array.IndexOf(Entries(), fish) >= ShopWindow.Instance.VerticalItemsListView.Rows);
            // Scrolling binds the entry to a visible row, which makes it findable by Rows just
            // below.
            List().ScrollToItem(fish);
            Rows().Single(i => i.CurrentItem.ID == 1704).ActionButton.onClick();
            Assert.True(RunUntil(() => GameClient.player.Inventory.GetTotalAmount(1704) == 1 && GameClient.player.PlayerData.SoftCurrency == 0));
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Error]") || l.StartsWith("[Exception]"));
        }

        [Fact]
        public void TheBasesEquipmentTabSellsTheBookForItsPriceAndListsNoStew()
        {
            StartInBaseShop();
            PlayerData data = GameClient.player.PlayerData;
            // 25 pays for exactly one 1501 and leaves 0.
            data.SoftCurrency = 25;
            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            // Checks every entry of the tab, including those out of view, for item 7.
            Assert.DoesNotContain(Entries(), e => e.CurrentItem.ID == 7);
            // 1501 may sit below the first screen, so it is scrolled into view before its row is
            // looked up.
            List().ScrollToItem(Entries().Single(e => e.CurrentItem.ID == 1501));
            Rows().Single(i => i.CurrentItem.ID == 1501).ActionButton.onClick();
            Assert.True(RunUntil(() => GameClient.player.Inventory.GetTotalAmount(1501) == 1 && data.SoftCurrency == 0));
        }

        [Fact]
        public void OneTapSwitchesTheShopsTabs()
        {
            StartInBaseShop();

            // EQUIPMENT, then RESOURCES, then EQUIPMENT again: each tap checks its tab alone.
            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            Tab(ShopWindow.Filters.RESOURCES).SendMessage("OnClick");
            // Returning to a tab already visited must still take a single tap.
            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            Assert.Equal(ShopWindow.Filters.EQUIPMENT, ShopWindow.Instance.Filter);
            // Exactly one tab may be checked, and it must be the EQUIPMENT tab.
            Assert.Equal(new[] { Tab(ShopWindow.Filters.EQUIPMENT) }, ShopWindow.Instance.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>().Where(b => b.IsChecked));
        }

        [Fact]
        public void TheShopsRowsAndHeadersAndTheRatingBoxShowNoRawKey()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // The day the HUD asks for a rating: its box.
            GlobalPlayerData.S.NextRateDay = GameClient.player.PlayerData.Day;
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIInfoBox && !UIWindowsManager.IsAnimating));
            // A label containing "UI/" is taken to be a localization key shown untranslated.
            Assert.DoesNotContain(UIWindowsManager.TopWindow.GetComponentsInChildren<UILabel>(), l => l.text.Contains("UI/"));
            ((UIInfoBox)UIWindowsManager.TopWindow).CloseButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // The HUD's store button; each tab in turn (the campfire's tells what it needs), its header and rows.
            HUD.Instance.StoreButton.SendMessage("OnClick");
            // The store opens from the HUD of the story level here, not from the base.
            Assert.True(RunUntil(() => ShopWindow.Instance != null && !UIWindowsManager.IsAnimating));
            foreach (UICheckButton tab in ShopWindow.Instance.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>())
            {
                tab.SendMessage("OnClick");
                // Half a second lets the tab fill its header and rows before the labels are
                // scanned.
                EngineHost.RunFor(0.5f);
                Assert.DoesNotContain(ShopWindow.Instance.GetComponentsInChildren<UILabel>(), l => l.text.Contains("UI/"));
                // A tab may open a message box, such as the campfire's list of what it needs. Each
                // poll closes such a box with its right button once it has settled, and the loop
                // goes on only when the shop is the top window again.
                Assert.True(RunUntil(() =>
                {
                    if (UIWindowsManager.TopWindow is UIMessageBox box && !UIWindowsManager.IsAnimating)
                        box.RightButton.onClick();
                    return UIWindowsManager.TopWindow == ShopWindow.Instance && !UIWindowsManager.IsAnimating;
                }));
            }
            // At least one tab must actually have shown the "You need" box, so the message box
            // check on the next line has something to cover.
            Assert.True(Logged("UIMessageBox: You need"));
            // Message boxes log their text with this prefix; none of those lines may contain a raw
            // key.
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("UIMessageBox: ") && l.Contains("UI/"));
        }

        [Fact]
        public void AnArtifactBoughtInTheArtifactsTabIsPutOnInTheFirstArtifactSlot()
        {
            StartInBaseShop();
            // 150 pays for the one artifact on the tab.
            GameClient.player.PlayerData.SoftCurrency = 150;
            Tab(ShopWindow.Filters.ARTIFACTS).SendMessage("OnClick");
            UIShopItem artifact = Rows().Single(i => i.CurrentItem.Type == Item.Types.ARTIFACT);
            artifact.ActionButton.onClick();
            Assert.True(RunUntil(() => GameClient.player.Inventory.GetTotalAmount(artifact.CurrentItem.ID) == 1));
            // The artifact's call puts it on.
            Assert.True(GameClient.player.AutoEquipArtifact(artifact.CurrentItem.ID));
            var worn = (ArtifactItem)GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot);
            Assert.Equal(artifact.CurrentItem.ID, worn.ID);
            // This log line would mean the artifact's data failed to load.
            Assert.False(Logged("No loadable data for Artifacts"));
            // Worn, it stirs by the level's anomaly and the HUD shows its indicator; 60 m away, neither.
            ShopWindow.Instance.Close();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // The first anomaly of the level's list is the spot the artifact is expected to react
            // to.
            Vector3 anomaly = Anomalies.RandomAnomaly.AnomaliesList[0].CachedTransform.position;
            Func<bool> indicated = () => HUD.Instance.ArtifactIndicatorsGroup.GetComponentsInChildren<UIArtifactIndicatorButton>().Any(b => b.Visible && b.Artifact == worn);
            // Offset 3 m on both x and z, about 4.2 m from the anomaly on the ground plane.
            StartNetworkMenuTests.WalkTo(anomaly + new Vector3(3f, 0f, 3f));
            Assert.True(RunUntil(() => worn.CurrentReactionState > 0f && indicated()));
            // Its indicator pressed, the item's window tells its weight in words.
            HUD.Instance.ArtifactIndicatorsGroup.GetComponentsInChildren<UIArtifactIndicatorButton>().First(b => b.Visible && b.Artifact == worn).SendMessage("OnClick");
            ItemInfoWindow info = LevelWindowsTests.Opened<ItemInfoWindow>();
            // Weight is divided by 1000 and printed with "0.0##": a Weight of 1500 reads "1.5 kg",
            // and 1234 reads "1.234 kg".
            Assert.Contains("Weight : " + (worn.Weight / 1000f).ToString("0.0##") + " kg", info.DescriptionLabel.text);
            Assert.Empty(SkillsAndLevelUpTests.RawKeys(info));
            info.CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // 60 m away, both the reaction and the indicator must go back to nothing.
            StartNetworkMenuTests.WalkTo(anomaly + new Vector3(60f, 0f, 0f));
            Assert.True(RunUntil(() => worn.CurrentReactionState == 0f && !indicated()));
        }

        [Fact]
        public void AnAntidoteBoughtInTheEquipmentTabGoesOnTheBeltAndATapCuresThePoison()
        {
            StartInBaseShop();
            // 15 pays for the antidote; the row is chosen by its effect, a CANCELLER debuff,
            // rather than by its id.
            GameClient.player.PlayerData.SoftCurrency = 15;
            Tab(ShopWindow.Filters.EQUIPMENT).SendMessage("OnClick");
            UIShopItem antidote = Rows().Single(i => i.CurrentItem is RemedyItem r && r.MyEffects.DebuffsList.Any(d => d.type == DebuffType.CANCELLER));
            antidote.ActionButton.onClick();
            UICustomButton belt = null;
            // Waits until the HUD has put the bought item in a belt slot button.
            Assert.True(RunUntil(() => (belt = HUD.Instance.GetSpecificSlotButton(antidote.CurrentItem.ID)) != null));
            // Poisoned, the player taps it on the belt: the poison ends.
            DebuffsController debuffs = GameClient.player.PlayerData.myDebuffsController;
            debuffs.ApplyDebuff(new BaseDebuff(DebuffType.POISON, 1f, 60f, 0f, 1f, null, false));
            // Tapping the belt slot uses the item on the spot, so the checks below need no wait.
            belt.onClick();
            // The tap must remove every poison debuff.
            Assert.Equal(0, debuffs.GetDebuffsCount(DebuffType.POISON, false));
            // One was bought and one was used, so none is left.
            Assert.Equal(0, GameClient.player.Inventory.GetTotalAmount(antidote.CurrentItem.ID));
        }

        [Fact]
        public void AnEvacuationPassBoughtInTheBaseTakesThePlayerFromTheLevelBackToTheBase()
        {
            StartInBaseShop();
            // 100 pays for exactly one pass, leaving 0.
            GameClient.player.PlayerData.SoftCurrency = 100;
            Tab(ShopWindow.Filters.ARTIFACTS).SendMessage("OnClick");
            UIShopItem pass = Rows().Single(i => i.CurrentItem is VIPItem v && v.EffectType == VIPItem.Types.EVACUATION);
            pass.ActionButton.onClick();
            Assert.True(RunUntil(() => GameClient.player.PlayerData.SoftCurrency == 0));
            // The shop closed and the level entered again, the player taps it on the belt and is taken to the base.
            int id = pass.CurrentItem.ID;
            ShopWindow.Instance.Close();
            Assert.True(RunUntil(() => ShopWindow.Instance == null && !UIWindowsManager.IsAnimating));
            GameClient.S.LoadScene("story", true);
            UICustomButton belt = null;
            // Up to 40 seconds for the level to load: no base controller, an initialized player,
            // and the pass present in a belt slot.
            Assert.True(RunUntil(() => BaseModeController.Instance == null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && (belt = HUD.Instance.GetSpecificSlotButton(id)) != null, 40f));
            belt.onClick();
            // Using the pass must bring back the base controller with an initialized player.
            Assert.True(RunUntil(() => BaseModeController.Instance != null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized, 40f));
        }

        /// <summary>The story level, then the base, as the player returns to it; there the HUD's store button opens the shop.</summary>
        private void StartInBaseShop()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // Returning to base loads the base scene, which the wait below allows up to 40
            // seconds.
            FPSPlayer.Instance.ReturnToBase();
            // The base must be loaded, its player ready and no window open or animating before the
            // store button is pressed.
            Assert.True(RunUntil(() => BaseModeController.Instance != null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating, 40f));
            HUD.Instance.StoreButton.SendMessage("OnClick");
            // The shop is ready once it exists and has finished its opening animation.
            Assert.True(RunUntil(() => ShopWindow.Instance != null && !UIWindowsManager.IsAnimating));
        }

        /// <summary>The shop's tab of the filter.</summary>
        private static UICheckButton Tab(ShopWindow.Filters filter) =>
            ShopWindow.Instance.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>().Single(b => Equals(b.UserData.GetType().GetField("FilterType").GetValue(b.UserData), filter));

        /// <summary>The shop's rows that show an item.</summary>
        private static UIShopItem[] Rows() =>
            ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().Where(i => i.Visible && i.CurrentItem != null).ToArray();

        /// <summary>The shop's list, which the player's drag scrolls.</summary>
        private static UIList<UIShopItem, ShopItemsListConfigurator> List() =>
            (UIList<UIShopItem, ShopItemsListConfigurator>)typeof(ShopWindow).GetField("craftItemsList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ShopWindow.Instance);

        /// <summary>Every entry of the shop's list, in view or not.</summary>
        private static ShopItemsListConfigurator[] Entries() => Enumerable.Range(0, List().ItemsCount).Select(i => List()[i]).ToArray();

        /// <summary>Presses "Yes" on the premium purchase confirmation once it is shown.</summary>
        private static void Confirm()
        {
            // Only the text before the first "{" placeholder is kept, so the check still matches
            // once values are filled in; "Buy {0}?" gives "Buy ".
            string prefix = Locale.Instance.Get("UI/Store/PremiumItemPurchaseConfirmation").Split('{')[0];
            // Waits for a settled message box whose message starts with that prefix.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating && UIMessageBox.settings.Message.StartsWith(prefix)));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.onClick();
        }

        /// <summary>The launcher subscribes the store handlers while its first launch is pending, so each earlier test in
        /// this process added its own; a new process starts with none.</summary>
        private static void ForgetStoreHandlers()
        {
            // Assigning replaces the whole invocation list and drops every handler added before;
            // the empty delegate leaves each callback non-null.
            StoreEvents.OnMarketPurchaseStarted = delegate { };
            StoreEvents.OnMarketPurchaseCancelled = delegate { };
            StoreEvents.OnMarketPurchase = delegate { };
            StoreEvents.OnMarketRefund = delegate { };
            StoreEvents.OnRestoreTransactionsFinished = delegate { };
            StoreEvents.OnUnexpectedStoreError = delegate { };
            StoreEvents.OnGoodBalanceChanged = delegate { };
        }
    }
}

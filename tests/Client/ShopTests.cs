using CommonNetwork;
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
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            // A survival game is on (the HUD's store is open in a game), with 100 crystals.
            GlobalPlayerData.S.CurrentGameMode = GameModes.SURVIVAL;
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 100, CurrencyChangeReason.IAPPurchase);
            IAPContainer food = IAPData.S[IAPIdentifiers.S.FindIDByValue("CANNED_FOOD_FOR_CRYSTALS")];

            // As the HUD opens the premium items store; the player presses the item's buy button and confirms.
            ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
            ShopWindow.SpecialShopMode = true;
            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
            UIShopItem item = null;
            Assert.True(RunUntil(() => ShopWindow.Instance != null && (item = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.CurrentIAPContainer == food)) != null && !UIWindowsManager.IsAnimating));
            item.ActionButton.onClick();
            Confirm();

            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == 70));
            Assert.Equal(food.Amount, GameClient.player.Inventory.GetItemsByID(food.EntityID).Sum(i => i.Amount));
            uint userId = ServerConnection.UserId;
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Purchases.Any(p => p.Record.productId == food.ID.ToString() && p.Record.currency == CurrencyType.CRYSTALS)
                && Host.Server.GetUser(userId).Currency.Any(c => c.Record.delta == -30 && c.Record.reason == CurrencyChangeReason.IAPCrossCurrencyPurchase)));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        [Fact]
        public void ARealMoneyPurchaseIsCancelledByTheStoreAndWhenCompletedGrantsTheCrystals()
        {
            ForgetStoreHandlers();
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerCurrencyStatisticsManager.Instance != null));
            // What the launcher does once the build check has passed, then the menu.
            SoomlaStore.Initialize(GameLauncher.SoomlaStoreAssets);
            GlobalPlayerData.S.WasTutorialModeCompleted = true;
            UIGameMenu.AddToScene();
            UIGameMenu menu = UIGameMenu.Instance;
            Assert.True(RunUntil(() => menu.CurrentState != UIGameMenu.States.NONE));
            IAPContainer pack = IAPData.S[IAPIdentifiers.S.FindIDByValue(SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID)];
            var cancelled = new List<string>();
            StoreEvents.OnMarketPurchaseCancelled += pvi => cancelled.Add(pvi.ItemId);

            // The player picks the menu's store (below the list's visible rows, so set as its button sets it); it lists the
            // market's goods; the player buys the pack (a real-money good goes to the store with no confirmation).
            menu.CurrentState = UIGameMenu.States.STORE;
            UIShopItem item = null;
            Assert.True(RunUntil(() => (item = menu.ShopItemsListView.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.CurrentIAPContainer == pack)) != null));
            item.ActionButton.onClick();
            Assert.True(RunUntil(() => cancelled.Count == 1));
            EngineHost.RunFor(0.5f);
            Assert.Equal(0, GlobalPlayerData.S.Crystals);
            Assert.Equal(0, item.IAPProductData.GetBalance());

            SoomlaStore.CompletePurchaseForTest(item.IAPProductData.ItemId);
            Assert.True(RunUntil(() => GlobalPlayerData.S.Crystals == pack.Amount));
            Assert.Equal(1, GlobalPlayerData.S.RealMoneyPurchasesCount);
            uint userId = ServerConnection.UserId;
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Purchases.Any(p => p.Record.productId == SoomlaAssets.PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID)
                && Host.Server.GetUser(userId).Currency.Any(c => c.Record.delta == pack.Amount && c.Record.reason == CurrencyChangeReason.IAPPurchase)));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        /// <summary>Presses "Yes" on the premium purchase confirmation once it is shown.</summary>
        private static void Confirm()
        {
            string prefix = Locale.Instance.Get("UI/Store/PremiumItemPurchaseConfirmation").Split('{')[0];
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating && UIMessageBox.settings.Message.StartsWith(prefix)));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.onClick();
        }

        /// <summary>The launcher subscribes the store handlers while its first launch is pending, so each earlier test in
        /// this process added its own; a new process starts with none.</summary>
        private static void ForgetStoreHandlers()
        {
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

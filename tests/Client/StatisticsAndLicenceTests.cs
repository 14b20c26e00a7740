using CommonNetwork;
using Run;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class StatisticsAndLicenceTests : ClientHost
    {

        [Fact]
        public void CurrencyRecordsReachTheServerWhoseBalanceCorrectsTheClientAndUnsentOnesOutliveARestart()
        {
            Host.Start();
            Assert.True(RunUntil(() => ServerCurrencyStatisticsManager.Instance != null));
            uint userId = ServerConnection.UserId;

            // A reward, then a purchase paid in crystals as the shop confirms it (UI.ProcessIAPPurchase): recorded, then paid
            // for by the player, which saves the profile.
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 50, CurrencyChangeReason.StoryGameFinish);
            var container = new IAPContainer { ID = 7, CurrencyType = CurrencyType.CRYSTALS, CostInVirtualCurrency = 20, Type = IAPContainer.EntityTypes.ITEM, EntityID = 3, Amount = 2 };
            ServerCurrencyStatisticsManager.Instance.PurchaseEvent(container);
            GameClient.player.ProcessIAPItemPurchase(container, true, false);
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Currency.Count == 2 && Host.Server.GetUser(userId).Purchases.Count == 1));
            var user = Host.Server.GetUser(userId);
            Assert.Equal(new[] { 50, -20 }, user.Currency.Select(c => c.Record.delta));
            Assert.Equal(50u, user.Purchases[0].Record.balance);
            Assert.Equal(2, user.Purchases[0].Record.items[3]);

            Host.Server.PushAntiCheat(false, true);
            Assert.True(RunUntil(() => !AntiCheatFlag("_premShop") && AntiCheatFlag("_buildCraft")));

            // With the server gone a reward stays queued in statistics.bin; the client quits without saving it in its profile
            // (30 crystals there), so the balance answered at the next start corrects the profile.
            Host.Server.Stop();
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 7, CurrencyChangeReason.DAY_BONUS);
            EngineHost.Quit();
            Assert.True(File.Exists(Path.Combine(Host.DocumentsFolder, ServerCurrencyStatisticsManager.saveFileName)));

            AsANewProcess();
            using (var restarted = new GameHost(Host.Root))
            {
                Assert.Equal(30, GlobalPlayerData.S.GetCurrency(CurrencyType.CRYSTALS));
                restarted.Start();
                Assert.True(RunUntil(() => ServerCurrencyStatisticsManager.Instance != null && restarted.Server.GetUser(userId).Currency.Count == 3
                    && GlobalPlayerData.S.GetCurrency(CurrencyType.CRYSTALS) == 37));
                Assert.Equal(7, restarted.Server.GetUser(userId).Currency.Last().Record.delta);
                Assert.Equal(37, restarted.Server.GetBalance(userId).currency[CurrencyType.CRYSTALS]);
                Assert.Equal(37, GlobalPlayerData.S.GetCurrency(CurrencyType.CRYSTALS));
            }
        }

        [Fact]
        public void ANewPlayersStartingSkillPointsOutliveTheBalanceAnsweredAtTheNextStart()
        {
            Host.Start();
            Assert.True(RunUntil(() => ServerCurrencyStatisticsManager.Instance != null));
            uint userId = ServerConnection.UserId;
            Assert.Equal(150, GlobalPlayerData.S.SkillPoints); // the first launch's grant
            GlobalPlayerData.S.GainCurrency(CurrencyType.SKILL_POINTS, 4, CurrencyChangeReason.AwardForLevelup);
            GlobalPlayerData.S.SaveData();
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Currency.Count == 1));
            EngineHost.Quit();

            // The next start: its balance (answered once the statistics are sent) keeps the grant and the earned points.
            AsANewProcess();
            using (var restarted = new GameHost(Host.Root))
            {
                restarted.Start();
                Assert.True(RunUntil(() => ServerCurrencyStatisticsManager.Instance != null));
                Assert.Equal(154, GlobalPlayerData.S.SkillPoints);
            }
        }

        [Fact]
        public void ARefusedLicenceIsSavedInTheProfileAndReportedToTheServer()
        {
            // GameLauncher.checkLicense runs once the startup sync has finished.
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true && ServerConnection.IsLoggedIn));

            LicenseChecker.StartChecking();

            // Read back from global.bin, as the next start loads it.
            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.Equal(ClientValidationStatus.LICENSE_WRONG, GlobalPlayerData.S.ValidationStatus);
            Assert.True(RunUntil(() => Host.Server.GetUser(ServerConnection.UserId).ValidationReports.Count == 1));
            Assert.Equal(ClientValidationStatus.LICENSE_WRONG, Host.Server.GetUser(ServerConnection.UserId).ValidationReports[0].Status);
        }

        private static bool AntiCheatFlag(string name) =>
            (bool)typeof(AntiCheatManager).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    }
}

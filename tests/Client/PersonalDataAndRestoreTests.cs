/*
 * Checks the client's personal-data report, its game-data removal and its purchase restoring
 * against the test server. StartAndRecord starts the client, reports crystals through the
 * statistics manager, and waits until the server holds the matching records. The later steps
 * compare against those records. Coroutines from the managers run on a new GameObject through Run,
 * the same way a window would start them.
 */
using System.Collections;
using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class PersonalDataAndRestoreTests : ClientHost
    {

        [Fact]
        public void PersonalDataWindowWritesAReportOfTheLoginsCurrencyRecordsAndPurchasesTheServerHolds()
        {
            // The client starts with 100 crystals and one purchase of an item with ID 7 recorded
            // on the server.
            uint userId = StartAndRecord(100, new IAPContainer { ID = 7, CurrencyType = CurrencyType.CRYSTALS, CostInVirtualCurrency = 30 });

            // As SettingsWindow opens it; its request button as a click reaches it.
            UIWindowsManager.OpenWindow<PersonalDataWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<PersonalDataWindow>() != null));
            UIWindowsManager.GetOpenedWindow<PersonalDataWindow>().PersonalDataRequestButton.onClick();

            string reportFolder = Path.Combine(Host.DocumentsFolder, "Report");
            // The report must be a single .html file, so an older report would make this wait
            // fail.
            Assert.True(RunUntil(() => Directory.Exists(reportFolder) && Directory.GetFiles(reportFolder, "*.html").Length == 1));
            string report = File.ReadAllText(Directory.GetFiles(reportFolder, "*.html")[0]);
            var user = Host.Server.GetUser(userId);
            // The HTML rows are separated by "\r\n", so the expected text keeps the same breaks to
            // match a row exactly.
            Assert.Contains("<tr><td>" + userId + "</td>\r\n<td>" + Useful.OUDID + "</td>", report);
            // The purchase row shows its record id, then the user id, then the item ID, 7.
            Assert.Contains("<tr><td>" + user.Purchases[0].Record.id + "</td>\r\n<td>" + userId + "</td>\r\n<td>7</td>", report);
            Assert.Contains("<tr><td>" + user.Currency[0].Record.id + "</td>", report);
            Assert.Contains("<td>CRYSTALS</td>\r\n<td>100</td>\r\n<td>100</td>\r\n<td>IAPPurchase</td>", report);
        }

        [Fact]
        public void RemovingGameDataRemovesTheUserOnTheServerAndTheLocalSaves()
        {
            // A local story save is written before start-up so that the removal has local files to
            // delete.
            string storySave = Path.Combine(Host.DocumentsFolder, "STORY", "account.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(storySave));
            File.WriteAllText(storySave, "a story save");
            uint userId = StartAndRecord(100, null);

            bool? removed = null;
            Run(GameDataRemovalManager.RemoveGameData(ok => removed = ok));
            Assert.True(RunUntil(() => removed != null));

            Assert.True(removed);
            Assert.Null(Host.Server.GetUser(userId));
            Assert.False(Directory.Exists(Path.GetDirectoryName(storySave)));
            // A successful removal must not leave a __BACKUP__ folder behind.
            Assert.False(Directory.Exists(Path.Combine(Host.DocumentsFolder, "__BACKUP__")));
            Assert.Equal(0, GlobalPlayerData.S.Crystals);
            // After removal the client has no server user, which it shows as -1.
            Assert.Equal(-1, GlobalPlayerData.S.ServerUserId);
        }

        [Fact]
        public void RestoringPurchasesSetsTheServersCrystalTotalAndAFailureRestoresTheBackup()
        {
            uint userId = StartAndRecord(100, null);
            // With the 100 from StartAndRecord, the player now has 155 crystals in three currency
            // records.
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 50, CurrencyChangeReason.IAPPurchase);
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, 5, CurrencyChangeReason.DAY_BONUS);
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Currency.Count == 3));
            // The settings window it is started from is part of the game menu.
            UIGameMenu.AddToScene();

            bool? restored = null;
            Run(TransactionsRestorationManager.RestoreTransactions(ok => restored = ok));
            Assert.True(RunUntil(() => restored != null));
            Assert.True(restored);
            // The restored total is 150: the two IAPPurchase amounts, 100 + 50, without the 5 from
            // the day bonus.
            Assert.Equal(150, GlobalPlayerData.S.Crystals);
            Assert.Equal(150, Host.Server.GetBalance(userId).currency[CurrencyType.CRYSTALS]);

            string storySave = Path.Combine(Host.DocumentsFolder, "STORY", "account.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(storySave));
            File.WriteAllText(storySave, "a story save");
            // Spending 40 leaves 110 locally. The server is then stopped so that the next restore
            // fails.
            GlobalPlayerData.S.SpendCurrency(CurrencyType.CRYSTALS, 40, CurrencyChangeReason.Purchase);
            Host.Server.Stop();
            restored = null;
            Run(TransactionsRestorationManager.RestoreTransactions(ok => restored = ok));
            // The client's own request timeout (10 s) ends it.
            Assert.True(RunUntil(() => restored != null));
            Assert.False(restored);
            // The failed restore leaves the local 110 and the story save as they were, and it
            // removes its __BACKUP__ folder.
            Assert.Equal(110, GlobalPlayerData.S.Crystals);
            Assert.Equal("a story save", File.ReadAllText(storySave));
            Assert.False(Directory.Exists(Path.Combine(Host.DocumentsFolder, "__BACKUP__")));
        }

        /// <summary>Starts the client; once its statistics manager has the balance, has it report crystals bought (and a
        /// purchase) and waits until the server recorded them.</summary>
        private uint StartAndRecord(int crystals, IAPContainer purchase)
        {
            Host.Start();
            Assert.True(RunUntil(() => ServerCurrencyStatisticsManager.Instance != null));
            if (purchase != null)
                ServerCurrencyStatisticsManager.Instance.PurchaseEvent(purchase);
            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, crystals, CurrencyChangeReason.IAPPurchase);
            uint userId = ServerConnection.UserId;
            // The wait ends only when the server has exactly one currency record and either no
            // purchases or one, matching the purchase argument.
            Assert.True(RunUntil(() => Host.Server.GetUser(userId).Currency.Count == 1 && Host.Server.GetUser(userId).Purchases.Count == (purchase == null ? 0 : 1)));
            return userId;
        }

        /// <summary>Runs a coroutine as the windows' StartCoroutine does.</summary>
        private static void Run(IEnumerator routine) => new GameObject("coroutine").AddComponent<CoroutineRunner>().StartCoroutine(routine);

        /// <summary>
        /// The class has no members. It serves only as a concrete component that can host
        /// StartCoroutine.
        /// </summary>
        private sealed class CoroutineRunner : MonoBehaviour
        {
        }

    }
}

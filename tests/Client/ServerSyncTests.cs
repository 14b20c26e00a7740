/*
 * Checks the client's server time sync and the work that follows it, the game events schedule and
 * the cached custom files. Each test starts the client host against the test server and polls with
 * RunUntil. The constructor empties CustomFilesManager's static file table first, so a test sees
 * only the files it writes itself. Outcomes are read from three places: static client state, the
 * engine's log lines and the files under the host's documents folder.
 */
using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class ServerSyncTests : ClientHost
    {
        public ServerSyncTests()
        {
            // xUnit builds a new instance for every test, so this runs before each test in the
            // class.
            ForgetCachedCustomFiles();
        }

        /// <summary>A new process starts with no cached custom files; within one test process the last test's are cleared.</summary>
        private static void ForgetCachedCustomFiles()
        {
            // The table is a private static field, so it is reached by reflection and read with a
            // null target. If the field were renamed, GetField would return null and the
            // constructor would throw before the test body ran.
            var field = typeof(CustomFilesManager).GetField("_files", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        }

        /// <summary>
        /// Counts over a ToArray copy of the log, one per matching line, so a text logged twice
        /// counts 2.
        /// </summary>
        private static int Count(string text) => EngineHost.LogLines.ToArray().Count(l => l.Contains(text));

        [Fact]
        public void ServerTimeSyncsAsksAgainAndItsChangeStartsTheScheduleRequestAndTheCustomFilesUpdate()
        {
            // A cached custom file the stand-in no longer holds: the update started by the sync removes it.
            string cached = Path.Combine(Host.DocumentsFolder, "CustomFiles", "retired.png");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            // Only the file's existence is checked later, never its content.
            File.WriteAllText(cached, "old banner");

            // Both stay null until the handler runs, and the bool? asserts below fail on null, so
            // those asserts also prove that the sync flag changed at all.
            bool? scheduleAskedBeforeSync = null, fileKeptUntilSync = null;
            // Runs at the moment the flag flips and records whether the schedule request and the
            // file removal had already happened; the asserts require that neither had.
            Action<bool> onChange = synced =>
            {
                scheduleAskedBeforeSync = Logged("Request GameEventsSchedule");
                fileKeptUntilSync = File.Exists(cached);
            };
            // Subscribed before Start so the first change cannot be missed.
            ServerTime.IsSynckedChanged += onChange;
            try
            {
                Host.Start();
                // Once the flag reads true the handler has already run, so the captured values are
                // ready for the asserts below.
                Assert.True(RunUntil(() => ServerTime.IsSyncked));
            }
            finally
            {
                // The event is reached through the type, so it outlives this test; detaching it
                // keeps later tests from running this handler and its captured locals.
                ServerTime.IsSynckedChanged -= onChange;
            }
            // The synced clock must be within 5 seconds of the local clock, either ahead or
            // behind.
            Assert.InRange((ServerTime.Now - DateTime.Now).TotalSeconds, -5, 5);
            Assert.False(scheduleAskedBeforeSync);
            Assert.True(fileKeptUntilSync);

            // Both follow the sync: the schedule request is logged, and the file the server no
            // longer holds is reported as removed and deleted from disk.
            Assert.True(RunUntil(() => Logged("Request GameEventsSchedule") && Logged("retired.png: Remove") && !File.Exists(cached)));

            // Back from a pause it asks at once instead of waiting for the minute; still synced, nothing restarts.
            DateTime firstSync = ServerTime.LastSync;
            // A pause followed by a resume must send a new time request at once, with no wait for
            // the regular interval.
            EngineHost.SetPaused(true);
            EngineHost.SetPaused(false);
            Assert.True(RunUntil(() => ServerTime.LastSync > firstSync));
            // 2 = the startup request plus the one sent after the resume.
            Assert.Equal(2, Count("Request ServerTime"));
            Assert.True(ServerTime.IsSyncked);
            // Still 1: the second sync left IsSyncked true, so the flag did not change and the
            // schedule request was not sent again.
            Assert.Equal(1, Count("Request GameEventsSchedule"));
        }

        [Fact]
        public void ServedShopActionIsHeldAndShownActiveUntilAPushRemovesIt()
        {
            var now = DateTime.Now;
            var config = new ShopActionConfigData { id = "spring-sale", productId = "crystals_100", newAmount = 150, isVisible = true };
            config.additionalItems["medkit"] = 2;
            Host.Server.SetEvent(new EventTiming { id = "spring-sale", start = now.AddHours(-1), duration = TimeSpan.FromHours(2) }, config);

            Host.Start();
            Assert.True(RunUntil(() => ActiveInactiveGameEventsView.active.Any(e => e.Id == "spring-sale")));

            var held = Assert.IsAssignableFrom<IShopAction>(Assert.Single(GameEventManager.Events));
            Assert.Equal(GameEventType.Shop, held.Type);
            Assert.Equal(GameEventScheduleState.Active, held.ScheduleState);
            Assert.InRange(held.ToNextState.TotalMinutes, 55, 61);
            Assert.Equal("crystals_100", held.ProductId);
            Assert.Equal(150u, held.NewAmount);
            Assert.True(held.IsVisible);
            Assert.Equal(new[] { new KeyValuePair<string, uint>("medkit", 2) }, held.AdditionalItems);
            Assert.Empty(ActiveInactiveGameEventsView.inactive);

            Assert.True(Host.Server.RemoveEvent("spring-sale"));
            Assert.Equal(1, Host.Server.PushSchedule());
            Assert.True(RunUntil(() => !GameEventManager.Events.Any()));
            Assert.Empty(ActiveInactiveGameEventsView.active);
            Assert.Empty(ActiveInactiveGameEventsView.inactive);
        }

        [Fact]
        public void EventBannerArrivesUnderCustomFilesWithItsHashAndIsKeptWhenUnchanged()
        {
            byte[] banner = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4, 5 };
            Directory.CreateDirectory(Path.Combine(Host.ServerCustomFilesFolder, "banners"));
            File.WriteAllBytes(Path.Combine(Host.ServerCustomFilesFolder, "banners", "hunt.png"), banner);
            var config = new PersonalEventConfigData
            {
                id = "hunt", banner = "banners/hunt.png",
                kill = new Dictionary<string, uint> { ["wolf"] = 5 }, gather = new Dictionary<string, uint>(), reward = new Dictionary<string, uint> { ["crystals"] = 10 }
            };
            Host.Server.SetEvent(new EventTiming { id = "hunt", start = DateTime.Now.AddDays(1), duration = TimeSpan.FromHours(3) }, config);

            string local = Path.Combine(Host.DocumentsFolder, "CustomFiles", "banners", "hunt.png");
            Host.Start();
            // The event joins only once its banner has arrived.
            Assert.True(RunUntil(() => GameEventManager.Events.Any()));
            Assert.Equal(banner, File.ReadAllBytes(local));
            var held = Assert.IsAssignableFrom<IPersonalEvent>(Assert.Single(GameEventManager.Events));
            Assert.Equal("banners/hunt.png", held.Banner);
            Assert.Equal(GameEventScheduleState.Wait, held.ScheduleState);
            Assert.Contains((IGameEvent)held, ActiveInactiveGameEventsView.inactive);

            // Asked again with the hash it keeps, the stand-in answers Keep (its MD5 matches) and the file stays.
            DateTime written = File.GetLastWriteTimeUtc(local);
            bool? result = null;
            CustomFilesManager.RequestFile("banners/hunt.png", true).ContinueWith(r => result = r).On(ServerConnection.Instance);
            Assert.True(RunUntil(() => result != null));
            Assert.True(result);
            Assert.True(Logged("banners/hunt.png: Keep"));
            Assert.Equal(banner, File.ReadAllBytes(local));
            Assert.Equal(written, File.GetLastWriteTimeUtc(local));
        }
    }
}

/*
 * Starts the client through Host and drives the engine with RunUntil, checking the login and user
 * ID, the startup sync of config files between the server's config folder and the documents Data
 * folder, the retry of a sync that missed its deadline, and the launcher's stop at the build
 * integrity check.
 */
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class StartTests : ClientHost
    {
        [Fact]
        public void ClientConnectsLogsInAndKeepsItsUserId()
        {
            Host.Start();
            Assert.True(RunUntil(() => ServerConnection.IsLoggedIn));
            Assert.True(Logged("scene 'start' loaded"));
            Assert.True(ServerConnection.IsLoggedIn);
            // The client's user ID must equal the one the server holds for the device ID
            // Useful.OUDID, and it must not be zero.
            Assert.Equal(Host.Server.FindUserId(Useful.OUDID), ServerConnection.UserId);
            Assert.NotEqual(0u, ServerConnection.UserId);
        }

        [Fact]
        public void StartupSyncFetchesAServedConfigFileAndRemovesOneNoLongerListed()
        {
            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Served.bytes"), "served by the stand-in");
            // A served folder holding only a folder with a file: both stay.
            Directory.CreateDirectory(Path.Combine(Host.ServerConfigFolder, "Maps", "Story"));
            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Maps", "Story", "Nested.bytes"), "nested");
            // This file exists only on the client side, with no server counterpart, so the sync is
            // expected to delete it.
            string stale = Path.Combine(Host.DocumentsFolder, "Data", "Stale.bytes");
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "no longer listed");

            string served = Path.Combine(Host.DocumentsFolder, "Data", "Served.bytes");
            Host.Start();
            Assert.True(RunUntil(() => File.Exists(served) && !File.Exists(stale)));

            Assert.Equal("served by the stand-in", File.ReadAllText(served));
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            Assert.Equal("nested", File.ReadAllText(Path.Combine(Host.DocumentsFolder, "Data", "Maps", "Story", "Nested.bytes")));
        }

        [Fact]
        public void AConfigUpdateThatMissedTheStartsDeadlineIsRetriedByTheNextPass()
        {
            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Served.bytes"), "served by the stand-in");
            Host.Start();
            // The config list asked for, the client stalls past the start's 10 s before it asks for the files.
            Assert.True(RunUntil(() => Logged("CfgFilesList")));
            // Sleeping 11 s, one more than the start's 10 s, makes the first pass miss its
            // deadline, which is then reported as false.
            Thread.Sleep(TimeSpan.FromSeconds(11));
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == false));

            // A later pass fetches the file and reports true.
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            Assert.Equal("served by the stand-in", File.ReadAllText(Path.Combine(Host.DocumentsFolder, "Data", "Served.bytes")));
        }

        [Fact]
        public void LauncherStopsAtTheBuildIntegrityCheckAndShowsItsMessageBox()
        {
            Host.Start();
            Assert.True(RunUntil(() => UIMessageBox.Instance != null));
            Assert.Equal(Locale.Instance.Get("UI/CompromisedBuild/Message"), UIMessageBox.settings.Message);
            EngineHost.RunFor(1f);
            // One second after the message appears, no loading screen exists and no version.bin
            // has been written, so the launcher went no further.
            Assert.Null(LoadingScreenController.Instance);
            Assert.False(File.Exists(Path.Combine(Host.DocumentsFolder, "version.bin")));
        }
    }
}

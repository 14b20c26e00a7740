/*
 * Three start-up tests, each calling Host.Start and then stepping the engine through RunUntil
 * until a condition holds: a login that keeps the user id the server assigned, the start-up file
 * sync against the server's config folder, and the launcher stopping at its integrity check.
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
            // The id the client keeps must match the one the server stored for Useful.OUDID, and
            // it must not be zero.
            Assert.Equal(Host.Server.FindUserId(Useful.OUDID), ServerConnection.UserId);
            Assert.NotEqual(0u, ServerConnection.UserId);
        }

        [Fact]
        public void StartupSyncFetchesAServedConfigFileAndRemovesOneNoLongerListed()
        {
            File.WriteAllText(Path.Combine(Host.ServerConfigFolder, "Served.bytes"), "served by the stand-in");
            // A file already in the local Data folder that the server no longer lists; the sync
            // has to delete it while it fetches Served.bytes.
            string stale = Path.Combine(Host.DocumentsFolder, "Data", "Stale.bytes");
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "no longer listed");

            string served = Path.Combine(Host.DocumentsFolder, "Data", "Served.bytes");
            Host.Start();
            Assert.True(RunUntil(() => File.Exists(served) && !File.Exists(stale)));

            Assert.Equal("served by the stand-in", File.ReadAllText(served));
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
        }

        [Fact]
        public void LauncherStopsAtTheBuildIntegrityCheckAndShowsItsMessageBox()
        {
            Host.Start();
            Assert.True(RunUntil(() => UIMessageBox.Instance != null));
            Assert.Equal(Locale.Instance.Get("UI/CompromisedBuild/Message"), UIMessageBox.settings.Message);
            // One more second of engine time shows that the launcher stays stopped: no loading
            // screen appears and version.bin is never written.
            EngineHost.RunFor(1f);
            Assert.Null(LoadingScreenController.Instance);
            Assert.False(File.Exists(Path.Combine(Host.DocumentsFolder, "version.bin")));
        }
    }
}

/*
 * Tests of the upload backend reached through Host.Uploads: device registration, crash reports
 * from the documents' CrashReports folder, save uploads timed by the asg-save-time pref, and
 * notifications on pause. A restart is played by quitting the engine, calling AsANewProcess and
 * building a new GameHost on the same Root. Prefs and documents carry over, so kept credentials
 * and times are read again as a real device would read them.
 */
using System.Globalization;
using Run;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class UploadAndNotificationsTests : ClientHost
    {
        [Fact]
        public void TheDeviceRegistersOnceRetryingWhileTheBackendIsDownAndItsCrashReportAndSaveFilesReachIt()
        {
            // A crash report the last run left in the documents.
            string crashes = Path.Combine(Host.DocumentsFolder, "CrashReports");
            Directory.CreateDirectory(crashes);
            File.WriteAllText(Path.Combine(crashes, "crash.txt"), "NullReferenceException in GameClient.Update");
            // With uploads stopped, the first registration fails with the no-network error;
            // starting them again lets the client's retry go through.
            Host.Uploads.Stop();
            Host.Start();
            Assert.True(RunUntil(() => Logged("WWW Error: " + WWW.NoNetworkError)));
            Host.Uploads.Start();
            Assert.True(RunUntil(() => Logged("Crash reported succefully")));
            string user = PlayerPrefs.GetString("asg-user");
            // Only one user is registered despite the retry, and the crash report is filed under
            // that user.
            Assert.Equal(new[] { user }, Host.Uploads.Users);
            Assert.Equal("NullReferenceException in GameClient.Update", File.ReadAllText(Directory.GetFiles(Path.Combine(Host.Uploads.Folder, "crashes", user)).Single()));
            // The report is deleted locally once sent, and the first run uploads no saves.
            Assert.Empty(Directory.GetFiles(crashes));
            Assert.False(Directory.Exists(Path.Combine(Host.Uploads.Folder, "saves")));

            // The next start, three minutes after the last upload, sends the documents' files (the profile as the menu saves
            // it among them) with the kept credentials.
            GlobalPlayerData.S.SaveData();
            EngineHost.Quit();
            Host.Uploads.Stop();
            AsANewProcess();
            // Writing the last upload time three minutes back, in the invariant culture, makes a
            // save upload due on the next start.
            PlayerPrefs.SetString("asg-save-time", DateTime.Now.AddMinutes(-3).ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
            string[] documents = Directory.GetFiles(Host.DocumentsFolder).Select(Path.GetFileName).ToArray();
            using (var restarted = new GameHost(Host.Root, line => Debug.Log("server: " + line)))
            {
                restarted.Start();
                // A time rewritten within the last minute shows that the new upload ran.
                Assert.True(RunUntil(() => DateTime.Parse(PlayerPrefs.GetString("asg-save-time"), CultureInfo.InvariantCulture) > DateTime.Now.AddMinutes(-1)));
                // The kept credentials are reused, so no new registration is made.
                Assert.False(Logged("/register"));
                Assert.Equal(new[] { user }, restarted.Uploads.Users);
                string saves = Path.Combine(restarted.Uploads.Folder, "saves", user);
                // Every uploaded name must be among the documents' files, and global.bin must
                // match byte for byte.
                Assert.Subset(Directory.GetFiles(saves).Select(Path.GetFileName).ToHashSet(), documents.ToHashSet());
                Assert.Equal(File.ReadAllBytes(Path.Combine(Host.DocumentsFolder, "global.bin")), File.ReadAllBytes(Path.Combine(saves, "global.bin")));
            }
            Assert.False(Logged("[Exception]"));
        }

        [Fact]
        public void AfterAStartInEnglishACrashReportReachesTheBackendFromAStartInFrench()
        {
            // CurrentCulture is shared by later code on this thread, so the original culture is
            // restored in the finally block.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // A first start on a device in English, which keeps the time of its last upload.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Host.Start();
                // A non-empty asg-user shows that the first start registered and kept its
                // credentials.
                Assert.True(RunUntil(() => PlayerPrefs.GetString("asg-user").Length > 0));
                EngineHost.Quit();
                AsANewProcess();
                // A crash, then the next start on the device switched to French: the report reaches the backend.
                string crashes = Path.Combine(Host.DocumentsFolder, "CrashReports");
                Directory.CreateDirectory(crashes);
                File.WriteAllText(Path.Combine(crashes, "crash.txt"), "NullReferenceException in GameClient.Update");
                // Switching to fr-FR checks that the time written under en-US is still parsed on
                // the next start.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                using (var restarted = new GameHost(Host.Root, line => Debug.Log("server: " + line)))
                {
                    restarted.Start();
                    Assert.True(RunUntil(() => Logged("Crash reported succefully")));
                    Assert.False(Directory.Exists(Path.Combine(restarted.Uploads.Folder, "saves"))); // its kept time read as written: no upload due yet
                }
                Assert.False(Logged("[Exception]"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void APauseInALevelSchedulesTheShippedNotificationAndAResumeCancelsIt()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            EngineHost.SetPaused(true);
            // Pausing schedules the notification, and resuming cancels exactly that one pending
            // notification.
            Assert.True(Logged("NotificationsManager: scheduled \"Your camp is waiting for you."));
            EngineHost.SetPaused(false);
            Assert.True(Logged("NotificationsManager: cancelled 1 pending notification(s)"));
            EngineHost.RunFrames(10);
            // Ten more frames must not log missing notification data.
            Assert.False(Logged("No loadable data for Notifications"));
            Assert.False(Logged("[Exception]"));
        }
    }
}

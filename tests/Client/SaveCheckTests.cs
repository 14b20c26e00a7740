/*
 * Damages save files on disk and checks how the client reacts. A bad global profile is replaced by
 * a blank one and flagged. A bad story account is restored from its checkpoint, or without one it
 * is deleted and the story's deaths are cleared. VIP item expiry is checked against synced server
 * time, along with its save format. The tests share static flags such as GameClient.IsGenuine and
 * the FPSPlayer report flags, so each test sets them before acting and restores them at the end.
 */
using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    /// <summary>What the client does with a save that fails its check, and rules that need the server's time.</summary>
    public class SaveCheckTests : ClientHost
    {
        /// <summary>
        /// XOR with a non-zero mask always changes the byte at position, so the file keeps its
        /// length but no longer matches what was saved.
        /// </summary>
        private static void FlipByte(string path, int position)
        {
            byte[] bytes = File.ReadAllBytes(path);
            bytes[position] ^= 0x5A;
            File.WriteAllBytes(path, bytes);
        }

        [Fact]
        public void ATamperedOrCutProfileIsReplacedByABlankOneAndReported()
        {
            string profile = Path.Combine(Host.DocumentsFolder, "global.bin");
            GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 3;
            GlobalPlayerData.S.SaveData();
            byte[] good = File.ReadAllBytes(profile);

            // Two kinds of damage are tried in turn: one byte flipped in the middle, and the file
            // cut short by one byte.
            foreach (Action spoil in new Action[] { () => FlipByte(profile, good.Length / 2), () => File.WriteAllBytes(profile, good.Take(good.Length - 1).ToArray()) })
            {
                // The good copy is written back and reloaded first; the 3 coming back shows the
                // undamaged file loads before each spoiling.
                File.WriteAllBytes(profile, good);
                ForgetLastRun(typeof(GlobalPlayerData));
                Assert.Equal(3, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);

                spoil();
                // The flags start opposite to what is expected, so the assertions below pass only
                // if the reload changed them.
                FPSPlayer.ReportCorruptedGlobalSave = false;
                GameClient.IsGenuine = true;
                ForgetLastRun(typeof(GlobalPlayerData));
                Assert.Equal(0, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);
                Assert.True(FPSPlayer.ReportCorruptedGlobalSave);
                Assert.False(GameClient.IsGenuine);
            }
            GameClient.IsGenuine = true;
            FPSPlayer.ReportCorruptedGlobalSave = false;
        }

        [Fact]
        public void ATamperedStorySaveIsRestoredFromItsCheckpointAndWithoutOneTheModeStartsAfresh()
        {
            StartInStoryLevel();
            // Cleared so that any flag set below can only come from this run.
            FPSPlayer.ReportCorruptedSave = FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;

            // Saved with 1234 gold and copied into the checkpoint; saved again with 99, and that save is tampered with.
            string account = Path.Combine(Host.DocumentsFolder, "STORY", "account.bin");
            Assert.NotNull(GameClient.S);
            GameClient.player.Account.Gold = 1234;
            // Pausing saves the account with 1234 gold; SaveCheckpoint then copies that save into
            // CHECKPOINT.
            EngineHost.SetPaused(true);
            EngineHost.SetPaused(false);
            GameClient.S.SaveCheckpoint(true);
            Assert.True(File.Exists(Path.Combine(Host.DocumentsFolder, "STORY", "CHECKPOINT", "account.bin")));
            GameClient.player.Account.Gold = 99;
            // This second pause overwrites account.bin with 99 gold and leaves the checkpoint at
            // 1234.
            EngineHost.SetPaused(true);
            EngineHost.SetPaused(false);
            FlipByte(account, (int)new FileInfo(account).Length / 2);

            bool reset = false;
            GameClient.S.CompleteReset(() => reset = true);
            // RunUntil waits for the CompleteReset callback before the reloaded account is
            // checked.
            Assert.True(RunUntil(() => reset));
            Assert.Equal(1234L, GameClient.player.Account.Gold);
            Assert.True(FPSPlayer.ReportCorruptedSave);
            Assert.True(FPSPlayer.ReportCorruptedSaveCheckpointRecovery);

            // With no checkpoint the save is removed and the story's deaths are cleared.
            Directory.Delete(Path.Combine(Host.DocumentsFolder, "STORY", "CHECKPOINT"), true);
            // Set to 2 so that its return to 0 shows the mode started afresh.
            GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 2;
            FlipByte(account, (int)new FileInfo(account).Length / 2);
            FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;
            reset = false;
            GameClient.S.CompleteReset(() => reset = true);
            Assert.True(RunUntil(() => reset));
            Assert.NotNull(GameClient.S);
            Assert.NotEqual(1234L, GameClient.player.Account.Gold);
            Assert.False(File.Exists(account));
            Assert.Equal(0, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);
            Assert.False(FPSPlayer.ReportCorruptedSaveCheckpointRecovery);
            FPSPlayer.ReportCorruptedSave = false;
            GameClient.IsGenuine = true;
        }

        [Fact]
        public void AVipItemExpiresByServerTimeStaysExpiredAndKeepsItsMultiplierOnlyWhenItHasOne()
        {
            Host.Start();
            Assert.True(RunUntil(() => ServerTime.IsSyncked));

            var booster = new VIPItem { EffectType = VIPItem.Types.EXPERIENCE_MULTIPLIER, ExperienceMultiplier = 150, TTL = 3600 };
            booster.Activate();
            // Activate sets ExpirationRealTime to about server time plus TTL seconds; the
            // 10-second range allows for time passing between the two reads.
            Assert.InRange((booster.ExpirationRealTime - ServerTime.Now).TotalSeconds, 3590, 3600);
            booster.CheckIfExpired();
            Assert.False(booster.HasExpired);
            booster.ExpirationRealTime = ServerTime.Now.AddSeconds(-1);
            booster.CheckIfExpired();
            Assert.True(booster.HasExpired);
            booster.ExpirationRealTime = ServerTime.Now.AddHours(1);
            booster.CheckIfExpired();
            // Moving the time back into the future does not clear HasExpired; once expired, the
            // item stays expired.
            Assert.True(booster.HasExpired);

            var evacuation = new VIPItem { EffectType = VIPItem.Types.EVACUATION, ExperienceMultiplier = 7, TTL = 60, ExpirationRealTime = new DateTime(2030, 1, 2) };
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            evacuation.Save(writer);
            booster.Save(writer);
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var loadedEvacuation = new VIPItem();
            loadedEvacuation.Load(reader);
            var loadedBooster = new VIPItem();
            loadedBooster.Load(reader);
            // The evacuation item's multiplier of 7 loads as 0, so ExperienceMultiplier is kept
            // only for EXPERIENCE_MULTIPLIER items; TTL and expiration come back for both.
            Assert.Equal((VIPItem.Types.EVACUATION, 0, 60f, new DateTime(2030, 1, 2)), (loadedEvacuation.EffectType, loadedEvacuation.ExperienceMultiplier, loadedEvacuation.TTL, loadedEvacuation.ExpirationRealTime));
            Assert.Equal((VIPItem.Types.EXPERIENCE_MULTIPLIER, 150, 3600f, booster.ExpirationRealTime), (loadedBooster.EffectType, loadedBooster.ExperienceMultiplier, loadedBooster.TTL, loadedBooster.ExpirationRealTime));
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}

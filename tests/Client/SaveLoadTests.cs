/*
 * Checks that pausing a story level writes the mode's account.bin, and that the client made by
 * CompleteReset loads the saved gold back without logging any new exception or error lines.
 */
using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class SaveLoadTests : ClientHost
    {
        [Fact]
        public void PausingSavesTheModesAccountAndANewClientLoadsItBack()
        {
            StartInStoryLevel();

            // Only log lines added after this count are searched, so earlier output is ignored.
            int logged = EngineHost.LogLines.Count;
            Assert.NotNull(GameClient.S); // the level's game client, made on first use
            GameClient.player.Account.Gold = 1234;
            EngineHost.SetPaused(true);
            Assert.True(File.Exists(Path.Combine(Host.DocumentsFolder, "STORY", "account.bin")));

            bool reset = false;
            GameClient.S.CompleteReset(() => reset = true);
            Assert.True(RunUntil(() => reset));
            Assert.Equal(1234L, GameClient.player.Account.Gold);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }
    }
}

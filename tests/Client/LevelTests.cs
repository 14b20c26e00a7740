/*
 * Loads the story level and checks that the player and HUD are set up and that game time runs once
 * the intro is over. Only log lines from the level-loaded message onward are checked for
 * exceptions.
 */
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class LevelTests : ClientHost
    {
        [Fact]
        public void EnteringTheStoryLevelPlacesThePlayerAndHudAndTheDayGoesOn()
        {
            StartInStoryLevel();

            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            Assert.NotNull(HUD.Instance);
            Assert.Equal("story", FPSPlayer.Instance.LoadedLevelName);
            // The story's intro window plays its slides and closes, and the frozen time runs again.
            float timeLeft = DayController.S.timeLeft;
            // Game time must fall by more than half a unit within 10 s, which shows that time is
            // no longer frozen.
            Assert.True(RunUntil(() => DayController.S.timeLeft < timeLeft - 0.5f, 10f));
            string[] lines = EngineHost.LogLines.ToArray();
            Assert.DoesNotContain(lines.SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]"));
        }
    }
}

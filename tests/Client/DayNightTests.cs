using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class DayNightTests : ClientHost
    {
        [Fact]
        public void SkippingHoursTurnsDayToNightAndThePausedSaveKeepsTheTime()
        {
            StartInStoryLevel();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            int logged = EngineHost.LogLines.Count;
            DayController day = DayController.S;
            // The level's own sky and fog: bright by day, dark at night, darker still on a dark night.
            EngineHost.RunFrame();
            byte hour = day.CurrentHour;
            int dayNumber = GameClient.player.PlayerData.Day;
            Color dayFog = RenderSettings.fogColor, dayAmbient = RenderSettings.ambientLight;
            Assert.InRange(hour, 10, 12);

            day.SkipHours(12);
            EngineHost.RunFrame();
            Assert.Equal((hour + 12) % 24, day.CurrentHour);
            Assert.True(RenderSettings.fogColor.r < dayFog.r - 0.3f && RenderSettings.ambientLight.g < dayAmbient.g - 0.3f);
            Color nightFog = RenderSettings.fogColor, nightAmbient = RenderSettings.ambientLight;
            FPSPlayer.Instance.StartDarkNight();
            EngineHost.RunFrame();
            Assert.True(RenderSettings.fogColor.r < nightFog.r && RenderSettings.ambientLight.g < nightAmbient.g);
            FPSPlayer.Instance.StopDarkNight();

            day.SkipHours(12);
            EngineHost.RunFrame();
            Assert.Equal(hour, day.CurrentHour);
            // Past the day's end the day is finished: its bonus is paid and the survival report waits
            // for its window (the day number moves on when that window closes).
            Assert.True(GameClient.player.PlayerData.ReportDaySurvival);
            Assert.Equal(dayNumber, GameClient.player.PlayerData.Day);

            // Pausing saves the mode; a reset client loads the day time back.
            float minutes = day.curMinutes;
            EngineHost.SetPaused(true);
            day.SkipHours(5);
            Assert.NotEqual(minutes, day.curMinutes, 0);
            bool reset = false;
            GameClient.S.CompleteReset(() => reset = true);
            Assert.True(RunUntil(() => reset));
            Assert.NotNull(GameClient.player); // the new client loads the mode's save
            Assert.Equal(minutes, DayController.S.curMinutes, 0);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") && l.Contains("DayController"));
        }
    }
}

using System;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class NeedsTests : ClientHost
    {
        [Fact]
        public void WhenEnergyRunsOutThePlayerSleepsWithTheGameFrozenAndWakesRested()
        {
            StartInStoryLevel();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && Time.timeScale == 1f));
            Player player = GameClient.player;
            try
            {
                SleepAndWake(player);
            }
            finally
            {
                GameLauncher.UTCTimeOnGameStart = DateTime.MinValue;
            }
        }

        private static void SleepAndWake(Player player)
        {
            // Energy runs out: the HUD sends the player (who has no sleeping bag) to sleep.
            DayController.S.SetEnergyFactor(0f);
            Assert.True(RunUntil(() => FatigueController.Instance != null && Time.timeScale == 0f));
            Assert.True(player.PlayerData.IsFatigueState);
            TimeSpan sleep = PlayerFatigue.GetTTL(player);
            Assert.InRange(sleep.TotalMinutes, GameSettings.S.FatigueSleepDefaultDuration - 0.1, GameSettings.S.FatigueSleepDefaultDuration);
            float timeLeft = DayController.S.timeLeft;
            EngineHost.RunFor(0.5f);
            Assert.Equal(timeLeft, DayController.S.timeLeft);

            // The sleep time passes on the clock: the player wakes with full energy and the game runs again.
            GameLauncher.UTCTimeOnGameStart += sleep;
            Assert.True(RunUntil(() => FatigueController.Instance == null && Time.timeScale == 1f));
            Assert.False(player.PlayerData.IsFatigueState);
            Assert.Equal(player.PlayerData.Boosts.StaminaFactor, DayController.S.GetEnergyFactor(), 2);
            Assert.True(RunUntil(() => DayController.S.timeLeft < timeLeft - 0.2f, 5f));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
        }

        [Fact]
        public void ALoadOverTheStrengthAndABlowAreReportedOnTheHudInWords()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            var shown = new HashSet<string>();
            Func<string, bool> popupShown = start =>
            {
                shown.UnionWith(HUD.Instance.GetComponentsInChildren<UIPopupLabel>().Select(p => p.Label.text));
                return shown.Any(t => t.StartsWith(start));
            };

            // The player carries a tenth more than the strength bears: the HUD says so in words, and names the slowdown.
            Item heavy = ShopsManager.S.GetShopData(0).ItemsList.ToArray().OrderBy(i => i.Weight).Last();
            player.Inventory.AddClonedItem(heavy.Clone(), (int)(player.PlayerData.StrengthValue * 1100f / heavy.Weight) + 1);
            // Game time runs fast past the minute-long message of the failed genuineness check, queued before it.
            Time.timeScale = 30f;
            Assert.True(RunUntil(() => popupShown("Overweight") && popupShown(Locale.Instance.Get("Debuffs/SLOWDOWN") + " : ")));
            Time.timeScale = 1f;
            Assert.Contains("Overweight", shown);

            // The level's wolf, hearing the player, runs up and strikes him: the blow's pop-up names its damage.
            CharacterDamage wolf = LevelWorldTests.SpawnedMob(1);
            wolf.CachedTransform.position = FPSPlayer.Instance.CachedTransform.position + Vector3.right * 10f;
            AI.OnHeardSound(new HeardSoundData(30f, FPSPlayer.Instance.CachedTransform.position, 10f, 150f, false));
            Assert.True(RunUntil(() => popupShown(Locale.Instance.Get("UI/Characteristics/Debuffs/PHYSICALDamage") + " ")));
            Assert.DoesNotContain(shown, GameMenuTests.IsAKey);
        }

        [Fact]
        public void SatiationFallsWithTimeAndEatingRaisesIt()
        {
            StartInStoryLevel();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && Time.timeScale == 1f));
            Player player = GameClient.player;

            // Game time runs fast (as a craft speed-up would) until a satiation period has passed.
            float satiation = player.PlayerData.Satiation;
            Time.timeScale = 30f;
            Assert.True(RunUntil(() => player.PlayerData.Satiation < satiation, 10f));
            Time.timeScale = 1f;
            Assert.Equal(satiation - GameSettings.S.SatiationReductionPercent.CurValue, player.PlayerData.Satiation, 3);

            // The player picks up something to eat and uses it.
            Item meal = ShopsManager.S.GetShopData(5).ItemsList.ToArray().First(i => i is RemedyItem r && r.MyEffects.DebuffsList.Any(d => d.type == Debuffs.DebuffType.SATIATION));
            player.Inventory.AddClonedItem(meal.Clone(), 1);
            Item carried = player.Inventory.GetItemsByID(meal.ID)[0];
            satiation = player.PlayerData.Satiation;
            bool? used = null;
            player.UseItem(carried, b => used = b);
            Assert.True(used);
            Assert.Equal(0, carried.Amount);
            Assert.True(RunUntil(() => player.PlayerData.Satiation > satiation, 5f));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }
    }
}

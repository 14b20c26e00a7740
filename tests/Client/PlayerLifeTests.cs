using Debuffs;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class PlayerLifeTests : ClientHost
    {
        private static bool NoException() => !EngineHost.LogLines.ToArray().Any(l => l.StartsWith("[Exception]"));

        [Fact]
        public void HitsShowPainAndAPoisonTicksOncePerPeriod()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            float hp = fps.hitPoints;
            fps.ApplyDamage(null, 2f, DamageType.NOTYPE, DeathReason.MONSTER, false);
            Assert.Equal(hp - 2f, fps.hitPoints);

            // A 2-a-second poison for 1.5 s ticks twice (at its start and one second on).
            GameClient.player.PlayerData.myDebuffsController.ApplyDebuff(new BaseDebuff(DebuffType.POISON, 2f, 1.5f, 0f, 1f, null, false));
            EngineHost.RunFor(2f);
            Assert.Equal(hp - 6f, fps.hitPoints);
            Assert.True(NoException());
        }
    }
}

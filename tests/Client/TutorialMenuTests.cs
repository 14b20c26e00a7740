using CommonNetwork;
using Debuffs;
using Run;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class TutorialMenuTests : ClientHost
    {
        private static bool NoException() => !EngineHost.LogLines.ToArray().Any(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));

        /// <summary>A new player, sent into the tutorial by the launcher, until the player is ready and no window is up.</summary>
        private void EnterTheTutorial()
        {
            StartAsTheLauncherRoutes();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(GameModes.TUTORIAL, GlobalPlayerData.S.CurrentGameMode);
        }

        /// <summary>Presses the pause menu's item of that text.</summary>
        private static void Press(UIIngameMenuWindow menu, string item) =>
            menu.MenuButtonsGroup.GetComponentsInChildren<UICustomButton>().Single(b => b.Text == Locale.Instance.Get(item)).SendMessage("OnClick");

        /// <summary>The pause menu's settings, their restart: gives the question asked, answered Yes.</summary>
        internal static string Restart(UIIngameMenuWindow pauseMenu)
        {
            Press(pauseMenu, "UI/IngameMenu/SettingsWindow");
            LevelWindowsTests.Opened<SettingsWindow>().SuicideButton.SendMessage("OnClick");
            UIMessageBox box = LevelWindowsTests.Opened<UIMessageBox>();
            string question = UIMessageBox.settings.Message;
            box.RightButton.SendMessage("OnClick");
            return question;
        }

        [Fact]
        public void ReturnToMenuInTheTutorialSkipsItAndTheNextStartOpensTheMenu()
        {
            EnterTheTutorial();
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Press(LevelWindowsTests.Opened<UIIngameMenuWindow>(), "UI/Settings/ReturnToMenu");
            UIMessageBox box = LevelWindowsTests.Opened<UIMessageBox>();
            Assert.Equal("Skip the tutorial?", UIMessageBox.settings.Message);
            box.RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => Application.loadedLevelName == "start" && GameLauncher.InstanceGameObject != null));
            GlobalPlayerData data = GlobalPlayerData.S;
            Assert.True(data.PlayerSkippedTutorial && data.WasTutorialModeCompleted && data.IsCurrentTutorialModeCompleted);
            Assert.Equal(MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY).ID, data.CurrentMapID);
            Assert.True(NoException());

            // Started again in the same folder, the launcher opens the menu, not the tutorial.
            EngineHost.Quit();
            EngineHost.Reset();
            ForgetLastRun(typeof(ServerConnection), typeof(ServerTime), typeof(GlobalPlayerData), typeof(ServerCurrencyStatisticsManager));
            StartupNetworkSyncronization.Reset();
            ForgetTheGameClient();
            using (var restarted = new GameHost(Host.Root))
            {
                StartAsTheLauncherRoutes(restarted);
                Assert.True(RunUntil(() => UIGameMenu.Instance != null && UIGameMenu.Instance.CurrentState != UIGameMenu.States.NONE));
                EngineHost.RunFor(1f);
                Assert.Equal("start", Application.loadedLevelName);
                Assert.Equal(GameModes.STORY, GlobalPlayerData.S.CurrentGameMode); // the menu has the story selected
                Assert.True(NoException());
            }
        }

        [Fact]
        public void RestartInTheTutorialAsksTheStorysQuestionAndStartsItOverWithoutItsDeaths()
        {
            EnterTheTutorial();
            // A death in the tutorial is counted, and the player revived where he fell.
            FPSPlayer fps = FPSPlayer.Instance;
            fps.ApplyDamage(null, fps.hitPoints, DamageType.NOTYPE, DeathReason.MONSTER, false);
            Assert.True(RunUntil(() => GlobalPlayerData.S.TutorialModeCurrentDeathsCount == 1 && fps.hitPoints > 0f && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // Its restart: with no checkpoint (no quest yet), the tutorial starts over, its checkpoint and deaths reset.
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Assert.Equal("Restart from the last checkpoint?", Restart(LevelWindowsTests.Opened<UIIngameMenuWindow>()));
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance != fps && FPSPlayer.Instance.IsInitialized, 30f));
            Assert.Equal(GameModes.TUTORIAL, GlobalPlayerData.S.CurrentGameMode);
            Assert.Equal(0, GlobalPlayerData.S.TutorialModeCurrentDeathsCount);
            Assert.Equal(-1, GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID);
            Assert.True(NoException());
        }
    }
}

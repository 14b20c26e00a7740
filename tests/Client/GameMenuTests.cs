using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class GameMenuTests : ClientHost
    {
        /// <summary>A text that begins with a locale key (as a text missing from the locale files shows).</summary>
        internal static bool IsAKey(string text) => System.Text.RegularExpressions.Regex.IsMatch(text, @"^[A-Za-z][A-Za-z0-9_]*(/[A-Za-z0-9_]+)+");

        [Fact]
        public void EachModesMapPickedInTheMenuIsHeadedInWords()
        {
            // The player survives the story's days that open the survival and the adventures, and leaves for the menu.
            UIGameMenu menu = SurviveDaysAndOpenTheMenu(GameSettings.S.AdventureModeUnlockDay);

            // Each mode's map picked under its state: the menu's labels read in words.
            foreach (GameModes mode in new[] { GameModes.TUTORIAL, GameModes.STORY, GameModes.STORY2, GameModes.SURVIVAL, GameModes.SURVIVAL2, GameModes.ADVENTURE })
            {
                UIGameMenu.States state = mode == GameModes.ADVENTURE ? UIGameMenu.States.ADVENTURE : GlobalPlayerData.S.IsSurvivalMode(mode) ? UIGameMenu.States.SURVIVAL : UIGameMenu.States.STORY;
                // The story's maps are listed at the top; the survival's and the adventures' under their own state.
                if (menu.CurrentState != state && (menu.CurrentState == UIGameMenu.States.SURVIVAL || menu.CurrentState == UIGameMenu.States.ADVENTURE))
                    StartNetworkMenuTests.Click(menu, UIGameMenu.States.BACK);
                if (menu.CurrentState != state && state != UIGameMenu.States.STORY)
                {
                    StartNetworkMenuTests.Click(menu, state);
                    Assert.True(RunUntil(() => menu.CurrentState == state && menu.CheckedStateButton != null));
                }
                // (A state's first map is picked with it.)
                int mapID = MapsDescriptions.S.GetFirstMapByMode(mode).ID;
                if (menu.CheckedStateButton == null || menu.CheckedStateButton.LinkedID != mapID)
                    StartNetworkMenuTests.Click(menu, state, mapID);
                Assert.True(RunUntil(() => menu.CurrentState == state && GlobalPlayerData.S.CurrentGameMode == mode));
                EngineHost.RunFor(0.5f);
                Assert.DoesNotContain(menu.GetComponentsInChildren<UILabel>().Select(l => l.text), IsAKey);
            }
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void MenuListsItsStatesAndNewGameRemovesTheOldSaveAndLoadsTheLevel()
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            PastTheBuildCheck();
            // As the launcher opens the menu: the tutorial is done; the story lost 3 lives so far.
            GlobalPlayerData.S.WasTutorialModeCompleted = true;
            GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 3;

            UIGameMenu.AddToScene();
            UIGameMenu menu = UIGameMenu.Instance;
            Assert.True(RunUntil(() => menu.CurrentState != UIGameMenu.States.NONE));
            var states = menu.StatesListView.GetComponentsInChildren<UIMenuStateButton>().Where(b => b.Visible && b.State != UIGameMenu.States.NONE).ToList();
            MapDescription story = MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY);
            Assert.Contains(states, b => b.State == UIGameMenu.States.SURVIVAL);
            UIMenuStateButton storyButton = states.Single(b => b.State == UIGameMenu.States.STORY && b.LinkedID == story.ID);

            // The player picks the story (the client resets to it), which has a save, presses "New game" and confirms.
            storyButton.onClick();
            Assert.True(RunUntil(() => menu.CurrentState == UIGameMenu.States.STORY && menu.LeftButton.Visible));
            string storySave = Path.Combine(Host.DocumentsFolder, "STORY", "account.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(storySave));
            File.WriteAllText(storySave, "the old story save");
            string scene = Useful.GetSceneNameToLoad();
            menu.LeftButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Messages/NewGameStartConfirmation")));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.onClick();
            Assert.True(RunUntil(() => LoadingScreenController.Instance != null && LoadingScreenController.Instance.TipLabel.text.Length > 0));

            Assert.True(RunUntil(() => Application.loadedLevelName == scene));
            Assert.False(File.Exists(storySave));
            Assert.Equal(0, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);
            Assert.Equal(GameModes.STORY, GlobalPlayerData.S.CurrentGameMode);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }
    }
}

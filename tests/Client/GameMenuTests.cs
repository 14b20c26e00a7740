using CommonNetwork;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class GameMenuTests : ClientHost
    {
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

            Assert.True(RunUntil(() => Application.loadedLevelName == scene));
            Assert.False(File.Exists(storySave));
            Assert.Equal(0, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);
            Assert.Equal(GameModes.STORY, GlobalPlayerData.S.CurrentGameMode);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }
    }
}

using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class LevelWindowsTests : ClientHost
    {
        private static T Opened<T>() where T : UIWindow
        {
            T window = null;
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as T) != null && !UIWindowsManager.IsAnimating), "no " + typeof(T).Name);
            return window;
        }

        private static void CloseTop()
        {
            UIWindow top = UIWindowsManager.TopWindow;
            top.Close(UIWindow.AnimationTypes.NONE);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow != top && !UIWindowsManager.IsAnimating));
        }

        private int StartLevel()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            return EngineHost.LogLines.Count;
        }

        private static void NoException(int logged) =>
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") || l.Contains("was not found"));

        [Fact]
        public void ThePauseMenuOpensFromTheHudAndEachOfItsItemsOpensItsWindow()
        {
            int logged = StartLevel();
            HUD.Instance.PauseButton.SendMessage("OnClick");
            UIIngameMenuWindow menu = Opened<UIIngameMenuWindow>();
            UICustomButton[] items = menu.MenuButtonsGroup.GetComponentsInChildren<UICustomButton>();
            Assert.Equal(5, items.Length);
            Assert.Equal(Locale.Instance.Get("UI/IngameMenu/MapWindow"), items[0].Text);

            items[0].SendMessage("OnClick");
            Opened<MiniMapWindow>();
            CloseTop();
            items[1].SendMessage("OnClick");
            Opened<GlobalTasksWindow>();
            CloseTop();
            items[2].SendMessage("OnClick");
            Opened<StoryModeSkillsWindow>();
            CloseTop();
            items[3].SendMessage("OnClick");
            Opened<SettingsWindow>();
            CloseTop();
            items[4].SendMessage("OnClick");
            Opened<UIMessageBox>();
            Assert.Equal(Locale.Instance.Get("UI/Settings/ReturnToMenuConfirmation"), UIMessageBox.settings.Message);
            NoException(logged);
        }
    }
}

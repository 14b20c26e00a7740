using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class InfoWindowsTests : ClientHost
    {
        [Fact]
        public void TheAmountSelectorKeepsTheAmountChosenWithinItsBoundsAndACancelGivesNone()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            var closedWith = new List<int>();
            UI.ShowAmountSelectorWindow(1, 3, 1, 10, 1000, -1f, null, () => closedWith.Add(AmountSelectorWindow.Amount));
            AmountSelectorWindow window = OpenedWindow<AmountSelectorWindow>();
            Assert.Equal("1", window.AmountLabel.text);
            Assert.True(window.MinusButton.IsDisabled);
            for (int i = 0; i < 3; i++)
                window.PlusButton.SendMessage("OnClick");
            Assert.Equal("3", window.AmountLabel.text);
            Assert.True(window.PlusButton.IsDisabled);
            window.OkButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => closedWith.Count == 1 && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(3, closedWith[0]);

            UI.ShowAmountSelectorWindow(1, 3, 2, 10, 1000, -1f, null, () => closedWith.Add(AmountSelectorWindow.Amount));
            window = OpenedWindow<AmountSelectorWindow>();
            window.MinusButton.SendMessage("OnClick");
            Assert.Equal("1", window.AmountLabel.text);
            window.CancelButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => closedWith.Count == 2 && UIWindowsManager.TopWindow == null));
            Assert.Equal(0, closedWith[1]);
            Dump();
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        private static T OpenedWindow<T>() where T : UIWindow
        {
            T window = null;
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as T) != null && !UIWindowsManager.IsAnimating));
            return window;
        }

        private static void Dump([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            File.WriteAllLines("/tmp/i15b-" + name + ".log", EngineHost.LogLines.ToArray());
    }
}

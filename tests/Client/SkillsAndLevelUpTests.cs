using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class SkillsAndLevelUpTests : ClientHost
    {
        [Fact]
        public void ASkillIsBoughtWithSkillPointsAndSavedAndRefusedWithoutThem()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            int points = GlobalPlayerData.S.SkillPoints; // a new player's starting points
            float vitality = GameClient.player.PlayerData.Boosts.VitalityFactor;

            // As the in-game menu's Skills button opens the window; the player taps a skill on offer.
            bool closed = false;
            StoryModeSkillsWindow.OnClosed = () => closed = true;
            UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
            StoryModeSkillsWindow window = null;
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as StoryModeSkillsWindow) != null && !UIWindowsManager.IsAnimating && OfferedSkill(window, 1) != null));
            Skill skill = OfferedSkill(window, 1).CurrentSkill;
            Assert.True(points >= skill.SkillPointsCost);
            OfferedSkill(window, 1).SendMessage("OnClick");

            Assert.True(GlobalPlayerData.S.IsSkillLearned(1));
            Assert.Equal(points - skill.SkillPointsCost, GlobalPlayerData.S.SkillPoints);
            Assert.Equal(vitality + 0.1f, GameClient.player.PlayerData.Boosts.VitalityFactor, 4);
            Assert.Null(OfferedSkill(window, 1)); // a learned skill leaves the list

            // The next skill costs more than the points left: refused with a message, nothing spent.
            Skill dear = OfferedSkill(window, 2).CurrentSkill;
            Assert.True(GlobalPlayerData.S.SkillPoints < dear.SkillPointsCost);
            OfferedSkill(window, 2).SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            Assert.Equal(Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"), UIMessageBox.settings.Message);
            Assert.False(GlobalPlayerData.S.IsSkillLearned(2));
            Assert.Equal(points - skill.SkillPointsCost, GlobalPlayerData.S.SkillPoints);
            ((UIMessageBox)UIWindowsManager.TopWindow).LeftButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == window && !UIWindowsManager.IsAnimating));
            window.CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => closed && UIWindowsManager.TopWindow == null));

            // The game saves on pause; a new start reads the learned skill and the points left back.
            EngineHost.SetPaused(true);
            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.True(GlobalPlayerData.S.IsSkillLearned(1));
            Assert.Equal(points - skill.SkillPointsCost, GlobalPlayerData.S.SkillPoints);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void EnoughExperienceRaisesTheLevelGivesItsRewardsAndTheLevelUpWindowShowsThemUntilConfirmed()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            PlayerData data = GameClient.player.PlayerData;
            Assert.Equal(1, data.Level);
            long gold = data.SoftCurrency;
            int pooled = data.PooledSkillPoints;
            LevelData next = LevelupData.S[2];

            // Experience comes in (as a quest's reward gives it) until the level goes up.
            while (data.Level == 1 && data.Experience < next.NeededExperience * 2)
                data.AddExperience(next.NeededExperience / 4);
            Assert.Equal(2, data.Level);
            Assert.Equal(gold + next.SoftCurrencyReward, data.SoftCurrency);
            Assert.Equal(pooled + next.SkillPoints, data.PooledSkillPoints);

            // The player's update opens the window with the level's rewards and its newly offered skill.
            LevelUpWindow window = null;
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as LevelUpWindow) != null && !UIWindowsManager.IsAnimating));
            Assert.False(data.ReportLevelUp);
            EngineHost.RunFrame();
            var rewards = window.RewardsListView.GetComponentsInChildren<UICustomButton>().Select(b => b.UserData).OfType<SpecialItem>().ToList();
            Assert.Contains(rewards, r => r.SpecialType == SpecialItem.Types.SOFT_CURRENCY && r.Amount == next.SoftCurrencyReward);
            Assert.Contains(rewards, r => r.SpecialType == SpecialItem.Types.SKILL_POINTS && r.Amount == next.SkillPoints);
            Assert.Contains(window.AvailableSkillsListView.GetComponentsInChildren<UICustomButton>(), b => b.UserData is Skill s && s.RequiredLevel == 2);

            // The player picks a reward (currency has no details to show), then confirms.
            window.RewardsListView.GetComponentsInChildren<UICustomButton>().First(b => b.UserData is SpecialItem s && s.SpecialType == SpecialItem.Types.SOFT_CURRENCY).SendMessage("OnClick");
            Assert.Same(window, UIWindowsManager.TopWindow);
            window.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Null(LevelUpWindow.ItemRewards);
            Assert.Equal(gold + next.SoftCurrencyReward, data.SoftCurrency);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        /// <summary>The window's label lines that begin with a key of the form X/Y that the locale lacks.</summary>
        internal static string[] RawKeys(UIWindow window) =>
            window.GetComponentsInChildren<UILabel>(true).SelectMany(l => System.Text.RegularExpressions.Regex.Matches(l.text ?? string.Empty, @"(?m)^[A-Za-z]\w*(/\w+)+"))
                .Where(m => !Locale.Instance.ContainsKey(m.Value)).Select(m => m.Value).ToArray();


        /// <summary>The skills window's slot showing the given skill, if it is on offer.</summary>
        private static UIPurgatorySkillItem OfferedSkill(StoryModeSkillsWindow window, int skillID) =>
            window.GetComponentsInChildren<UIPurgatorySkillItem>().FirstOrDefault(i => i.Visible && i.CurrentSkill != null && i.CurrentSkill.ID == skillID);
    }
}

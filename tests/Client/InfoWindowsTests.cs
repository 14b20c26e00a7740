/*
 * Opens the client's small info windows the way a player reaches them and checks what each one
 * shows and how it closes. The windows covered are the amount selector, help, hot keys, mob info,
 * level up, skill info, missing ingredients and shop sets. Most tests start in the story level
 * with the player ready. Each test notes the log length first, so only the log lines written after
 * that point are checked for exceptions. OpenedWindow and MenuButton wait, frame by frame, for the
 * window or menu row they return.
 */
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
            // As this test reads the first three arguments, they are the lowest amount, the
            // highest amount and the starting amount. The callback records
            // AmountSelectorWindow.Amount at the moment the window closes.
            UI.ShowAmountSelectorWindow(1, 3, 1, 10, 1000, -1f, null, () => closedWith.Add(AmountSelectorWindow.Amount));
            AmountSelectorWindow window = OpenedWindow<AmountSelectorWindow>();
            Assert.Equal("1", window.AmountLabel.text);
            // Minus is disabled while the amount is at its lowest, 1.
            Assert.True(window.MinusButton.IsDisabled);
            // Starting from 1, the first two presses reach 3. The third press comes when 3 is
            // already the highest, so the label stays at "3" and Plus is disabled.
            for (int i = 0; i < 3; i++)
                window.PlusButton.SendMessage("OnClick");
            Assert.Equal("3", window.AmountLabel.text);
            Assert.True(window.PlusButton.IsDisabled);
            window.OkButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => closedWith.Count == 1 && UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.Equal(3, closedWith[0]);

            // The second window starts at 2, so a single Minus press brings it to 1.
            UI.ShowAmountSelectorWindow(1, 3, 2, 10, 1000, -1f, null, () => closedWith.Add(AmountSelectorWindow.Amount));
            window = OpenedWindow<AmountSelectorWindow>();
            window.MinusButton.SendMessage("OnClick");
            Assert.Equal("1", window.AmountLabel.text);
            window.CancelButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => closedWith.Count == 2 && UIWindowsManager.TopWindow == null));
            // Cancel reports 0 to the callback instead of the 1 that was showing.
            Assert.Equal(0, closedWith[1]);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void TheMenuOpensTheHotKeysPageAndTheHelpWhichListsItsTopicsAndClosesBackToTheMenu()
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            PastTheBuildCheck();
            // The tutorial is marked done before the menu is added, so the menu opens on its own
            // pages.
            GlobalPlayerData.S.WasTutorialModeCompleted = true;
            UIGameMenu.AddToScene();
            UIGameMenu menu = UIGameMenu.Instance;
            Assert.True(RunUntil(() => menu.CurrentState != UIGameMenu.States.NONE));
            int logged = EngineHost.LogLines.Count;

            // Help (below the list's visible rows, so set as its button sets it): the header and the help topics; closing it
            // goes back to the menu's first page.
            menu.CurrentState = UIGameMenu.States.HELP;
            HelpWindow help = OpenedWindow<HelpWindow>();
            Assert.Equal(Locale.Instance.Get("UI/Help/Header"), help.HeaderLabel.text);
            Assert.NotEmpty(HelpManager.TopicKeys);
            // The topic labels must match HelpManager.TopicKeys one for one and in the same order,
            // each key passed through Locale.
            Assert.Equal(HelpManager.TopicKeys.Select(k => Locale.Instance.Get(k)), help.TopicsGroup.GetComponentsInChildren<UILabel>().Select(l => l.text));
            help.CloseButton.SendMessage("OnClick");
            // Closing the help takes the menu out of its HELP state as well as closing the window.
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<HelpWindow>() == null && menu.CurrentState != UIGameMenu.States.HELP));

            // The PC client's menu (its prefab's flag) lists a hot keys page among the settings: a row for each key binding,
            // embedded (no close button of its own).
            menu.IsStandalone = true;
            menu.CurrentState = UIGameMenu.States.DEFAULT;
            // This is a visible row of the settings state with LinkedID 1. MenuButton waits until
            // such a row has been built.
            MenuButton(menu, b => b.State == UIGameMenu.States.SETTINGS && b.LinkedID == 1).onClick();
            MenuHotKeysWindow keys = null;
            // The window is assigned inside the condition, so it is ready for use once its first
            // key row exists.
            Assert.True(RunUntil(() => (keys = UIWindowsManager.GetOpenedWindow<MenuHotKeysWindow>()) != null && keys.KeysGroup.GetComponentsInChildren<UICharacteristic>().Length > 0));
            // Single fails unless exactly one row carries the pause label.
            UICharacteristic pause = keys.KeysGroup.GetComponentsInChildren<UICharacteristic>().Single(r => r.NameLabel.text == Locale.Instance.Get("UI/HotKeys/PauseGame"));
            Assert.Equal(UI.LocalizeHotKey(KeyCode.P), pause.ValueLabel.text);
            Assert.False(keys.CloseButton.Visible);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void ThePauseMenusControlsButtonOpensTheHotKeysWindowWhichClosesByItsButton()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            IngameMenuController.AddToScene();
            UICheckButton controls = IngameMenuController.Instance.MenuButtonsGroup.GetComponentsInChildren<UICheckButton>().Single(b => b.Text == Locale.Instance.Get("UI/Controls"));
            controls.IsChecked = true;
            HotKeysWindowWrapper_PC window = OpenedWindow<HotKeysWindowWrapper_PC>();
            // There must be one row for each public field of HotKeySettingsData, because
            // Type.GetFields() with no flags returns only public fields.
            Assert.Equal(typeof(HotKeySettingsData).GetFields().Length, window.KeysGroup.GetComponentsInChildren<UICharacteristic>().Length);
            Assert.True(window.CloseButton.Visible);
            window.CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void AMobKeywordOpensTheMobsDescriptionAndTheLowHealthHintShowsInAnInfoBox()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            // A task text's mob keyword, as the HUD lays it over the text, is clicked.
            MobInfoControl keyword = new GameObject("MobKeyword 1").AddComponent<MobInfoControl>();
            keyword.MobID = 1;
            keyword.SendMessage("OnClick");
            MobInfoWindow window = OpenedWindow<MobInfoWindow>();
            EngineHost.RunFrame();
            Assert.Equal(Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(1)), window.MobTitleLabel.text);
            // Rows are keyed by their name label, so two rows with the same name would make
            // ToDictionary throw.
            var rows = window.CharacteristicsGroup.GetComponentsInChildren<UICharacteristic>().ToDictionary(r => r.NameLabel.text, r => r.ValueLabel.text);
            MonsterDescription mob = MonstersDescriptions.S.GetMonsterByID(1);
            Assert.Equal(mob.HitPoints.GetValue(1, 0).ToString(), rows[Locale.Instance.Get("UI/MobCharacteristics/HitPoints")]);
            Assert.Equal(Locale.Instance.Get("UI/MobCharacteristics/HearingType/High"), rows[Locale.Instance.Get("UI/MobCharacteristics/HearingType")]);
            // There are five fixed rows plus one for each damage modifier of the mob.
            Assert.Equal(5 + mob.DamageMods.Count, rows.Count);
            window.CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // The player is hurt below the hint's threshold (30% of the max): the helper shows the hint once.
            FPSPlayer.Instance.hitPoints = GameClient.player.PlayerData.MaxHP / 5f;
            UIInfoBox box = null;
            Assert.True(RunUntil(() => (box = UIWindowsManager.TopWindow as UIInfoBox) != null && !UIWindowsManager.IsAnimating));
            Assert.Equal(Locale.Instance.Get("Helper/LowHealth"), box.MessageLabel.text);
            box.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Two more seconds with HP still low must not bring the hint back, because it is shown
            // only once.
            EngineHost.RunFor(2f);
            Assert.Null(UIWindowsManager.TopWindow);
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void ALevelUpsNewSkillShowsItsDetailsAndTheThirdLevelIsReachedWithItsRewards()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            PlayerData data = GameClient.player.PlayerData;
            while (data.Level < 2)
                data.AddExperience(LevelupData.S[2].NeededExperience / 4);
            LevelUpWindow levelUp = OpenedWindow<LevelUpWindow>();
            EngineHost.RunFrame();
            // The level-up window must show no raw localization keys, as judged by
            // SkillsAndLevelUpTests.RawKeys.
            Assert.Empty(SkillsAndLevelUpTests.RawKeys(levelUp));

            // The player taps the newly offered skill: its details, and the points it still lacks.
            UICustomButton offered = levelUp.AvailableSkillsListView.GetComponentsInChildren<UICustomButton>().First(b => b.UserData is Skill);
            Skill skill = (Skill)offered.UserData;
            offered.SendMessage("OnClick");
            SkillInfoWindow info = OpenedWindow<SkillInfoWindow>();
            EngineHost.RunFrame();
            Assert.Equal(string.Format(Locale.Instance.Get(skill.LocalizationKey), UI.ConvertToRoman(skill.Rank)), info.SkillTitleLabel.text);
            Assert.StartsWith(Locale.Instance.Get("UI/Skills/Boosts/" + skill.BoostsList[0].Key) + " +", info.SkillDescriptionLabel.text);
            // The warning is visible exactly when the skill costs more points than the player has,
            // so the check holds whichever way the numbers fall.
            Assert.Equal(skill.SkillPointsCost > GlobalPlayerData.S.SkillPoints, info.NotEnoughPointsLabel.Visible);
            info.CloseButton.SendMessage("OnClick");
            // Closing the skill info returns to the level-up window underneath it, not to an empty
            // screen.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == levelUp && !UIWindowsManager.IsAnimating));
            levelUp.ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // More experience: the third level and its rewards.
            LevelData third = LevelupData.S[3];
            long gold = data.SoftCurrency;
            while (data.Level < 3)
                data.AddExperience(third.NeededExperience / 4);
            // Between the two readings, the gold rises by exactly level 3's reward.
            Assert.Equal(gold + third.SoftCurrencyReward, data.SoftCurrency);
            OpenedWindow<LevelUpWindow>().ActionButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void ACraftRefusedForWantOfIngredientsListsTheMissingOnes()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            // Single fails unless there is exactly one DEFAULT recipe, and the recipe on the next
            // line must have exactly one ingredient.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.DEFAULT);
            int clothID = recipe.RequiredIngredientsMap.Keys.Single();

            // The HUD's store button opens the shop; the player picks the crafting tab and, without cloth, presses the bandage's
            // craft button.
            HUD.Instance.StoreButton.IsChecked = true;
            UICheckButton crafting = null;
            // The code picks the first check button whose UserData has a FilterType field, public
            // or not, equal to the filter named here. The field is read by reflection. A UserData
            // without that field gives null, which the static Equals treats as no match.
            Assert.True(RunUntil(() => ShopWindow.Instance != null && !UIWindowsManager.IsAnimating && (crafting = ShopWindow.Instance.GetComponentsInChildren<UICheckButton>()
                .FirstOrDefault(b => Equals(b.UserData?.GetType().GetField("FilterType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(b.UserData), ShopWindow.Filters.WEAPONS))) != null));
            crafting.IsChecked = true;
            UIShopItem bandage = null;
            Assert.True(RunUntil(() => ShopWindow.Instance != null
                && (bandage = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.Recipe == recipe)) != null));
            bandage.ActionButton.onClick();
            IngredientsWindow window = OpenedWindow<IngredientsWindow>();
            UIRequiredIngredientInfo row = window.ItemsGroup.GetComponentsInChildren<UIRequiredIngredientInfo>().Single();
            Assert.Equal(clothID, row.DataID);
            // The row reads as the ingredient's shop title, " x " and the amount needed. A title T
            // with 3 needed gives "T x 3".
            Assert.Equal(ShopsManager.S.GetAnyShopItem(clothID).Title + " x " + recipe.RequiredIngredientsMap[clothID], row.PostfixLabel.text);
            // No item has been crafted for the recipe, so the refusal used nothing.
            Assert.False(GameClient.player.CraftedItemsMap.ContainsKey(recipe.ID));
            window.CloseButton.SendMessage("OnClick");
            // Closing the ingredients window leaves the shop on top.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == ShopWindow.Instance && !UIWindowsManager.IsAnimating));
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void AShopSetShowsItsItems()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            int logged = EngineHost.LogLines.Count;
            IAPContainer kit = IAPData.S[IAPIdentifiers.S.FindIDByValue("SURVIVAL_KIT_1550")];

            // The premium items store scrolled to the survival kit, as an offer opens it; the player taps the kit.
            ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
            // The filter, the list and the special mode are set on ShopWindow's static members
            // before the window is opened.
            ShopWindow.RequestedIAPContainersList = new System.Collections.Generic.List<IAPContainer> { kit };
            ShopWindow.SpecialShopMode = true;
            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
            UIShopItem item = null;
            Assert.True(RunUntil(() => ShopWindow.Instance != null && !UIWindowsManager.IsAnimating
                && (item = ShopWindow.Instance.GetComponentsInChildren<UIShopItem>().FirstOrDefault(i => i.CurrentIAPContainer == kit)) != null));
            item.onClick();
            SetInfoWindow window = OpenedWindow<SetInfoWindow>();
            Assert.Equal(Locale.Instance.Get("IAP/SURVIVAL_KIT_1550"), window.HeaderLabel.text);
            var rows = window.ItemsGroup.GetComponentsInChildren<UIRequiredIngredientInfo>();
            // The rows must show the set's items in the same order as SetItems.
            Assert.Equal(kit.SetItems.Select(i => i.EntityID), rows.Select(r => r.DataID));
            Assert.Equal(ShopsManager.S.GetAnyShopItem(kit.SetItems[0].EntityID).Title + " x 2", rows[0].PostfixLabel.text);
            window.ActionButton.SendMessage("OnClick");
            // The window's reference turns equal to null through Unity's overloaded equality once
            // its object has been destroyed.
            Assert.True(RunUntil(() => window == null && !UIWindowsManager.IsAnimating));
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        private static UIMenuStateButton MenuButton(UIGameMenu menu, Func<UIMenuStateButton, bool> which)
        {
            UIMenuStateButton button = null;
            // Only visible rows count. The search runs again each frame until a row also passes
            // the given test.
            Assert.True(RunUntil(() => (button = menu.StatesListView.GetComponentsInChildren<UIMenuStateButton>().FirstOrDefault(b => b.Visible && which(b))) != null));
            return button;
        }

        private static T OpenedWindow<T>() where T : UIWindow
        {
            T window = null;
            // The window must be the top window and its animation must be over, so the caller can
            // press its buttons at once.
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as T) != null && !UIWindowsManager.IsAnimating));
            return window;
        }
    }
}

using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class LevelWindowsTests : ClientHost
    {
        internal static T Opened<T>() where T : UIWindow
        {
            T window = null;
            Assert.True(RunUntil(() => (window = UIWindowsManager.TopWindow as T) != null && !UIWindowsManager.IsAnimating), "no " + typeof(T).Name);
            return window;
        }

        private static void CloseTop()
        {
            UIWindow top = UIWindowsManager.TopWindow;
            top.Close(UIWindow.AnimationTypes.NONE);
            Assert.True(RunUntil(() => !ReferenceEquals(UIWindowsManager.TopWindow, top) && !UIWindowsManager.IsAnimating));
        }

        /// <summary>The player walks up to the box and presses its HUD button: the code lock opens.</summary>
        internal static CodeLockWindow OpenCodeLock(WarehouseTrigger box)
        {
            FPSPlayer.Instance.TeleportToPosition(box.CachedTransform.position + Vector3.right);
            UICustomButton interact = null;
            Assert.True(RunUntil(() => (interact = UnityEngine.Object.FindObjectsOfType<UICustomButton>().FirstOrDefault(b => b.Visible && b.Text == Locale.Instance.Get("UI/Warehouse/Interact"))) != null));
            interact.SendMessage("OnClick");
            return Opened<CodeLockWindow>();
        }

        internal static void EnterCode(CodeLockWindow codeLock, int code)
        {
            foreach (char digit in code.ToString())
                codeLock.DigitButtons[digit - '0'].SendMessage("OnClick");
        }

        private int StartLevel()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            return EngineHost.LogLines.Count;
        }

        private static void NoException(int logged) =>
            Assert.DoesNotContain(EngineHost.LogLines.Skip(logged), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]") || l.Contains("was not found"));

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
            MiniMapWindow map = Opened<MiniMapWindow>();
            Assert.Equal(LocationsManager.S[GameClient.S.CurrentLocationID].Title, map.LocationLabel.text);
            Assert.Equal("The forest", map.LocationLabel.text);
            Assert.Same(MiniMapWindow.FOWTexture, map.FogTexture.mainTexture);
            Assert.NotNull(map.MapTexture.mainTexture);
            CloseTop();
            items[1].SendMessage("OnClick");
            Opened<GlobalTasksWindow>();
            CloseTop();
            items[2].SendMessage("OnClick");
            StoryModeSkillsWindow skills = Opened<StoryModeSkillsWindow>();
            Assert.Empty(SkillsAndLevelUpTests.RawKeys(skills));
            Assert.Contains("Strength I", skills.GetComponentsInChildren<UIPurgatorySkillItem>().Select(i => i.NameLabel.text));
            Assert.DoesNotContain(skills.GetComponentsInChildren<UILabel>(true), l => (l.text ?? string.Empty).Contains("{0}"));
            CloseTop();
            items[3].SendMessage("OnClick");
            Opened<SettingsWindow>();
            CloseTop();
            items[4].SendMessage("OnClick");
            Opened<UIMessageBox>();
            Assert.Equal(Locale.Instance.Get("UI/Settings/ReturnToMenuConfirmation"), UIMessageBox.settings.Message);
            NoException(logged);
        }

        [Fact]
        public void ACodeLockedBoxOpensOnTheRightCodeOnlyItsItemsMoveToAndFromTheInventoryAndItIsSoWhenTheLevelIsEnteredAgain()
        {
            int logged = StartLevel();
            Player player = GameClient.player;
            // The level's code-locked box, holding two items; the player walks up to it.
            WarehouseTrigger box = UnityEngine.Object.FindObjectOfType<WarehouseTrigger>();
            Assert.Equal(WarehouseTrigger.Types.CODE_LOCKED_BOX, box.Type);
            Item[] goods = { box.Warehouse[0], box.Warehouse[1] };
            int code = box.Code;

            // Its button in the HUD opens the lock; a wrong code leaves it shut, the right one opens it.
            CodeLockWindow codeLock = OpenCodeLock(box);
            Assert.Equal(10, codeLock.DigitButtons.Length);
            foreach (char digit in "123")
                codeLock.DigitButtons[digit - '0'].SendMessage("OnClick");
            Assert.Same(codeLock, UIWindowsManager.TopWindow);
            Assert.Equal(code, box.Code);
            EnterCode(codeLock, code);

            // The box opens into the inventory window beside the player's inventory.
            InventoryWindow inventory = Opened<InventoryWindow>();
            Assert.Equal(0, box.Code);
            Assert.True(HUD.Instance.InventoryButton.IsChecked);
            UICustomButton[] boxItems = inventory.WarehouseItemsGroup.GetComponentsInChildren<UICustomButton>();
            Assert.Equal(2, boxItems.Length);
            boxItems[0].SendMessage("OnClick");
            Assert.Equal(1, box.Warehouse.ItemsCount);
            Assert.True(player.Inventory.GetTotalAmount(goods[0].ID) > 0);
            int carried = player.Inventory.GetTotalAmount(goods[1].ID);
            EngineHost.RunFrame(); // the list is made anew; the old buttons go at the frame's end
            inventory.WarehouseItemsGroup.GetComponentsInChildren<UICustomButton>()[0].SendMessage("OnClick");
            Assert.Equal(0, box.Warehouse.ItemsCount);
            Assert.True(player.Inventory.GetTotalAmount(goods[1].ID) > carried);
            // And one goes back into the box, which also holds 5 crystals now: taken, all 5 are paid and leave the box.
            box.Warehouse.AddItem(new SpecialItem(Item.Types.SPECIAL) { SpecialType = SpecialItem.Types.CRYSTALS, Amount = 5 });
            EngineHost.RunFrame();
            inventory.InventoryItemsGroup.GetComponentsInChildren<UICustomButton>().First(b => ((Item)b.UserData).ID == goods[1].ID).SendMessage("OnClick");
            Assert.Equal(2, box.Warehouse.ItemsCount);
            Assert.Equal(carried, player.Inventory.GetTotalAmount(goods[1].ID));
            int crystals = GlobalPlayerData.S.Crystals;
            QuestTests.TakeFromBox(inventory, i => i is SpecialItem);
            Assert.Equal(crystals + 5, GlobalPlayerData.S.Crystals);
            Assert.Equal(1, box.Warehouse.ItemsCount);

            inventory.CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            Assert.False(HUD.Instance.InventoryButton.IsChecked);

            // Left by the pause menu and continued from the menu's story, the one box is still open and holds what the player left in it.
            HUD.Instance.PauseButton.SendMessage("OnClick");
            Opened<UIIngameMenuWindow>().MenuButtonsGroup.GetComponentsInChildren<UICustomButton>()[4].SendMessage("OnClick");
            Opened<UIMessageBox>().RightButton.SendMessage("OnClick");
            UIGameMenu menu = StartNetworkMenuTests.OpenMenu(null);
            StartNetworkMenuTests.Click(menu, UIGameMenu.States.STORY, MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.STORY).ID);
            Assert.True(RunUntil(() => menu.CurrentState == UIGameMenu.States.STORY && menu.RightButton.Visible && !menu.RightButton.IsDisabled));
            menu.RightButton.onClick();
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            box = UnityEngine.Object.FindObjectsOfType<WarehouseTrigger>().Single();
            Assert.Equal(0, box.Code);
            Assert.Equal(goods[1].ID, box.Warehouse.ItemsCount == 1 ? box.Warehouse[0].ID : -1);
            NoException(logged);
        }
            [Fact]
        public void AnItemsBooksBlueprintsAndContractsWindowsShowWhatTheirCallersGiveThem()
        {
            int logged = StartLevel();
            Player player = GameClient.player;
            // An item: its description and its recipe's ingredients.
            Item bandage = ShopsManager.S.GetAnyShopItem(3);
            RecipeData recipe = RecipesManager.S.FindRecipe(3);
            UI.ShowItemInformationWindow(bandage);
            ItemInfoWindow info = Opened<ItemInfoWindow>();
            Assert.Contains(bandage.Information, info.DescriptionLabel.text);
            Assert.Contains(ShopsManager.S.GetAnyShopItem(recipe.RequiredIngredientsMap.Keys.First()).Title, info.RecipeLabel.text);
            CloseTop();
            // Shown without its recipe (as a recipe's ingredient is), then as the artifact just picked up.
            ItemInfoWindow.ForceRecipe = true;
            ItemInfoWindow.CurrentItemRecipe = null;
            UI.ShowItemInformationWindow(bandage);
            Assert.Equal(string.Empty, Opened<ItemInfoWindow>().RecipeLabel.text);
            CloseTop();
            ItemInfoWindow.PickedArtifactMode = true;
            UI.ShowItemInformationWindow(bandage);
            Assert.Equal(Locale.Instance.Get("UI/ItemInfo/PickedArtifact"), Opened<ItemInfoWindow>().HeaderLabel.text);
            CloseTop();

            // A book: the items of its recipes and its skill points.
            BookItem book = (BookItem)ShopsManager.S.GetAnyShopItem(1501);
            UI.ShowItemInformationWindow(book);
            BookWindow bookWindow = Opened<BookWindow>();
            Assert.Contains(bandage.Title, bookWindow.RecipesLabel.text);
            Assert.Contains(book.SkillPoints.ToString(), bookWindow.SkillPointsLabel.text);
            CloseTop();

            // A found blueprint, from the HUD's message button: its components, carried and needed.
            BlueprintData blueprint = BlueprintsManager.S[1500];
            HUD.Instance.RegisterBlueprintMessage(blueprint);
            Assert.True(RunUntil(() => HUD.Instance.NightMessageButton.UserData == blueprint));
            HUD.Instance.NightMessageButton.SendMessage("OnClick");
            BlueprintWindow blueprintWindow = Opened<BlueprintWindow>();
            Assert.Contains(ShopsManager.S.GetAnyShopItem(2).Title + " " + player.Inventory.GetTotalAmount(2) + "/2", blueprintWindow.ComponentsLabel.text);
            Assert.Contains(ShopsManager.S.GetAnyShopItem(5).Title, blueprintWindow.ResultLabel.text);
            CloseTop();

            NoException(logged);
        }
            [Fact]
        public void AnOfferedContractIsTakenAndTheJournalListsItUntilItIsAbandonedAndShowsStatisticsAndLogAndAnotherIsCompletedWithItsCloth()
        {
            int logged = StartLevel();
            Player player = GameClient.player;
            // The player walks up to the level's trader: his generated quest is offered as a contract on the HUD's message button.
            QuestGiver trader = UnityEngine.Object.FindObjectsOfType<QuestGiver>().Single(g => g.QuestGiverID == 1551);
            QuestTaskData TakeContract()
            {
                StartNetworkMenuTests.WalkTo(trader.transform.position);
                EngineHost.RunFor(2f);
                QuestTaskData offered = HUD.Instance.NightMessageButton.UserData as QuestTaskData;
                Assert.True(offered != null && HUD.Instance.NightMessageButton.Visible);
                HUD.Instance.NightMessageButton.SendMessage("OnClick");
                ContractWindow confirmation = Opened<ContractWindow>();
                Assert.Equal(Locale.Instance.Get("UI/Contract/CONFIRMATION"), confirmation.HeaderLabel.text);
                confirmation.ActionButton.SendMessage("OnClick");
                Assert.Contains(offered, player.tasksManager.QuestTasks);
                return offered;
            }
            QuestTaskData contract = TakeContract();
            Assert.True(contract.IsGeneratedQuest);
            Assert.Equal(1502, contract.ID);
            QuestTests.DismissInfoBox(); // the story's quest, on since the player walked into the level's quest activation
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // The journal opens on the quest tab with the contract's row; its abandon button drops it.
            HUD.Instance.OpenTasksWindow();
            GlobalTasksWindow journal = Opened<GlobalTasksWindow>();
            Assert.Equal(GlobalTasksWindow.Filters.QUEST_TASKS, journal.Filter);
            UIGlobalTaskItem row = journal.GlobalTasksListView.GetComponentsInChildren<UIGlobalTaskItem>().Single(r => r.CurrentQuestTask == contract);
            Assert.Equal(contract.Title, row.TitleLabel.text);
            Assert.Equal("Gather cloth", contract.Title);
            row.AbandonButton.SendMessage("OnClick");
            Assert.DoesNotContain(contract, player.tasksManager.QuestTasks);
            Assert.DoesNotContain(journal.GlobalTasksListView.GetComponentsInChildren<UIGlobalTaskItem>(), r => r.CurrentQuestTask == contract);

            // The statistics tab's rows show their names and values; the log tab its entries.
            UICheckButton[] tabs = journal.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>();
            tabs.Single(t => (GlobalTasksWindow.Filters)t.UserData == GlobalTasksWindow.Filters.STATISTICS).SendMessage("OnClick");
            UICharacteristic[] statistics = journal.StatisticsListView.GetComponentsInChildren<UICharacteristic>();
            Assert.Contains(statistics, s => s.NameLabel.text == Locale.Instance.Get("UI/Statistics/TotalSkillPoints") && s.ValueLabel.text.StartsWith(GlobalPlayerData.S.SkillPoints.ToString()));
            tabs.Single(t => (GlobalTasksWindow.Filters)t.UserData == GlobalTasksWindow.Filters.LOG).SendMessage("OnClick");
            Assert.Equal(GlobalTasksWindow.Filters.LOG, journal.Filter);
            Assert.Equal(player.PlayerData.LogEntriesList.size, journal.LogListView.GetComponentsInChildren<UILogItem>().Count(i => i.TextLabel.text.Length > 0));
            Assert.Equal(player.PlayerData.LogEntriesList.size == 0, journal.NoLogEntriesLabel.Visible);
            CloseTop();

            // The player walks away and back and takes the trader's new contract; he gathers its cloth from the level's box and,
            // once the story's quest (done by the same cloth) is reported, the completion window's close button completes it (as
            // its action button does): the contract leaves the list, its cloth is taken and its skill points are paid.
            trader.SendMessage("OnTriggerExit", FPSPlayer.Instance.Collision);
            contract = TakeContract();
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            InventoryWindow box = QuestTests.OpenLevelBox();
            QuestTests.TakeFromBox(box, i => i.ID == contract.TargetID);
            box.CloseButton.SendMessage("OnClick");
            QuestTests.DismissInfoBox(); // the story's quest, done by the same cloth
            ContractWindow completion = Opened<ContractWindow>();
            Assert.Equal(Locale.Instance.Get("UI/Contract/COMPLETION"), completion.HeaderLabel.text);
            int cloth = player.Inventory.GetTotalAmount(contract.TargetID), skillPoints = GlobalPlayerData.S.SkillPoints;
            completion.CloseButton.SendMessage("OnClick");
            Assert.DoesNotContain(contract, player.tasksManager.QuestTasks);
            Assert.Equal(cloth - contract.TargetObjectsCount, player.Inventory.GetTotalAmount(contract.TargetID));
            Assert.Equal(skillPoints + 5, GlobalPlayerData.S.SkillPoints);
            NoException(logged);
        }
    }
}

using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class ConstructionTests : ClientHost
    {
        [Fact]
        public void PickedUpFirewoodBuildsACampfirePlacedByHand()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            // The campfire: its construction recipe, from firewood.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.CONSTRUCTION && ShopsManager.S.GetAnyShopItem(r.ResultingItemID) is CampfireItem);
            Item campfire = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
            int firewoodID = recipe.RequiredIngredientsMap.Keys.Single();
            int needed = recipe.RequiredIngredientsMap[firewoodID];
            Func<int, int> count = id => player.Inventory.GetItemsByID(id)?.Sum(i => i.Amount) ?? 0;

            // The firewood lying in the level is picked up.
            PickupObject pickup = new GameObject("firewood").AddComponent<PickupObject>();
            Item firewood = ShopsManager.S.GetAnyShopItem(firewoodID).Clone();
            firewood.Amount = needed;
            pickup.SetItemData(firewood);
            pickup.TryToPickItem();
            Assert.Equal(needed, count(firewoodID));

            // With hand placement on, the campfire's site is put down and the placement overlay shown; Confirm leaves it there.
            ConstructionPlaceholderTrigger.UseManualPlaceholderPlacementMode = true;
            Assert.True(player.BuildConstructionPlaceholder(campfire, recipe, true));
            Assert.True(RunUntil(() => ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder != null));
            ConstructionPlaceholderTrigger site = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder;
            PlaceholderPlacementController.AddToScene();
            UICustomButton confirm = PlaceholderPlacementController.Instance.ConfirmPlacementButton;
            Assert.True(RunUntil(() => confirm.onClickAction != null && !confirm.IsDisabled));
            confirm.onClick();
            Assert.True(RunUntil(() => PlaceholderPlacementController.Instance == null));
            Assert.Null(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder);
            Assert.Contains(site, ConstructionPlaceholderTrigger.AllPlaceholders);

            // The player steps into the site; each press of the HUD's firewood button brings one log to it.
            StartNetworkMenuTests.WalkTo(site.CachedTransform.position); // within the quest system's trigger too
            QuestTests.DismissInfoBox();
            UICustomButton fuel = null;
            for (int i = 0; i < needed; i++)
            {
                Assert.True(RunUntil(() => (fuel = HUD.Instance.GetComponentsInChildren<UICustomButton>().FirstOrDefault(b => b.Visible && b.UserData is HUD.IngredientData d && d.ItemID == firewoodID && b.IsClickable)) != null));
                fuel.onClick();
            }
            Assert.Equal(0, count(firewoodID));
            Assert.Equal(needed, site.Placeholder.GetTotalAmount(firewoodID, true, true));

            // All brought in, the building runs its craft time; then the campfire stands where the site was, and the site is gone.
            Assert.True(RunUntil(() => site.Placeholder.IsConstructionInProgress()));
            Vector3 at = site.CachedTransform.position;
            float started = site.Placeholder.CraftStartTime;
            Assert.True(RunUntil(() => Campfire.AllCampfires.Count == 1, 20f));
            Assert.True(Time.time >= started + recipe.GetActualCraftTime(1f));
            Assert.Equal(at, Campfire.AllCampfires[0].CachedTransform.position);
            Assert.True(RunUntil(() => site == null && ConstructionPlaceholderTrigger.AllPlaceholders.Count == 0));
            Assert.Equal(1, player.PlayerStatistics.TotalConstructionsBuilt);
            Assert.Equal(0, player.PlayerData.MovementBlocksCount);
            ConstructionPlaceholderTrigger.UseManualPlaceholderPlacementMode = false;
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void TheLevelsFirewoodBuildsASanctuaryWhoseButtonPutsThePlayerToSleep()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // The sanctuary: its construction recipe, from the firewood the level's spawner lays out; the build is reported with
            // the recipe's identifier.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.CONSTRUCTION && ShopsManager.S.GetAnyShopItem(r.ResultingItemID) is SanctuaryItem);
            SanctuaryItem item = (SanctuaryItem)ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
            PickUpTheLevelsFirewood();
            Build(item, recipe);
            Assert.True(Logged("AppsFlyer: event Story Built construction = SANCTUARY"));

            // The player walks in; its button in the HUD offers sleep; pressed and confirmed, the player sleeps its hours in it.
            StartNetworkMenuTests.WalkTo(Sanctuary.AllSanctuaries.Single().CachedTransform.position);
            Assert.True(RunUntil(() => GameClient.player.PlayerData.IsNearSanctuary));
            byte hour = DayController.S.CurrentHour;
            UICustomButton sleep = null;
            Assert.True(RunUntil(() => (sleep = UnityEngine.Object.FindObjectsOfType<UICustomButton>().FirstOrDefault(b => b.Text == Locale.Instance.Get("UI/Sanctuary/Sleep"))) != null));
            sleep.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && !UIWindowsManager.IsAnimating));
            ((UIMessageBox)UIWindowsManager.TopWindow).RightButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => DayController.S.CurrentHour == (hour + item.SleepData.SleepingHours) % 24 && FatigueController.Instance != null));
            NoExceptionOrRawKey();
        }

        [Fact]
        public void TheLevelsFirewoodBuildsAWorkbenchAndAFishingRodIsMadeAtItOnly()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            // The fishing rod: the recipe made at a workbench, from firewood; the workbench's construction recipe, from firewood.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.WORKBENCH);
            RecipeData bench = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.CONSTRUCTION && ShopsManager.S.GetAnyShopItem(r.ResultingItemID).Type == Item.Types.WORKBENCH);
            Func<int, int> count = id => player.Inventory.GetItemsByID(id)?.Sum(i => i.Amount) ?? 0;
            PickUpTheLevelsFirewood();

            // Away from a workbench the HUD offers no rod, though the firewood is carried.
            EngineHost.RunFor(1f);
            Assert.False(player.IsPlayerNearRequiredConstruction(recipe));
            Assert.DoesNotContain(HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>(), b => b.Visible && b.CurrentRecipe == recipe);
            // Asked for there through the shop (the call its rows make), it is refused, the workbench named among its needs.
            HUD.Instance.StoreButton.IsChecked = true;
            Assert.True(RunUntil(() => ShopWindow.Instance != null && !UIWindowsManager.IsAnimating));
            ShopWindow.Instance.PurchaseItem(null, ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID), recipe);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is IngredientsWindow && !UIWindowsManager.IsAnimating));
            Assert.Contains(UIWindowsManager.TopWindow.GetComponentsInChildren<UIRequiredIngredientInfo>(), r => r.PostfixLabel.text.Contains(Locale.Instance.Get("UI/Constructions/WORKBENCH")));
            UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.TOP);
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));

            // The workbench is built; the player steps into it and the HUD offers the rod; pressed, it is made over its craft time.
            Build(ShopsManager.S.GetAnyShopItem(bench.ResultingItemID), bench);
            Workbench workbench = Workbench.AllWorkbenches.Single();
            Assert.True(Logged("AppsFlyer: event Story Built construction = WORKBENCH"));
            StartNetworkMenuTests.WalkTo(workbench.CachedTransform.position);
            UICraftShortcutButton shortcut = null;
            Assert.True(RunUntil(() => (shortcut = HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>().FirstOrDefault(b => b.Visible && b.CurrentRecipe == recipe)) != null));
            int firewood = count(recipe.RequiredIngredientsMap.Keys.Single());
            shortcut.onClick();
            Assert.Equal(firewood - recipe.RequiredIngredientsMap.Values.Single(), count(recipe.RequiredIngredientsMap.Keys.Single()));
            Assert.True(RunUntil(() => count(recipe.ResultingItemID) == 1, 15f));
            Assert.True(Logged("AppsFlyer: event Story item craft = FISHING_ROD"));
            NoExceptionOrRawKey();
        }

        /// <summary>The firewood bundles the level's spawner lays out are picked up.</summary>
        private static void PickUpTheLevelsFirewood()
        {
            PickupObject[] firewood = null;
            Assert.True(RunUntil(() => (firewood = UnityEngine.Object.FindObjectsOfType<PickupObject>().Where(p => p.GetItemData().ID == 1).ToArray()).Length == 2));
            foreach (PickupObject pickup in firewood)
                pickup.TryToPickItem();
        }

        /// <summary>The construction's site is put down before the player, who steps in and brings each ingredient with the
        /// HUD's buttons; the construction is then built over its craft time and the site goes.</summary>
        private static void Build(Item item, RecipeData recipe)
        {
            Assert.True(GameClient.player.BuildConstructionPlaceholder(item, recipe, true));
            Assert.True(RunUntil(() => ConstructionPlaceholderTrigger.AllPlaceholders.Count == 1));
            ConstructionPlaceholderTrigger site = ConstructionPlaceholderTrigger.AllPlaceholders[0];
            StartNetworkMenuTests.WalkTo(site.CachedTransform.position); // within the quest system's trigger too
            QuestTests.DismissInfoBox();
            foreach (KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
                for (int i = 0; i < ingredient.Value; i++)
                {
                    UICustomButton fuel = null;
                    Assert.True(RunUntil(() => (fuel = HUD.Instance.GetComponentsInChildren<UICustomButton>().FirstOrDefault(b => b.Visible && b.UserData is HUD.IngredientData d && d.ItemID == ingredient.Key && b.IsClickable)) != null));
                    fuel.onClick();
                }
            Assert.True(RunUntil(() => site == null && ConstructionPlaceholderTrigger.AllPlaceholders.Count == 0, 20f));
        }

        private static void NoExceptionOrRawKey() =>
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]") || l.Contains("can't be loaded") || l.Contains("UI/"));
    }
}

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
            // The campfire: the construction recipe, from firewood.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.CONSTRUCTION);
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
            site.OnTriggerEnter(FPSPlayer.Instance.Collision);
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
    }
}

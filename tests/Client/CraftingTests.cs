using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class CraftingTests : ClientHost
    {
        [Fact]
        public void PickedUpClothIsCraftedIntoABandageOverTheCraftTimeAndWithoutClothTheCraftIsRefused()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Player player = GameClient.player;
            // The bandage: the recipe crafted at no station, from cloth.
            RecipeData recipe = RecipesManager.S.RecipesMap.Values.Single(r => r.Type == RecipeData.Types.DEFAULT);
            int clothID = recipe.RequiredIngredientsMap.Keys.Single();
            Func<int, int> count = id => player.Inventory.GetItemsByID(id)?.Sum(i => i.Amount) ?? 0;

            // Without cloth the HUD offers no bandage shortcut, and the craft it starts from one is refused: nothing is queued.
            EngineHost.RunFor(1f);
            Assert.DoesNotContain(HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>(), b => b.Visible && b.CurrentRecipe == recipe);
            HUD.Instance.StartItemCrafting(recipe, ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID));
            Assert.False(player.CraftedItemsMap.ContainsKey(recipe.ID));
            Assert.Null(CraftController.Instance);
            Assert.True(Logged("doesn't have enough collectible"));

            // Two pieces of cloth lying in the level are picked up; the HUD offers the bandage's craft shortcut.
            PickupObject pickup = new GameObject("cloth").AddComponent<PickupObject>();
            Item cloth = ShopsManager.S.GetAnyShopItem(clothID).Clone();
            cloth.Amount = recipe.RequiredIngredientsMap[clothID];
            pickup.SetItemData(cloth);
            pickup.TryToPickItem();
            Assert.Equal(2, count(clothID));
            UICraftShortcutButton shortcut = null;
            Assert.True(RunUntil(() => (shortcut = HUD.Instance.GetComponentsInChildren<UICraftShortcutButton>().FirstOrDefault(b => b.Visible && b.CurrentRecipe == recipe)) != null));

            // Pressing it takes the cloth and starts the craft; the player waits under the craft overlay while the craft time passes.
            float started = Time.time;
            shortcut.onClick();
            Assert.True(player.CraftedItemsMap.ContainsKey(recipe.ID));
            Assert.Equal(0, count(clothID));
            Assert.Equal(0, count(recipe.ResultingItemID));
            Assert.NotNull(CraftController.Instance);
            Assert.Equal(1, player.PlayerData.MovementBlocksCount);
            Assert.True(RunUntil(() => count(recipe.ResultingItemID) == 1, 15f));
            Assert.True(Time.time >= started + recipe.GetActualCraftTime(1f));
            Assert.False(player.CraftedItemsMap.ContainsKey(recipe.ID));
            Assert.Equal(1, player.PlayerStatistics.TotalCraftedItems);
            Assert.Equal(0, player.PlayerData.MovementBlocksCount);
            Assert.True(RunUntil(() => CraftController.Instance == null));
            Assert.DoesNotContain(EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level 'story' loaded")), l => l.StartsWith("[Exception]"));
        }
    }
}

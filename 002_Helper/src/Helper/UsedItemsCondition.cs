/*
 * Compares how many items with the selected ID the player has used. With ID -1 it only asks
 * whether any item was used at all.
 */
namespace Helper
{
    public class UsedItemsCondition : ValueComparisonConditionWithID
    {
        private ItemIdentifiers itemIdentifiers;
        private Player player;
        public UsedItemsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override IdentifiersBase GetIdentifiers()
        {
            if (itemIdentifiers == null)
                itemIdentifiers = ItemIdentifiers.S;
            return itemIdentifiers;
        }
        protected override bool Evaluate(bool bDryRun)
        {
            if (player == null)
                player = GameClient.player;
            // The -1 case bypasses the base value comparison entirely.
            if (ID == -1)
                return player.PlayerStatistics.WasAnyItemUsed();
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            // Uses the player reference that Evaluate cached before delegating to the base
            // comparison.
            return player.PlayerStatistics.GetUsedItemsCount(ID);
        }
    }
}

/*
 * Compares how many weapons with the selected ID the player has picked up. With ID -1 it only asks
 * whether any weapon was picked at all.
 */
namespace Helper
{
    public class PickedWeaponsCondition : ValueComparisonConditionWithID
    {
        private ItemIdentifiers itemIdentifiers;
        private Player player;
        public PickedWeaponsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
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
                return player.PlayerStatistics.WasAnyWeaponPicked();
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            // Uses the player reference that Evaluate cached before delegating to the base
            // comparison.
            return player.PlayerStatistics.GetPickedWeaponsCount(ID);
        }
    }
}

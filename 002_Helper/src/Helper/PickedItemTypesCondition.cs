/*
 * Totals the amounts of all inventory items of ItemType and lets the base comparison test that
 * sum. The player is cached on first read. The item type is cloned, and saved as a single byte.
 */
using System.IO;
using System.Collections.Generic;

namespace Helper
{
    public class PickedItemTypesCondition : ValueComparisonCondition
    {
        public Item.Types ItemType = Item.Types.UNKNOWN;
        private Player player;
        public PickedItemTypesCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            PickedItemTypesCondition con = (PickedItemTypesCondition)newCondition;
            con.ItemType = ItemType;
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            // A null list counts as zero; otherwise the amounts are summed, so stacks of 3 and 4
            // give 7.
            List<Item> list = player.Inventory.GetItemsByType(ItemType);
            int value = 0;
            if (list != null)
                for (int i = 0; i < list.Count; i++)
                {
                    Item item = list[i];
                    value += item.Amount;
                }
            return value;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            // The type is written as one byte, so Load reads it back with ReadByte in the same
            // position, after the base data.
            writer.Write((byte)ItemType);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            ItemType = (Item.Types)reader.ReadByte();
        }
    }
}

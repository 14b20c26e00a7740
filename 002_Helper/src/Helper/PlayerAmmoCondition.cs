/*
 * Compares the total ammo the player holds for WeaponType. When WeaponType is EMPTY it instead
 * checks whether the player has any ammo at all. Evaluate caches the player that GetCurrentValue
 * later reads. The weapon type is cloned, and stored as a byte.
 */
using System.IO;
using System.Collections.Generic;

namespace Helper
{
    public class PlayerAmmoCondition : ValueComparisonCondition
    {
        public WeaponItem.Types WeaponType;
        private Player player;
        public PlayerAmmoCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            PlayerAmmoCondition con = (PlayerAmmoCondition)newCondition;
            con.WeaponType = WeaponType;
        }
        protected override bool Evaluate(bool bDryRun)
        {
            if (player == null)
                player = GameClient.player;
            // EMPTY skips the comparison: the first AMMO item with a positive amount makes the
            // condition true, and none makes it false.
            if (WeaponType == WeaponItem.Types.EMPTY) // check if we have any ammo
            {
                List<Item> ammos = player.Inventory.GetItemsByType(Item.Types.AMMO);
                for (int i = 0; i < ammos.Count; i++)
                {
                    Item item = ammos[i];
                    if (item.Amount > 0)
                        return true;
                }
                return false;
            }
            return base.Evaluate(bDryRun);
        }
        protected override float GetCurrentValue()
        {
            // Ammo items are filtered by the weapon type's integer value and their amounts summed.
            // A null list counts as zero.
            List<Item> list = player.Inventory.GetItems(Item.Types.AMMO, (int)WeaponType);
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
            writer.Write((byte)WeaponType);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            // The type is read back as one byte, mirroring Save.
            WeaponType = (WeaponItem.Types)reader.ReadByte();
        }
    }
}

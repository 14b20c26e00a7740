/*
 * Condition that holds when the weapon in the player's selected weapon slot has type WeaponType.
 * Save and Load append the type as a single byte after the base fields, and cloning copies it.
 */
using System.IO;

namespace Helper {
	public class IsWeaponSelectedCondition : Condition {
		public WeaponItem.Types WeaponType = WeaponItem.Types.ASSAULT_RIFLE;
		private Player player;
		public IsWeaponSelectedCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			if (player == null) {
				player = GameClient.player;
			}
			// Uses the slot index that the inventory reports as selected.
			WeaponItem selectedWeaponItem = player.InventorySlots.GetWeapon(player.InventorySlots.GetWeaponIndex());
			// An empty selected slot returns null, so the condition fails.
			return (selectedWeaponItem != null && selectedWeaponItem.WeaponType == WeaponType);
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);
			IsWeaponSelectedCondition castCondition = (IsWeaponSelectedCondition)newCondition;
			castCondition.WeaponType = WeaponType;
		}

		#region Serialization

		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)WeaponType);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			WeaponType = (WeaponItem.Types)reader.ReadByte();
		}
		#endregion
	}
}

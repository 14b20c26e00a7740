/*
 * Compares to Value how many effects of DebuffType the player's debuff controller holds, with
 * IsBuff passed through as the buff or debuff selector. The player is fetched on the first call.
 * Save and Load append the type as a byte, then IsBuff, after the base fields, and cloning copies
 * both.
 */
using System.IO;

namespace Helper {
	public class DebuffsCountCondition : ValueComparisonCondition {
		public bool IsBuff;
		public Debuffs.DebuffType DebuffType = Debuffs.DebuffType.POISON;
		private Player player;
		public DebuffsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override float GetCurrentValue() {
			if (player == null) {
				player = GameClient.player;
			}
			return player.PlayerData.myDebuffsController.GetDebuffsCount(DebuffType, IsBuff);
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);

			DebuffsCountCondition castCondition = (DebuffsCountCondition)newCondition;
			castCondition.DebuffType = DebuffType;
			castCondition.IsBuff = IsBuff;
		}

		#region Serialization

		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)DebuffType);
			writer.Write(IsBuff);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			DebuffType = (Debuffs.DebuffType)reader.ReadByte();
			IsBuff = reader.ReadBoolean();
		}
		#endregion
	}
}

/*
 * Counts the player's debuffs of DebuffType, or buffs when IsBuff is set, and lets the base
 * comparison test the count. For the DAMAGE type the count is narrowed to the damage kind held in
 * Damage.
 */
using System.IO;

namespace Helper
{
    public class PlayerDebuffsCountCondition : ValueComparisonCondition
    {
        public Debuffs.DebuffType DebuffType = Debuffs.DebuffType.ACCURACYDOWN;
        public Debuffs.DamageType Damage = Debuffs.DamageType.BIO;
        public bool IsBuff;
        private Player player;
        public PlayerDebuffsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            if (player == null)
                player = GameClient.player;
            // DAMAGE debuffs are counted per damage kind, so Damage only matters for this type.
            if (DebuffType == Debuffs.DebuffType.DAMAGE)
                return player.PlayerData.myDebuffsController.GetDamageDebuffsCount(Damage, IsBuff);
            return player.PlayerData.myDebuffsController.GetDebuffsCount(DebuffType, IsBuff);
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            PlayerDebuffsCountCondition con = (PlayerDebuffsCountCondition)newCondition;
            con.DebuffType = DebuffType;
            con.Damage = Damage;
            con.IsBuff = IsBuff;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write((int)DebuffType);
            // Damage is written only for DAMAGE, and Load checks the same type before reading it
            // back. Both methods must keep this order, or the stream falls out of step.
            if (DebuffType == Debuffs.DebuffType.DAMAGE)
                writer.Write((int)Damage);
            writer.Write(IsBuff);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            DebuffType = (Debuffs.DebuffType)reader.ReadInt32(); 
            // For other types Damage is not read and keeps whatever value it already had.
            if (DebuffType == Debuffs.DebuffType.DAMAGE)
                Damage = (Debuffs.DamageType)reader.ReadInt32();
            IsBuff = reader.ReadBoolean();
        }
    }
}

/*
 * Reports whether the notice board has no special contracts, and can tell why through Mode: server
 * time never synced, a special contract on cooldown, or the default case of synced time with no
 * cooldown. Evaluate fails unless QuestGiver.NoSpecialNoticeBoardQuests is set. A successful
 * non-dry run clears that flag, so the condition fires once per time the flag is raised. Mode is
 * copied on clone and saved as one byte after the base data.
 */
using System.IO;

namespace Helper
{
    public class NoSpecialNoticeBoardContractsCondition : Condition
    {
        public enum Modes
        {
            DEFAULT,
            NO_TIME_SYNC,
            ON_COOLDOWN
        }

        public Modes Mode;
        private Player player;

        public NoSpecialNoticeBoardContractsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }
        
        protected override void cloneCondition(Condition newCondition) {
            base.cloneCondition(newCondition);
            NoSpecialNoticeBoardContractsCondition newPlayerCondition = (NoSpecialNoticeBoardContractsCondition)newCondition;
            newPlayerCondition.Mode = Mode;
        }

        protected override bool Evaluate(bool bDryRun) {
            // Without the flag, every mode fails, even when the timing state would match.
            if(!QuestGiver.NoSpecialNoticeBoardQuests) return false;
            // The player is cached from GameClient.player on the first evaluation and reused
            // afterwards.
            if(player == null) player = GameClient.player;
            
            bool result = false;
            switch(Mode) {
                case Modes.DEFAULT:
                    result = ServerTime.WasEverSyncked && !player.tasksManager.IsSpecialContractOnCooldown();
                    break;
                case Modes.NO_TIME_SYNC:
                    result = !ServerTime.WasEverSyncked;
                    break;
                case Modes.ON_COOLDOWN:
                    result = ServerTime.WasEverSyncked && player.tasksManager.IsSpecialContractOnCooldown();
                    break;
            }
            // Only a real run consumes the flag; a dry run can test the condition without using it
            // up.
            if(result && !bDryRun) QuestGiver.NoSpecialNoticeBoardQuests = false;
            return result;
        }

        public override void Save(BinaryWriter writer) {
            base.Save(writer);
            writer.Write((byte)Mode);
        }

        public override void Load(BinaryReader reader) {
            base.Load(reader);
            // Must stay the single byte written by Save, read after base.Load, or later fields
            // shift.
            Mode = (Modes)reader.ReadByte();
        }
    }
}

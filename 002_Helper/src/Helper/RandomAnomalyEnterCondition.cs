/*
 * True while at least one random anomaly with RandomAnomalyID counts as entered. The ID is the
 * only data added to cloning and saving. It is written as a 32-bit integer and read back in the
 * same place.
 */
using System.IO;

namespace Helper
{
    public class RandomAnomalyEnterCondition : Condition
    {
        public int RandomAnomalyID;
        public RandomAnomalyEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            // A count of zero fails the condition.
            return (Anomalies.RandomAnomaly.GetEnteredAnomaliesCount(RandomAnomalyID) > 0);
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            RandomAnomalyEnterCondition con = (RandomAnomalyEnterCondition)newCondition;
            con.RandomAnomalyID = RandomAnomalyID;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(RandomAnomalyID);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            RandomAnomalyID = reader.ReadInt32();
        }
    }
}

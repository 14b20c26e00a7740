/*
 * Compares Value squared with the squared distance from the player to the nearest water-free zone
 * of ZoneType. The zone type is cloned, and saved as a byte.
 */
using System.IO;
using UnityEngine;

namespace Helper
{
    public class PuddleVisibilityCondition : ValueComparisonCondition
    {
        public WaterFreeZoneTrigger.ZoneTypes ZoneType;
        private Transform playerTransform;
        public PuddleVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            float value = GetCurrentValue();
            // float.MaxValue from the lookup fails the condition instead of being compared.
            if (value == float.MaxValue)
                return false;
            // Value is squared to match the distance, so Value 4 tests against 16.
            return HelperData.Compare(value, Value * Value, ComparisonType);
        }
        protected override float GetCurrentValue()
        {
            if (playerTransform == null)
                playerTransform = FPSPlayer.Instance.CachedTransform;
            return WaterFreeZoneTrigger.GetNearestPuddleSqrDistance(playerTransform.position, ZoneType);
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            PuddleVisibilityCondition con = (PuddleVisibilityCondition)newCondition;
            con.ZoneType = ZoneType;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write((byte)ZoneType);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            // The zone type is read as a byte in the same place Save wrote it.
            ZoneType = (WaterFreeZoneTrigger.ZoneTypes)reader.ReadByte();
        }
    }
}

/*
 * Compares Value with the distance from the player to the nearest visible trigger that has the
 * configured ID. Evaluate caches the trigger set and the player transform before GetCurrentValue
 * uses them. Only the trigger ID is added to what gets cloned and saved.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Helper
{
    public class ObjectVisibilityTriggerCondition : ValueComparisonCondition
    {
        public int ObjectVisibilityTriggerID = -1;
        private HashSet<ObjectVisibilityTrigger> triggers;
        private Transform playerTransform;
        public ObjectVisibilityTriggerCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override bool Evaluate(bool bDryRun)
        {
            // The set is fetched once and kept. A null result is not stored, so the lookup repeats
            // on later calls until triggers exist.
            if (triggers == null)
                triggers = ObjectVisibilityTrigger.GetTriggersByID(ObjectVisibilityTriggerID);
            if (triggers == null)
                return false;
            if (playerTransform == null)
                playerTransform = FPSPlayer.Instance.CachedTransform;
            float value = GetCurrentValue();
            // float.MaxValue remains when no trigger is visible, and that fails the condition.
            if (value == float.MaxValue)
                return false;
            // Both sides are squared; Value 5 compares the squared distance against 25.
            return HelperData.Compare(value, Value * Value, ComparisonType);
        }
        protected override float GetCurrentValue()
        {
            float result = float.MaxValue;
            // Triggers not visible to the player are skipped, and the smallest squared distance
            // among the rest is kept.
            foreach (ObjectVisibilityTrigger trigger in triggers)
            {
                if (!trigger.IsVisibleByPlayer)
                    continue;
                float value = (playerTransform.position - trigger.CachedTransform.position).sqrMagnitude;
                if (value < result)
                    result = value;
            }
            return result;
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            ObjectVisibilityTriggerCondition con = (ObjectVisibilityTriggerCondition)newCondition;
            con.ObjectVisibilityTriggerID = ObjectVisibilityTriggerID;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(ObjectVisibilityTriggerID);
        }
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            ObjectVisibilityTriggerID = reader.ReadInt32();
        }
    }
}

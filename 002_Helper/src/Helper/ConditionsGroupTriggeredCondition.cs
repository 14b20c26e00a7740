/*
 * Condition that looks at another rule group, found by name, and compares either the seconds since
 * it last triggered (TIME) or how many times it triggered (COUNTER) against Value. The group is
 * looked up through the owner chain on first use and cached. Save and Load append the mode as a
 * byte, then the group name, after the base fields.
 */
using System.IO;

using UnityEngine;

namespace Helper {
	public class ConditionsGroupTriggeredCondition : ValueComparisonCondition {
		public enum ComparisonModes {
			TIME,
			COUNTER,
		}

		public ComparisonModes ComparisonMode;
		public string ConditionGroupName = string.Empty;

		private HelperGroup group;

		public ConditionsGroupTriggeredCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			// The lookup runs again on every evaluation until a group is found; once found, it is
			// kept.
			if (group == null) {
				group = Owner.Owner.Owner.GetConditionsGroup(ConditionGroupName);
			}
			// In TIME mode, a trigger time of 0 is treated as not triggered yet, so the condition
			// fails rather than measuring from zero.
			if (group == null || 
				(ComparisonMode == ComparisonModes.TIME && group.GetTriggerTime() == 0)) {
				return false;
			}
			return base.Evaluate(bDryRun);
		}

		protected override float GetCurrentValue() {
			// TIME example: a group that triggered at 30 s, evaluated at Time.time 45, gives 15.
			// Reached only through Evaluate, which has already set group.
			return (ComparisonMode == ComparisonModes.TIME) ? (Time.time - group.GetTriggerTime()) : group.GetTriggerCounter();
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);

			ConditionsGroupTriggeredCondition castCondition = (ConditionsGroupTriggeredCondition)newCondition;
			castCondition.ComparisonMode = ComparisonMode;
			castCondition.ConditionGroupName = ConditionGroupName;
		}

		#region Serialization
		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)ComparisonMode);
			writer.Write(ConditionGroupName);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			ComparisonMode = (ComparisonModes)reader.ReadByte();
			ConditionGroupName = reader.ReadString();
		}

		#endregion
	}
}

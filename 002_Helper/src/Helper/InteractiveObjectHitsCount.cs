/*
 * Compares to Value how often entities of EntityType were hit, counted either for one WeaponType
 * or summed over all weapons when WeaponType is NONE. Evaluate loads the per-weapon hit table into
 * hitsMap, and GetCurrentValue reads it, so GetCurrentValue depends on Evaluate having run first.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace Helper {
	public class InteractiveObjectHitsCount : ValueComparisonCondition {
		public EntityController.EntityTypes EntityType = EntityController.EntityTypes.BUSH;
		public WeaponItem.Types WeaponType;

		private Dictionary<WeaponItem.Types, int> hitsMap;

		public InteractiveObjectHitsCount(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			// Fails when the entity type has no hit table, or when a specific weapon has no entry;
			// this keeps the indexer below from throwing KeyNotFoundException.
			if (!EntityController.EntityHitsMap.TryGetValue(EntityType, out hitsMap) || 
				(WeaponType != WeaponItem.Types.NONE && !hitsMap.ContainsKey(WeaponType))) {
				return false;
			}
			return base.Evaluate(bDryRun);
		}

		protected override float GetCurrentValue() {
			if (WeaponType == WeaponItem.Types.NONE) {
				int summary = 0;
				// For example, a table holding two weapons with 3 and 2 hits gives 5.
				foreach (KeyValuePair<WeaponItem.Types, int> pair in hitsMap) {
					summary += pair.Value;
				}
				return summary;
			}
			return hitsMap[WeaponType];
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);

			InteractiveObjectHitsCount castCondition = (InteractiveObjectHitsCount)newCondition;
			castCondition.EntityType = EntityType;
			castCondition.WeaponType = WeaponType;
		}

		#region Serialization

		/// <summary>
		/// Both enums are stored as single bytes, so their values must fit in 0..255.
		/// </summary>
		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)EntityType);
			writer.Write((byte)WeaponType);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			EntityType = (EntityController.EntityTypes)reader.ReadByte();
			WeaponType = (WeaponItem.Types)reader.ReadByte();
		}
		#endregion
	}
}

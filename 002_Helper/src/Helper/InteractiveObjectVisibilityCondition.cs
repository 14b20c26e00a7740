/*
 * Condition that compares the squared distance from the player to the nearest visible active
 * entity of EntityType against Value squared. Evaluate picks that type's entity set from
 * EntityController.ActiveEntitiesMap into entitiesSet, which GetCurrentValue then scans, so
 * GetCurrentValue depends on Evaluate having run first. The player transform is fetched once and
 * cached.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Helper {
	public class InteractiveObjectVisibilityCondition : ValueComparisonCondition {
		public EntityController.EntityTypes EntityType = EntityController.EntityTypes.BUSH;
		private Transform playerTransform;

		private HashSet<EntityController> entitiesSet;
		public InteractiveObjectVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		protected override bool Evaluate(bool bDryRun) {
			// Cheap early exit when no entities are active at all.
			if (EntityController.ActiveEntitiesMap.Count == 0) {
				return false;
			}
			// The map may be non-empty but still have no entry for EntityType.
			if (!EntityController.ActiveEntitiesMap.TryGetValue(EntityType, out entitiesSet)) {
				return false;
			}
			if (entitiesSet.Count == 0) {
				return false;
			}
			float distanceToAnomaly = GetCurrentValue();
			// float.MaxValue means none of the entities in the set is visible.
			if (distanceToAnomaly == float.MaxValue) {
				return false;
			}
			// For example, Value 4 gives 16, and a visible entity 3 units away gives 9.
			return HelperData.Compare(distanceToAnomaly, Value * Value, ComparisonType);
		}

		protected override float GetCurrentValue() {
			float minDistanceSqr = float.MaxValue;
			if (playerTransform == null) {
				playerTransform = FPSPlayer.Instance.CachedTransform;
			}
			float distanceSqr = 0f;
			foreach (EntityController entity in entitiesSet) {
				// Null or hidden entities are skipped and never count as nearest.
				if (entity == null || !entity.IsVisibleByPlayer) {
					continue;
				}
				distanceSqr = (playerTransform.position - entity.CachedTransform.position).sqrMagnitude;
				if (distanceSqr < minDistanceSqr) {
					minDistanceSqr = distanceSqr;
				}
			}
			return minDistanceSqr;
		}

		protected override void cloneCondition(Condition newCondition) {
			base.cloneCondition(newCondition);
			InteractiveObjectVisibilityCondition castCondition = (InteractiveObjectVisibilityCondition)newCondition;
			castCondition.EntityType = EntityType;
		}

		#region Serialization

		/// <summary>
		/// Only EntityType is stored after the base fields; the cached transform and set are
		/// rebuilt at run time.
		/// </summary>
		public override void Save(BinaryWriter writer) {
			base.Save(writer);
			writer.Write((byte)EntityType);
		}

		public override void Load(BinaryReader reader) {
			base.Load(reader);
			EntityType = (EntityController.EntityTypes)reader.ReadByte();
		}
		#endregion
	}
}

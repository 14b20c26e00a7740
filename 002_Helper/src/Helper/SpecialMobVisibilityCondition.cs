/*
 * Compares Value squared with the squared distance from the player to the nearest ghost or horror,
 * whichever SpecialMobType selects. The mob type is cloned, and saved as a byte.
 */
using System.IO;
using UnityEngine;

namespace Helper
{
	public class SpecialMobVisibilityCondition : ValueComparisonCondition
	{
		public SpecialMobTypes SpecialMobType;
		private Transform playerTransform;
		public SpecialMobVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
		{
		}
		protected override bool Evaluate(bool bDryRun)
		{
			float value = GetCurrentValue();
			if (value == float.MaxValue)
				return false;
			// Squaring Value matches the squared distances, so Value 3 tests against 9.
			return HelperData.Compare(value, Value * Value, ComparisonType);
		}
		protected override float GetCurrentValue()
		{
			if (playerTransform == null)
				playerTransform = FPSPlayer.Instance.CachedTransform;
			// Any other mob type leaves float.MaxValue, which Evaluate treats as failure.
			float result = float.MaxValue;
			switch (SpecialMobType)
			{
				case SpecialMobTypes.GHOST:
					result = GhostController.GetNearestGhostSqrDistance(playerTransform.position, true);
					break;
				case SpecialMobTypes.HORROR:
					result = UnstoppableHorrorController.GetNearestHorrorSqrDistance(playerTransform.position, true);
					break;
			}
			return result;
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			SpecialMobVisibilityCondition con = (SpecialMobVisibilityCondition)newCondition;
			con.SpecialMobType = SpecialMobType;
		}
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			writer.Write((byte)SpecialMobType);
		}
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			SpecialMobType = (SpecialMobTypes)reader.ReadByte();
		}
	}
}

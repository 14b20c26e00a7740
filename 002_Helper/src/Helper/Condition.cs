/*
 * Base helper condition. GetEvaluationResult runs the virtual Evaluate and flips the result when
 * NOT is set. Clone asks ConditionsFactory for a new instance of the same Type, then
 * cloneCondition copies the fields.
 */
using System.IO;

namespace Helper {
	public class Condition : ISerializable {
		public bool NOT = false;
		public ConditionTypes Type;
		public HelperConditionsGroup Owner;

		protected byte version;
		protected byte curVersion;

		public Condition(HelperConditionsGroup owner, ConditionTypes type) {
			Owner = owner;
			Type = type;
		}

		protected virtual byte Version { get { return version; }}

		protected virtual bool Evaluate(bool bDryRun) {
			return true;
		}

		protected virtual void cloneCondition(Condition newCondition) {
			newCondition.version = version;
			newCondition.NOT = NOT;
		}

		public Condition Clone() {
			Condition newCondition = ConditionsFactory.CreateCondition(Owner, Type);
			cloneCondition(newCondition);
			return newCondition;
		}

		public bool GetEvaluationResult(bool bDryRun) {
			// Evaluate true with NOT false gives true; Evaluate true with NOT true gives true ==
			// false, which is false.
			return (Evaluate(bDryRun) == !NOT);
		}

		#region Serialization

		/// <summary>
		/// Subclasses call this first, then write their own fields, and Load reads back in the same
		/// order.
		/// </summary>
		public virtual void Save(BinaryWriter writer) {
			writer.Write(Version);
			writer.Write(NOT);
		}

		public virtual void Load(BinaryReader reader) {
			// The stored version byte goes into curVersion, not version.
			curVersion = reader.ReadByte();
			NOT = reader.ReadBoolean();
		}
		#endregion
	}
}

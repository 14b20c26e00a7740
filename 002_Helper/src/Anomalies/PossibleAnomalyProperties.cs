using System.Collections.Generic;
using System.IO;

namespace Anomalies
{
	/// <summary>
	/// The property sets anomalies can be generated with, from the "AnomalyProperties" data
	/// table: per property identifier, which parts it sets (AnomalyPropertyType flags) and the
	/// range its value is drawn from.
	/// </summary>
	public class PossibleAnomalyProperties : ISerializable
	{
		public class Property
		{
			public int ID;
			public AnomalyPropertyType Parts;
			public float MinValue;
			public float MaxValue;
		}

		private static PossibleAnomalyProperties instance;

		public Dictionary<int, Property> Properties = new Dictionary<int, Property>();

		public static void Reload()
		{
			if (instance == null)
				instance = new PossibleAnomalyProperties();
			Useful.LoadUpdatableData(StorageNames.AnomalyProperties, "Data", instance, 0d);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)0);
			writer.Write(Properties.Count);
			foreach (Property property in Properties.Values)
			{
				writer.Write(property.ID);
				writer.Write((int)property.Parts);
				writer.Write(property.MinValue);
				writer.Write(property.MaxValue);
			}
		}

		public void Load(BinaryReader reader)
		{
			Properties.Clear();
			reader.ReadByte();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Property property = new Property();
				property.ID = reader.ReadInt32();
				property.Parts = (AnomalyPropertyType)reader.ReadInt32();
				property.MinValue = reader.ReadSingle();
				property.MaxValue = reader.ReadSingle();
				Properties[property.ID] = property;
			}
		}
	}
}

/*
 * Keeps one Description per anomaly identifier in a private table, which Reload refills through
 * Useful.LoadUpdatableData. After a version byte and a record count, each record holds the id, the
 * type as an int, the prefab name and then a counted list of property identifiers.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The anomaly kinds of the "Anomalies" data table: per anomaly identifier its type, prefab and
/// the property sets (see PossibleAnomalyProperties) it may be generated with.
/// </summary>
public static class AnomaliesDescriptions
{
	public class Description
	{
		public int ID;
		public AnomalyTypes Type;
		public string PrefabName = string.Empty;
		public List<int> PropertyIDs = new List<int>();
	}

	private class Table : ISerializable
	{
		/// <summary>
		/// Save writes only the values, so each key is rebuilt on Load from the description's own
		/// ID.
		/// </summary>
		public Dictionary<int, Description> Descriptions = new Dictionary<int, Description>();

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)0);
			writer.Write(Descriptions.Count);
			foreach (Description description in Descriptions.Values)
			{
				writer.Write(description.ID);
				writer.Write((int)description.Type);
				writer.Write(description.PrefabName);
				writer.Write(description.PropertyIDs.Count);
				for (int i = 0; i < description.PropertyIDs.Count; i++)
					writer.Write(description.PropertyIDs[i]);
			}
		}

		public void Load(BinaryReader reader)
		{
			Descriptions.Clear();
			reader.ReadByte();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Description description = new Description();
				description.ID = reader.ReadInt32();
				description.Type = (AnomalyTypes)reader.ReadInt32();
				description.PrefabName = reader.ReadString();
				// PropertyIDs starts empty on each new Description, so the ids read are its whole
				// list.
				int propertiesCount = reader.ReadInt32();
				for (int j = 0; j < propertiesCount; j++)
					description.PropertyIDs.Add(reader.ReadInt32());
				// A repeated ID replaces the earlier description instead of adding a second one.
				Descriptions[description.ID] = description;
			}
		}
	}

	/// <summary>
	/// Created when the class is first used, so Reload always refills this same table and needs no
	/// null check.
	/// </summary>
	private static Table table = new Table();

	public static void Reload()
	{
		Useful.LoadUpdatableData(StorageNames.Anomalies, "Data", table, 0d);
	}
}

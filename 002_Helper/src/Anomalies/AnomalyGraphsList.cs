/*
 * Keeps the anomaly graph names and writes them as a version byte, a count and one length-prefixed
 * string per name. Reload creates the shared instance on first call and refills it through
 * Useful.LoadUpdatableData.
 */
using System.Collections.Generic;
using System.IO;

namespace Anomalies
{
	/// <summary>
	/// The names of the anomaly behaviour graphs (stored under StorageNames.AnomalyGraphsFolder),
	/// from the "AnomalyGraphs" data table.
	/// </summary>
	public class AnomalyGraphsList : ISerializable
	{
		private static AnomalyGraphsList instance;

		public List<string> GraphNames = new List<string>();

		public static void Reload()
		{
			if (instance == null)
				instance = new AnomalyGraphsList();
			Useful.LoadUpdatableData(StorageNames.AnomalyGraphs, "Data", instance, 0d);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)0);
			writer.Write(GraphNames.Count);
			for (int i = 0; i < GraphNames.Count; i++)
				writer.Write(GraphNames[i]);
		}

		public void Load(BinaryReader reader)
		{
			// Clearing first keeps a reload from appending to the old names.
			GraphNames.Clear();
			reader.ReadByte();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				GraphNames.Add(reader.ReadString());
		}
	}
}

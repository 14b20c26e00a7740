/*
 * Maps each anomaly identifier to its list of craft circles and writes that map to binary and
 * reads it back. Reload creates the one shared instance on first call and fills it through
 * Useful.LoadUpdatableData. The layout is a version byte and an anomaly count, then for each
 * anomaly its id, its circle count and each circle's own data, so AnomalyCraftCircle.Save and Load
 * must stay in step.
 */
using System.Collections.Generic;
using System.IO;

namespace Anomalies
{
	/// <summary>
	/// The craft circles of anomalies with a craft system, from the "AnomalyCraftProperties" data
	/// table, per anomaly identifier.
	/// </summary>
	public class AnomalyCraftSystemProperties : ISerializable
	{
		private static AnomalyCraftSystemProperties instance;

		public Dictionary<int, List<AnomalyCraftCircle>> CraftCirclesMap = new Dictionary<int, List<AnomalyCraftCircle>>();

		public static void Reload()
		{
			if (instance == null)
				instance = new AnomalyCraftSystemProperties();
			Useful.LoadUpdatableData(StorageNames.AnomalyCraftProperties, "Data", instance, 0d);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)0);
			writer.Write(CraftCirclesMap.Count);
			foreach (KeyValuePair<int, List<AnomalyCraftCircle>> pair in CraftCirclesMap)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value.Count);
				for (int i = 0; i < pair.Value.Count; i++)
					pair.Value[i].Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			CraftCirclesMap.Clear();
			// The version byte is read to keep the stream aligned; its value is not checked.
			byte version = reader.ReadByte();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int anomalyID = reader.ReadInt32();
				int circlesCount = reader.ReadInt32();
				List<AnomalyCraftCircle> circles = new List<AnomalyCraftCircle>(circlesCount);
				for (int j = 0; j < circlesCount; j++)
				{
					AnomalyCraftCircle circle = new AnomalyCraftCircle();
					circle.Load(reader);
					circles.Add(circle);
				}
				// A repeated anomaly id replaces the earlier list instead of extending it.
				CraftCirclesMap[anomalyID] = circles;
			}
		}
	}
}

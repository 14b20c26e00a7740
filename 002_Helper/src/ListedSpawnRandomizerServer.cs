using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A spawner template that may become one of several spawn zones (PossibleZones). SetUpSpawners
/// turns the templates into real spawners: each picks one of its zones at random, weighted by the
/// map's weights for the described zone types, never using a type more often than its
/// restriction allows (a restriction of zero or less means no limit).
/// </summary>
public class ListedSpawnRandomizerServer : SpawnRandomizerServer
{
	public List<int> PossibleZones = new List<int>();

	public static List<SpawnRandomizerServer> SetUpSpawners(List<ListedSpawnRandomizerServer> listed, List<int> describedTypes,
		List<int> restrictions, List<float> weights)
	{
		List<SpawnRandomizerServer> result = new List<SpawnRandomizerServer>();
		Dictionary<int, int> usedCounts = new Dictionary<int, int>();
		List<int> candidates = new List<int>();
		List<float> candidateWeights = new List<float>();

		for (int i = 0; i < listed.Count; i++)
		{
			ListedSpawnRandomizerServer template = listed[i];
			candidates.Clear();
			candidateWeights.Clear();
			float totalWeight = 0f;
			for (int j = 0; j < template.PossibleZones.Count; j++)
			{
				int zone = template.PossibleZones[j];
				int typeIndex = describedTypes.IndexOf(zone);
				float weight = 1f;
				if (typeIndex >= 0)
				{
					int used;
					usedCounts.TryGetValue(zone, out used);
					if (typeIndex < restrictions.Count && restrictions[typeIndex] > 0 && used >= restrictions[typeIndex])
						continue;
					weight = typeIndex < weights.Count ? weights[typeIndex] : 1f;
				}
				if (weight <= 0f)
					continue;
				candidates.Add(zone);
				candidateWeights.Add(weight);
				totalWeight += weight;
			}
			if (candidates.Count == 0)
				continue;

			float roll = Random.Range(0f, totalWeight);
			int chosen = candidates[candidates.Count - 1];
			for (int j = 0; j < candidates.Count; j++)
			{
				roll -= candidateWeights[j];
				if (roll <= 0f)
				{
					chosen = candidates[j];
					break;
				}
			}
			int count;
			usedCounts.TryGetValue(chosen, out count);
			usedCounts[chosen] = count + 1;

			result.Add(template.createSpawner(chosen));
		}
		return result;
	}

	private SpawnRandomizerServer createSpawner(int zone)
	{
		SpawnRandomizerServer spawner = new SpawnRandomizerServer();
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryWriter writer = new BinaryWriter(stream);
			base.Save(writer);
			writer.Flush();
			stream.Position = 0;
			spawner.Load(new BinaryReader(stream));
		}
		spawner.SelectedZone = zone;
		return spawner;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(PossibleZones.Count);
		for (int i = 0; i < PossibleZones.Count; i++)
			writer.Write(PossibleZones[i]);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		PossibleZones.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			PossibleZones.Add(reader.ReadInt32());
	}
}

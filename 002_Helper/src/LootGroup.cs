using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A loot group: between DropAmountRange[0] and DropAmountRange[1] drops, each one a variant
/// picked by weight.
/// </summary>
public class LootGroup
{
	private byte version = 0;

	public int[] DropAmountRange = new int[] { 1, 1 };
	public List<LootGroupVariant> VariantsList = new List<LootGroupVariant>();

	/// <summary>
	/// A variant picked with probability proportional to its weight; null for an empty group.
	/// </summary>
	public LootGroupVariant GetRandomVariant()
	{
		float totalWeight = 0f;
		for (int i = 0; i < VariantsList.Count; i++)
			totalWeight += Mathf.Max(0f, VariantsList[i].Weight);
		if (totalWeight <= 0f)
			return VariantsList.Count > 0 ? VariantsList[Random.Range(0, VariantsList.Count)] : null;

		float roll = Random.Range(0f, totalWeight);
		for (int i = 0; i < VariantsList.Count; i++)
		{
			roll -= Mathf.Max(0f, VariantsList[i].Weight);
			if (roll <= 0f)
				return VariantsList[i];
		}
		return VariantsList[VariantsList.Count - 1];
	}

	/// <summary>
	/// The variant dropping this entity, or null.
	/// </summary>
	public LootGroupVariant GetSpecificVariant(int entityID)
	{
		for (int i = 0; i < VariantsList.Count; i++)
		{
			if (VariantsList[i].EntityID == entityID)
				return VariantsList[i];
		}
		return null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DropAmountRange[0]);
		writer.Write(DropAmountRange[1]);
		writer.Write(VariantsList.Count);
		for (int i = 0; i < VariantsList.Count; i++)
			VariantsList[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		DropAmountRange = new int[] { reader.ReadInt32(), reader.ReadInt32() };
		VariantsList.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			LootGroupVariant variant = new LootGroupVariant();
			variant.Load(reader);
			VariantsList.Add(variant);
		}
	}
}

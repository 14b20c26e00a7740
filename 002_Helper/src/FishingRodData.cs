/*
 * Holds a fishing rod's catch probabilities and bite delay range and copies them with Clone. It
 * writes them as a versioned record: one version byte, five ints, then the minimum and maximum
 * delays.
 */
using System.IO;
using UnityEngine;

public class FishingRodData : ISerializable
{
	private byte version = 2;

	public int DefaultFishingProbability;
	public int FishBiteProbability;
	public int PoisonousFishProbability;
	public int LargeFishProbability;
	public int WeedProbability;
	public float MinBiteDelay;
	public float MaxBiteDelay;

	public FishingRodData()
	{	
	}

	/// <summary>
	/// Clone copies every public field; the private version keeps its initializer of 2 in the copy.
	/// </summary>
	public FishingRodData Clone()
	{
		return new FishingRodData()
		{
			DefaultFishingProbability = DefaultFishingProbability,
			FishBiteProbability = FishBiteProbability,
			PoisonousFishProbability = PoisonousFishProbability,
			LargeFishProbability = LargeFishProbability,
			WeedProbability = WeedProbability,
			MinBiteDelay = MinBiteDelay,
			MaxBiteDelay = MaxBiteDelay
		};
	}

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DefaultFishingProbability);
		writer.Write(FishBiteProbability);
		writer.Write(PoisonousFishProbability);
		writer.Write(LargeFishProbability);
		writer.Write(WeedProbability);
		writer.Write(MinBiteDelay);
		writer.Write(MaxBiteDelay);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte localVersion = reader.ReadByte();
		// DefaultFishingProbability exists only in records of version 2 or later; older records
		// leave it at its current value, which is zero on a new instance.
		if (localVersion >= 2)
			DefaultFishingProbability = reader.ReadInt32();
		FishBiteProbability = reader.ReadInt32();
		PoisonousFishProbability = reader.ReadInt32();
		LargeFishProbability = reader.ReadInt32();
		if (localVersion >= 0)
			WeedProbability = reader.ReadInt32();
		MinBiteDelay = reader.ReadSingle();
		MaxBiteDelay = reader.ReadSingle();
	}
}

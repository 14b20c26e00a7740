/*
 * Describes one level per LevelData record (required experience, skill points and rewards) and a
 * lazily loaded singleton that holds them all in an array indexed by level. Both types write a
 * version byte and then their fields in a fixed order that Load reads back.
 */
using System.IO;

public class LevelData : ISerializable
{
	private byte version = 0;
	//
	public long NeededExperience = 0;
	public int SkillPoints = 0;				// Number of the skillpoints player receives at this level
	public long ExperienceReward = 0;
	//
	public long SoftCurrencyReward = 0;
	public long HardCurrencyReward = 0;
	public int ItemRewardsDropListID = -1;

	//
	public LevelData()
	{
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(NeededExperience);
		writer.Write(SkillPoints);
		//
		writer.Write(ExperienceReward);
		writer.Write(SoftCurrencyReward);
		writer.Write(HardCurrencyReward);
		writer.Write(ItemRewardsDropListID);
	}
	//
	public void Load(BinaryReader reader)
	{
		// The version byte is read to keep the stream aligned; no field depends on it yet.
		byte instanceVersion = reader.ReadByte();
		//
		NeededExperience = reader.ReadInt64();
		SkillPoints = reader.ReadInt32();
		//
		ExperienceReward = reader.ReadInt64();
		SoftCurrencyReward = reader.ReadInt64();
		HardCurrencyReward = reader.ReadInt64();
		ItemRewardsDropListID = reader.ReadInt32();
	}
}
//
public class LevelupData : ISerializable
{
	private static LevelupData instance = null;
	/// <summary>
	/// The first access creates the instance and loads its data; later accesses reuse it.
	/// </summary>
	public static LevelupData S
	{
		get
		{
			if (instance == null)
				createInstance();
			//
			return instance;
		}
	}
	/// <summary>
	/// Reloads the data into the existing instance so references already held stay valid.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
			instance.LoadData();
		else
			createInstance();
	}
	private static void createInstance()
	{
		instance = new LevelupData();
		instance.LoadData();
	}
	//
	private byte version = 0;
	public LevelData[] LevelsData = new LevelData[0];
	//
	public LevelData this[int i]
	{
		get
		{
			// Out-of-range indexes, negative ones included, return null instead of throwing.
			if(i >= 0 && i < LevelsData.Length)
				return LevelsData[i];
			//
			return null;
		}
	}
	//
	protected bool LoadData()
	{
		// Passes itself as the target, so loading ends in this class's Load.
		return Useful.LoadUpdatableData("Levelup", "Data", this);
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(LevelsData.Length);
		for(int i = 0; i < LevelsData.Length; i++)
		{
			LevelData currentLevelData = LevelsData[i];
			currentLevelData.Save(writer);
		}
	}
	//
	public void Load(BinaryReader reader)
	{
		byte instanceVersion = reader.ReadByte();
		//
		int levelsCount = reader.ReadInt32();
		// A full reload replaces the array, so earlier LevelData objects are no longer referenced
		// here.
		LevelsData = new LevelData[levelsCount];
		for (int i = 0; i < levelsCount; i++)
		{
			LevelData currentLevelData = new LevelData();
			currentLevelData.Load(reader);
			//
			LevelsData[i] = currentLevelData;
		}
	}
}

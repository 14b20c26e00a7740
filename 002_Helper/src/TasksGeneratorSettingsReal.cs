using System.Collections.Generic;
using System.IO;

/// <summary>
/// Settings of the contracts generator, loaded from the "TaskGeneratorSet" data table: the board
/// size, the reward cut after a death, and the contract templates each location may offer.
/// </summary>
public class TasksGeneratorSettingsReal : ISerializable
{
	public class ContractTemplate
	{
		/// <summary>Location offering it; negative means every location.</summary>
		public int LocationID = -1;
		public TaskTypes Type = TaskTypes.KILL_MOB;
		public int TargetID = -1;
		public int MinCount = 1;
		public int MaxCount = 1;
		public int Difficulty = 2;
		public long ExperiencePerObject;
		public long MoneyPerObject;
		public int TimeLimit;

		public void Save(BinaryWriter writer)
		{
			writer.Write(LocationID);
			writer.Write((int)Type);
			writer.Write(TargetID);
			writer.Write(MinCount);
			writer.Write(MaxCount);
			writer.Write(Difficulty);
			writer.Write(ExperiencePerObject);
			writer.Write(MoneyPerObject);
			writer.Write(TimeLimit);
		}

		public void Load(BinaryReader reader)
		{
			LocationID = reader.ReadInt32();
			Type = (TaskTypes)reader.ReadInt32();
			TargetID = reader.ReadInt32();
			MinCount = reader.ReadInt32();
			MaxCount = reader.ReadInt32();
			Difficulty = reader.ReadInt32();
			ExperiencePerObject = reader.ReadInt64();
			MoneyPerObject = reader.ReadInt64();
			TimeLimit = reader.ReadInt32();
		}
	}

	private byte version = 0;
	/// <summary>Percent of a quest's money paid when the player died after completing it.</summary>
	public int DeathPenalty = 50;
	public int ContractsPerBoard = 3;
	public List<ContractTemplate> Templates = new List<ContractTemplate>();

	private static TasksGeneratorSettingsReal instance = null;

	public static TasksGeneratorSettingsReal S
	{
		get
		{
			if (instance == null)
			{
				instance = new TasksGeneratorSettingsReal();
				instance.LoadData();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance == null)
			instance = new TasksGeneratorSettingsReal();
		instance.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.TaskGeneratorSet, "Data", this, 0d);
	}

	public void GetTemplates(int locationID, List<ContractTemplate> result)
	{
		result.Clear();
		for (int i = 0; i < Templates.Count; i++)
		{
			if (Templates[i].LocationID < 0 || Templates[i].LocationID == locationID)
				result.Add(Templates[i]);
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DeathPenalty);
		writer.Write(ContractsPerBoard);
		writer.Write(Templates.Count);
		for (int i = 0; i < Templates.Count; i++)
			Templates[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		version = reader.ReadByte();
		DeathPenalty = reader.ReadInt32();
		ContractsPerBoard = reader.ReadInt32();
		Templates.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ContractTemplate template = new ContractTemplate();
			template.Load(reader);
			Templates.Add(template);
		}
	}
}

using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The notice board of contracts at the current location. Its slots are filled from the
/// generator's templates; a taken contract keeps its slot until it is reported or revoked.
/// </summary>
public class ContractsBoard
{
	private const byte version = 1;

	private Player player;
	private int locationID = -1;
	private int nextServerID = 1;
	private List<TaskData> slots = new List<TaskData>();
	private List<TaskData> takenTasks = new List<TaskData>();
	private List<TasksGeneratorSettingsReal.ContractTemplate> templates = new List<TasksGeneratorSettingsReal.ContractTemplate>();

	public ContractsBoard(Player player)
	{
		this.player = player;
	}

	/// <summary>Number of contracts the board holds now.</summary>
	public int ContractsLimit
	{
		get { return slots.Count; }
	}

	public int TakenTasksCount
	{
		get { return takenTasks.Count; }
	}

	public TaskData this[int index]
	{
		get { return slots[index]; }
	}

	public void SetLocation(int newLocationID)
	{
		if (locationID != newLocationID)
		{
			locationID = newLocationID;
			slots.Clear();
			for (int i = 0; i < takenTasks.Count; i++)
			{
				if (takenTasks[i].LocationID == locationID)
					slots.Add(takenTasks[i]);
			}
		}
	}

	/// <summary>
	/// Replaces every contract not taken with a freshly generated one, up to the board size.
	/// </summary>
	public void RefreshTasks()
	{
		for (int i = slots.Count - 1; i >= 0; i--)
		{
			if (!takenTasks.Contains(slots[i]))
				slots.RemoveAt(i);
		}

		TasksGeneratorSettingsReal settings = TasksGeneratorSettingsReal.S;
		settings.GetTemplates(locationID, templates);
		if (templates.Count == 0)
			return;

		while (slots.Count < settings.ContractsPerBoard)
			slots.Add(generateTask(templates[Random.Range(0, templates.Count)]));
	}

	private TaskData generateTask(TasksGeneratorSettingsReal.ContractTemplate template)
	{
		int count = Random.Range(template.MinCount, Mathf.Max(template.MinCount, template.MaxCount) + 1);
		TaskData task = new TaskData(player, locationID, template.Type, template.TargetID, count);
		task.ServerID = nextServerID++;
		task.IsGenerated = true;
		task.Difficulty = template.Difficulty;
		task.TimeLimit = template.TimeLimit;
		task.RewardsData.Experience = template.ExperiencePerObject * count;
		task.RewardsData.Money = template.MoneyPerObject * count;
		return task;
	}

	public void TakeTask(TaskData task)
	{
		RegisterTakenTask(task);
	}

	public void RegisterTakenTask(TaskData task)
	{
		if (!takenTasks.Contains(task))
			takenTasks.Add(task);
		if (task.ServerID >= nextServerID)
			nextServerID = task.ServerID + 1;
		if (task.LocationID == locationID && !slots.Contains(task))
			slots.Add(task);
	}

	public void RemoveTakenTask(TaskData task)
	{
		takenTasks.Remove(task);
		slots.Remove(task);
	}

	public void ClearTakenTasks()
	{
		for (int i = 0; i < takenTasks.Count; i++)
			slots.Remove(takenTasks[i]);
		takenTasks.Clear();
	}

	public TaskData GetTaskDataByID(int id, int taskLocationID)
	{
		for (int i = 0; i < slots.Count; i++)
			if (slots[i].ServerID == id && slots[i].LocationID == taskLocationID)
				return slots[i];
		for (int i = 0; i < takenTasks.Count; i++)
			if (takenTasks[i].ServerID == id && takenTasks[i].LocationID == taskLocationID)
				return takenTasks[i];
		return null;
	}

	public void Reset()
	{
		slots.Clear();
		takenTasks.Clear();
		locationID = -1;
	}

	/// <summary>
	/// Taken contracts are saved with the tasks list and registered again on load, so only the
	/// board's own counters are written here.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(locationID);
		writer.Write(nextServerID);
	}

	public void Load(BinaryReader reader)
	{
		reader.ReadByte();
		int savedLocationID = reader.ReadInt32();
		nextServerID = reader.ReadInt32();
		slots.Clear();
		locationID = savedLocationID;
	}
}

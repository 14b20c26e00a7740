using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A contract taken from the board (kill or fetch), or the task of recovering the inventory dropped
/// at death. Completion is detected when State is read, as for the other task kinds.
/// </summary>
public class TaskData : BaseTaskData
{
	public class TaskRewards
	{
		public long Experience;
		public long Money;
		public ItemsStorage Chest;
	}

	private const byte innerVersion = 1;

	public Player player;
	public int ServerID = -1;
	public int LocationID = -1;
	/// <summary>1 easy, 2 normal, 3 hard.</summary>
	public int Difficulty = 2;
	public bool IsGenerated;
	public bool IsReported;
	public bool HasPlayerDiedAfterCompletion;
	/// <summary>Index of the dropped inventory a recover task refers to.</summary>
	public int UserIndex = -1;
	public TaskRewards RewardsData = new TaskRewards();
	public List<SubTaskData> SubTasks = new List<SubTaskData>();

	public TaskData(Player player)
	{
		this.player = player;
	}

	public TaskData(Player player, int locationID, TaskTypes type, int targetID, int targetCount)
	{
		this.player = player;
		LocationID = locationID;
		Type = type;
		TargetID = targetID;
		TargetObjectsCount = targetCount;
	}

	/// <summary>
	/// Find-and-give contracts: the items must be brought back to base to be paid.
	/// </summary>
	public bool IsFetchTask
	{
		get { return Type == TaskTypes.FIND_ITEM; }
	}

	public override BaseTaskData.States State
	{
		get
		{
			if (state == States.ACTIVE && TargetObjectsCount > 0 && currentAmount >= TargetObjectsCount)
				setState(States.COMPLETED);
			return state;
		}
		set { setState(value); }
	}

	private void setState(States value)
	{
		if (state == value)
			return;
		state = value;
		if (player == null || player.tasksManager == null)
			return;
		if (state == States.COMPLETED)
			player.tasksManager.OnTaskCompleted(this);
		else if (state == States.FAILED)
			player.tasksManager.OnTaskFailed(this);
	}

	public SubTaskData GetSubTask(SubTaskData.Types type, BaseTaskData.States subTaskState)
	{
		for (int i = 0; i < SubTasks.Count; i++)
		{
			SubTaskData subTask = SubTasks[i];
			if (subTask.Type == type && subTask.State == subTaskState)
				return subTask;
		}
		return null;
	}

	/// <summary>
	/// An active task fails when it runs out of time or one of its conditions (subtasks) failed.
	/// </summary>
	public void Tick()
	{
		if (State != States.ACTIVE)
			return;

		bool bFailed = IsExpired;
		for (int i = 0; !bFailed && i < SubTasks.Count; i++)
			bFailed = SubTasks[i].State == States.FAILED;

		if (bFailed)
		{
			State = States.FAILED;
			if (HUD.Instance != null)
				HUD.Instance.ShowMessage(new HUD.MessageData(this), false);
		}
	}

	public override int GetDifficultyPhase()
	{
		return Difficulty;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ServerID);
		writer.Write(LocationID);
		writer.Write(Difficulty);
		writer.Write(IsGenerated);
		writer.Write(IsReported);
		writer.Write(HasPlayerDiedAfterCompletion);
		writer.Write(UserIndex);
		writer.Write(RewardsData.Experience);
		writer.Write(RewardsData.Money);
		writer.Write(RewardsData.Chest == null ? 0 : RewardsData.Chest.ItemsCount);
		if (RewardsData.Chest != null)
			RewardsData.Chest.Save(writer);
		writer.Write(SubTasks.Count);
		for (int i = 0; i < SubTasks.Count; i++)
			SubTasks[i].Save(writer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		reader.ReadByte();
		ServerID = reader.ReadInt32();
		LocationID = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		IsGenerated = reader.ReadBoolean();
		IsReported = reader.ReadBoolean();
		HasPlayerDiedAfterCompletion = reader.ReadBoolean();
		UserIndex = reader.ReadInt32();
		RewardsData = new TaskRewards();
		RewardsData.Experience = reader.ReadInt64();
		RewardsData.Money = reader.ReadInt64();
		if (reader.ReadInt32() > 0)
		{
			RewardsData.Chest = new ItemsStorage();
			RewardsData.Chest.Load(reader);
		}
		SubTasks.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			SubTaskData subTask = new SubTaskData();
			subTask.Load(reader);
			SubTasks.Add(subTask);
		}
	}
}

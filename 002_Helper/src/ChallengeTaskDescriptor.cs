/*
 * Describes one challenge: its target, when it may be offered and its rewards. AreConditionsMet
 * checks the level range, single-shot completion, day and extra conditions in that order and stops
 * at the first failure. GenerateTask turns the descriptor into an active ChallengeTaskData for the
 * player, with a deadline taken from Duration. Save and Load use one fixed field order, and each
 * condition is preceded by its type byte so Load can build the right class through
 * ActionConditionsFactory before reading its data.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Static description of a challenge: what it asks, when it may be offered and what it pays.
/// </summary>
public class ChallengeTaskDescriptor
{
	public int ID = -1;
	public TaskTypes TaskType = TaskTypes.UNKNOWN;
	public int TargetID = -1;
	public int TargetObjectsCount;
	/// <summary>Seconds the player has to complete it; zero means no limit.</summary>
	public float Duration;
	/// <summary>Seconds between the conditions being met and the challenge being offered.</summary>
	public float ActivationDelay;
	public bool CanBeCompletedPrematurely;
	public bool IsSingleShot = true;
	public int RequiredDay = -1;
	/// <summary>
	/// Minimum and maximum level, both inclusive; a maximum of zero or less turns the level check
	/// off.
	/// </summary>
	public int[] RequiredLevelsRange = new int[2];
	public List<ActionCondition> Conditions = new List<ActionCondition>();
	public List<ChallengeTaskReward> RewardsList = new List<ChallengeTaskReward>();

	public bool AreConditionsMet(Player player)
	{
		// With {5,10}, levels 4 and 11 fail; with {5,0} the check is skipped, lower bound
		// included.
		if (RequiredLevelsRange[1] > 0 &&
			(player.PlayerData.Level < RequiredLevelsRange[0] || player.PlayerData.Level > RequiredLevelsRange[1]))
			return false;

		// A single-shot challenge is refused once the player's data marks it completed.
		if (IsSingleShot && player.PlayerData.IsChallengeTaskCompleted(ID))
			return false;

		// The default of -1 lets any day that is not negative pass.
		if (player.PlayerData.Day < RequiredDay)
			return false;

		// Every condition must hold; an empty list passes.
		for (int i = 0; i < Conditions.Count; i++)
			if (!Conditions[i].IsConditionMet())
				return false;

		return true;
	}

	public ChallengeTaskData GenerateTask(Player player)
	{
		ChallengeTaskData task = new ChallengeTaskData(player);
		task.ID = ID;
		task.Type = TaskType;
		task.TargetID = TargetID;
		task.TargetObjectsCount = TargetObjectsCount;
		task.CanBeCompletedPrematurely = CanBeCompletedPrematurely;
		// CompletionTime is an absolute Time.time value: Duration 30 at time 100 gives 130, and
		// Duration 0 gives 0, meaning no deadline.
		task.CompletionTime = Duration > 0f ? Time.time + Duration : 0f;
		task.State = BaseTaskData.States.ACTIVE;
		return task;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write((int)TaskType);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(Duration);
		writer.Write(ActivationDelay);
		writer.Write(CanBeCompletedPrematurely);
		writer.Write(IsSingleShot);
		writer.Write(RequiredDay);
		writer.Write(RequiredLevelsRange[0]);
		writer.Write(RequiredLevelsRange[1]);
		writer.Write(Conditions.Count);
		for (int i = 0; i < Conditions.Count; i++)
		{
			// The type byte comes before each condition's own data so that Load can pick the
			// class.
			writer.Write((byte)Conditions[i].Type);
			Conditions[i].Save(writer);
		}
		writer.Write(RewardsList.Count);
		for (int i = 0; i < RewardsList.Count; i++)
			RewardsList[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		TaskType = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		Duration = reader.ReadSingle();
		ActivationDelay = reader.ReadSingle();
		CanBeCompletedPrematurely = reader.ReadBoolean();
		IsSingleShot = reader.ReadBoolean();
		RequiredDay = reader.ReadInt32();
		RequiredLevelsRange[0] = reader.ReadInt32();
		RequiredLevelsRange[1] = reader.ReadInt32();
		Conditions.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// The factory builds an empty condition of the type just read, and that condition then
			// reads its own fields.
			ActionCondition condition = ActionConditionsFactory.CreateCondition((ActionCondition.Types)reader.ReadByte());
			condition.Load(reader);
			Conditions.Add(condition);
		}
		RewardsList.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ChallengeTaskReward reward = new ChallengeTaskReward();
			reward.Load(reader);
			RewardsList.Add(reward);
		}
	}
}

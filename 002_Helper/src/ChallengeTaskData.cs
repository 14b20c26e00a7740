using System.IO;
using UnityEngine;

/// <summary>
/// Live state of one challenge, built from a ChallengeTaskDescriptor. CompletionTime is an absolute
/// Time.time value (zero: no time limit); it is saved as the time remaining.
/// </summary>
public class ChallengeTaskData : BaseTaskData
{
	private const byte innerVersion = 1;

	public Player player;
	public int ID = -1;
	public bool CanBeCompletedPrematurely;
	public float CompletionTime;

	public ChallengeTaskData(Player player)
	{
		this.player = player;
	}

	public override BaseTaskData.States State
	{
		get
		{
			// Challenges that may finish early complete as soon as the target is reached; the rest
			// are completed by the tasks manager's refresh.
			if (state == States.ACTIVE && CanBeCompletedPrematurely &&
				TargetObjectsCount > 0 && currentAmount >= TargetObjectsCount)
			{
				setState(States.COMPLETED);
			}
			return state;
		}
		set { setState(value); }
	}

	private void setState(States value)
	{
		if (state == value)
			return;
		state = value;
		if (HUD.Instance != null && (state == States.COMPLETED || state == States.FAILED))
			HUD.Instance.ShowMessage(new HUD.MessageData(this), false);
		if (state == States.COMPLETED && player != null && player.tasksManager != null)
			player.tasksManager.OnChallengeTaskCompleted(this);
	}

	public override bool IsExpired
	{
		get { return CompletionTime > 0f && Time.time >= CompletionTime; }
	}

	public override string Description
	{
		get
		{
			return Locale.Instance.Get("ChallengeTasks/" + ChallengeTaskIdentifiers.S.GetValue(ID)).
				Replace("{TargetCount}", TargetObjectsCount.ToString()).
				Replace("\\n", "\n");
		}
	}

	public override int GetDifficultyPhase()
	{
		return 2;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ID);
		writer.Write(CanBeCompletedPrematurely);
		writer.Write(CompletionTime > 0f ? CompletionTime - Time.time : 0f);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		reader.ReadByte();
		ID = reader.ReadInt32();
		CanBeCompletedPrematurely = reader.ReadBoolean();
		float remaining = reader.ReadSingle();
		CompletionTime = remaining > 0f ? Time.time + remaining : 0f;
	}
}

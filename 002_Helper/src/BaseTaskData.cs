using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// State shared by every kind of task (contracts, challenges, global tasks and quests): target,
/// progress, time limit and the serialized header each subclass writes before its own fields.
/// </summary>
public class BaseTaskData
{
	public enum States
	{
		PENDING = 0,
		ACTIVE = 1,
		COMPLETED = 2,
		NOTCOMPLETED = 3,
		FAILED = 4
	}

	/// <summary>
	/// Where a mob keyword sits inside a task description label, so the UI can lay a collider over
	/// it. Centers are in label space, Size is the collider size.
	/// </summary>
	public class OffsetData
	{
		public int MobID;
		public Vector3 Size;
		public float XCenter;
		public float YCenter;
	}

	private const byte baseVersion = 1;

	protected States state = States.ACTIVE;
	protected int currentAmount;

	public TaskTypes Type = TaskTypes.UNKNOWN;
	public int TargetID = -1;
	public int TargetObjectsCount;
	/// <summary>In minutes; zero or less means no limit.</summary>
	public int TimeLimit;
	/// <summary>Server time at which the task expires; MinValue while not set.</summary>
	public DateTime ExpirationTime = DateTime.MinValue;

	public bool ShowUnlockedRecipes;
	public bool IsDescriptionShown;
	public float ActivationTime;
	public float DeactivationTime;

	public Action onProgressChanged;

	public virtual States State
	{
		get { return state; }
		set { state = value; }
	}

	public int CurrentAmount
	{
		get { return currentAmount; }
		set
		{
			if (currentAmount != value)
			{
				currentAmount = value;
				onCurrentAmountChanged();
				if (onProgressChanged != null)
					onProgressChanged();
			}
		}
	}

	/// <summary>
	/// Expires only with a positive limit, a set expiration time and a synced server clock.
	/// </summary>
	public virtual bool IsExpired
	{
		get
		{
			if (TimeLimit <= 0 || ExpirationTime == DateTime.MinValue)
				return false;
			DateTime now = ServerTime.Now;
			return now != DateTime.MinValue && now >= ExpirationTime;
		}
	}

	public virtual string Title { get { return string.Empty; } }

	public virtual string HilightedTitle { get { return Title; } }

	public virtual string Description { get { return string.Empty; } }

	public virtual int GetDifficultyPhase()
	{
		return 0;
	}

	public virtual bool IsProgressBlocked()
	{
		return false;
	}

	/// <summary>
	/// A counter is shown when more than one object is needed, or for fetch tasks whose kind
	/// reports each delivered item.
	/// </summary>
	public bool IsProgressRequired()
	{
		switch (Type)
		{
			case TaskTypes.REACH_ZONE:
			case TaskTypes.CHOICE:
			case TaskTypes.RECOVER_INVENTORY:
				return false;
			case TaskTypes.FIND_ITEM:
				return TargetObjectsCount > 1 || IsSpecialFetchTaskMessageSupported();
		}
		return TargetObjectsCount > 1;
	}

	protected virtual bool IsSpecialFetchTaskMessageSupported()
	{
		return true;
	}

	protected virtual void onCurrentAmountChanged()
	{
	}

	/// <summary>
	/// Returns the description with the target mob's name marked as a keyword, and fills
	/// offsetsList with one entry per marked keyword, placed by its line and column in the label.
	/// </summary>
	public string GetEnhancedDescription(UILabel label, int locationID, ref BetterList<OffsetData> offsetsList)
	{
		if (offsetsList == null)
			offsetsList = new BetterList<OffsetData>();
		offsetsList.Clear();

		string text = Description;
		if (Type != TaskTypes.KILL_MOB || TargetID < 0 || label == null)
			return text;

		string mobName = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(TargetID));
		if (string.IsNullOrEmpty(mobName))
			return text;

		float lineHeight = Mathf.Max(1, label.fontSize);
		float charWidth = lineHeight * 0.5f;
		string[] lines = StripColorCodes(text).Split('\n');
		for (int line = 0; line < lines.Length; line++)
		{
			int column = lines[line].IndexOf(mobName, StringComparison.Ordinal);
			while (column >= 0)
			{
				OffsetData offset = new OffsetData();
				offset.MobID = TargetID;
				offset.Size = new Vector3(mobName.Length * charWidth, lineHeight, 1f);
				offset.XCenter = (column + mobName.Length * 0.5f) * charWidth;
				offset.YCenter = -(line + 0.5f) * lineHeight;
				offsetsList.Add(offset);
				column = lines[line].IndexOf(mobName, column + mobName.Length, StringComparison.Ordinal);
			}
		}
		return text;
	}

	// NGUI colour codes ([rrggbb] and [-]) take no room on screen.
	private static string StripColorCodes(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && (end - i == 2 || end - i == 7))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(baseVersion);
		writer.Write((int)state);
		writer.Write((int)Type);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(currentAmount);
		writer.Write(TimeLimit);
		writer.Write(ExpirationTime.Ticks);
	}

	public virtual void Load(BinaryReader reader)
	{
		reader.ReadByte();
		state = (States)reader.ReadInt32();
		Type = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		currentAmount = reader.ReadInt32();
		TimeLimit = reader.ReadInt32();
		ExpirationTime = new DateTime(reader.ReadInt64());
	}
}

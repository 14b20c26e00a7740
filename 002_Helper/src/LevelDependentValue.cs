using System.Collections.Generic;
using System.IO;

/// <summary>
/// A monster value that changes with the player's level and the time of day: each step applies from
/// its minimum level on, at one hour or at any hour (AnyTime); below every step the default holds.
/// The kinds differ only in how one value is written and read.
/// </summary>
public abstract class LevelDependentValue<T>
{
	public const byte AnyTime = 255;

	private struct Step
	{
		public int MinLevel;
		public byte Time;
		public T Value;
	}

	private byte version = 0;
	private T defaultValue;
	private List<Step> steps = new List<Step>();

	protected LevelDependentValue(T defaultValue)
	{
		this.defaultValue = defaultValue;
	}

	protected abstract void WriteValue(BinaryWriter writer, T value);

	protected abstract T ReadValue(BinaryReader reader);

	/// <summary>
	/// The value of the highest step reached at this level that fits the time; a step for this very
	/// time wins over an any-time step of the same level.
	/// </summary>
	public T GetValue(int level, byte time)
	{
		T result = defaultValue;
		int bestLevel = int.MinValue;
		bool bBestIsTimed = false;
		for (int i = 0; i < steps.Count; i++)
		{
			Step step = steps[i];
			if (step.MinLevel > level || (step.Time != AnyTime && step.Time != time))
				continue;
			bool bTimed = step.Time != AnyTime;
			if (step.MinLevel > bestLevel || (step.MinLevel == bestLevel && bTimed && !bBestIsTimed))
			{
				result = step.Value;
				bestLevel = step.MinLevel;
				bBestIsTimed = bTimed;
			}
		}
		return result;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		WriteValue(writer, defaultValue);
		writer.Write(steps.Count);
		for (int i = 0; i < steps.Count; i++)
		{
			writer.Write(steps[i].MinLevel);
			writer.Write(steps[i].Time);
			WriteValue(writer, steps[i].Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		defaultValue = ReadValue(reader);
		steps.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Step step = new Step();
			step.MinLevel = reader.ReadInt32();
			step.Time = reader.ReadByte();
			step.Value = ReadValue(reader);
			steps.Add(step);
		}
	}
}

using System.IO;

/// <summary>
/// A monster int that changes with the player's level and the time of day (see LevelDependentValue).
/// </summary>
public class LevelDependentInt : LevelDependentValue<int>
{
	public LevelDependentInt(int defaultValue) : base(defaultValue)
	{
	}

	protected override void WriteValue(BinaryWriter writer, int value)
	{
		writer.Write(value);
	}

	protected override int ReadValue(BinaryReader reader)
	{
		return reader.ReadInt32();
	}
}

using System.IO;

/// <summary>
/// A monster string that changes with the player's level and the time of day (see LevelDependentValue).
/// </summary>
public class LevelDependentString : LevelDependentValue<string>
{
	public LevelDependentString(string defaultValue) : base(defaultValue)
	{
	}

	protected override void WriteValue(BinaryWriter writer, string value)
	{
		writer.Write(value ?? string.Empty);
	}

	protected override string ReadValue(BinaryReader reader)
	{
		return reader.ReadString();
	}
}

using System.IO;

/// <summary>
/// A monster float that changes with the player's level and the time of day (see LevelDependentValue).
/// </summary>
public class LevelDependentFloat : LevelDependentValue<float>
{
	public LevelDependentFloat(float defaultValue) : base(defaultValue)
	{
	}

	protected override void WriteValue(BinaryWriter writer, float value)
	{
		writer.Write(value);
	}

	protected override float ReadValue(BinaryReader reader)
	{
		return reader.ReadSingle();
	}
}

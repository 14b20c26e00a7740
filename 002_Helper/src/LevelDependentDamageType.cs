using System.IO;

/// <summary>
/// A monster damage type that changes with the player's level and the time of day (see LevelDependentValue).
/// </summary>
public class LevelDependentDamageType : LevelDependentValue<Debuffs.DamageType>
{
	public LevelDependentDamageType(Debuffs.DamageType defaultValue) : base(defaultValue)
	{
	}

	protected override void WriteValue(BinaryWriter writer, Debuffs.DamageType value)
	{
		writer.Write((int)value);
	}

	protected override Debuffs.DamageType ReadValue(BinaryReader reader)
	{
		return (Debuffs.DamageType)reader.ReadInt32();
	}
}

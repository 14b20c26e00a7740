/*
 * Holds one weapon attachment's kind and stat factors, and carries them through cloning and binary
 * saves. Save writes the base item's data first and then this class's fields in a fixed order, and
 * Load reads them back in that same order, so the two methods must change together.
 */
using System;
using System.IO;

/// <summary>
/// An attachment installed on a weapon (silencer, scope); its factors change the weapon's actual
/// stats.
/// </summary>
[Serializable]
public class WeaponModifierItem : Item
{
	public enum Types
	{
		SILENCER,
		SCOPE,
	}

	public enum ScopeTypes
	{
		NONE,
		COLLIMNATING_SCOPE,
		LASER_SCOPE,
	}

	private byte innerVersion = 0;

	public Types ModifierType = Types.SILENCER;
	public ScopeTypes ScopeType = ScopeTypes.NONE;
	public float RangeFactor = 1f;
	public float AccuracyBonus = 0f;
	public float RecoilFactor = 1f;
	/// <summary>
	/// Multiplies how far and how long a shot is heard; a silencer has less than 1.
	/// </summary>
	public float ShotSoundFactor = 1f;
	public int MagazineBonus = 0;

	public WeaponModifierItem() { }
	public WeaponModifierItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	/// <summary>
	/// Copies only this class's modifier fields onto a new instance made with the parameterless
	/// constructor.
	/// </summary>
	protected override Item cloneItem()
	{
		return new WeaponModifierItem()
		{
			ModifierType = ModifierType,
			ScopeType = ScopeType,
			RangeFactor = RangeFactor,
			AccuracyBonus = AccuracyBonus,
			RecoilFactor = RecoilFactor,
			ShotSoundFactor = ShotSoundFactor,
			MagazineBonus = MagazineBonus,
		};
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		// Each enum is stored as a single byte, so every value must stay within 0 to 255.
		writer.Write((byte)ModifierType);
		writer.Write((byte)ScopeType);
		writer.Write(RangeFactor);
		writer.Write(AccuracyBonus);
		writer.Write(RecoilFactor);
		writer.Write(ShotSoundFactor);
		writer.Write(MagazineBonus);
	}

	/// <summary>
	/// After the base data this reads 23 bytes: the version byte, two enum bytes, four floats and
	/// an int32.
	/// </summary>
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		ModifierType = (Types)reader.ReadByte();
		ScopeType = (ScopeTypes)reader.ReadByte();
		RangeFactor = reader.ReadSingle();
		AccuracyBonus = reader.ReadSingle();
		RecoilFactor = reader.ReadSingle();
		ShotSoundFactor = reader.ReadSingle();
		MagazineBonus = reader.ReadInt32();
	}
}

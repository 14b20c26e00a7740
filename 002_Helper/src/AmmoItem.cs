using System;
using System.IO;

/// <summary>
/// Ammunition; the type index is the weapon type it fits. Its damage range replaces the weapon's
/// when set, and a bow shows AmmoPrefab on its string.
/// </summary>
[Serializable]
public class AmmoItem : Item
{
	private byte innerVersion = 0;

	public float MinDamage = 0f;
	public float MaxDamage = 0f;
	public string AmmoPrefab = string.Empty;

	public AmmoItem() { }
	public AmmoItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		return new AmmoItem()
		{
			MinDamage = MinDamage,
			MaxDamage = MaxDamage,
			AmmoPrefab = AmmoPrefab,
		};
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(MinDamage);
		writer.Write(MaxDamage);
		writer.Write(AmmoPrefab ?? string.Empty);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		MinDamage = reader.ReadSingle();
		MaxDamage = reader.ReadSingle();
		AmmoPrefab = reader.ReadString();
	}
}

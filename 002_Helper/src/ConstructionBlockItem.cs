using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A building piece (foundation, beam, wall, roof, fence) that snaps to the pieces already built.
/// </summary>
[Serializable]
public class ConstructionBlockItem : Item
{
	public enum ConstructionTypes
	{
		NONE,
		FOUNDATION,
		BEAM,
		WALL,
		ROOF,
		FENCE,
	}

	private byte innerVersion = 0;

	public ConstructionTypes ConstructionType = ConstructionTypes.NONE;
	/// <summary>
	/// Recipe that upgrades the built piece; -1 when it cannot be upgraded.
	/// </summary>
	public int UpgradeRecipeID = -1;

	public ConstructionBlockItem() { }
	public ConstructionBlockItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		return new ConstructionBlockItem()
		{
			ConstructionType = ConstructionType,
			UpgradeRecipeID = UpgradeRecipeID,
		};
	}

	public override bool Construct(GameObject construction)
	{
		ConstructionBlock block = construction.GetComponent<ConstructionBlock>();
		if (block == null)
			return false;
		block.Initialize(this);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)ConstructionType);
		writer.Write(UpgradeRecipeID);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		ConstructionType = (ConstructionTypes)reader.ReadByte();
		UpgradeRecipeID = reader.ReadInt32();
	}
}

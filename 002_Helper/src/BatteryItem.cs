using System;
using System.IO;

/// <summary>
/// A battery for rechargeable weapons: BatteryAmount percent of durability. A rechargeable battery
/// is kept after use and needs activation (recharging) before it works again.
/// </summary>
[Serializable]
public class BatteryItem : Item
{
	private byte innerVersion = 0;

	public float BatteryAmount = 100f;
	public bool IsRechargeable = false;

	public BatteryItem() { }
	public BatteryItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		return new BatteryItem()
		{
			BatteryAmount = BatteryAmount,
			IsRechargeable = IsRechargeable,
		};
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(BatteryAmount);
		writer.Write(IsRechargeable);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		BatteryAmount = reader.ReadSingle();
		IsRechargeable = reader.ReadBoolean();
	}
}

/*
 * Fuel item whose ThermalPower, measured in game hours, is added to the player's current camp when
 * used. RealThermalPower scales that value by the camp's Efficiency, and Use converts it to real
 * seconds for Feed. Both look up the camp through the player data each time they run.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FirewoodItem : Item
{
	byte innerVersion = 0;
	/// <summary>
	/// At the -1 default, or any value up to zero, GetCharacteristics adds no thermal power row.
	/// </summary>
	public float ThermalPower = -1f;

	public FirewoodItem() { }

	public FirewoodItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	/// <summary>
	/// With no current camp, the raw value is returned. For example, a ThermalPower of 2 at a camp
	/// with Efficiency 0.5 gives 1.
	/// </summary>
	public float RealThermalPower
	{
		get
		{
			ICampfireConstruction campfireConstruction = GameClient.player.PlayerData.GetCurrentCamp();
			if (campfireConstruction == null)
				return ThermalPower;

			return ThermalPower * campfireConstruction.Efficiency;
		}
	}

	protected override Item cloneItem()
	{
		return new FirewoodItem()
		{
			ThermalPower = ThermalPower
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		if (ThermalPower > 0f)
		{
			ItemCharacteristic thermalPower;
			thermalPower = new ItemCharacteristic();
			thermalPower.Title = Locale.Instance.Get("UI/Characteristics/ThermalPower");
			thermalPower.Value = DayController.GHoursToString(ThermalPower);
			thermalPower.OldValue = string.Empty;
			characteristicsList.Add(thermalPower);
		}

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Use(System.Action<bool> callback)
	{
		// Using firewood requires a current camp; without one the callback gets false and nothing
		// is fed.
		ICampfireConstruction campfireConstruction = GameClient.player.PlayerData.GetCurrentCamp();
        if (campfireConstruction == null)
		{
			if (callback != null)
				callback(false);
			return;
		}

		campfireConstruction.Feed(DayController.GHoursToRSeconds(ThermalPower));
		if (callback != null)
			callback(true);
    }

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ThermalPower);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		ThermalPower = reader.ReadSingle();
	}
}

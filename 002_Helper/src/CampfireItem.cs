/*
 * Holds the tuning values of a placeable fire item. It shows them as localized UI characteristics
 * next to another item's values, and hands itself to whichever Campfire, Fireplace or Stove
 * component the built object carries. Save and Load must stay in step: base record first, then the
 * version byte, then the six floats in one fixed order.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class CampfireItem : Item
{
	public float MaxLifetime = 120f;
	public float LifeLoss = 1f;
	public float LifeRegenMod = 0.5f;
	public float HPPerSecond = 0.5f;
	public float MoralePerSecond = 2f;
	public float RainMultiplier = 3f;

	/// <summary>
	/// Version 1 adds RainMultiplier to the saved record, and Load reads that float only when the
	/// stored byte is at least 1.
	/// </summary>
	byte innerVersion = 1;

	public CampfireItem() { }

	public CampfireItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new CampfireItem()
		{
			MaxLifetime = MaxLifetime,
			LifeLoss = LifeLoss,
			LifeRegenMod = LifeRegenMod,
			HPPerSecond = HPPerSecond,
			MoralePerSecond = MoralePerSecond,
			RainMultiplier = RainMultiplier
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		// A non-null anotherItem must be a CampfireItem or the cast throws. When comparing, each
		// Value shows the other item's number and each OldValue shows this item's. With no other
		// item, Value comes from this item and OldValue stays empty.
		CampfireItem anotherCampfireItem = (anotherItem == null) ? this : ((CampfireItem)anotherItem);

		ItemCharacteristic characteristic;

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime");
		characteristic.Value = DayController.GHoursToString(anotherCampfireItem.MaxLifetime);
		if (anotherItem != null)
			characteristic.OldValue = DayController.GHoursToString(MaxLifetime);
		else
			characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Efficiency");
		// LifeRegenMod is shown as a whole percentage, so 0.5 becomes "50"; HPPerSecond and
		// MoralePerSecond keep two decimals, so 0.5 becomes "0.50".
		characteristic.Value = (anotherCampfireItem.LifeRegenMod * 100f).ToString("0");
		if (anotherItem != null)
			characteristic.OldValue = (LifeRegenMod * 100f).ToString("0");
		else
			characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Healing");
		characteristic.Value = anotherCampfireItem.HPPerSecond.ToString("0.00");
		if (anotherItem != null)
			characteristic.OldValue = HPPerSecond.ToString("0.00");
		else
			characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		// The morale row appears on every primary map, and on other maps only when the story
		// setting does not hide morale.
		if ((Useful.GetCurrentMapType() == MapTypes.PRIMARY) || !GameSettings.S.STORY2IsMoraleHidden)
		{
			characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Morale");
			characteristic.Value = anotherCampfireItem.MoralePerSecond.ToString("0.00");
			if (anotherItem != null)
				characteristic.OldValue = MoralePerSecond.ToString("0.00");
			else
				characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Checks Campfire, then Fireplace, then Stove on the built object. It clears the first one
	/// found to a ManualConstructionItemID of -1, initializes it with this item and returns true.
	/// If the object has none of the three, it returns false.
	/// </summary>
	public override bool Construct(GameObject construction)
	{
		Campfire campfire = construction.GetComponent<Campfire>();
		if (campfire != null)
		{
			campfire.ManualConstructionItemID = -1;
			campfire.Initialize(this);
			return true;
		}

		Fireplace fireplace = construction.GetComponent<Fireplace>();
		if (fireplace != null)
		{
			fireplace.ManualConstructionItemID = -1;
			fireplace.Initialize(this);
			return true;
		}

		Stove stove = construction.GetComponent<Stove>();
		if (stove != null)
		{
			stove.ManualConstructionItemID = -1;
			stove.Initialize(this);
			return true;
		}

		return false;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(MaxLifetime);
		writer.Write(LifeLoss);
		writer.Write(LifeRegenMod);
		writer.Write(HPPerSecond);
		writer.Write(MoralePerSecond);
		writer.Write(RainMultiplier);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		MaxLifetime = reader.ReadSingle();
		LifeLoss = reader.ReadSingle();
		LifeRegenMod = reader.ReadSingle();
		HPPerSecond = reader.ReadSingle();
		MoralePerSecond = reader.ReadSingle();
		// Records saved at version 0 end after MoralePerSecond, so RainMultiplier keeps its
		// current value, which is 3 on a newly constructed item.
		if (localVersion >= 1)
			RainMultiplier = reader.ReadSingle();
	}
}

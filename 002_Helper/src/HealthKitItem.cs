/*
 * Healing item: HealAmount is shown as a healing row and compared with another kit when one is
 * given. Use applies it to the player, and it is saved after the base record and a version byte.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class HealthKitItem : Item
{
	public float HealAmount;
	byte innerVersion = 0;

	public HealthKitItem() { }

	public HealthKitItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new HealthKitItem()
		{
			HealAmount = HealAmount
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		// A non-null anotherItem must be a HealthKitItem or the cast throws. When comparing, Value
		// shows the other kit's amount and OldValue shows this kit's, both rounded to whole
		// numbers.
		HealthKitItem anotherHealthKitItem = (anotherItem != null) ? (HealthKitItem)anotherItem : null;

		ItemCharacteristic characteristic;

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Healing");
		if (anotherHealthKitItem != null)
		{
			characteristic.Value = anotherHealthKitItem.HealAmount.ToString("0");
			characteristic.OldValue = HealAmount.ToString("0");
		}
		else
		{
			characteristic.Value = HealAmount.ToString("0");
			characteristic.OldValue = string.Empty;
		}
		characteristicsList.Add(characteristic);

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Use(System.Action<bool> callback)
	{
		if (FPSPlayer.Instance == null)
		{
			if (callback != null)
				callback(false);
			return;
		}

		// Healing happens only when at least one hit point is missing. With MaxHealth 100 and
		// hitPoints 99.5 the gap is 0.5, so HealPlayer is not called and the callback gets false.
		float hitPointsDifference = GameClient.player.PlayerData.MaxHealth - FPSPlayer.Instance.hitPoints;
		if (hitPointsDifference >= 1f)
		{
			FPSPlayer.Instance.HealPlayer(HealAmount);

			if (callback != null)
				callback(true);
		}
		else
		{
			if (callback != null)
				callback(false);
		}
	}
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(HealAmount);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		HealAmount = reader.ReadSingle();
	}
}

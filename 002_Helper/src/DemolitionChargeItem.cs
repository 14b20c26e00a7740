/*
 * Holds the timing, blast and noise settings for a placed demolition charge and passes itself to
 * the DemolitionCharge component when built. It saves those seven floats after the base record and
 * a version byte, in a fixed order that Load repeats.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class DemolitionChargeItem : Item
{
	public float ActivationDelay = 5f;
	public float DetonationDelay = 2f;
	public float ExplosionRadius = 10f;
	public float ExplosionDamage = 500f;
	public float ExplosionSoundRange;
	public float ExplosionSoundAgressionPoints;
	public float ExplosionSoundMemoryTime;

	byte innerVersion = 0;

	public DemolitionChargeItem() { }

	public DemolitionChargeItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new DemolitionChargeItem()
		{
			ActivationDelay = ActivationDelay,
			DetonationDelay = DetonationDelay,
			ExplosionRadius = ExplosionRadius,
			ExplosionDamage = ExplosionDamage,
			ExplosionSoundRange = ExplosionSoundRange,
			ExplosionSoundAgressionPoints = ExplosionSoundAgressionPoints,
			ExplosionSoundMemoryTime = ExplosionSoundMemoryTime
		};
	}

	/// <summary>
	/// Only expiry and description rows are listed, so none of the blast settings appear in the UI.
	/// </summary>
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Expects the built object to carry a DemolitionCharge component. It gives that component this
	/// item through Init and then reports success.
	/// </summary>
	public override bool Construct(GameObject construction)
	{
		DemolitionCharge charge = construction.GetComponent<DemolitionCharge>();
		charge.Init(this);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ActivationDelay);
		writer.Write(DetonationDelay);
		writer.Write(ExplosionRadius);
		writer.Write(ExplosionDamage);
		writer.Write(ExplosionSoundRange);
		writer.Write(ExplosionSoundAgressionPoints);
		writer.Write(ExplosionSoundMemoryTime);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		// No field depends on the version byte, so every stored record must hold all seven floats
		// in exactly this order.
		byte localVersion = reader.ReadByte();
		ActivationDelay = reader.ReadSingle();
		DetonationDelay = reader.ReadSingle();
		ExplosionRadius = reader.ReadSingle();
		ExplosionDamage = reader.ReadSingle();
		ExplosionSoundRange = reader.ReadSingle();
		ExplosionSoundAgressionPoints = reader.ReadSingle();
		ExplosionSoundMemoryTime = reader.ReadSingle();
	}
}

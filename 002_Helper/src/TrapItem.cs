/*
 * Item subtype for traps that carries drop-list, probability, delay, lifetime and HP-decay
 * settings. When built, it passes itself to the TrapTrigger component on the constructed object.
 * Save and Load handle these fields after the base data and a version byte, in one fixed order.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class TrapItem : Item
{
	public int ItemsLimit = 1;
	public int DropListID = -1;
	public int SeconAreaDropListID = -1;
	public int DropProbability = 0;
	public float DropDelay = 0f;
	public float TrappedItemTTL = 0f;
	public float HP;
	public float HPReductionAmount;
	public float HPReductionPeriod;
	/// <summary>
	/// Defaults to 1, while HP and the other reduction fields start at zero.
	/// </summary>
	public float HPReductionMultiplicatorWhenFull = 1f;
	byte innerVersion = 0;

	public TrapItem() {}
	public TrapItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) {}

	protected override Item cloneItem()
	{
		// Every trap field is copied here, one for one.
		return new TrapItem()
		{
			ItemsLimit                      = this.ItemsLimit,
			DropListID                      = this.DropListID,
			SeconAreaDropListID             = this.SeconAreaDropListID,
			DropProbability                 = this.DropProbability,
			DropDelay                       = this.DropDelay,
			TrappedItemTTL                  = this.TrappedItemTTL,
			HP                              = this.HP,
			HPReductionAmount               = this.HPReductionAmount,
			HPReductionPeriod               = this.HPReductionPeriod,
			HPReductionMultiplicatorWhenFull= this.HPReductionMultiplicatorWhenFull,
		};
	}

	/// <summary>
	/// No trap-specific figures are displayed, only the expiration and description rows.
	/// </summary>
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
	{
		TrapTrigger trap = construction.GetComponent<TrapTrigger>();
		// The ID is set to -1 before Initialize receives this item, and Construct then returns
		// true in every case.
		trap.ManualConstructionItemID = -1;
		trap.Initialize(this);
		return true;
	}

	public override void Save (BinaryWriter writer)
	{
		base.Save(writer);
		// Load reads every field without consulting the version byte, so the field order here and
		// in Load must stay identical.
		writer.Write(innerVersion);
		writer.Write(this.ItemsLimit);
		writer.Write(this.DropListID);
		writer.Write(this.SeconAreaDropListID);
		writer.Write(this.DropProbability);
		writer.Write(this.DropDelay);
		writer.Write(this.TrappedItemTTL);
		writer.Write(this.HP);
		writer.Write(this.HPReductionAmount);
		writer.Write(this.HPReductionPeriod);
		writer.Write(this.HPReductionMultiplicatorWhenFull);
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);
		// The version byte is consumed so that the following reads line up.
		byte version = reader.ReadByte ();
		this.ItemsLimit = reader.ReadInt32();
		this.DropListID = reader.ReadInt32();
		this.SeconAreaDropListID = reader.ReadInt32();
		this.DropProbability = reader.ReadInt32();
		this.DropDelay = reader.ReadSingle();
		this.TrappedItemTTL = reader.ReadSingle();
		this.HP = reader.ReadSingle();
		this.HPReductionAmount = reader.ReadSingle();
		this.HPReductionPeriod = reader.ReadSingle();
		this.HPReductionMultiplicatorWhenFull = reader.ReadSingle();
	}
}

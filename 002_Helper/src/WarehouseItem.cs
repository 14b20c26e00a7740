/*
 * Item subtype for storage containers. It holds capacity, expiration-rate, access flags, lifetime,
 * drop-list, quest, code and linked-IAP settings, plus a list of digits. It shows the weight limit
 * and passes itself to the WarehouseTrigger component on construction. Save writes every field
 * after the base data and version byte. Load reads them in the same order but gates later fields
 * on the version, so older data leaves the missing fields at their defaults.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class WarehouseItem : Item
{
	public float ExpirationRateModifier = 1;
	public int WeightLimit	= 20;
	public bool IsRefrigerator	= false;
	public bool WithdrawalOnly = false;
	public bool AutoVanish = false;
	public int TTL = 0;
	public int DropListID = -1;
	public int RequiredItemID = -1;
	public int LinkedQuestID = -1;
	public int Code = 0;
	public int CodeItemID = -1;
	/// <summary>
	/// Null when there are no linked IDs, and Load also turns a zero count into null.
	/// </summary>
	public System.Collections.Generic.List<int> LinkedIAPItemIDsList;

    public System.Collections.Generic.List<int> DigitsWithScuffMark = new System.Collections.Generic.List<int>(1);

    byte innerVersion = 5; // TAK! VERSION OF ATTACHMENT ONE UNIT MORE THAN PUBLIC VERSION!

	public WarehouseItem() {}
	public WarehouseItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) {}

	protected override Item cloneItem()
	{
		WarehouseItem item = new WarehouseItem();
		item.ExpirationRateModifier = ExpirationRateModifier;
		item.IsRefrigerator = IsRefrigerator;
		item.WithdrawalOnly = WithdrawalOnly;
		item.AutoVanish = AutoVanish;
		item.TTL = TTL;
		item.WeightLimit   = WeightLimit;
		item.DropListID    = DropListID;
		item.RequiredItemID = RequiredItemID;
		item.LinkedQuestID = LinkedQuestID;
		item.Code          = Code;
		item.CodeItemID    = CodeItemID;
		// The list is copied into a fresh list only when present, so a null list stays null in the
		// clone.
		if(this.LinkedIAPItemIDsList != null)
		{
			item.LinkedIAPItemIDsList = new System.Collections.Generic.List<int>(this.LinkedIAPItemIDsList.Count);
			item.LinkedIAPItemIDsList.AddRange(this.LinkedIAPItemIDsList);
		}

        // Digits are appended into the clone's own list.
        item.DigitsWithScuffMark.AddRange(DigitsWithScuffMark);
		return item;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		
		// WeightLimit is divided by 1000 in integer arithmetic, so 2500 shows as "2".
		characteristicsList.Add (new ItemCharacteristic ()
		                         {
			Title     = Locale.Instance.Get("UI/Characteristics/WeightLimit"),
			Value     = (this.WeightLimit / 1000) + " " + Locale.Instance.Get("UI/Characteristics/Kg"),
		});

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct (GameObject construction)
	{
		WarehouseTrigger warehouse = construction.GetComponent<WarehouseTrigger>();
		warehouse.ManualConstructionItemID = -1;
		warehouse.Initialize(this);
		return true;
	}

	public override void Save (BinaryWriter writer)
	{
		base.Save (writer);
		writer.Write (innerVersion);
		writer.Write (this.ExpirationRateModifier);
		writer.Write (this.WeightLimit);
		writer.Write (this.IsRefrigerator);
		writer.Write (this.WithdrawalOnly);
		writer.Write (this.AutoVanish);
		writer.Write (this.TTL);
		writer.Write (this.DropListID);
		writer.Write (this.RequiredItemID);
		writer.Write (this.LinkedQuestID);
		writer.Write (this.Code);
		writer.Write (this.CodeItemID);
		// Both list counts are stored as a single byte, which caps each list at 255 entries. IAP
		// IDs are written as full Int32 values, while each digit is cast to one byte.
		writer.Write((byte)(this.LinkedIAPItemIDsList != null ? this.LinkedIAPItemIDsList.Count : 0));
		if(this.LinkedIAPItemIDsList != null)
		{
			for(int i = 0; i < this.LinkedIAPItemIDsList.Count; i ++)
			{
				writer.Write(this.LinkedIAPItemIDsList[i]);
			}
		}

        writer.Write((byte)(this.DigitsWithScuffMark.Count));
		for (int i = 0; i < this.DigitsWithScuffMark.Count; i++)
        {
            writer.Write((byte)(this.DigitsWithScuffMark[i]));
        }
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);
		byte version = reader.ReadByte();
		this.ExpirationRateModifier = reader.ReadSingle();
		this.WeightLimit = reader.ReadInt32();
		this.IsRefrigerator = reader.ReadBoolean();
		// These checks follow the stream order of Save rather than the order of the version
		// numbers. A field missing from older data keeps its initializer value, e.g. TTL stays 0
		// for data below version 4.
		if(version >= 2)
		{
			this.WithdrawalOnly = reader.ReadBoolean();
		}
		if(version >= 3)
		{
			this.AutoVanish = reader.ReadBoolean();
		}
		if(version >= 4)
		{
			this.TTL = reader.ReadInt32();
		}
		// Version 0 data ends after IsRefrigerator, because the drop-list through digit fields
		// exist only from version 1 onward.
		if(version >= 1)
		{
			this.DropListID = reader.ReadInt32();
			this.RequiredItemID = reader.ReadInt32();
			this.LinkedQuestID = reader.ReadInt32();
			this.Code = reader.ReadInt32();
            this.CodeItemID = reader.ReadInt32();
			if(version >= 5)
			{
				// A zero count yields a null list, matching how Save writes a null list as 0.
				int iapCount = reader.ReadByte();
				if(iapCount > 0)
				{
					this.LinkedIAPItemIDsList = new System.Collections.Generic.List<int>(iapCount);
					for(int i = 0; i < iapCount; i ++)
					{
						int id = reader.ReadInt32();
						this.LinkedIAPItemIDsList.Add(id);
					}
				}
				else
				{
					this.LinkedIAPItemIDsList = null;
				}
			}

            // Each stored byte is widened to int as it is added to the list.
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                byte dig = reader.ReadByte();
                DigitsWithScuffMark.Add(dig);
            }
        }
	}
}

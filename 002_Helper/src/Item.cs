using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of every inventory item: identity, stack amount, weight, prices, equipment slot, expiry
/// and activation state. Subclasses add their own fields after the base data in Save and Load.
/// </summary>
[Serializable]
public class Item : ISerializable
{
	/// <summary>
	/// Item kinds. Values are saved as Int32 and spaced by 1000, because ItemsStorage keys its typed
	/// lists by (int)Type + TypeIndex, and the index (weapon type of ammo, VIP effect...) must not
	/// reach the next kind.
	/// </summary>
	public enum Types
	{
		UNKNOWN = 0,
		WEAPON = 1000,
		ARMOR = 2000,
		AMMO = 3000,
		ARTIFACT = 4000,
		BOOK = 5000,
		BACKPACK = 6000,
		BATTERY = 7000,
		WEAPON_MODIFIER = 8000,
		ANOMALY_DETECTOR = 9000,
		CONSTRUCTION_BLOCK = 10000,
		FOOD = 11000,
		DRINK = 12000,
		HEALTH_KIT = 13000,
		REMEDY = 14000,
		COLLECTIBLE = 15000,
		QUEST = 16000,
		OPENABLE_QUEST_ITEM = 17000,
		PACKED = 18000,
		SPECIAL = 19000,
		VIP = 20000,
		PLASM = 21000,
		PLASM_COLLECTOR = 22000,
		FIREWOOD = 23000,
		FLASHLIGHT_BATTERY = 24000,
		THROWABLE = 25000,
		EXPLOSIVE = 26000,
		DEMOLITION_CHARGE = 27000,
		SIREN = 28000,
		RESURRECTION = 29000,
		SLEEPING_BAG = 30000,
		CAMPFIRE = 31000,
		STOVE = 32000,
		FIREPLACE = 33000,
		FUMATORY = 34000,
		POT_STILL = 35000,
		ANVIL = 36000,
		LAB_BENCH = 37000,
		WORKBENCH = 38000,
		METAL_WORKBENCH = 39000,
		SIMPLE_CONSTRUCTION = 40000,
		SANCTUARY = 41000,
		SPAWN_CONSTRUCT = 42000,
		WAREHOUSE = 43000,
		TRAP = 44000,
		TURRET = 45000,
	}

	public enum CurrencyTypes
	{
		Ingame,
		Real,
	}

	/// <summary>
	/// Where an item is worn; InventorySlots.GetSlotID turns it into a slot number.
	/// </summary>
	public enum EquipmentTypes
	{
		NONE,
		OTHER,
		HELMET,
		VEST,
		BODY,
		BACKPACK,
		ANOMALY_DETECTOR,
		PLASM_COLLECTOR,
		MELEE_WEAPON,
		PRIMARY_WEAPON,
		SECONDARY_WEAPON,
		SPECIAL_WEAPON,
		FISHING_ROD,
		FLASHLIGHT,
		ARTIFACT,
		BELT_ITEM,
	}

	private byte baseVersion = 0;

	public Types Type = Types.UNKNOWN;
	public int TypeIndex = 0;

	public int ID = -1;
	public int ServerID = 0;
	public string Title = string.Empty;
	public string IconName = string.Empty;
	public string PrefabName = string.Empty;
	public string Information = string.Empty;

	/// <summary>
	/// Weight of one unit in grams.
	/// </summary>
	public int Weight = 0;
	public int SlotID = 0;
	public EquipmentTypes EquipmentType = EquipmentTypes.NONE;

	public bool AlwaysStacks = true;
	public bool IsSellable = true;
	public bool IsPremium = false;

	public CurrencyTypes CurrencyType = CurrencyTypes.Ingame;
	public int BasePrice = 0;
	public int PurchasePrice = 0;
	public int SalePrice = 0;
	public int RepairPrice = 0;
	public int ActivationPrice = 0;
	public int CostInSkillPoints = 0;

	/// <summary>
	/// Expiring items stay fresh for ExpirationDelay seconds after activation and then spoil over
	/// ExpirationDuration seconds; inside a warehouse time runs at the warehouse's rate.
	/// </summary>
	public bool Expires = false;
	public float ExpirationDelay = 0f;
	public float ExpirationDuration = 0f;
	public bool HasExpired = false;

	public bool RequiresActivation = false;
	public int ActivationsCount = 0;

	public List<int> Properties = new List<int>();
	public ShopInfo ShopInfo;
	public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;

	public Action<Item, int, int> OnAmountChange;

	private int amount = 1;
	private bool bExpirationStarted = false;
	/// <summary>
	/// Expiry seconds already lived (already scaled by the rate).
	/// </summary>
	private float expirationAge = 0f;
	private float expirationRate = 1f;
	private float lastExpirationUpdateTime = -1f;

	public Item() { }

	public Item(Types type, int typeIndex = 0)
	{
		Type = type;
		TypeIndex = typeIndex;
	}

	public int TypeKey
	{
		get { return (int)Type + TypeIndex; }
	}

	public int Amount
	{
		get { return amount; }
		set
		{
			int oldAmount = amount;
			amount = value;
			// One spoiled unit is gone: the rest of the stack starts fresh.
			if (value < oldAmount && value > 0 && HasExpired && Type != Types.VIP)
			{
				HasExpired = false;
				expirationAge = 0f;
				lastExpirationUpdateTime = Time.time;
			}
			if (OnAmountChange != null && oldAmount != value)
				OnAmountChange(this, oldAmount, value);
		}
	}

	public virtual bool IsBroken
	{
		get { return false; }
	}

	/// <summary>
	/// 1 while the item is whole; subclasses with wear report less.
	/// </summary>
	public virtual float DamageFactor
	{
		get { return 1.0f; }
	}

	/// <summary>
	/// Game time (Time.time) at which the item spoils; -1 when it does not expire or has not started.
	/// </summary>
	public float ExpirationTime
	{
		get
		{
			if (!Expires || !bExpirationStarted)
				return -1f;
			updateExpirationAge();
			float left = Mathf.Max(0f, ExpirationDelay + ExpirationDuration - expirationAge);
			return Time.time + left / Mathf.Max(expirationRate, 0.0001f);
		}
	}

	/// <summary>
	/// Share of freshness left: 1 during the delay, falling to 0 over the duration.
	/// </summary>
	public float CurrentDurabilityFactor
	{
		get
		{
			if (!Expires)
				return 1f;
			updateExpirationAge();
			if (ExpirationDuration <= 0f)
				return expirationAge >= ExpirationDelay ? 0f : 1f;
			return 1f - Mathf.Clamp01((expirationAge - ExpirationDelay) / ExpirationDuration);
		}
	}

	public virtual string TimeBeforeExpiration
	{
		get
		{
			if (!Expires)
				return string.Empty;
			updateExpirationAge();
			float left = Mathf.Max(0f, ExpirationDelay + ExpirationDuration - expirationAge) / Mathf.Max(expirationRate, 0.0001f);
			TimeSpan span = TimeSpan.FromSeconds(left);
			return ((int)span.TotalHours).ToString() + ":" + span.Minutes.ToString("00");
		}
	}

	private void updateExpirationAge()
	{
		if (!Expires || !bExpirationStarted)
			return;
		float now = Time.time;
		if (lastExpirationUpdateTime < 0f || now < lastExpirationUpdateTime)
			lastExpirationUpdateTime = now;
		expirationAge += (now - lastExpirationUpdateTime) * expirationRate;
		lastExpirationUpdateTime = now;
	}

	public Item Clone()
	{
		Item item = cloneItem();
		item.Type = Type;
		item.TypeIndex = TypeIndex;
		item.ID = ID;
		item.ServerID = ServerID;
		item.Title = Title;
		item.IconName = IconName;
		item.PrefabName = PrefabName;
		item.Information = Information;
		item.Weight = Weight;
		item.EquipmentType = EquipmentType;
		item.AlwaysStacks = AlwaysStacks;
		item.IsSellable = IsSellable;
		item.IsPremium = IsPremium;
		item.CurrencyType = CurrencyType;
		item.BasePrice = BasePrice;
		item.PurchasePrice = PurchasePrice;
		item.SalePrice = SalePrice;
		item.RepairPrice = RepairPrice;
		item.ActivationPrice = ActivationPrice;
		item.CostInSkillPoints = CostInSkillPoints;
		item.Expires = Expires;
		item.ExpirationDelay = ExpirationDelay;
		item.ExpirationDuration = ExpirationDuration;
		item.HasExpired = HasExpired;
		item.RequiresActivation = RequiresActivation;
		item.ActivationsCount = ActivationsCount;
		item.Properties = new List<int>(Properties);
		item.ShopInfo = ShopInfo != null ? ShopInfo.Clone() : null;
		item.sourceType = sourceType;
		updateExpirationAge();
		item.bExpirationStarted = bExpirationStarted;
		item.expirationAge = expirationAge;
		item.expirationRate = expirationRate;
		item.lastExpirationUpdateTime = lastExpirationUpdateTime;
		item.amount = amount;
		return item;
	}

	protected virtual Item cloneItem()
	{
		return new Item();
	}

	/// <summary>
	/// Starts the expiry clock.
	/// </summary>
	public virtual void Activate()
	{
		if (bExpirationStarted)
			return;
		bExpirationStarted = true;
		expirationAge = 0f;
		lastExpirationUpdateTime = Time.time;
	}

	public virtual void CheckIfExpired()
	{
		if (!Expires || !bExpirationStarted)
			return;
		updateExpirationAge();
		HasExpired = HasExpired || expirationAge >= ExpirationDelay + ExpirationDuration;
	}

	/// <summary>
	/// True when the next CheckIfExpired will mark the item expired.
	/// </summary>
	public bool WillExpire()
	{
		if (!Expires || !bExpirationStarted || HasExpired)
			return false;
		updateExpirationAge();
		return expirationAge >= ExpirationDelay + ExpirationDuration;
	}

	/// <summary>
	/// Ages the item by skipped time (sleep, time jumps).
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		if (!Expires || !bExpirationStarted || seconds <= 0f)
			return;
		updateExpirationAge();
		expirationAge += seconds * expirationRate;
	}

	/// <summary>
	/// Entering a warehouse multiplies the ageing rate by its factor; leaving divides it again.
	/// </summary>
	public void ChangeExpirationRate(bool bEnterStorage, float multiplicator)
	{
		updateExpirationAge();
		if (bEnterStorage)
			expirationRate *= multiplicator;
		else if (multiplicator != 0f)
			expirationRate /= multiplicator;
	}

	public virtual void Use(Action<bool> callback)
	{
		if (callback != null)
			callback(false);
	}

	/// <summary>
	/// Hands this item to the construction built from it (workbenches, anvils, lab benches use the
	/// base item); false when the object is no construction.
	/// </summary>
	public virtual bool Construct(GameObject construction)
	{
		Construction builtConstruction = construction.GetComponent<Construction>();
		if (builtConstruction == null)
			return false;
		builtConstruction.ManualConstructionItemID = -1;
		builtConstruction.Initialize(this);
		return true;
	}

	public virtual void Equip()
	{
	}

	public virtual void UnEquip()
	{
	}

	public virtual bool CanLowerDurability()
	{
		return false;
	}

	public virtual void LowerDurability(float cost)
	{
	}

	public virtual bool Repair()
	{
		return false;
	}

	public virtual void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	protected static string WeightToString(int grams)
	{
		return (grams / 1000f).ToString("0.0##") + " " + Locale.Instance.Get("UI/Characteristics/Kg");
	}

	protected void AddWeightCharacterisitc(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		Item shown = anotherItem ?? this;
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Weight");
		characteristic.Value = WeightToString(shown.Weight);
		characteristic.OldValue = anotherItem != null ? WeightToString(Weight) : string.Empty;
		characteristicsList.Add(characteristic);
	}

	protected void AddExpirationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		Item shown = anotherItem ?? this;
		if (!shown.Expires)
			return;
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/TimeBeforeExpiration");
		characteristic.Value = shown.bExpirationStarted ? shown.TimeBeforeExpiration : secondsToString(shown.ExpirationDelay + shown.ExpirationDuration);
		characteristic.OldValue = (anotherItem != null && Expires) ? (bExpirationStarted ? TimeBeforeExpiration : secondsToString(ExpirationDelay + ExpirationDuration)) : string.Empty;
		characteristicsList.Add(characteristic);
	}

	protected void AddDescriptionCharacteristic(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		Item shown = anotherItem ?? this;
		if (string.IsNullOrEmpty(shown.Information))
			return;
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Description");
		characteristic.Value = shown.Information;
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);
	}

	private static string secondsToString(float seconds)
	{
		TimeSpan span = TimeSpan.FromSeconds(Mathf.Max(0f, seconds));
		return ((int)span.TotalHours).ToString() + ":" + span.Minutes.ToString("00");
	}

	/// <summary>
	/// Writes the base fields; subclasses write their own after calling this. The type and type
	/// index are written by the owner (ItemsStorage, data tables) before this data.
	/// </summary>
	public virtual void Save(BinaryWriter writer)
	{
		updateExpirationAge();
		writer.Write(baseVersion);
		writer.Write(ID);
		writer.Write(ServerID);
		writer.Write(amount);
		writer.Write(Title ?? string.Empty);
		writer.Write(IconName ?? string.Empty);
		writer.Write(PrefabName ?? string.Empty);
		writer.Write(Information ?? string.Empty);
		writer.Write(Weight);
		writer.Write(SlotID);
		writer.Write((byte)EquipmentType);
		writer.Write(AlwaysStacks);
		writer.Write(IsSellable);
		writer.Write(IsPremium);
		writer.Write((byte)CurrencyType);
		writer.Write(BasePrice);
		writer.Write(PurchasePrice);
		writer.Write(SalePrice);
		writer.Write(RepairPrice);
		writer.Write(ActivationPrice);
		writer.Write(CostInSkillPoints);
		writer.Write(Expires);
		writer.Write(ExpirationDelay);
		writer.Write(ExpirationDuration);
		writer.Write(HasExpired);
		writer.Write(bExpirationStarted);
		writer.Write(expirationAge);
		writer.Write(expirationRate);
		writer.Write(RequiresActivation);
		writer.Write(ActivationsCount);
		writer.Write((byte)sourceType);
		writer.Write(Properties.Count);
		for (int i = 0; i < Properties.Count; i++)
			writer.Write(Properties[i]);
		writer.Write(ShopInfo != null);
		if (ShopInfo != null)
			ShopInfo.Save(writer);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		ID = reader.ReadInt32();
		ServerID = reader.ReadInt32();
		amount = reader.ReadInt32();
		Title = reader.ReadString();
		IconName = reader.ReadString();
		PrefabName = reader.ReadString();
		Information = reader.ReadString();
		Weight = reader.ReadInt32();
		SlotID = reader.ReadInt32();
		EquipmentType = (EquipmentTypes)reader.ReadByte();
		AlwaysStacks = reader.ReadBoolean();
		IsSellable = reader.ReadBoolean();
		IsPremium = reader.ReadBoolean();
		CurrencyType = (CurrencyTypes)reader.ReadByte();
		BasePrice = reader.ReadInt32();
		PurchasePrice = reader.ReadInt32();
		SalePrice = reader.ReadInt32();
		RepairPrice = reader.ReadInt32();
		ActivationPrice = reader.ReadInt32();
		CostInSkillPoints = reader.ReadInt32();
		Expires = reader.ReadBoolean();
		ExpirationDelay = reader.ReadSingle();
		ExpirationDuration = reader.ReadSingle();
		HasExpired = reader.ReadBoolean();
		bExpirationStarted = reader.ReadBoolean();
		expirationAge = reader.ReadSingle();
		expirationRate = reader.ReadSingle();
		lastExpirationUpdateTime = -1f;
		RequiresActivation = reader.ReadBoolean();
		ActivationsCount = reader.ReadInt32();
		sourceType = (LootGroupVariant.SourceTypes)reader.ReadByte();
		Properties.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			Properties.Add(reader.ReadInt32());
		ShopInfo = reader.ReadBoolean() ? new ShopInfo() : null;
		if (ShopInfo != null)
			ShopInfo.Load(reader);
	}
}

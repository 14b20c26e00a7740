/*
 * Holds a weapon's data-driven base stats and the modifiers installed on it, and derives the
 * Actual* stats from both. Both constructors, InstallModifier, RemoveModifier, cloneItem and Load
 * all end with RecalculateCharacteristics. Editing a public base field directly does not refresh
 * the derived values until that method is called again. Save and Load write and read the same
 * fields in one fixed order after the DurableItem data; each modifier is stored with its item type
 * and index so Load can rebuild it through ItemsFactory. GetCharacteristics turns the stats into
 * localized rows, optionally beside another weapon's values for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A weapon (or tool, rod, flashlight): base stats from data, the modifiers installed on it, and
/// the actual stats worked out from both by RecalculateCharacteristics.
/// </summary>
[Serializable]
public class WeaponItem : DurableItem
{
	/// <summary>
	/// IsMeleeWeapon counts EMPTY through PICKAXE as melee. NONE, BOW, the rifles and FISHING_ROD
	/// count as not melee, which picks the jamming threshold in IsBroken and adds range and
	/// accuracy rows to GetCharacteristics.
	/// </summary>
	public enum Types
	{
		NONE,
		EMPTY,
		FISTS,
		MELEE,
		STICK,
		AXE,
		PICKAXE,
		BOW,
		ASSAULT_RIFLE,
		SNIPER,
		FISHING_ROD,
	}

	/// <summary>
	/// Written as the first byte of the weapon's own block in Save; Load reads it back so the later
	/// fields stay aligned.
	/// </summary>
	private byte innerVersion = 0;

	public Types WeaponType = Types.NONE;
	public string WeaponPrefabName = string.Empty;

	public float BaseRange = 1f;
	public float BaseMinDamage = 0f;
	public float BaseMaxDamage = 0f;
	/// <summary>
	/// 0..1; 1 never misses.
	/// </summary>
	public float BaseAccuracy = 1f;
	/// <summary>
	/// Seconds between attacks.
	/// </summary>
	public float BaseFireRate = 1f;
	public float BaseRecoil = 0f;
	public float BaseShotSoundRange = 0f;
	public float BaseShotSoundAgressionPoints = 0f;
	public float BaseShotSoundMemoryTime = 0f;
	public int MagazineSize = 1;
	public float HeadShotMultiplier = 1f;
	public float DamageModifier = 1f;

	/// <summary>
	/// -1 keeps the weapon prefab's own swing timing.
	/// </summary>
	public float MeleeSwingDelay = -1f;
	public float MeleeSwingTime = -1f;
	public float MeleeSwingExtra = -1f;

	/// <summary>
	/// A rechargeable weapon takes a battery when Durability reaches 0.
	/// </summary>
	public float DurabilityPerAttack = 0f;
	public float SpecialEffectDurabilityCost = 0f;
	public bool IsRechargeable = false;
	/// <summary>
	/// Burn time in game hours when used as fuel; 0 or less when it does not burn.
	/// </summary>
	public float ThermalPower = -1f;

	public List<int> SupportedAmmoIDs = new List<int>();
	/// <summary>
	/// InstallModifier accepts only modifier kinds listed here.
	/// </summary>
	public List<WeaponModifierItem.Types> SupportedModifierTypes = new List<WeaponModifierItem.Types>();
	public FishingRodData RodData;

	/// <summary>
	/// At most one modifier of each kind, each a one-unit clone owned by this weapon.
	/// </summary>
	private List<WeaponModifierItem> modifiers = new List<WeaponModifierItem>();

	/// <summary>
	/// Set only by RecalculateCharacteristics. They are neither saved nor copied; they are rebuilt
	/// from base values and modifiers.
	/// </summary>
	public float ActualRange { get; private set; }
	public float ActualAccuracyFactor { get; private set; }
	public float ActualFireRate { get; private set; }
	public float ActualRecoilFactor { get; private set; }
	public int ActualMagazineSize { get; private set; }
	public float ActualShotSoundRange { get; private set; }
	public float ActualShotSoundAgressionPoints { get; private set; }
	public float ActualShotSoundMemoryTime { get; private set; }

	/// <summary>
	/// Used by cloneItem. With no modifiers, the actual stats equal the base ones, except that
	/// accuracy is clamped to 0..1 and the magazine holds at least 1.
	/// </summary>
	public WeaponItem()
	{
		RecalculateCharacteristics();
	}

	public WeaponItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
	{
		RecalculateCharacteristics();
	}

	public static bool IsMeleeWeapon(Types weaponType)
	{
		switch (weaponType)
		{
			case Types.EMPTY:
			case Types.FISTS:
			case Types.MELEE:
			case Types.STICK:
			case Types.AXE:
			case Types.PICKAXE:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Below the dulling (melee) or jamming (ranged) threshold the weapon counts as broken.
	/// </summary>
	public override bool IsBroken
	{
		get
		{
			int threshold = IsMeleeWeapon(WeaponType) ? GameSettings.S.MeleeWeaponsDullingDurabilityThreshold : GameSettings.S.RangedWeaponsJammingDurabilityThreshold;
			// Thresholds are whole percents while Durability is a 0..1 fraction. A threshold of 10
			// gives 0.1, so the weapon counts as broken at Durability 0.1 or below.
			return Durability <= threshold / 100f;
		}
	}

	/// <summary>
	/// Burn time adjusted by the current camp's efficiency.
	/// </summary>
	public float RealThermalPower
	{
		get
		{
			// Without a player or a current camp the raw ThermalPower is returned. For example, 2
			// hours in a camp of Efficiency 1.5 gives 3.
			ICampfireConstruction camp = GameClient.HasPlayer ? GameClient.player.PlayerData.GetCurrentCamp() : null;
			return camp == null ? ThermalPower : ThermalPower * camp.Efficiency;
		}
	}

	/// <summary>
	/// Returns the first match, which is the only one because InstallModifier refuses a second
	/// modifier of the same kind.
	/// </summary>
	public WeaponModifierItem GetModifier(WeaponModifierItem.Types modifierType)
	{
		for (int i = 0; i < modifiers.Count; i++)
		{
			if (modifiers[i].ModifierType == modifierType)
				return modifiers[i];
		}
		return null;
	}

	/// <summary>
	/// Installs one unit of the modifier when the weapon supports its kind and has none of it yet.
	/// </summary>
	public bool InstallModifier(WeaponModifierItem modifier)
	{
		// A null modifier or an empty stack (Amount 0 or less) cannot supply a unit.
		if (modifier == null || modifier.Amount <= 0)
			return false;
		if (!SupportedModifierTypes.Contains(modifier.ModifierType) || GetModifier(modifier.ModifierType) != null)
			return false;

		// The weapon stores the result of Clone, not the passed item. The clone gets slot 0, no
		// OnAmountChange callback and Amount 1. The passed item's Amount is not decreased here.
		WeaponModifierItem installed = (WeaponModifierItem)modifier.Clone();
		installed.SlotID = 0;
		installed.OnAmountChange = null;
		installed.Amount = 1;
		modifiers.Add(installed);
		RecalculateCharacteristics();
		return true;
	}

	/// <summary>
	/// Takes the modifier of this kind off and returns it, or null when none is installed.
	/// </summary>
	public WeaponModifierItem RemoveModifier(WeaponModifierItem.Types modifierType)
	{
		// Returns the weapon's own one-unit copy. When null is returned, neither the list nor the
		// stats have changed.
		WeaponModifierItem modifier = GetModifier(modifierType);
		if (modifier != null)
		{
			modifiers.Remove(modifier);
			RecalculateCharacteristics();
		}
		return modifier;
	}

	/// <summary>
	/// Actual stats are the base stats changed by every installed modifier.
	/// </summary>
	public void RecalculateCharacteristics()
	{
		// Factors multiply and bonuses add across all modifiers, starting from neutral values. For
		// example, range factors 1.2 and 1.5 give 1.8, so a BaseRange of 20 becomes 36. Accuracy
		// bonuses 0.1 and 0.05 on a BaseAccuracy of 0.9 give 1.05, which is clamped to 1.
		float rangeFactor = 1f, accuracyBonus = 0f, recoilFactor = 1f, soundFactor = 1f;
		int magazineBonus = 0;
		for (int i = 0; i < modifiers.Count; i++)
		{
			WeaponModifierItem modifier = modifiers[i];
			rangeFactor *= modifier.RangeFactor;
			accuracyBonus += modifier.AccuracyBonus;
			recoilFactor *= modifier.RecoilFactor;
			soundFactor *= modifier.ShotSoundFactor;
			magazineBonus += modifier.MagazineBonus;
		}

		ActualRange = BaseRange * rangeFactor;
		ActualAccuracyFactor = Mathf.Clamp01(BaseAccuracy + accuracyBonus);
		// Fire rate has no modifier term and always equals the base value.
		ActualFireRate = BaseFireRate;
		// Despite its name, this holds BaseRecoil times the product of the modifiers' RecoilFactor
		// values, not a bare factor.
		ActualRecoilFactor = BaseRecoil * recoilFactor;
		// Magazine bonuses may be negative: a size of 5 with a bonus of -10 gives 1, not -5.
		ActualMagazineSize = Mathf.Max(1, MagazineSize + magazineBonus);
		// A single sound factor scales range, aggression points and memory time alike.
		ActualShotSoundRange = BaseShotSoundRange * soundFactor;
		ActualShotSoundAgressionPoints = BaseShotSoundAgressionPoints * soundFactor;
		ActualShotSoundMemoryTime = BaseShotSoundMemoryTime * soundFactor;
	}

	protected override Item cloneItem()
	{
		// Every field is copied by hand, so a new field must be added here as well as in Save and
		// Load. The lists are filled by AddRange into the new item's own lists, RodData and each
		// modifier go through their Clone methods, and the stats are recalculated at the end.
		WeaponItem item = new WeaponItem();
		item.WeaponType = WeaponType;
		item.WeaponPrefabName = WeaponPrefabName;
		item.BaseRange = BaseRange;
		item.BaseMinDamage = BaseMinDamage;
		item.BaseMaxDamage = BaseMaxDamage;
		item.BaseAccuracy = BaseAccuracy;
		item.BaseFireRate = BaseFireRate;
		item.BaseRecoil = BaseRecoil;
		item.BaseShotSoundRange = BaseShotSoundRange;
		item.BaseShotSoundAgressionPoints = BaseShotSoundAgressionPoints;
		item.BaseShotSoundMemoryTime = BaseShotSoundMemoryTime;
		item.MagazineSize = MagazineSize;
		item.HeadShotMultiplier = HeadShotMultiplier;
		item.DamageModifier = DamageModifier;
		item.MeleeSwingDelay = MeleeSwingDelay;
		item.MeleeSwingTime = MeleeSwingTime;
		item.MeleeSwingExtra = MeleeSwingExtra;
		item.Durability = Durability;
		item.DurabilityPerAttack = DurabilityPerAttack;
		item.SpecialEffectDurabilityCost = SpecialEffectDurabilityCost;
		item.IsRechargeable = IsRechargeable;
		item.ThermalPower = ThermalPower;
		item.SupportedAmmoIDs.AddRange(SupportedAmmoIDs);
		item.SupportedModifierTypes.AddRange(SupportedModifierTypes);
		item.RodData = RodData != null ? RodData.Clone() : null;
		for (int i = 0; i < modifiers.Count; i++)
			item.modifiers.Add((WeaponModifierItem)modifiers[i].Clone());
		item.RecalculateCharacteristics();
		return item;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// With a WeaponItem to compare, that weapon's stats become each row's Value and this
		// weapon's become OldValue. Otherwise this weapon is shown and OldValue is empty. A
		// non-weapon anotherItem counts as no comparison here but is still passed on to the weight
		// and description rows.
		WeaponItem shown = anotherItem as WeaponItem ?? this;
		bool bCompare = anotherItem is WeaponItem;

		addRow(ref characteristicsList, "UI/Characteristics/Damage", shown.BaseMinDamage.ToString("0") + "-" + shown.BaseMaxDamage.ToString("0"),
			bCompare ? BaseMinDamage.ToString("0") + "-" + BaseMaxDamage.ToString("0") : string.Empty);
		// Range and accuracy rows appear only when the shown weapon is not melee; when there is a
		// comparison, the compared weapon's type decides.
		if (!IsMeleeWeapon(shown.WeaponType))
		{
			// The "0.#" format keeps at most one decimal: 36.0 shows as "36" and 12.34 as "12.3".
			addRow(ref characteristicsList, "UI/Characteristics/Range", shown.ActualRange.ToString("0.#"), bCompare ? ActualRange.ToString("0.#") : string.Empty);
			// Accuracy and durability fractions are shown as whole percents, so 0.853 becomes
			// "85".
			addRow(ref characteristicsList, "UI/Characteristics/Accuracy", (shown.ActualAccuracyFactor * 100f).ToString("0"), bCompare ? (ActualAccuracyFactor * 100f).ToString("0") : string.Empty);
		}
		addRow(ref characteristicsList, "UI/Characteristics/Durability", (shown.Durability * 100f).ToString("0"), bCompare ? (Durability * 100f).ToString("0") : string.Empty);
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// The title is localized from the key, while the values arrive already formatted.
	/// </summary>
	private static void addRow(ref BetterList<ItemCharacteristic> characteristicsList, string titleKey, string value, string oldValue)
	{
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get(titleKey);
		characteristic.Value = value;
		characteristic.OldValue = oldValue;
		characteristicsList.Add(characteristic);
	}

	/// <summary>
	/// After the base data Save writes the version byte, the type as one byte, the prefab name
	/// (null written as empty) and the stats in declaration order. Each list follows as an int
	/// count and its items, then a bool flag before the optional RodData, then the modifiers. Load
	/// reads in exactly this order, so any change must be made in both.
	/// </summary>
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)WeaponType);
		writer.Write(WeaponPrefabName ?? string.Empty);
		writer.Write(BaseRange);
		writer.Write(BaseMinDamage);
		writer.Write(BaseMaxDamage);
		writer.Write(BaseAccuracy);
		writer.Write(BaseFireRate);
		writer.Write(BaseRecoil);
		writer.Write(BaseShotSoundRange);
		writer.Write(BaseShotSoundAgressionPoints);
		writer.Write(BaseShotSoundMemoryTime);
		writer.Write(MagazineSize);
		writer.Write(HeadShotMultiplier);
		writer.Write(DamageModifier);
		writer.Write(MeleeSwingDelay);
		writer.Write(MeleeSwingTime);
		writer.Write(MeleeSwingExtra);
		writer.Write(Durability);
		writer.Write(DurabilityPerAttack);
		writer.Write(SpecialEffectDurabilityCost);
		writer.Write(IsRechargeable);
		writer.Write(ThermalPower);
		writer.Write(SupportedAmmoIDs.Count);
		for (int i = 0; i < SupportedAmmoIDs.Count; i++)
			writer.Write(SupportedAmmoIDs[i]);
		writer.Write(SupportedModifierTypes.Count);
		for (int i = 0; i < SupportedModifierTypes.Count; i++)
			writer.Write((byte)SupportedModifierTypes[i]);
		writer.Write(RodData != null);
		if (RodData != null)
			RodData.Save(writer);
		writer.Write(modifiers.Count);
		for (int i = 0; i < modifiers.Count; i++)
		{
			// The type and index come first so Load can create the right item class before calling
			// its Load.
			writer.Write((int)modifiers[i].Type);
			writer.Write(modifiers[i].TypeIndex);
			modifiers[i].Save(writer);
		}
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		WeaponType = (Types)reader.ReadByte();
		// A null name was saved as empty, so it loads back as an empty string.
		WeaponPrefabName = reader.ReadString();
		BaseRange = reader.ReadSingle();
		BaseMinDamage = reader.ReadSingle();
		BaseMaxDamage = reader.ReadSingle();
		BaseAccuracy = reader.ReadSingle();
		BaseFireRate = reader.ReadSingle();
		BaseRecoil = reader.ReadSingle();
		BaseShotSoundRange = reader.ReadSingle();
		BaseShotSoundAgressionPoints = reader.ReadSingle();
		BaseShotSoundMemoryTime = reader.ReadSingle();
		MagazineSize = reader.ReadInt32();
		HeadShotMultiplier = reader.ReadSingle();
		DamageModifier = reader.ReadSingle();
		MeleeSwingDelay = reader.ReadSingle();
		MeleeSwingTime = reader.ReadSingle();
		MeleeSwingExtra = reader.ReadSingle();
		Durability = reader.ReadSingle();
		DurabilityPerAttack = reader.ReadSingle();
		SpecialEffectDurabilityCost = reader.ReadSingle();
		IsRechargeable = reader.ReadBoolean();
		ThermalPower = reader.ReadSingle();
		// Lists are cleared first so that loading into an existing item replaces their contents
		// rather than appending.
		SupportedAmmoIDs.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedAmmoIDs.Add(reader.ReadInt32());
		SupportedModifierTypes.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedModifierTypes.Add((WeaponModifierItem.Types)reader.ReadByte());
		// RodData is read only when the flag Save wrote before it is true; otherwise it stays
		// null.
		RodData = null;
		if (reader.ReadBoolean())
		{
			RodData = new FishingRodData();
			RodData.Load(reader);
		}
		modifiers.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			int typeIndex = reader.ReadInt32();
			WeaponModifierItem modifier = ItemsFactory.CreateItem(type, typeIndex) as WeaponModifierItem;
			// When the factory does not give a WeaponModifierItem, the loop stops and the
			// modifiers read so far are kept.
			if (modifier == null)
				break;
			modifier.Load(reader);
			modifiers.Add(modifier);
		}
		RecalculateCharacteristics();
	}
}

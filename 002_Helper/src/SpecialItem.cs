/*
 * Item subtype for special rewards and extensions whose extra data depends on SpecialType. The
 * anomaly-detector extension carries an interference flag, a distance boost and two identifier
 * lists. The plasma-collector extension carries a limit boost, and the other types carry no extra
 * data. cloneItem, GetCharacteristics, Save and Load each branch on SpecialType in the same way,
 * so only the fields of the active type are copied, shown and persisted. After the base item data,
 * Save writes a version byte, the type as a byte and then the type-specific fields, and Load must
 * read them back in that same order.
 */
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class SpecialItem : Item
{
	/// <summary>
	/// Values are written to the stream as a single byte in Save and cast back in Load, so existing
	/// numbers must stay fixed and any new value must fit in a byte. Each attribute pairs a value
	/// with a localization key and a fallback text.
	/// </summary>
	public enum Types
	{
		[Locale("UI/Characteristics/SpecialItemType/Experience",                         "Опыт")]                        EXPERIENCE = 0, // DONT CHANGE!
		[Locale("UI/Characteristics/SpecialItemType/HardCurrency",                       "Алмазы")]                      HARD_CURRENCY,  // 1
		[Locale("UI/Characteristics/SpecialItemType/Plasm",                              "Плазма")]                      PLASM,          // 2
		[Locale("UI/Characteristics/SpecialItemType/SkillPoints",                        "Очки навыков")]                SKILL_POINTS,   // 3
		[Locale("UI/Characteristics/SpecialItemType/SoftCurrency",                       "Золото")]                      SOFT_CURRENCY,  // 4
		[Locale("UI/Characteristics/SpecialItemType/AnomalyDetectorRadiusStrengthening", "Усиление радара аномалий")]   ANOMALY_DETECTOR_EXTENSION, //5
		[Locale("UI/Characteristics/SpecialItemType/PlasmaCollectorLimitBoost",          "Увеличение лимита плазмы")]    PLASMA_COLLECTOR_EXTENSION,
		[Locale("UI/Characteristics/SpecialItemType/GoldTokens",                         "Золотые жетоны")]              GOLD_TOKENS = 7,
		[Locale("UI/Characteristics/SpecialItemType/Crystals"   ,                        "Кристаллы")]                   CRYSTALS   = 8,
	}

	/// <summary>
	/// Defaults to PLASM, and Load overwrites it from the stream.
	/// </summary>
	public Types SpecialType = Types.PLASM;
	public bool DoesAnomalyDetectorResistInterference = false;
	public float AnomalyDetectorPelengationDistanceBoost = 0f;
	/// <summary>
	/// Filled only for ANOMALY_DETECTOR_EXTENSION. The display shows only the number of identifiers
	/// in each list, not the identifiers themselves.
	/// </summary>
	public List<int> AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers = new List<int>(2);
	public List<int> AnomalyDetectorAdditionalSupportedMonsterIdentifiers = new List<int>(2);
	public int PlasmaCollectorLimitBoost = 0;
	/// <summary>
	/// Written ahead of the type byte. Load consumes it so later reads line up, but does not branch
	/// on it.
	/// </summary>
	byte innerVersion = 0;

	public SpecialItem() { }
	public SpecialItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
	{
	}

	/// <summary>
	/// The clone starts from default values, so fields belonging to a type other than the active
	/// one are left at their defaults instead of being copied. List contents are appended into the
	/// clone's own lists, so the two items never share a list instance.
	/// </summary>
	protected override Item cloneItem()
	{
		SpecialItem item = new SpecialItem();
		item.SpecialType = this.SpecialType;
		if(this.SpecialType == Types.ANOMALY_DETECTOR_EXTENSION)
		{
			item.DoesAnomalyDetectorResistInterference = this.DoesAnomalyDetectorResistInterference;
			item.AnomalyDetectorPelengationDistanceBoost = this.AnomalyDetectorPelengationDistanceBoost;
			item.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.AddRange(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers);
			item.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.AddRange(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers);
		}
		else if(this.SpecialType == Types.PLASMA_COLLECTOR_EXTENSION)
		{
			item.PlasmaCollectorLimitBoost = this.PlasmaCollectorLimitBoost;
		}
		return item;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		switch(this.SpecialType)
		{
			case Types.ANOMALY_DETECTOR_EXTENSION:
				// The boost is floored and prefixed with a plus sign, so 12.7 shows as "+12".
				characteristicsList.Add(new ItemCharacteristic()
				{
					Title     = Locale.Instance.Get("UI/Characteristics/PelengationDistanceBoost"),
					Value     = "+" + UnityEngine.Mathf.FloorToInt(this.AnomalyDetectorPelengationDistanceBoost).ToString(),
					OldValue  = string.Empty,
				});

				characteristicsList.Add(new ItemCharacteristic()
				{
					Title     = Locale.Instance.Get("UI/Characteristics/AdditionalRadarSupportedAnomaliesCount"),
					Value     = this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count.ToString(),
					OldValue  = string.Empty,
				});

				characteristicsList.Add(new ItemCharacteristic()
				{
					Title     = Locale.Instance.Get("UI/Characteristics/AdditionalRadarSupportedBotsCount"),
					Value     = this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count.ToString(),
					OldValue  = string.Empty,
				});

				// The yes/no value is itself looked up through Locale, so it appears in the
				// current language.
				characteristicsList.Add(new ItemCharacteristic()
				{
					Title     = Locale.Instance.Get("UI/Characteristics/InterferenceResist"),
					Value     = Locale.Instance.Get(this.DoesAnomalyDetectorResistInterference ? "UI/Global/Yes" : "UI/Global/No"),
					OldValue  = string.Empty,
				});
			break;


			case Types.PLASMA_COLLECTOR_EXTENSION:
				characteristicsList.Add(new ItemCharacteristic()
				{
					Title     = Locale.Instance.Get("UI/Characteristics/PlasmaLimitBoost"),
					Value     = this.PlasmaCollectorLimitBoost.ToString(),
					OldValue  = string.Empty,
				});
				break;
		}

        // Runs for every SpecialType, including types with no rows of their own, so the
        // description is always the last row added.
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

	public override void Save(BinaryWriter writer)
	{
		// Base data comes first. Load reads in the same sequence, so any change here must be
		// mirrored there.
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)this.SpecialType);

		if(this.SpecialType == Types.ANOMALY_DETECTOR_EXTENSION)
		{
			writer.Write(this.DoesAnomalyDetectorResistInterference);
			writer.Write(this.AnomalyDetectorPelengationDistanceBoost);

			// Each list is written as an Int32 count followed by that many Int32 identifiers, so
			// an empty list takes four bytes.
			writer.Write(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count);
			for(int i = 0; i < this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; i++)
			{
				writer.Write(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[i]);
			}

			writer.Write(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count);
			for(int i = 0; i < this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; i++)
			{
				writer.Write(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers[i]);
			}
		}
		else if(this.SpecialType == Types.PLASMA_COLLECTOR_EXTENSION)
		{
			writer.Write(this.PlasmaCollectorLimitBoost);
		}
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		// A byte outside the enum still casts without error, matches neither branch, and so no
		// further fields are read.
		this.SpecialType = (Types)reader.ReadByte();

		if(this.SpecialType == Types.ANOMALY_DETECTOR_EXTENSION)
		{
			this.DoesAnomalyDetectorResistInterference = reader.ReadBoolean();
			this.AnomalyDetectorPelengationDistanceBoost = reader.ReadSingle();
			
			// Clearing first means that loading into an existing instance replaces its identifiers
			// rather than appending to them.
			this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Clear();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i ++)
			{
				int id = reader.ReadInt32();
				this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Add(id);
			}

			this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Clear();
			count = reader.ReadInt32();
			for(int i = 0; i < count; i ++)
			{
				int id = reader.ReadInt32();
				this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Add(id);
			}
		}
		else if(this.SpecialType == Types.PLASMA_COLLECTOR_EXTENSION)
		{
			this.PlasmaCollectorLimitBoost = reader.ReadInt32();
		}
	}
}

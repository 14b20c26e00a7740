/*
 * Item subtype for timed effects, where TTL is the duration in seconds and Activate turns it into
 * an absolute ExpirationRealTime based on server time. Both the expiry check and the
 * remaining-time display work from that timestamp. Use acts only for evacuation, and only while
 * the item has not expired. Save and Load handle the effect byte, the TTL, the multiplier (for the
 * multiplier effect only) and the expiration as ticks.
 */
using System;
using System.IO;

[Serializable]
public class VIPItem : Item
{
	/// <summary>
	/// Stored as one byte in Save and Load, so the numbering must stay stable.
	/// </summary>
	public enum Types
	{
		[Locale("UI/PropertyDescription/ActionSpecialItem/ActionEvacuation",             "Вы будете эвакуированы после закрытия этого окна")] EVACUATION = 0, // DONT CHANGE!
		[Locale("UI/PropertyDescription/ActionSpecialItem/ActionExperienceMultiplicator", "Получаемый опыт умножен на {0}")]                                  EXPERIENCE_MULTIPLIER, // 1
		[Locale("UI/PropertyDescription/ActionSpecialItem/ActionResurrection",           "Вы будете воскрешены и полностью здоровы после закрытия этого окна")]  RESURRECTION, // 2
	}

	public Types EffectType;
	public int ExperienceMultiplier;
	byte innerVersion = 0;

	public float TTL = 86400; // one day
	/// <summary>
	/// DateTime.MinValue marks an item that has not been activated yet.
	/// </summary>
	public DateTime ExpirationRealTime = DateTime.MinValue;

	public override string TimeBeforeExpiration
	{
		get {
			// Before activation the full TTL is shown, and afterwards the time left until
			// ExpirationRealTime. Days are folded into hours and seconds are dropped, so 86400
			// seconds gives 24 hours and 0 minutes.
			TimeSpan spanToEnd = this.ExpirationRealTime == DateTime.MinValue ? TimeSpan.FromSeconds(this.TTL) : this.ExpirationRealTime - ServerTime.Now;
			return UI.ConvertTime(spanToEnd.Hours + 24 * spanToEnd.Days) + ":" + UI.ConvertTime(spanToEnd.Minutes);
		}
	}

	public VIPItem() {}
	public VIPItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) {}

	public override void CheckIfExpired()
	{
		// HasExpired stays true once set. Since MinValue is never later than now, an item that was
		// never activated also counts as expired here.
		this.HasExpired = this.HasExpired || ServerTime.Now >= this.ExpirationRealTime;
	}
	
	protected override Item cloneItem()
	{
		return new VIPItem()
		{
			EffectType              = this.EffectType,
			ExperienceMultiplier    = this.ExperienceMultiplier,
			TTL                     = this.TTL,
			ExpirationRealTime      = this.ExpirationRealTime,
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		characteristicsList.Add(new ItemCharacteristic ()
		{
			Title     = Locale.Instance.Get("UI/Characteristics/TimeBeforeExpiration"),
			Value     = TimeBeforeExpiration,
			OldValue  = string.Empty,
		});

		if(this.EffectType == Types.EXPERIENCE_MULTIPLIER)
		{
			// The multiplier is stored in hundredths, so 150 shows as "x1.5".
			characteristicsList.Add(new ItemCharacteristic ()
			{
				Title     = Locale.Instance.Get("UI/Characteristics/ExperienceMultiplication"),
				Value     = "x" + (this.ExperienceMultiplier / 100f).ToString("0.0"),
				OldValue  = string.Empty,
			});
		}

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

	public override void Activate()
	{
		// Each call restarts the countdown from the current server time.
		this.ExpirationRealTime = ServerTime.Now.AddSeconds(this.TTL);
	}

	public override void Use(Action<bool> callback)
	{
		bool used = false;
		this.CheckIfExpired();

		if(this.EffectType == Types.EVACUATION && !this.HasExpired)
		{
			// EvacuatePlayer is called with 0, and its return value becomes the callback result.
			used = GameClient.player.EvacuatePlayer(0);
		}

		if (callback != null)
			callback.Invoke(used);
	}
	

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)this.EffectType);
		writer.Write(this.TTL);
		// The multiplier is present in the stream only for this effect, and Load applies the same
		// condition.
		if(this.EffectType == Types.EXPERIENCE_MULTIPLIER)
		{
			writer.Write(this.ExperienceMultiplier);
		}
		// Only the ticks are stored, and Load rebuilds the DateTime from them alone, so the
		// DateTimeKind is not kept.
		writer.Write(this.ExpirationRealTime.Ticks);
	}
	
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		this.EffectType = (Types)reader.ReadByte();
		this.TTL = reader.ReadSingle();
		if(this.EffectType == Types.EXPERIENCE_MULTIPLIER)
		{
			this.ExperienceMultiplier = reader.ReadInt32();
		}
		long ticks = reader.ReadInt64();
		this.ExpirationRealTime = new DateTime(ticks);
	}
}

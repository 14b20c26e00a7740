using System.IO;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// One effect on a character (player or mob). After Delay seconds it starts (its modifier is
	/// applied), then acts every Period seconds, and ends after Duration unless LastingForever.
	/// Power is the effect's strength: the factor of a multiplier, or the amount per period of a
	/// damage/heal/need effect. IsIsolated effects never merge with others of their kind.
	/// </summary>
	public class BaseDebuff
	{
		public DebuffType type;
		public bool isBuff;
		public bool IsHidden;
		public bool IsIsolated;
		public bool LastingForever;
		public float Duration;
		public float Delay;
		public float Period;
		public float Power;
		public DamageType DamageType = DamageType.NOTYPE;
		public Transform Attacker;
		public DebuffSource Source = DebuffSource.INDEPENDENT;
		public DeathReason Reason = DeathReason.UNKNOWN;

		protected float elapsed;
		protected float nextTickTime;
		protected bool isStarted;
		protected bool isFinished;
		private float appliedPower;

		public BaseDebuff()
		{
		}

		public BaseDebuff(DebuffType type, float power, float duration, float delay, float period, Transform attacker, bool isBuff)
		{
			this.type = type;
			Power = power;
			Duration = duration;
			Delay = delay;
			Period = period;
			Attacker = attacker;
			this.isBuff = isBuff;
		}

		public bool IsFinished
		{
			get { return isFinished; }
		}

		/// <summary>Seconds left, or -1 for an effect that lasts forever.</summary>
		public float TimeLeft
		{
			get { return LastingForever ? -1f : Mathf.Max(0f, Delay + Duration - elapsed); }
		}

		/// <summary>One icon per type and sign: buffs and debuffs of a type are shown apart.</summary>
		public int GetTypeCode()
		{
			return (int)type * 2 + (isBuff ? 1 : 0);
		}

		public virtual BaseDebuff Clone()
		{
			BaseDebuff copy = (BaseDebuff)MemberwiseClone();
			copy.elapsed = 0f;
			copy.nextTickTime = 0f;
			copy.isStarted = false;
			copy.isFinished = false;
			copy.appliedPower = 0f;
			copy.owner = null;
			return copy;
		}

		/// <summary>
		/// Advances the effect by deltaTime; returns false once it has ended.
		/// </summary>
		public bool Tick(ISupportDebuffs target, float deltaTime)
		{
			if (isFinished)
				return false;

			elapsed += deltaTime;
			if (elapsed < Delay)
				return true;

			if (!isStarted)
			{
				isStarted = true;
				owner = target;
				appliedPower = Power;
				applyModifier(target, appliedPower, true);
				OnStart(target);
				nextTickTime = Delay;
			}

			if (Period > 0f)
			{
				while (elapsed >= nextTickTime && !isFinished)
				{
					OnPeriod(target);
					nextTickTime += Period;
				}
			}

			if (!LastingForever && elapsed >= Delay + Duration)
				Clear(target);

			return !isFinished;
		}

		/// <summary>
		/// Ends the effect now and takes its modifier off the target.
		/// </summary>
		public virtual void Clear(ISupportDebuffs target)
		{
			if (isFinished)
				return;
			isFinished = true;
			if (isStarted)
			{
				applyModifier(target, appliedPower, false);
				OnEnd(target);
			}
		}

		/// <summary>
		/// Changes the strength of a running effect; the modifier on the target follows.
		/// </summary>
		public virtual void UpgradeDebuff(float newPower)
		{
			if (isStarted && !isFinished && owner != null)
			{
				applyModifier(owner, appliedPower, false);
				appliedPower = newPower;
				applyModifier(owner, appliedPower, true);
			}
			Power = newPower;
		}

		// The target the effect was started on, so an upgrade can move its modifier.
		private ISupportDebuffs owner;

		protected virtual void OnStart(ISupportDebuffs target)
		{
		}

		protected virtual void OnEnd(ISupportDebuffs target)
		{
		}

		/// <summary>
		/// Work done each period: damage, healing and need changes.
		/// </summary>
		protected virtual void OnPeriod(ISupportDebuffs target)
		{
			switch (type)
			{
				case DebuffType.DAMAGE:
				case DebuffType.DOTDAMAGE:
				case DebuffType.POISON:
				case DebuffType.BLEED:
				case DebuffType.AOE:
				case DebuffType.DOTAOE:
					target.ApplyDamage(Attacker, Power, DamageType, false, Reason, true, false, 0f, null);
					break;
				case DebuffType.DOTHEAL:
				case DebuffType.PERIODICHEAL:
					Heal(target, Power);
					break;
				case DebuffType.MORALE:
					target.ChangeMorale(Power, Reason);
					break;
				case DebuffType.SATIATION:
					target.ChangeSatiation(Power, Reason);
					break;
			}
		}

		protected static void Heal(ISupportDebuffs target, float amount)
		{
			if (target.IsPlayer && FPSPlayer.Instance != null)
				FPSPlayer.Instance.HealPlayer(amount);
			else
				target.ApplyDamage(null, -amount, DamageType.NOTYPE, false, DeathReason.UNKNOWN, true, false, 0f, null);
		}

		/// <summary>
		/// Multiplier effects multiply the target's factor by their power while they run; state
		/// effects set a flag. bApply false takes the effect back off.
		/// </summary>
		private void applyModifier(ISupportDebuffs target, float power, bool bApply)
		{
			if (target == null)
				return;
			float factor = power == 0f ? 1f : (bApply ? power : 1f / power);
			switch (type)
			{
				case DebuffType.SLOWDOWN: target.SlowdownMultiplier *= factor; break;
				case DebuffType.STRENGTHDOWN: target.StrengthMultiplier *= factor; break;
				case DebuffType.VITALITYDOWN: target.VitalityMultiplier *= factor; break;
				case DebuffType.STAMINADOWN: target.StaminaMultiplier *= factor; break;
				case DebuffType.ACCURACYDOWN: target.AccuracyMultiplier *= factor; break;
				case DebuffType.RECOILDOWN: target.RecoilMultiplier *= factor; break;
				case DebuffType.GETDRUNK: target.DrunkMultiplier *= factor; break;
				case DebuffType.SILENCER: target.SilencerMult *= factor; break;
				case DebuffType.INVISIBILITY: target.InvisibleMult *= factor; break;
				case DebuffType.MELEEDAMAGE: target.MeleeDamageMultiplier *= factor; break;
				case DebuffType.WEAPONDURABILITY: target.WeaponDurabMultiplier *= factor; break;
				case DebuffType.ARMORDURABILITY: target.ArmorDurabMultiplier *= factor; break;
				case DebuffType.CRAFTSPEED: target.CraftSpeedMultiplier *= factor; break;
				case DebuffType.RADIATIONMULT: target.RadiationMult *= factor; break;
				case DebuffType.FULLRESISTANCE: target.FullResistance += bApply ? power : -power; break;
				case DebuffType.BLACKOUT: target.BlackoutPower += bApply ? power : -power; break;
				case DebuffType.OVERWEIGHT: target.OverweightValue += bApply ? power : -power; break;
				case DebuffType.PARALYZATION: target.IsParalyzed = bApply; break;
				case DebuffType.KNOCKDOWN: target.IsKnockedDown = bApply; break;
				case DebuffType.RADIATIONBLOCK: target.RadiationBlock = bApply; break;
				case DebuffType.MORALEREDUCTIONBLOCK: target.MoraleReductionBlock = bApply; break;
				case DebuffType.RESISTANCE:
					if (DamageType != DamageType.NOTYPE)
						target.AddDamageMod(DamageType, power, !bApply);
					break;
			}
		}

		public virtual void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
		{
			ItemCharacteristic characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("Debuffs/" + type + (isBuff ? "_BUFF" : string.Empty));
			// Multipliers show their change in percent (0.7 is "-30%"), amounts show the amount.
			if (isMultiplier(type))
				characteristic.Value = Power != 1f ? Mathf.RoundToInt((Power - 1f) * 100f).ToString("+0;-0") + "%" : string.Empty;
			else
				characteristic.Value = Power != 0f ? Power.ToString("0.#") : string.Empty;
			characteristicsList.Add(characteristic);
		}

		private static bool isMultiplier(DebuffType debuffType)
		{
			switch (debuffType)
			{
				case DebuffType.SLOWDOWN:
				case DebuffType.STRENGTHDOWN:
				case DebuffType.VITALITYDOWN:
				case DebuffType.STAMINADOWN:
				case DebuffType.ACCURACYDOWN:
				case DebuffType.RECOILDOWN:
				case DebuffType.GETDRUNK:
				case DebuffType.SILENCER:
				case DebuffType.INVISIBILITY:
				case DebuffType.MELEEDAMAGE:
				case DebuffType.WEAPONDURABILITY:
				case DebuffType.ARMORDURABILITY:
				case DebuffType.CRAFTSPEED:
				case DebuffType.RADIATIONMULT:
					return true;
			}
			return false;
		}

		public virtual void Save(BinaryWriter writer)
		{
			writer.Write((int)type);
			writer.Write(isBuff);
			writer.Write(IsHidden);
			writer.Write(IsIsolated);
			writer.Write(LastingForever);
			writer.Write(Duration);
			writer.Write(Delay);
			writer.Write(Period);
			writer.Write(Power);
			writer.Write((int)DamageType);
		}

		public virtual void Load(BinaryReader reader)
		{
			type = (DebuffType)reader.ReadInt32();
			isBuff = reader.ReadBoolean();
			IsHidden = reader.ReadBoolean();
			IsIsolated = reader.ReadBoolean();
			LastingForever = reader.ReadBoolean();
			Duration = reader.ReadSingle();
			Delay = reader.ReadSingle();
			Period = reader.ReadSingle();
			Power = reader.ReadSingle();
			DamageType = (DamageType)reader.ReadInt32();
		}
	}
}

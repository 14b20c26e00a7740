/*
 * Holds the effects an item carries, hands them to a target and decides whether using the item now
 * would change anything. SetDamageSource stamps source, reason and attacker on the stored effects,
 * so it has to run before ApplyDebuffs if the applied effects are to carry them. The list is
 * written as a count followed by each effect's type and data. It is read back in the same order,
 * with DebuffsDescriptions.CreateDebuff building each effect from its type before the effect loads
 * its own data.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// The effects an item (a remedy) applies when used, kept with the item and saved with it.
	/// </summary>
	public class IndependentDebuffsManager
	{
		public List<BaseDebuff> DebuffsList = new List<BaseDebuff>();

		public IndependentDebuffsManager Clone()
		{
			// Each stored effect goes through its own Clone, so the new manager's list holds
			// different instances from this one's.
			IndependentDebuffsManager copy = new IndependentDebuffsManager();
			for (int i = 0; i < DebuffsList.Count; i++)
				copy.DebuffsList.Add(DebuffsList[i].Clone());
			return copy;
		}

		public void SetDamageSource(DebuffSource source, DeathReason reason, Transform attacker)
		{
			for (int i = 0; i < DebuffsList.Count; i++)
			{
				DebuffsList[i].Source = source;
				DebuffsList[i].Reason = reason;
				DebuffsList[i].Attacker = attacker;
			}
		}

		public void ApplyDebuffs(ISupportDebuffs target)
		{
			// Each target receives a Clone of the stored effect, not the stored instance.
			for (int i = 0; i < DebuffsList.Count; i++)
				target.ApplyDebuff(DebuffsList[i].Clone());
		}

		/// <summary>
		/// Whether using the item would do anything: it cures something the player has, restores
		/// something that is not full, or gives an effect that is not already running.
		/// </summary>
		public bool CheckIfIsNeeded(DebuffsController controller)
		{
			PlayerData target = controller.Owner;
			// Returns true at the first effect that would matter, so an empty list gives false.
			for (int i = 0; i < DebuffsList.Count; i++)
			{
				BaseDebuff debuff = DebuffsList[i];
				switch (debuff.type)
				{
					case DebuffType.CANCELLER:
						// For a canceller, Power holds the debuff type to look for, rounded to a
						// whole number. For example, a Power of 2.0 counts effects of type 2.
						if (controller.GetDebuffsCount((DebuffType)Mathf.RoundToInt(debuff.Power), false) > 0)
							return true;
						break;
					case DebuffType.DOTHEAL:
					case DebuffType.PERIODICHEAL:
						if (target.HP < target.MaxHP)
							return true;
						break;
					case DebuffType.MORALE:
						// A lowering effect always counts; a raising one counts only while the
						// value is below 100.
						if (debuff.Power < 0f || target.Morale < 100f)
							return true;
						break;
					case DebuffType.SATIATION:
						if (debuff.Power < 0f || target.Satiation < 100f)
							return true;
						break;
					case DebuffType.RADIATION:
						// A harmful radiation effect always counts; a beneficial one only while
						// the radiation level is above 0.
						if (!debuff.isBuff || target.RadiationLevel > 0f)
							return true;
						break;
					default:
						// A harmful effect is always needed; a buff counts only when none of its
						// type is running.
						if (!debuff.isBuff || controller.GetDebuffsCount(debuff.type, true) == 0)
							return true;
						break;
				}
			}
			return false;
		}

		public void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
		{
			for (int i = 0; i < DebuffsList.Count; i++)
				if (!DebuffsList[i].IsHidden)
					DebuffsList[i].GetCharacteristics(ref characteristicsList);
		}

		public void SaveToFile(BinaryWriter writer)
		{
			writer.Write(DebuffsList.Count);
			for (int i = 0; i < DebuffsList.Count; i++)
			{
				writer.Write((int)DebuffsList[i].type);
				DebuffsList[i].Save(writer);
			}
		}

		public void LoadFromFile(BinaryReader reader)
		{
			// Cleared first, so loading into a used manager replaces its effects rather than
			// appending to them.
			DebuffsList.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BaseDebuff debuff = DebuffsDescriptions.CreateDebuff((DebuffType)reader.ReadInt32());
				debuff.Load(reader);
				DebuffsList.Add(debuff);
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Effects an attack carries (a weapon's poison, a trap's shock): each hit applies a copy of
	/// every effect to the target with the given chance.
	/// </summary>
	public class DebuffsManager : CachedMonoBehaviour
	{
		public List<BaseDebuff> DebuffsList = new List<BaseDebuff>();
		/// <summary>Chance in [0, 1] that a hit applies the effects.</summary>
		public float Chance = 1f;
		public DebuffSource Source = DebuffSource.GAMEOBJECT;
		public DeathReason Reason = DeathReason.UNKNOWN;

		public void ProcessAttack(ISupportDebuffs target)
		{
			if (target == null || DebuffsList.Count == 0 || Random.value > Chance)
				return;
			for (int i = 0; i < DebuffsList.Count; i++)
			{
				BaseDebuff debuff = DebuffsList[i].Clone();
				debuff.Source = Source;
				debuff.Reason = Reason;
				debuff.Attacker = CachedTransform;
				target.ApplyDebuff(debuff);
			}
		}

		/// <summary>
		/// Mobs run no effects of their own: a hit deals the damage the damaging effects would
		/// deal over their whole duration at once.
		/// </summary>
		public void ProcessAttack(CharacterDamage target)
		{
			if (target == null || DebuffsList.Count == 0 || Random.value > Chance)
				return;
			for (int i = 0; i < DebuffsList.Count; i++)
			{
				BaseDebuff debuff = DebuffsList[i];
				if (debuff.isBuff)
					continue;
				if (debuff.type != DebuffType.DAMAGE && debuff.type != DebuffType.DOTDAMAGE &&
					debuff.type != DebuffType.POISON && debuff.type != DebuffType.BLEED)
					continue;
				int ticks = debuff.Period > 0f ? Mathf.Max(1, Mathf.FloorToInt(debuff.Duration / debuff.Period)) : 1;
				target.ApplyDamage(debuff.Power * ticks, Vector3.zero, null, debuff.DamageType, 0f, true);
			}
		}
	}
}

using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// An effect whose strength follows a value that changes over time (weight carried, morale);
	/// the owner raises or lowers it in place with UpgradeDebuff instead of stacking new ones.
	/// </summary>
	public class TimeDependentDebuff : BaseDebuff
	{
		public TimeDependentDebuff()
		{
		}

		public TimeDependentDebuff(DebuffType type, float power, float duration, float delay, float period, Transform attacker, bool isBuff)
			: base(type, power, duration, delay, period, attacker, isBuff)
		{
		}
	}
}

using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Multiplies the target's movement speed by its power while it runs.
	/// </summary>
	public class SlowdownDebuff : TimeDependentDebuff
	{
		public SlowdownDebuff()
		{
			type = DebuffType.SLOWDOWN;
		}

		public SlowdownDebuff(float speedFactor, float duration, float delay, float period, Transform attacker, bool isBuff)
			: base(DebuffType.SLOWDOWN, speedFactor, duration, delay, period, attacker, isBuff)
		{
		}
	}
}

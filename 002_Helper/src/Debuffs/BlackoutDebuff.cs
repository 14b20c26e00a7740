using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Darkens the player's view while it runs: it registers a blackout of its kind with the
	/// player's data on start and removes it at the end. Power is how close the darkness comes.
	/// </summary>
	public class BlackoutDebuff : BaseDebuff
	{
		public BlackoutTypes BlackoutType;

		public BlackoutDebuff()
		{
			type = DebuffType.BLACKOUT;
		}

		public BlackoutDebuff(BlackoutTypes blackoutType, float power, float duration, float delay, float period, Transform attacker, bool isBuff)
			: base(DebuffType.BLACKOUT, power, duration, delay, period, attacker, isBuff)
		{
			BlackoutType = blackoutType;
		}

		protected override void OnStart(ISupportDebuffs target)
		{
			PlayerData playerData = target as PlayerData;
			if (playerData != null)
				playerData.AddBlackout(BlackoutType);
		}

		protected override void OnEnd(ISupportDebuffs target)
		{
			PlayerData playerData = target as PlayerData;
			if (playerData != null)
				playerData.RemoveBlackout(BlackoutType);
		}
	}
}

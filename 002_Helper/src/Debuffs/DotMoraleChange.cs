using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Changes morale by moraleAmount every period (one second unless set) while it runs.
	/// </summary>
	public class DotMoraleChange : BaseDebuff
	{
		public DotMoraleChange()
		{
			type = DebuffType.MORALE;
			Period = 1f;
		}

		public DotMoraleChange(float moraleAmount, float delay, Transform attacker, bool isBuff)
			: base(DebuffType.MORALE, moraleAmount, 0f, delay, 1f, attacker, isBuff)
		{
		}

		public float moraleAmount
		{
			get { return Power; }
			set { Power = value; }
		}
	}
}

using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Changes satiation by satiationAmount every period (one second unless set) while it runs.
	/// </summary>
	public class DotSatiationChange : BaseDebuff
	{
		public DotSatiationChange()
		{
			type = DebuffType.SATIATION;
			Period = 1f;
		}

		public DotSatiationChange(float satiationAmount, float delay, Transform attacker, bool isBuff)
			: base(DebuffType.SATIATION, satiationAmount, 0f, delay, 1f, attacker, isBuff)
		{
		}

		public float satiationAmount
		{
			get { return Power; }
			set { Power = value; }
		}
	}
}

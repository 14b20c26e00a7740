namespace Debuffs
{
	/// <summary>
	/// Fog around the player on low-end devices; SlowMultiplicator is the current fog distance
	/// factor, updated every frame by the day cycle.
	/// </summary>
	public class FoggyEffect : BaseDebuff
	{
		public FoggyEffect()
		{
			type = DebuffType.FOGGY;
			IsHidden = true;
		}

		public FoggyEffect(float distanceMultiplier, float duration)
			: base(DebuffType.FOGGY, distanceMultiplier, duration, 0f, 0f, null, false)
		{
			IsHidden = true;
		}

		public float SlowMultiplicator
		{
			get { return Power; }
			set { Power = value; }
		}
	}
}

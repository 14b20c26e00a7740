using Debuffs;

/// <summary>
/// Heals HealAmount once per (long) period for as long as it lasts.
/// </summary>
public class PeriodicHeal : BaseDebuff
{
	public PeriodicHeal()
	{
		type = DebuffType.PERIODICHEAL;
		isBuff = true;
		Period = 10f;
	}

	public float HealAmount
	{
		get { return Power; }
		set { Power = value; }
	}
}

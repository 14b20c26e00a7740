using Debuffs;

/// <summary>
/// Heals HealAmount every period while it runs.
/// </summary>
public class DotHeal : BaseDebuff
{
	public DotHeal()
	{
		type = DebuffType.DOTHEAL;
		isBuff = true;
		Period = 1f;
	}

	public float HealAmount
	{
		get { return Power; }
		set { Power = value; }
	}
}

using UnityEngine;

/// <summary>
/// The older mob brain (see MobBrain). It keeps an aggression value that noises and hits raise and
/// time lowers; from half the limit the mob looks for the player, from the limit it attacks.
/// </summary>
public class AI : MobBrain<AI>
{
	public int MyMobType;
	public int EnemyType;
	public float toMeleeRange = 20f;
	public float attackRange = 20f;
	public float HearingRange = 30f;
	public float HearingMult = 1f;
	public float OnHitAgresstion = 20f;
	public float Mass = 1f;
	public float MinSeeingCone = 20f;
	public float MaxSeeingCone = 180f;
	public float MinNoConeRadius;
	public float MaxNoConeRadius;

	/// <summary>Aggression at which the mob attacks.</summary>
	public float AggressionLimit = 100f;
	/// <summary>Aggression lost per second.</summary>
	public float AgressionDecay = 2f;
	public float agression;

	protected override float CurrentAgression
	{
		get { return agression; }
		set { agression = value; }
	}

	protected override float AgressionDecayPerSecond
	{
		get { return AgressionDecay; }
	}

	protected override float LookingAgression
	{
		get { return AggressionLimit * 0.5f; }
	}

	protected override float AttackingAgression
	{
		get { return AggressionLimit; }
	}

	protected override float MeleeReach
	{
		get { return attackRange; }
	}

	/// <summary>
	/// Every mob and anomaly that hears the noise grows angrier by its points; the player's own
	/// noise level hears it too.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		for (int i = 0; i < activeMobs.size; i++)
		{
			AI mob = activeMobs.buffer[i];
			float range = Mathf.Min(data.HearingRange, mob.HearingRange) * mob.HearingMult;
			if ((mob.CachedTransform.position - data.Position).sqrMagnitude <= range * range)
				mob.agression += data.AgressionPoints;
		}
		BetterAI.ForeachActiveMob(delegate(BetterAI mob) { mob.AgressionProperties.HearSound(data); });
		Anomalies.RandomAnomaly.ProcessSounds(data);
		FPSPlayer.OnHeardSound(data);
	}
}

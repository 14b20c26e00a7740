using System;
using UnityEngine;

/// <summary>
/// The older mob brain. It keeps an aggression value that noises and hits raise and time lowers;
/// the value decides the mob's state, and every active mob is counted per state in
/// MobStatesCounter. Movement and attacks are the engine's part and are not simulated here.
/// </summary>
public class AI : CachedMonoBehaviour
{
	public static int[] MobStatesCounter = new int[8];
	private static BetterList<AI> activeMobs = new BetterList<AI>();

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

	private MobState state = MobState.Undefined;

	public static void ForeachActiveMob(Action<AI> action)
	{
		for (int i = 0; i < activeMobs.size; i++)
			action(activeMobs.buffer[i]);
	}

	/// <summary>
	/// Adds every active mob within the squared distance of the player; with bSkipIdle, calm mobs
	/// are left out.
	/// </summary>
	public static void GetNPCSNearPlayer(float sqrMaxDistance, bool bSkipIdle, ref BetterList<NearbyMobData> nearbyMobs)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < activeMobs.size; i++)
		{
			AI mob = activeMobs.buffer[i];
			if (bSkipIdle && mob.state == MobState.Idle)
				continue;
			float sqrDistance = (mob.CachedTransform.position - playerPosition).sqrMagnitude;
			if (sqrDistance <= sqrMaxDistance)
				nearbyMobs.Add(new NearbyMobData(mob.CachedTransform, mob.state, sqrDistance));
		}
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

	protected virtual void OnEnable()
	{
		activeMobs.Add(this);
		setState(computeState());
	}

	protected virtual void OnDisable()
	{
		activeMobs.Remove(this);
		setState(MobState.Undefined);
	}

	protected virtual void Update()
	{
		if (agression > 0f)
			agression = Mathf.Max(0f, agression - AgressionDecay * Time.deltaTime);
		setState(computeState());
	}

	private MobState computeState()
	{
		if (agression >= AggressionLimit)
			return MobState.Attacking;
		if (agression >= AggressionLimit * 0.5f)
			return MobState.LookingForPlayer;
		if (agression > 0.0001f)
			return MobState.Angry;
		return MobState.Idle;
	}

	private void setState(MobState newState)
	{
		if (state == newState)
			return;
		if (state >= 0)
			MobStatesCounter[(int)state]--;
		state = newState;
		if (state >= 0)
			MobStatesCounter[(int)state]++;
	}
}

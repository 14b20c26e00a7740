using System;
using UnityEngine;

/// <summary>
/// What both mob brains (AI and BetterAI) share: an aggression value that time lowers sets the mob's
/// state, and every active mob of a kind T is counted per state in that kind's MobStatesCounter.
/// A mob looking for the player runs toward it; an attacking mob in reach strikes it with its
/// NPCAttack's damage once every AttackCooldown seconds.
/// </summary>
public abstract class MobBrain<T> : CachedMonoBehaviour where T : MobBrain<T>
{
	public static int[] MobStatesCounter = new int[8];
	protected static BetterList<T> activeMobs = new BetterList<T>();

	protected MobState state = MobState.Undefined;

	/// <summary>Metres a second the mob runs toward its target.</summary>
	public float RunSpeed = 3f;
	/// <summary>Seconds between two strikes.</summary>
	public float AttackCooldown = 1f;

	private float nextAttackTime;

	/// <summary>The mob's current aggression.</summary>
	protected abstract float CurrentAgression { get; set; }

	/// <summary>Aggression lost per second.</summary>
	protected abstract float AgressionDecayPerSecond { get; }

	/// <summary>Aggression from which the mob looks for the player.</summary>
	protected abstract float LookingAgression { get; }

	/// <summary>Aggression from which the mob attacks.</summary>
	protected abstract float AttackingAgression { get; }

	/// <summary>How near the target must be for a strike: the attack range the mob's description gives it.</summary>
	protected abstract float MeleeReach { get; }

	public static void ForeachActiveMob(Action<T> action)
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
			T mob = activeMobs.buffer[i];
			if (bSkipIdle && mob.state == MobState.Idle)
				continue;
			float sqrDistance = (mob.CachedTransform.position - playerPosition).sqrMagnitude;
			if (sqrDistance <= sqrMaxDistance)
				nearbyMobs.Add(new NearbyMobData(mob.CachedTransform, mob.state, sqrDistance));
		}
	}

	protected virtual void OnEnable()
	{
		activeMobs.Add((T)this);
		setState(computeState());
	}

	protected virtual void OnDisable()
	{
		activeMobs.Remove((T)this);
		setState(MobState.Undefined);
	}

	protected virtual void Update()
	{
		if (CurrentAgression > 0f)
			CurrentAgression = Mathf.Max(0f, CurrentAgression - AgressionDecayPerSecond * Time.deltaTime);
		setState(computeState());
		if (state >= MobState.LookingForPlayer)
			chaseAndAttack();
	}

	/// <summary>
	/// Turns to the player and runs up to its reach; in reach and attacking, it strikes with the
	/// attack's damage plus a random spread of -minDamageDelta..+maxDamageDelta.
	/// </summary>
	private void chaseAndAttack()
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (player == null || player.IsDead)
			return;
		Vector3 to = player.CachedTransform.position - CachedTransform.position;
		to.y = 0f;
		float distance = to.magnitude;
		if (distance > 0.001f)
			CachedTransform.rotation = Quaternion.LookRotation(to);
		if (distance > MeleeReach)
			CachedTransform.position += to / distance * Mathf.Min(RunSpeed * Time.deltaTime, distance - MeleeReach);
		else if (state == MobState.Attacking && Time.time >= nextAttackTime)
		{
			nextAttackTime = Time.time + AttackCooldown;
			NPCAttack attack = CachedGameObject.GetComponent<NPCAttack>();
			if (attack != null)
				player.ApplyDamage(CachedTransform, attack.damage + UnityEngine.Random.Range(-attack.minDamageDelta, attack.maxDamageDelta), attack.damageType, DeathReason.MONSTER, false);
		}
	}

	private MobState computeState()
	{
		float agression = CurrentAgression;
		if (agression >= AttackingAgression)
			return MobState.Attacking;
		if (agression >= LookingAgression)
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

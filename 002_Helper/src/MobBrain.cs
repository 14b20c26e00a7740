using System;
using UnityEngine;

/// <summary>
/// What both mob brains (AI and BetterAI) share: an aggression value that time lowers sets the mob's
/// state, and every active mob of a kind T is counted per state in that kind's MobStatesCounter.
/// Movement and attacks are the engine's part and are not simulated here.
/// </summary>
public abstract class MobBrain<T> : CachedMonoBehaviour where T : MobBrain<T>
{
	public static int[] MobStatesCounter = new int[8];
	protected static BetterList<T> activeMobs = new BetterList<T>();

	protected MobState state = MobState.Undefined;

	/// <summary>The mob's current aggression.</summary>
	protected abstract float CurrentAgression { get; set; }

	/// <summary>Aggression lost per second.</summary>
	protected abstract float AgressionDecayPerSecond { get; }

	/// <summary>Aggression from which the mob looks for the player.</summary>
	protected abstract float LookingAgression { get; }

	/// <summary>Aggression from which the mob attacks.</summary>
	protected abstract float AttackingAgression { get; }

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

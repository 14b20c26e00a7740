using System;
using UnityEngine;

/// <summary>
/// The newer mob brain. Its settings come in groups (vision, aggression, searching, kamikaze);
/// aggression rises with heard noises and hits, falls with time, and sets the mob's state, which
/// is counted per state in MobStatesCounter. Movement and attacks are the engine's part.
/// </summary>
public class BetterAI : CachedMonoBehaviour
{
	[Serializable]
	public class VisionSettings
	{
		public float visionRange = 20f;
		public float MinVisionCone = 20f;
		public float MaxVisionCone = 180f;
		public float MinNoConeRadius;
		public float MaxNoConeRadius;
	}

	[Serializable]
	public class AgressionSettings
	{
		public float HearingRange = 30f;
		public float SoundHearingMod = 1f;
		public float OnHitAgression = 20f;
		public float BuildingsAgression;
		public float BuildingsSqrRange;
		/// <summary>Aggression lost per second.</summary>
		public float Decay = 2f;

		[NonSerialized]
		public float Agression;
		[NonSerialized]
		public Vector3 LastKnownTargetPosition;
		[NonSerialized]
		public Transform Owner;

		public void JustAddAgression(float amount, Vector3 targetPosition)
		{
			Agression += amount;
			LastKnownTargetPosition = targetPosition;
		}

		public void HearSound(HeardSoundData data)
		{
			if (Owner == null)
				return;
			float range = Mathf.Min(data.HearingRange, HearingRange) * SoundHearingMod;
			if ((Owner.position - data.Position).sqrMagnitude <= range * range)
				JustAddAgression(data.AgressionPoints, data.Position);
		}
	}

	[Serializable]
	public class SearchingSettings
	{
		/// <summary>Aggression from which the mob goes looking for its target.</summary>
		public float MinAgression = 50f;
		/// <summary>Aggression from which it attacks.</summary>
		public float AttackAgression = 100f;
	}

	[Serializable]
	public class KamikazeSettings
	{
		public float ExplosionRadius;
		public float ExplosionDamage;
	}

	public static int[] MobStatesCounter = new int[8];
	public static Transform QTEMob;
	private static BetterList<BetterAI> activeMobs = new BetterList<BetterAI>();

	public int MyMobType;
	public int EnemyType;
	public VisionSettings VisionProperties = new VisionSettings();
	public AgressionSettings AgressionProperties = new AgressionSettings();
	public SearchingSettings SearchingProperties = new SearchingSettings();
	public KamikazeSettings Kamikaze = new KamikazeSettings();

	private MobState state = MobState.Undefined;

	public float Agression
	{
		get { return AgressionProperties.Agression; }
	}

	public static void ForeachActiveMob(Action<BetterAI> action)
	{
		for (int i = 0; i < activeMobs.size; i++)
			action(activeMobs.buffer[i]);
	}

	public static void GetNPCSNearPlayer(float sqrMaxDistance, bool bSkipIdle, ref BetterList<NearbyMobData> nearbyMobs)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < activeMobs.size; i++)
		{
			BetterAI mob = activeMobs.buffer[i];
			if (bSkipIdle && mob.state == MobState.Idle)
				continue;
			float sqrDistance = (mob.CachedTransform.position - playerPosition).sqrMagnitude;
			if (sqrDistance <= sqrMaxDistance)
				nearbyMobs.Add(new NearbyMobData(mob.CachedTransform, mob.state, sqrDistance));
		}
	}

	/// <summary>
	/// True when a mob that looks for or attacks the player is within the squared distance.
	/// </summary>
	public static bool IsDangerousMobNearPlayer(float sqrMaxDistance)
	{
		if (FPSPlayer.Instance == null)
			return false;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < activeMobs.size; i++)
		{
			BetterAI mob = activeMobs.buffer[i];
			if (mob.state >= MobState.LookingForPlayer &&
				(mob.CachedTransform.position - playerPosition).sqrMagnitude <= sqrMaxDistance)
				return true;
		}
		return false;
	}

	public static BetterAI GetClosestNPC(Vector3 point, float sqrMaxDistance)
	{
		BetterAI closest = null;
		float closestSqrDistance = sqrMaxDistance;
		for (int i = 0; i < activeMobs.size; i++)
		{
			BetterAI mob = activeMobs.buffer[i];
			float sqrDistance = (mob.CachedTransform.position - point).sqrMagnitude;
			if (sqrDistance <= closestSqrDistance)
			{
				closestSqrDistance = sqrDistance;
				closest = mob;
			}
		}
		return closest;
	}

	protected virtual void Awake()
	{
		AgressionProperties.Owner = CachedTransform;
	}

	protected virtual void OnEnable()
	{
		AgressionProperties.Owner = CachedTransform;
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
		if (AgressionProperties.Agression > 0f)
			AgressionProperties.Agression = Mathf.Max(0f, AgressionProperties.Agression - AgressionProperties.Decay * Time.deltaTime);
		setState(computeState());
	}

	private MobState computeState()
	{
		float agression = AgressionProperties.Agression;
		if (agression >= SearchingProperties.AttackAgression)
			return MobState.Attacking;
		if (agression >= SearchingProperties.MinAgression)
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

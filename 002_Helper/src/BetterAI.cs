using System;
using UnityEngine;

/// <summary>
/// The newer mob brain. Its settings come in groups (vision, aggression, searching, kamikaze);
/// aggression rises with heard noises and hits, falls with time, and sets the mob's state, which
/// is counted per state in MobStatesCounter; it chases and strikes as MobBrain does.
/// </summary>
public class BetterAI : MobBrain<BetterAI>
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

	public static Transform QTEMob;

	public int MyMobType;
	public int EnemyType;
	public VisionSettings VisionProperties = new VisionSettings();
	public AgressionSettings AgressionProperties = new AgressionSettings();
	public SearchingSettings SearchingProperties = new SearchingSettings();
	public KamikazeSettings Kamikaze = new KamikazeSettings();

	public float Agression
	{
		get { return AgressionProperties.Agression; }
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

	protected override float CurrentAgression
	{
		get { return AgressionProperties.Agression; }
		set { AgressionProperties.Agression = value; }
	}

	protected override float AgressionDecayPerSecond
	{
		get { return AgressionProperties.Decay; }
	}

	protected override float LookingAgression
	{
		get { return SearchingProperties.MinAgression; }
	}

	protected override float AttackingAgression
	{
		get { return SearchingProperties.AttackAgression; }
	}

	// The description's attack range, which its Init gives this brain as the vision range.
	protected override float MeleeReach
	{
		get { return VisionProperties.visionRange; }
	}

	protected override void OnEnable()
	{
		AgressionProperties.Owner = CachedTransform;
		base.OnEnable();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An interactive world object that weapons can break (trees, bushes, rocks, fences, doors...).
/// It keeps hit points, how well each weapon type works on it, and grows back RegenerationTime
/// seconds after it was destroyed. The active ones are indexed by type for the helper conditions,
/// and every hit is counted per object and weapon type.
/// </summary>
public class EntityController : CachedMonoBehaviour
{
	public enum EntityTypes
	{
		TREE = 0,
		BUSH = 1,
		ROCK = 2,
		GRASS = 3,
		MUSHROOM = 4,
		FENCE = 5,
		WALL = 6,
		DOOR = 7,
		ROOF = 8,
		FOUNDATION = 9,
		BEAM = 10,
		BARREL = 11,
		PIPE = 12,
		POWER_SOURCE = 13
	}

	[Serializable]
	public class WeaponModifier
	{
		public WeaponItem.Types WeaponType;
		public float DamageMultiplier = 1f;
		public float DurabilityModifier = 1f;
	}

	public static HashSet<EntityController> EntitiesSet = new HashSet<EntityController>();
	public static Dictionary<EntityTypes, HashSet<EntityController>> ActiveEntitiesMap = new Dictionary<EntityTypes, HashSet<EntityController>>();
	public static Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>> EntityHitsMap = new Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>>();

	public EntityTypes Type;
	public float MaxHP = 100f;
	public float HP = 100f;
	/// <summary>Seconds until a destroyed object is whole again; zero means it never grows back.</summary>
	public float RegenerationTime;
	/// <summary>Weapons listed here use their multipliers; the first listed is the optimal one.</summary>
	public List<WeaponModifier> WeaponModifiers = new List<WeaponModifier>();
	/// <summary>Multiplier for weapons that are not listed.</summary>
	public float DefaultDamageMultiplier = 1f;

	[NonSerialized]
	public float LastHitTime;
	private float regenerationTimeLeft;

	public bool IsVisibleByPlayer
	{
		get
		{
			Camera camera = Camera.main;
			if (camera == null || !CachedGameObject.activeInHierarchy)
				return false;
			Vector3 posOnScreen = camera.WorldToViewportPoint(CachedTransform.position);
			return posOnScreen.z > 0 && posOnScreen.x > 0 && posOnScreen.x < 1 && posOnScreen.y > 0 && posOnScreen.y < 1;
		}
	}

	public static void RegisterHit(EntityTypes type, WeaponItem.Types weaponType)
	{
		Dictionary<WeaponItem.Types, int> hits;
		if (!EntityHitsMap.TryGetValue(type, out hits))
		{
			hits = new Dictionary<WeaponItem.Types, int>();
			EntityHitsMap.Add(type, hits);
		}
		int count;
		hits.TryGetValue(weaponType, out count);
		hits[weaponType] = count + 1;
	}

	private WeaponModifier findModifier(WeaponItem.Types weaponType)
	{
		for (int i = 0; i < WeaponModifiers.Count; i++)
			if (WeaponModifiers[i].WeaponType == weaponType)
				return WeaponModifiers[i];
		return null;
	}

	public float GetDamageMultiplier(WeaponItem.Types weaponType)
	{
		WeaponModifier modifier = findModifier(weaponType);
		return modifier != null ? modifier.DamageMultiplier : DefaultDamageMultiplier;
	}

	public float GetDurabilityModifier(WeaponItem.Types weaponType)
	{
		WeaponModifier modifier = findModifier(weaponType);
		return modifier != null ? modifier.DurabilityModifier : 1f;
	}

	/// <summary>
	/// True when no weapon list is set or the weapon is the best listed one; optimalType gets the
	/// best listed weapon (NONE without a list).
	/// </summary>
	public bool IsOptimalWeaponType(WeaponItem.Types weaponType, out WeaponItem.Types optimalType)
	{
		optimalType = WeaponItem.Types.NONE;
		float best = float.MinValue;
		for (int i = 0; i < WeaponModifiers.Count; i++)
		{
			if (WeaponModifiers[i].DamageMultiplier > best)
			{
				best = WeaponModifiers[i].DamageMultiplier;
				optimalType = WeaponModifiers[i].WeaponType;
			}
		}
		return WeaponModifiers.Count == 0 || GetDamageMultiplier(weaponType) >= best;
	}

	public void ProcessHit()
	{
		LastHitTime = Time.time;
	}

	/// <summary>
	/// Lowers the hit points; at zero the object is destroyed and reported to the tasks manager.
	/// Returns true when this hit destroyed it.
	/// </summary>
	public bool ReduceHP(float damage)
	{
		if (HP <= 0f || damage <= 0f)
			return false;
		HP = Mathf.Max(0f, HP - damage);
		if (HP > 0f)
			return false;

		regenerationTimeLeft = RegenerationTime;
		removeFromActive();
		if (GameClient.HasPlayer && HUD.Instance != null)
			GameClient.player.tasksManager.OnDestroyedInteractiveObject(Type);
		return true;
	}

	public void OnTimeSkipped(float seconds)
	{
		regenerate(seconds);
	}

	protected virtual void Update()
	{
		regenerate(Time.deltaTime);
	}

	private void regenerate(float seconds)
	{
		if (HP > 0f || RegenerationTime <= 0f)
			return;
		regenerationTimeLeft -= seconds;
		if (regenerationTimeLeft <= 0f)
		{
			HP = MaxHP;
			addToActive();
		}
	}

	protected virtual void Awake()
	{
		HP = MaxHP;
	}

	protected virtual void OnEnable()
	{
		EntitiesSet.Add(this);
		if (HP > 0f)
			addToActive();
	}

	protected virtual void OnDisable()
	{
		EntitiesSet.Remove(this);
		removeFromActive();
	}

	private void addToActive()
	{
		HashSet<EntityController> set;
		if (!ActiveEntitiesMap.TryGetValue(Type, out set))
		{
			set = new HashSet<EntityController>();
			ActiveEntitiesMap.Add(Type, set);
		}
		set.Add(this);
	}

	private void removeFromActive()
	{
		HashSet<EntityController> set;
		if (ActiveEntitiesMap.TryGetValue(Type, out set))
			set.Remove(this);
	}
}

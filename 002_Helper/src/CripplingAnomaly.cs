/*
 * Damages the player and AI characters that enter the trigger, then waits CooldownTime before it
 * can hurt again. Each instance joins a static map keyed by type and moving flag in Awake and
 * leaves it in OnDestroy. A second map counts, per key, how many anomalies the player is inside.
 * Update ends the cooldown, applies growth from GrowthCurve and calls MoveMe, which does nothing
 * here. Radiation anomalies add RadiationPower to the shared RadiationFactor while the player is
 * inside.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An anomaly that hurts whoever steps into it, then rests for CooldownTime. It can grow
/// (GrowthCurve over its life) and move (MoveMe, done by subclasses). Anomalies are indexed by
/// type and by whether they move, and the player's entries are counted the same way for the
/// helper conditions. A radiation anomaly sets RadiationFactor while the player is inside.
/// </summary>
public class CripplingAnomaly : CachedMonoBehaviour
{
	/// <summary>
	/// Keyed by key(); lists are created on demand and kept even when empty.
	/// </summary>
	private static Dictionary<int, List<CripplingAnomaly>> anomaliesMap = new Dictionary<int, List<CripplingAnomaly>>();
	/// <summary>
	/// How many anomalies of each key the player is inside; a key is removed when its count reaches
	/// zero.
	/// </summary>
	private static Dictionary<int, int> enteredMap = new Dictionary<int, int>();

	/// <summary>Radiation the player takes from crippling anomalies (0 outside them).</summary>
	public static float RadiationFactor;

	public AnomalyTypes AnomalyType;
	public float Damage = 10f;
	public Debuffs.DamageType DamageType = Debuffs.DamageType.PHYSICAL;
	public float CooldownTime = 2f;
	/// <summary>Growth factor over the anomaly's life time; empty means no growth.</summary>
	public AnimationCurve GrowthCurve = new AnimationCurve();
	public float GrowthTime = 60f;
	public float RadiationPower = 1f;

	protected Vector3 myOrigPosition;
	protected Vector3 myOrigScale = Vector3.one;
	protected float mySize = 1f;
	/// <summary>
	/// Player hits and AI hits share this one cooldown: a hit on either starts it.
	/// </summary>
	protected bool onCooldown;

	private float cooldownEndTime;
	private float spawnTime;
	private bool bPlayerInside;
	/// <summary>
	/// AI objects that entered and have not left or died; each is damaged at most once per entry.
	/// </summary>
	private List<GameObject> victims = new List<GameObject>();

	public virtual bool IsMovingAnomaly
	{
		get { return false; }
	}

	public bool IsVisibleByPlayer
	{
		get
		{
			Camera camera = Camera.main;
			if (camera == null)
				return false;
			Vector3 posOnScreen = camera.WorldToViewportPoint(CachedTransform.position);
			// Positive depth and x and y strictly inside 0..1 mean in front of the camera and
			// within the frame; the frame edges count as outside.
			return posOnScreen.z > 0 && posOnScreen.x > 0 && posOnScreen.x < 1 && posOnScreen.y > 0 && posOnScreen.y < 1;
		}
	}

	private static int key(AnomalyTypes type, bool isMoving)
	{
		// Two slots per type: type 3 gives key 6 when still and 7 when moving.
		return (int)type * 2 + (isMoving ? 1 : 0);
	}

	public static List<CripplingAnomaly> GetAnomaliesByType(AnomalyTypes type, bool isMoving)
	{
		List<CripplingAnomaly> list;
		// Gives null when no anomaly with that key ever registered; a list that has emptied is
		// returned as it is.
		return anomaliesMap.TryGetValue(key(type, isMoving), out list) ? list : null;
	}

	public static int GetEnteredAnomaliesCount(AnomalyTypes type, bool isMoving)
	{
		int count;
		return enteredMap.TryGetValue(key(type, isMoving), out count) ? count : 0;
	}

	public static void ResetCounters()
	{
		// Instances keep their bPlayerInside flag, so a later exit finds no count to lower and
		// only reduces RadiationFactor, clamped at zero.
		enteredMap.Clear();
		RadiationFactor = 0f;
	}

	/// <summary>
	/// A dead mob stops being a victim of every anomaly.
	/// </summary>
	public static void OnNPCDeath(GameObject go)
	{
		foreach (KeyValuePair<int, List<CripplingAnomaly>> pair in anomaliesMap)
			for (int i = 0; i < pair.Value.Count; i++)
				pair.Value[i].EnemyDied(go);
	}

	protected virtual void Awake()
	{
		myOrigPosition = CachedTransform.position;
		myOrigScale = CachedTransform.localScale;
		mySize = Mathf.Max(myOrigScale.x, myOrigScale.z);
		spawnTime = Time.time;

		List<CripplingAnomaly> list;
		// IsMovingAnomaly must give the same value here and in OnDestroy, or the instance is
		// removed from the wrong list.
		int k = key(AnomalyType, IsMovingAnomaly);
		if (!anomaliesMap.TryGetValue(k, out list))
		{
			list = new List<CripplingAnomaly>();
			anomaliesMap.Add(k, list);
		}
		list.Add(this);
	}

	protected virtual void OnDestroy()
	{
		List<CripplingAnomaly> list;
		if (anomaliesMap.TryGetValue(key(AnomalyType, IsMovingAnomaly), out list))
			list.Remove(this);
		// Destroying the anomaly while the player is inside undoes the count and the radiation.
		if (bPlayerInside)
			onPlayerExit();
	}

	protected virtual void Update()
	{
		if (onCooldown && Time.time >= cooldownEndTime)
			onCooldown = false;

		if (GrowthCurve.length > 0 && GrowthTime > 0f)
		{
			// Elapsed time divided by GrowthTime is not clamped: with GrowthTime 60, 30 seconds
			// after spawn samples 0.5, and later times sample beyond 1.
			float growth = GrowthCurve.Evaluate((Time.time - spawnTime) / GrowthTime);
			// Growth multiplies the original size: 1.5 with an original of (2,1,2) gives mySize 3.
			mySize = Mathf.Max(myOrigScale.x, myOrigScale.z) * growth;
			ApplyGrowth(growth);
		}

		MoveMe(null);
	}

	protected virtual void ApplyGrowth(float growth)
	{
		CachedTransform.localScale = myOrigScale * growth;
	}

	protected virtual void MoveMe(float? _realTime)
	{
	}

	protected virtual void EnemyDied(GameObject go)
	{
		victims.Remove(go);
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		GameObject go = col.gameObject;
		if (go.layer == (int)CollisionLayer.Player && FPSPlayer.Instance != null && col.transform == FPSPlayer.Instance.CachedTransform)
		{
			// The count and the radiation change once per stay, while damage is tried on every
			// enter.
			if (!bPlayerInside)
			{
				bPlayerInside = true;
				int count;
				int k = key(AnomalyType, IsMovingAnomaly);
				// A missing key leaves count at 0, so the first entry stores 1.
				enteredMap.TryGetValue(k, out count);
				enteredMap[k] = count + 1;
				if (AnomalyType == AnomalyTypes.RADIATION)
					RadiationFactor += RadiationPower;
			}
			hurt(GameClient.player.PlayerData);
		}
		else if (go.layer == (int)CollisionLayer.AIPlayerView)
		{
			CharacterDamage cd = go.GetComponent<CharacterDamage>();
			// Objects without CharacterDamage are ignored, and a victim already inside is not hit
			// again until it leaves.
			if (cd != null && !victims.Contains(go))
			{
				victims.Add(go);
				// During the cooldown the mob is still recorded as a victim, so it takes no damage
				// from this entry at all.
				if (!onCooldown)
				{
					cd.ApplyDamage(Damage, Vector3.zero, CachedTransform, DamageType, 0f, false);
					startCooldown();
				}
			}
		}
	}

	protected virtual void OnTriggerExit(Collider col)
	{
		GameObject go = col.gameObject;
		// Any other collider, including the player when not marked inside, is removed from
		// victims; removing an absent object does nothing.
		if (bPlayerInside && FPSPlayer.Instance != null && col.transform == FPSPlayer.Instance.CachedTransform)
			onPlayerExit();
		else
			victims.Remove(go);
	}

	private void onPlayerExit()
	{
		bPlayerInside = false;
		int count;
		int k = key(AnomalyType, IsMovingAnomaly);
		if (enteredMap.TryGetValue(k, out count))
		{
			// At a count of 1 the key is removed, so GetEnteredAnomaliesCount falls back to 0.
			if (count > 1)
				enteredMap[k] = count - 1;
			else
				enteredMap.Remove(k);
		}
		if (AnomalyType == AnomalyTypes.RADIATION)
			RadiationFactor = Mathf.Max(0f, RadiationFactor - RadiationPower);
	}

	private void hurt(PlayerData target)
	{
		// Cooldown, a missing target and observer mode skip the damage, but the entry has already
		// been counted.
		if (onCooldown || target == null || FPSPlayer.IsObserverMode)
			return;
		target.ApplyDamage(CachedTransform, Damage, DamageType, false, DeathReason.ANOMALY, false, false, 0f, null);
		startCooldown();
	}

	private void startCooldown()
	{
		onCooldown = true;
		cooldownEndTime = Time.time + CooldownTime;
	}
}

using System.Collections.Generic;
using Anomalies;
using Debuffs;
using UnityEngine;

/// <summary>
/// What a random anomaly does to its victims: it applies copies of its effects, scaled by the
/// anomaly's strength, each time the conditions refresh them, hurts mobs directly, takes the
/// effects off a victim that leaves (unless they are meant to last), and can burst over an area.
/// </summary>
public class AnomalyEffectsController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
	public List<BaseDebuff> Effects = new List<BaseDebuff>();
	public float MobDamage = 10f;
	public DamageType MobDamageType = DamageType.PHYSICAL;
	public float AOERadius = 5f;
	public float AOEDamage = 30f;

	private Dictionary<GameObject, List<BaseDebuff>> appliedEffects = new Dictionary<GameObject, List<BaseDebuff>>();
	private HashSet<Collider> nutsInside = new HashSet<Collider>();

	public void RefreshEffects(AnomalyVictimData victim, float value)
	{
		if (victim == null || victim.VictimObject == null)
			return;
		float strength = myAnomaly != null ? Mathf.Max(0f, value) * myAnomaly.DamageGrowCoeff : value;

		if (victim.Target == null)
		{
			CharacterDamage cd = victim.VictimObject.GetComponent<CharacterDamage>();
			if (cd != null)
				cd.ApplyDamage(MobDamage * strength, Vector3.zero, CachedTransform, MobDamageType, 0f, false);
			return;
		}

		List<BaseDebuff> applied;
		if (!appliedEffects.TryGetValue(victim.VictimObject, out applied))
		{
			applied = new List<BaseDebuff>();
			appliedEffects.Add(victim.VictimObject, applied);
		}
		for (int i = 0; i < Effects.Count; i++)
		{
			BaseDebuff debuff = Effects[i].Clone();
			debuff.Power *= strength;
			debuff.Attacker = CachedTransform;
			debuff.Reason = DeathReason.ANOMALY;
			victim.Target.ApplyDebuff(debuff);
			applied.Add(debuff);
		}
	}

	/// <summary>
	/// A victim left: unless the anomaly's effects outlast it, the ones it got are ended.
	/// </summary>
	public void UnsetEffects(AnomalyVictimData victim)
	{
		List<BaseDebuff> applied;
		if (victim == null || victim.VictimObject == null || !appliedEffects.TryGetValue(victim.VictimObject, out applied))
			return;
		appliedEffects.Remove(victim.VictimObject);
		if (myAnomaly != null && !myAnomaly.EffectsEndInAnomaly)
			return;
		for (int i = 0; i < applied.Count; i++)
			applied[i].Clear(victim.Target);
	}

	/// <summary>
	/// A thrown nut sets the anomaly off unless another nut is already inside.
	/// </summary>
	public bool OnScrewNut(Transform nut, int anomalyID)
	{
		Collider col = nut != null ? nut.GetComponent<Collider>() : null;
		if (col == null)
			return false;
		bool bFirst = nutsInside.Count == 0;
		nutsInside.Add(col);
		return bFirst;
	}

	public void NutLeft(Collider col)
	{
		nutsInside.Remove(col);
	}

	public void AOEExplosion()
	{
		if (myAnomaly == null)
			return;
		Vector3 center = CachedTransform.position;
		float sqrRadius = AOERadius * AOERadius;
		if (FPSPlayer.Instance != null && GameClient.HasPlayer &&
			(FPSPlayer.Instance.CachedTransform.position - center).sqrMagnitude <= sqrRadius)
		{
			GameClient.player.PlayerData.ApplyDamage(CachedTransform, AOEDamage, DamageType.PHYSICAL, false, DeathReason.ANOMALY, false, false, 0f, null);
		}
		BetterList<AnomalyVictimData> victims = myAnomaly.VictimsList;
		for (int i = victims.size - 1; i >= 0; i--)
		{
			AnomalyVictimData victim = victims.buffer[i];
			if (victim.Target == null && victim.VictimObject != null)
			{
				CharacterDamage cd = victim.VictimObject.GetComponent<CharacterDamage>();
				if (cd != null)
					cd.ApplyDamage(AOEDamage, Vector3.zero, CachedTransform, DamageType.PHYSICAL, 0f, false);
			}
		}
	}
}

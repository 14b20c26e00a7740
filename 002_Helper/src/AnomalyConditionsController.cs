using System.Collections.Generic;
using Anomalies;
using UnityEngine;

/// <summary>
/// When a random anomaly acts. While someone is inside it refreshes their effects every
/// DebuffsRefreshPeriod; after each activation it rests for CooldownTime. Noises and shots make
/// it aggressive (Agression, 0..1, fading with time), a thrown nut sets it off, and a grown
/// anomaly may explode by itself.
/// </summary>
public class AnomalyConditionsController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;

	public float CooldownTime = 5f;
	public float DebuffsRefreshPeriod = 1f;
	public bool EffectsEndInAnomaly = true;
	public bool MayDropItem = true;
	public bool BonusOnCooldown;
	public bool BonusOnKill;
	public bool IsCraftSystem;
	public bool DoneCrafting;
	public List<AnomalyCraftCircle> CraftCircles = new List<AnomalyCraftCircle>();
	public bool UseSpontaniousExplosion;
	public float SpontaniousExplosionGrowth = 1f;
	/// <summary>Aggression at which Agression reaches 1.</summary>
	public float MaxAgression = 100f;
	/// <summary>Aggression lost per second.</summary>
	public float AgressionDecay = 5f;
	public float ShotsAgressionMultiplier = 2f;

	public float _agression;
	public float LastCooldownTime = -1000f;

	public EffectsRefresher refreshEffects;
	public ScrewNutEffects screwNutEffects;
	public AOEActivation aoeActivation;

	private float nextRefreshTime;

	public float Agression
	{
		get { return MaxAgression > 0f ? Mathf.Clamp01(_agression / MaxAgression) : 0f; }
	}

	/// <summary>Resting after an activation.</summary>
	public bool OnCooldown
	{
		get { return Time.time < LastCooldownTime + CooldownTime; }
	}

	/// <summary>Resting with nobody inside, so a new visitor is safe.</summary>
	public bool RealCooldown
	{
		get { return OnCooldown && (myAnomaly == null || myAnomaly.VictimsList.size == 0); }
	}

	/// <summary>Effects stop while resting.</summary>
	public bool StopEffects
	{
		get { return OnCooldown; }
	}

	public void HearSound(HeardSoundData data)
	{
		if (data.IsHeardAt(CachedTransform.position, 1f))
			_agression += data.AgressionPoints;
	}

	public void HearShots(HeardSoundData data)
	{
		if (data.IsHeardAt(CachedTransform.position, 1f))
			_agression += data.AgressionPoints * ShotsAgressionMultiplier;
	}

	public void OnScrewNut(Collider col, int id)
	{
		if (OnCooldown || col == null)
			return;
		if (screwNutEffects == null || screwNutEffects(col.transform, id))
			activate();
	}

	private void activate()
	{
		LastCooldownTime = Time.time;
	}

	protected virtual void Update()
	{
		if (_agression > 0f)
			_agression = Mathf.Max(0f, _agression - AgressionDecay * Time.deltaTime);

		if (myAnomaly == null)
			return;

		if (UseSpontaniousExplosion && SpontaniousExplosionGrowth != 0f && !OnCooldown &&
			myAnomaly.GrowthRelative >= 1f)
		{
			if (aoeActivation != null)
				aoeActivation();
			activate();
			return;
		}

		BetterList<AnomalyVictimData> victims = myAnomaly.VictimsList;
		if (victims.size == 0 || StopEffects || Time.time < nextRefreshTime)
			return;

		nextRefreshTime = Time.time + DebuffsRefreshPeriod;
		if (refreshEffects != null)
		{
			float strength = myAnomaly.GrowCurveValue;
			for (int i = victims.size - 1; i >= 0; i--)
				if (i < victims.size)
					refreshEffects(victims.buffer[i], strength);
		}
		activate();
	}
}

/*
 * Rates how noisy the surroundings are on a 0 to 1 scale, from the states of AI and BetterAI mobs
 * and from the player's aggression. Tick is called from outside and recomputes the value at most
 * once per UpdatePeriod seconds of real time. Tiers are checked in order: any attacking mob gives
 * 1, any mob looking for the player gives 0.9 to 1, angry mobs give 0.5 to 0.9, and otherwise the
 * player's own aggression gives 0 to 0.5.
 */
using System;
using UnityEngine;

/// <summary>
/// NoiseDetector is used to check mobs noise and calculate general noise loudness.
/// </summary>
public class NoiseDetector : MonoBehaviour
{
    /// <summary>
    /// Indices into the MobStatesCounter arrays of both AI classes.
    /// </summary>
    private const int AILookingForPlayerState = 2;
    private const int AIAttackingState = 3;
    private const int AIAngryMobsState = 1;

	public float PlayerAgrresionLimit = 20.0f;
	public float PlayerHearingRange = 50.0f;
	public float PlayerHearingModifier = 1.0f;
	public float PlayerMemoryModifier = 0.4f;

    public float MinPriorityMobDistance = 60.0f;
	public float UpdateFactorDeltaLimit = 0.3f;
	public float UpdatePeriod = 1.0f;

    AgressionLevelSList agression;
	float sqrMinPriorityMobDistance;
	float nextUpdateTime;

    public void Tick()
    {
        // Real time keeps the period independent of time scale; nextUpdateTime starts at 0, so the
        // first Tick updates at once.
        if (Time.realtimeSinceStartup >= nextUpdateTime)
        {
			updateNoiseFactor();
			nextUpdateTime = Time.realtimeSinceStartup + UpdatePeriod;
        }
    }


    void Awake()
    {
        // Squared once here so that distances can be compared without a square root; later changes
        // to MinPriorityMobDistance are not picked up.
        sqrMinPriorityMobDistance = MinPriorityMobDistance * MinPriorityMobDistance;
    }
    void updateNoiseFactor()
    {
        float curNoiseFactor = 0.0f;

		// Agressive mob - non-zero agression level.
		bool bHasAttackingMob = AI.MobStatesCounter[AIAttackingState] + BetterAI.MobStatesCounter[AIAttackingState] > 0;
		bool bHasLookingMob = !bHasAttackingMob && AI.MobStatesCounter[AILookingForPlayerState] + BetterAI.MobStatesCounter[AILookingForPlayerState] > 0;
		bool bHasAngryMobs = !bHasAttackingMob && !bHasLookingMob && AI.MobStatesCounter[AIAngryMobsState] + BetterAI.MobStatesCounter[AIAngryMobsState] > 0;

		if (bHasAttackingMob)
		{
			curNoiseFactor = 1;
		}
		else if (bHasLookingMob)
		{
			curNoiseFactor = 0.9f + UnityEngine.Random.Range(0.0f, 0.1f);
		}
		else if (bHasAngryMobs)
		{
            float cumulativeAggressionFactor = 0.0f;
            int agressiveMobsCount = 0;

			AI.ForeachActiveMob(delegate(AI npc)
			{
				if(npc.agression > 0.0001f)
				{
					float sqrMobDistance = (npc.CachedTransform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
					// Grows with distance and reaches 1 at MinPriorityMobDistance: with 60, a mob
					// 30 units away gives 900 / 3600 = 0.25.
					float playerDistanceFactor = Mathf.Clamp01(sqrMobDistance / sqrMinPriorityMobDistance);
					cumulativeAggressionFactor += Mathf.Clamp01(npc.agression / npc.AggressionLimit * playerDistanceFactor);

					agressiveMobsCount++;
				}
			});

			BetterAI.ForeachActiveMob(delegate(BetterAI npc)
            {
				if (npc.Agression > 0.0001f)
				{
					float sqrMobDistance = (npc.CachedTransform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
					float playerDistanceFactor = Mathf.Clamp01(sqrMobDistance / sqrMinPriorityMobDistance);
					cumulativeAggressionFactor += Mathf.Clamp01(npc.Agression / npc.SearchingProperties.MinAgression * playerDistanceFactor);

					agressiveMobsCount++;
				}
			});

			if (agressiveMobsCount > 0)
			{
				// Averages the per-mob factors into the range 0.5 to 0.9: one mob at half its
				// limit with a distance factor of 0.25 gives 0.125, so 0.5 + 0.125 * 0.4 = 0.55.
				curNoiseFactor = 0.5f + Mathf.Clamp01(cumulativeAggressionFactor / agressiveMobsCount) * 0.4f;
			}
			else
			{
				// The angry state was counted, but no active mob is above the aggression
				// threshold, so the player tier is used instead.
				curNoiseFactor = getPlayerNoiseFactor() * 0.5f;
			}
		}
		else
		{
			curNoiseFactor = getPlayerNoiseFactor() * 0.5f;
		}
    }

	float getPlayerNoiseFactor()
	{
		// For example, an aggression level of 10 with the default limit of 20 gives 0.5.
		return Mathf.Clamp01(FPSPlayer.Instance.Agression.agressionLevel / PlayerAgrresionLimit);
	}
}

using UnityEngine;

/// <summary>
/// Someone inside a random anomaly: the object, the effects target (the player's data, or null
/// for a mob) and when it entered.
/// </summary>
public class AnomalyVictimData
{
	public GameObject VictimObject;
	public ISupportDebuffs Target;
	public float EnterTime;

	public AnomalyVictimData(GameObject victimObject, ISupportDebuffs target)
	{
		VictimObject = victimObject;
		Target = target;
		EnterTime = Time.time;
	}
}

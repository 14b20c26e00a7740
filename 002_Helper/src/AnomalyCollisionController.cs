/*
 * Tracks which characters are inside a random anomaly's trigger. Entering screw nuts go to
 * onScrewNut with the anomaly's id, or -1 when it has none, and leaving nuts go to
 * myAnomaly.NutLeftAnomaly. The player and AI characters that carry CharacterDamage are each
 * stored once in victimsList. Only the player also raises RandomAnomaly.OnAnomalyTrigger, true on
 * entry and false on exit, while onAnomalyExit fires for every victim that leaves.
 */
using Anomalies;
using UnityEngine;

/// <summary>
/// The trigger volume of a random anomaly: it keeps the list of victims inside (the player and
/// mobs), reports entries and exits, and passes thrown screw nuts on to the anomaly's conditions.
/// </summary>
public class AnomalyCollisionController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
	public Collider collision;
	public float OrigSize = 1f;
	public Vector3 OrigScale = Vector3.one;
	public BetterList<AnomalyVictimData> victimsList = new BetterList<AnomalyVictimData>();

	public OnAnomalyExit onAnomalyExit;
	public OnScrewNut onScrewNut;

	protected virtual void Awake()
	{
		if (collision == null)
			collision = CachedGameObject.GetComponent<Collider>();
		OrigScale = CachedTransform.localScale;
		// OrigSize is the larger horizontal extent: a scale of (2,1,3) gives 3, and y is ignored.
		OrigSize = Mathf.Max(OrigScale.x, OrigScale.z);
	}

	private int findVictim(GameObject go)
	{
		// Scans only the filled part of the buffer, up to size; -1 means not found.
		for (int i = 0; i < victimsList.size; i++)
			if (victimsList.buffer[i].VictimObject == go)
				return i;
		return -1;
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		GameObject go = col.gameObject;
		if (go.tag == "ScrewNut")
		{
			if (onScrewNut != null)
				onScrewNut(col, myAnomaly != null ? myAnomaly.AnomalyID : -1);
			return;
		}

		ISupportDebuffs target = null;
		// Only a collider on the player's own transform counts as the player.
		if (go.layer == (int)CollisionLayer.Player && FPSPlayer.Instance != null && col.transform == FPSPlayer.Instance.CachedTransform)
		{
			// In observer mode the player is never recorded, so no trigger event is raised.
			if (FPSPlayer.IsObserverMode)
				return;
			target = GameClient.player.PlayerData;
		}
		else if (go.layer != (int)CollisionLayer.AIPlayerView || go.GetComponent<CharacterDamage>() == null)
		{
			return;
		}

		// Repeated enters from an object already recorded are ignored, so each object appears once
		// in the list.
		if (findVictim(go) >= 0)
			return;
		victimsList.Add(new AnomalyVictimData(go, target));
		if (target != null && myAnomaly != null)
			RandomAnomaly.OnAnomalyTrigger(true, myAnomaly.AnomalyID);
	}

	protected virtual void OnTriggerExit(Collider col)
	{
		GameObject go = col.gameObject;
		if (go.tag == "ScrewNut")
		{
			if (myAnomaly != null)
				myAnomaly.NutLeftAnomaly(col);
			return;
		}

		int index = findVictim(go);
		if (index < 0)
			return;
		AnomalyVictimData victim = victimsList.buffer[index];
		victimsList.RemoveAt(index);
		if (onAnomalyExit != null)
			onAnomalyExit(victim);
		// Only victims with a target, that is the player, report the exit.
		if (victim.Target != null && myAnomaly != null)
			RandomAnomaly.OnAnomalyTrigger(false, myAnomaly.AnomalyID);
	}
}

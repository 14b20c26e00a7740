using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place where the player comes back after death. The optimal zone is the nearest one to where
/// the player died (the last known position).
/// </summary>
public class ResurrectionZone : MonoBehaviour
{
	private static List<ResurrectionZone> allZones = new List<ResurrectionZone>();

	public static ResurrectionZone GetOptimalZone()
	{
		if (allZones.Count == 0)
			return null;
		if (FPSPlayer.Instance == null)
			return allZones[0];
		Vector3 player = FPSPlayer.Instance.LastKnownPosition;
		ResurrectionZone best = null;
		float bestSqr = float.MaxValue;
		for (int i = 0; i < allZones.Count; i++)
		{
			float sqr = (allZones[i].transform.position - player).sqrMagnitude;
			if (sqr < bestSqr)
			{
				bestSqr = sqr;
				best = allZones[i];
			}
		}
		return best;
	}

	void OnEnable()
	{
		allZones.Add(this);
	}

	void OnDisable()
	{
		allZones.Remove(this);
	}
}

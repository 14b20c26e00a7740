using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place the player can be evacuated from. GetSquareDistanceToNearestZone measures from the
/// player to the nearest active zone; it fails when there is no zone or no player.
/// </summary>
public class PlayerEvacuationZone : CachedMonoBehaviour
{
	private static List<PlayerEvacuationZone> allZones = new List<PlayerEvacuationZone>();

	public static bool GetSquareDistanceToNearestZone(out float sqrDistance)
	{
		sqrDistance = float.MaxValue;
		if (FPSPlayer.Instance == null || allZones.Count == 0)
			return false;
		Vector3 player = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < allZones.Count; i++)
			sqrDistance = Mathf.Min(sqrDistance, (allZones[i].CachedTransform.position - player).sqrMagnitude);
		return true;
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

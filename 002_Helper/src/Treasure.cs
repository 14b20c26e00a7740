using UnityEngine;

/// <summary>
/// A hidden treasure for the treasure detector: every enabled treasure is listed, and GetNearest
/// finds the one closest to a point.
/// </summary>
public class Treasure : CachedMonoBehaviour
{
	private static BetterList<Treasure> activeTreasures = new BetterList<Treasure>();

	void OnEnable()
	{
		if (!activeTreasures.Contains(this))
		{
			activeTreasures.Add(this);
		}
	}

	void OnDisable()
	{
		activeTreasures.Remove(this);
	}

	/// <summary>
	/// The enabled treasure nearest to the position within the squared distance (inclusive), or
	/// null; nearestDistanceSqr is its squared distance (0 when there is none).
	/// </summary>
	public static Treasure GetNearest(Vector3 position, float maxDistanceSqr, out float nearestDistanceSqr)
	{
		Treasure nearest = null;
		nearestDistanceSqr = 0f;
		for (int i = 0; i < activeTreasures.size; i++)
		{
			Treasure treasure = activeTreasures.buffer[i];
			if (treasure == null)
			{
				continue;
			}
			float distanceSqr = (treasure.CachedTransform.position - position).sqrMagnitude;
			if (distanceSqr <= maxDistanceSqr && (nearest == null || distanceSqr < nearestDistanceSqr))
			{
				nearest = treasure;
				nearestDistanceSqr = distanceSqr;
			}
		}
		return nearest;
	}
}

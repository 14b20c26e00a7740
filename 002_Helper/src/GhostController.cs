using UnityEngine;

/// <summary>
/// A special mob (the ghost). The helper asks how far the nearest one is, counting only those on
/// screen when asked to.
/// </summary>
public class GhostController : SpecialMobController<GhostController>
{
	public static float GetNearestGhostSqrDistance(Vector3 position, bool bVisibleOnly)
	{
		return GetNearestSqrDistance(position, bVisibleOnly);
	}
}

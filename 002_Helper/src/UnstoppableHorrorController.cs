using UnityEngine;

/// <summary>
/// A special mob (the horror). The helper asks how far the nearest one is, counting only those on
/// screen when asked to.
/// </summary>
public class UnstoppableHorrorController : SpecialMobController<UnstoppableHorrorController>
{
	public static float GetNearestHorrorSqrDistance(Vector3 position, bool bVisibleOnly)
	{
		return GetNearestSqrDistance(position, bVisibleOnly);
	}
}

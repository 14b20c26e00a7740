using UnityEngine;

/// <summary>
/// A mob found near the player: its transform, what it is doing and its squared distance.
/// </summary>
public struct NearbyMobData
{
	public Transform Trans;
	public MobState State;
	public float SquareDistance;

	public NearbyMobData(Transform trans, MobState state, float squareDistance)
	{
		Trans = trans;
		State = state;
		SquareDistance = squareDistance;
	}
}

using UnityEngine;

/// <summary>
/// A noise: where it was made, how far it carries, how long listeners remember it and how much
/// aggression it adds.
/// </summary>
public struct HeardSoundData
{
	public float HearingRange;
	public Vector3 Position;
	public float MemoryTime;
	public float AgressionPoints;
	/// <summary>True when the noise should reach listeners whatever blocks it.</summary>
	public bool IgnoreObstacles;

	public HeardSoundData(float hearingRange, Vector3 position, float memoryTime, float agressionPoints, bool ignoreObstacles)
	{
		HearingRange = hearingRange;
		Position = position;
		MemoryTime = memoryTime;
		AgressionPoints = agressionPoints;
		IgnoreObstacles = ignoreObstacles;
	}

	/// <summary>Whether a listener at listenerPosition whose hearing is scaled by hearingMod hears it.</summary>
	public bool IsHeardAt(Vector3 listenerPosition, float hearingMod)
	{
		float range = HearingRange * hearingMod;
		return (listenerPosition - Position).sqrMagnitude <= range * range;
	}
}

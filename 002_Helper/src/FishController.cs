using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fish swimming in the water. The fishing rod asks for the nearest one to its lure; a caught
/// fish leaves the water and comes back after RespawnTime, a fish that slipped swims on.
/// </summary>
public class FishController : CachedMonoBehaviour
{
	private static List<FishController> allFish = new List<FishController>();

	public FishTypes FishType = FishTypes.SMALL;
	public float RespawnTime = 300f;

	[System.NonSerialized]
	public bool HasBitten;
	private float respawnTime;

	public static FishController GetNearest(Vector3 position, out float sqrDistance)
	{
		FishController nearest = null;
		sqrDistance = float.MaxValue;
		for (int i = 0; i < allFish.Count; i++)
		{
			FishController fish = allFish[i];
			if (fish.respawnTime > 0f || fish.HasBitten)
				continue;
			float sqr = (fish.CachedTransform.position - position).sqrMagnitude;
			if (sqr < sqrDistance)
			{
				sqrDistance = sqr;
				nearest = fish;
			}
		}
		return nearest;
	}

	public void OnCaught()
	{
		HasBitten = false;
		respawnTime = Time.time + RespawnTime;
	}

	public void OnSlipped()
	{
		HasBitten = false;
	}

	void OnEnable()
	{
		allFish.Add(this);
	}

	void OnDisable()
	{
		allFish.Remove(this);
	}

	void Update()
	{
		if (respawnTime > 0f && Time.time >= respawnTime)
			respawnTime = 0f;
	}
}

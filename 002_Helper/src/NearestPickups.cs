using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Things lying in the world that the player can take by hand (pickups, landed throwables): once a
/// frame they are gathered into the nearest one within the manual pickup distance in view, and the
/// nearest one behind the player. Only those canTake allows count. With automatic pickup the one
/// the manual button would offer is taken by itself.
/// </summary>
public class NearestPickups<T> where T : CachedMonoBehaviour
{
	private readonly List<T> all = new List<T>();
	private readonly Predicate<T> canTake;
	private int lastAggregationFrame = -1;
	private T nearestVisible;
	private T nearestNonVisible;

	public NearestPickups(Predicate<T> canTake)
	{
		this.canTake = canTake;
	}

	public T NearestVisible
	{
		get { aggregate(); return nearestVisible; }
	}

	public T NearestNonVisible
	{
		get { aggregate(); return nearestNonVisible; }
	}

	/// <summary>With automatic pickup, whether the item is one the manual button would offer, to be taken by itself.</summary>
	public bool IsTakenAutomatically(T item)
	{
		return (item == NearestVisible || item == NearestNonVisible) && GlobalPlayerData.S.Settings.AutoLootPickup;
	}

	public void Add(T item)
	{
		all.Add(item);
	}

	public void Remove(T item)
	{
		all.Remove(item);
	}

	/// <summary>Removes the item; when it was one of the nearest, they are gathered anew.</summary>
	public void Forget(T item)
	{
		all.Remove(item);
		if (nearestVisible == item || nearestNonVisible == item)
			Reset();
	}

	public void Reset()
	{
		lastAggregationFrame = -1;
		nearestVisible = null;
		nearestNonVisible = null;
	}

	private void aggregate()
	{
		if (lastAggregationFrame == Time.frameCount)
			return;
		lastAggregationFrame = Time.frameCount;
		nearestVisible = null;
		nearestNonVisible = null;
		if (FPSPlayer.Instance == null)
			return;

		Transform player = FPSPlayer.Instance.CachedTransform;
		float maxSqr = GameSettings.S.SqrManualPickupMaxDistance;
		float bestVisible = maxSqr, bestNonVisible = maxSqr;
		for (int i = 0; i < all.Count; i++)
		{
			T item = all[i];
			if (!canTake(item))
				continue;
			Vector3 toItem = item.CachedTransform.position - player.position;
			float sqr = toItem.sqrMagnitude;
			if (Vector3.Dot(player.forward, toItem) >= 0f)
			{
				if (sqr <= bestVisible) { bestVisible = sqr; nearestVisible = item; }
			}
			else if (sqr <= bestNonVisible)
			{
				bestNonVisible = sqr;
				nearestNonVisible = item;
			}
		}
	}
}

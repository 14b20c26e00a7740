using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A special mob (the ghost). The helper asks how far the nearest one is, counting only those on
/// screen when asked to.
/// </summary>
public class GhostController : CachedMonoBehaviour
{
	private static List<GhostController> all = new List<GhostController>();

	public static float GetNearestGhostSqrDistance(Vector3 position, bool bVisibleOnly)
	{
		float result = float.MaxValue;
		Camera camera = Camera.main;
		for (int i = 0; i < all.Count; i++)
		{
			Vector3 mobPosition = all[i].CachedTransform.position;
			if (bVisibleOnly)
			{
				if (camera == null)
					continue;
				Vector3 onScreen = camera.WorldToViewportPoint(mobPosition);
				if (!(onScreen.z > 0 && onScreen.x > 0 && onScreen.x < 1 && onScreen.y > 0 && onScreen.y < 1))
					continue;
			}
			result = Mathf.Min(result, (mobPosition - position).sqrMagnitude);
		}
		return result;
	}

	void OnEnable()
	{
		all.Add(this);
	}

	void OnDisable()
	{
		all.Remove(this);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A special mob the helper watches: each kind T keeps the list of its enabled ones, so the helper can
/// ask how far the nearest one is, counting only those on screen when asked to.
/// </summary>
public abstract class SpecialMobController<T> : CachedMonoBehaviour where T : SpecialMobController<T>
{
	private static List<T> all = new List<T>();

	protected static float GetNearestSqrDistance(Vector3 position, bool bVisibleOnly)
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
		all.Add((T)this);
	}

	void OnDisable()
	{
		all.Remove((T)this);
	}
}

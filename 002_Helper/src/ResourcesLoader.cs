using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources once and keeps them until ClearAll, so objects spawned again and
/// again do not load their prefab each time.
/// </summary>
public static class ResourcesLoader
{
	private static readonly Dictionary<string, GameObject> loadedObjects = new Dictionary<string, GameObject>();

	/// <summary>
	/// The prefab at a Resources path, or null when there is none (a missing path is not looked up
	/// again until ClearAll).
	/// </summary>
	public static GameObject LoadGameObject(string path)
	{
		GameObject prefab;
		if (!loadedObjects.TryGetValue(path, out prefab))
		{
			prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("ResourcesLoader: no prefab at " + path);
			}
			loadedObjects.Add(path, prefab);
		}
		return prefab;
	}

	public static void ClearAll()
	{
		loadedObjects.Clear();
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A decal of a streamed map, created lazily when its chunk comes into view: the grid gives it
/// the objects it covers, then CreateDecal builds it over them.
/// </summary>
public class DynamicDecal : Decal
{
	[System.NonSerialized]
	public bool IsCreated;

	public void SetAffectedObjects(List<GameObject> objects)
	{
		affectedObjects = objects != null ? objects.ToArray() : null;
	}

	public void CreateDecal()
	{
		decalMode = DecalMode.Dynamic;
		if (bounds.size == Vector3.zero)
			CalculateBounds();
		IsCreated = true;
	}
}

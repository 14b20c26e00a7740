using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A kind of fire other than the campfire (fireplace, stove): it burns and is fed like a campfire
/// and keeps its own list of built ones of kind T.
/// </summary>
public abstract class FireKind<T> : Campfire where T : FireKind<T>
{
	protected static readonly List<T> fires = new List<T>();

	public static new T GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return findNearest(fires, position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	protected override void register()
	{
		fires.Add((T)this);
	}

	protected override void unregister()
	{
		fires.Remove((T)this);
	}

	public static new void Save(BinaryWriter writer, GameObject go)
	{
		saveFire(writer, go.GetComponent<T>());
	}

	public static new GameObject Load(BinaryReader reader)
	{
		return loadFire<T>(reader);
	}
}

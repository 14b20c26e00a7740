using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spatial index of a static (not streamed) map: the scene's renderers, decals and moving
/// anomaly areas are registered by their bounds in square cells of CellSize, so the objects in
/// a box can be found without scanning the whole scene.
/// </summary>
public class Grid : MonoBehaviour
{
	public static Grid grid;

	public float CellSize = 20f;

	private Dictionary<long, List<GameObject>> cells = new Dictionary<long, List<GameObject>>();
	private Dictionary<GameObject, Bounds> objectBounds = new Dictionary<GameObject, Bounds>();
	private List<Decal> decals = new List<Decal>();

	void Awake()
	{
		grid = this;
		BuildGridMeshRendereres(GetComponentsInChildren<MeshRenderer>());
	}

	void OnDestroy()
	{
		if (grid == this)
			grid = null;
	}

	private long key(int x, int z)
	{
		return ((long)x << 32) | (uint)z;
	}

	private void register(GameObject go, Bounds bounds)
	{
		if (go == null)
			return;
		objectBounds[go] = bounds;
		int xMin = Mathf.FloorToInt(bounds.min.x / CellSize), xMax = Mathf.FloorToInt(bounds.max.x / CellSize);
		int zMin = Mathf.FloorToInt(bounds.min.z / CellSize), zMax = Mathf.FloorToInt(bounds.max.z / CellSize);
		for (int x = xMin; x <= xMax; x++)
		{
			for (int z = zMin; z <= zMax; z++)
			{
				List<GameObject> cell;
				if (!cells.TryGetValue(key(x, z), out cell))
				{
					cell = new List<GameObject>();
					cells.Add(key(x, z), cell);
				}
				if (!cell.Contains(go))
					cell.Add(go);
			}
		}
	}

	public void BuildGridMeshRendereres(MeshRenderer[] renderers)
	{
		for (int i = 0; i < renderers.Length; i++)
			if (renderers[i] != null)
				register(renderers[i].gameObject, renderers[i].bounds);
	}

	public void RegisterDecal(Decal decal)
	{
		decals.Add(decal);
		register(decal.gameObject, decal.bounds);
	}

	public void RegisterRandomAnomaly(GameObject anomaly, Bounds area)
	{
		register(anomaly, area);
	}

	/// <summary>
	/// The registered objects whose bounds meet the box, each once (keyed by the object).
	/// </summary>
	public Hashtable GetObjectsInBounds(Bounds bounds)
	{
		Hashtable result = new Hashtable();
		int xMin = Mathf.FloorToInt(bounds.min.x / CellSize), xMax = Mathf.FloorToInt(bounds.max.x / CellSize);
		int zMin = Mathf.FloorToInt(bounds.min.z / CellSize), zMax = Mathf.FloorToInt(bounds.max.z / CellSize);
		for (int x = xMin; x <= xMax; x++)
		{
			for (int z = zMin; z <= zMax; z++)
			{
				List<GameObject> cell;
				if (!cells.TryGetValue(key(x, z), out cell))
					continue;
				for (int i = 0; i < cell.Count; i++)
				{
					GameObject go = cell[i];
					if (go == null || result.ContainsKey(go))
						continue;
					if (objectBounds[go].Intersects(bounds))
						result.Add(go, go);
				}
			}
		}
		return result;
	}
}

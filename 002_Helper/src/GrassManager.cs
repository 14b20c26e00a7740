using System.IO;
using UnityEngine;

/// <summary>
/// The grass types of the "Grass" data table (by byte identifier) and a pool of grass objects
/// per type: chunks take objects from the pool as the player comes near and give them back when
/// the player leaves. It also reads the grass layout of a streamed map.
/// </summary>
public class GrassManager : ISerializable
{
	private byte version = 0;
	private BetterList<GrassData> grassTypes = new BetterList<GrassData>();

	private static GrassManager instance;

	public static GrassManager S
	{
		get
		{
			if (instance == null)
			{
				instance = new GrassManager();
				instance.LoadData();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance == null)
			instance = new GrassManager();
		instance.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.GrassData, "Data", this, 0d);
	}

	/// <summary>
	/// The grass layout of a streamed map, from "&lt;gridDataPath&gt;Grass" in the resources;
	/// null when the map has none.
	/// </summary>
	public GridStreamingGrassData LoadGridGrassData(string gridDataPath)
	{
		TextAsset asset = Resources.Load<TextAsset>(gridDataPath + "Grass");
		if (asset == null)
			return null;
		GridStreamingGrassData data = new GridStreamingGrassData();
		using (MemoryStream stream = new MemoryStream(asset.bytes))
		{
			data.Load(new BinaryReader(stream));
		}
		return data;
	}

	/// <summary>
	/// A grass object of the type, from the pool or newly made; it comes inactive.
	/// </summary>
	public CachedGrassGameObject GetCachedGameObject(byte id)
	{
		GrassData type = id < grassTypes.size ? grassTypes[id] : null;
		if (type != null && type.CachedObjectsList.size > 0)
		{
			CachedGrassGameObject pooled = type.CachedObjectsList[type.CachedObjectsList.size - 1];
			type.CachedObjectsList.RemoveAt(type.CachedObjectsList.size - 1);
			return pooled;
		}

		GameObject go = null;
		if (type != null)
		{
			if (type.Prefab == null && type.PrefabName.Length > 0)
				type.Prefab = Resources.Load<GameObject>(type.PrefabName);
			if (type.Prefab != null)
				go = (GameObject)Object.Instantiate(type.Prefab);
		}
		if (go == null)
			go = new GameObject("Grass_" + id);
		go.SetActive(false);
		return new CachedGrassGameObject(id, go);
	}

	public void CacheGameObject(CachedGrassGameObject cached)
	{
		if (cached == null || cached.Go == null)
			return;
		cached.Go.SetActive(false);
		if (cached.ID < grassTypes.size)
			grassTypes[cached.ID].CachedObjectsList.Add(cached);
		else
			Object.Destroy(cached.Go);
	}

	/// <summary>
	/// Empties the pools (their objects belonged to the previous scene).
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < grassTypes.size; i++)
		{
			BetterList<CachedGrassGameObject> pool = grassTypes[i].CachedObjectsList;
			for (int j = 0; j < pool.size; j++)
				if (pool[j].Go != null)
					Object.Destroy(pool[j].Go);
			pool.Clear();
			grassTypes[i].Prefab = null;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(grassTypes.size);
		for (int i = 0; i < grassTypes.size; i++)
			grassTypes[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		grassTypes.Clear();
		version = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			GrassData type = new GrassData();
			type.Load(reader);
			grassTypes.Add(type);
		}
	}
}

using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// The list of maps (data file Maps), kept in file order.
/// </summary>
public class MapsDescriptions : ISerializable
{
	private byte version = 0;
	private List<MapDescription> mapsList = new List<MapDescription>();
	private Dictionary<int, MapDescription> mapsMap = new Dictionary<int, MapDescription>();

	private static MapsDescriptions _S = null;

	/// <summary>
	/// Created and loaded on first access.
	/// </summary>
	public static MapsDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new MapsDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new MapsDescriptions();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Maps, "Data", this, 0d);
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public MapDescription GetMapByID(int id)
	{
		MapDescription map;
		return mapsMap.TryGetValue(id, out map) ? map : null;
	}

	/// <summary>
	/// The first map of the mode in file order, or null.
	/// </summary>
	public MapDescription GetFirstMapByMode(GameModes mode)
	{
		for (int i = 0; i < mapsList.Count; i++)
		{
			if (mapsList[i].Mode == mode)
				return mapsList[i];
		}
		return null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(mapsList.Count);
		for (int i = 0; i < mapsList.Count; i++)
			mapsList[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		mapsList.Clear();
		mapsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MapDescription map = new MapDescription();
			map.Load(reader);
			mapsList.Add(map);
			mapsMap[map.ID] = map;
		}
	}
}

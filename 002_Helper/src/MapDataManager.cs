/*
 * Holds lists of MapData keyed by map type behind a lazily created singleton: the first read of S,
 * or a call to Reload, builds the instance and fills it through LoadData. Callers add a type with
 * RegisterData and fill the returned list, or read lists by map type or by map ID. Save and Load
 * use one binary layout for the whole dictionary: an entry count, then for each entry a one-byte
 * map type, a list count and each MapData's own record.
 */
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Class keeps additional data for maps.
/// </summary>
public class MapDataManager : ISerializable
{
    //Keeps list of MapData for every map type.
    private Dictionary<MapTypes, List<MapData>> dataMap = new Dictionary<MapTypes, List<MapData>>(); 

    /// <summary>
    /// Singleton.
    /// </summary>
    private static MapDataManager instance = null;
    public static MapDataManager S
    {
        get
        {
            if (instance == null)
            {
                createInstance();
            }

            return instance;
        }
    }

    public static void Reload()
    {
        if (instance != null)
        {
            // Reload keeps the existing instance and loads into it, so references to the manager
            // taken from S stay valid.
            instance.LoadData();
        }
        else
        {
            createInstance();
        }
    }

    public static bool IsInitialized
    {
        get
        {
            return !(instance == null);
        }
    }

    private static void createInstance()
    {
        instance = new MapDataManager();
        instance.LoadData();
    }

    //Register data for map.
    public List<MapData> RegisterData(MapTypes mapType)
    {
        List<MapData> mapDataList = new List<MapData>();
        // Dictionary.Add throws if the map type is already registered, so each type can be
        // registered only once.
        dataMap.Add(mapType, mapDataList);
        return mapDataList;
    }

    //Return data for map by maptype.
    public List<MapData> GetData(MapTypes mapType)
    {
        List<MapData> mapDataList = null;
        // Returns null rather than throwing when the type has no registered data.
        return dataMap.TryGetValue(mapType, out mapDataList) ? mapDataList : null;
    }

    //Return data for map by mapID.
    public List<MapData> GetData(int mapID)
    {
        MapDescription mapDescription = MapsDescriptions.S.GetMapByID(mapID);
        // Null when the ID has no description or when its map type has no data.
        return mapDescription != null ? GetData(mapDescription.MapType) : null;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("MapsData", "Data", this, 0d);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(dataMap.Count);
        foreach (KeyValuePair<MapTypes, List<MapData>> element in dataMap)
        {
            // Keys are written as one byte, so only MapTypes values 0 to 255 come back unchanged
            // through Load.
            writer.Write((byte)element.Key);
            writer.Write(element.Value.Count);
            for (int i = 0; i < element.Value.Count; ++i)
            {
                element.Value[i].Save(writer);
            }
        }
    }

    public void Load(BinaryReader reader)
    {
        // Cleared first so that loading again replaces entries instead of failing on duplicate
        // keys in Add.
        dataMap.Clear();
        int dataCount = reader.ReadInt32();
        for (int i = 0; i < dataCount; ++i)
        {
            MapTypes mapType = (MapTypes)reader.ReadByte();
            int mapDataCount = reader.ReadInt32();
            List<MapData> mapDataList = new List<MapData>(mapDataCount);
            dataMap.Add(mapType, mapDataList);
            for (int j = 0; j < mapDataCount; ++j)
            {
                MapData mapData = new MapData();
                mapData.Load(reader);
                mapDataList.Add(mapData);
            }
        }
    }
}

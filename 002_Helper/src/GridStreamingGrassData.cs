/*
 * Keeps grass placements grouped by map chunk and writes them to, or reads them from, a binary
 * stream. GridStreamingGrassData maps an integer chunk code, built from x and z, to a list of
 * GridStreamingChunkGrassData entries. Save writes the chunk count, then each chunk's key, its
 * list length and every entry in turn. Load reads the same layout back in the same order.
 * CurrentGameObject is not part of the stream, so it stays unset after Load.
 */
using System;

public class GridStreamingChunkGrassData : ISerializable {
	public byte ID;
	public CachedGrassGameObject CurrentGameObject;
	public UnityEngine.Vector3 Position = UnityEngine.Vector3.zero;
	public UnityEngine.Vector3 Rotation = UnityEngine.Vector3.zero;

	/// <summary>
	/// Each entry is written as its ID byte, then Position, then Rotation; Load must read them in
	/// that order.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer) {
		writer.Write(ID);
		UsefulServer.SerializeVector3(writer, Position);
		UsefulServer.SerializeVector3(writer, Rotation);
	}

	public void Load(System.IO.BinaryReader reader) {
		ID = reader.ReadByte();
		Position = UsefulServer.DeSerializeVector3(reader);
		Rotation = UsefulServer.DeSerializeVector3(reader);
	}
}

public class GridStreamingGrassData : ISerializable {
	public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GridStreamingChunkGrassData>> GrassDataMap = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GridStreamingChunkGrassData>>();

	/// <summary>
	/// Combines the two coordinates into one key, for example x=3, z=7 gives 3007; keys only stay
	/// distinct while z is in 0..999, since (1,0) and (0,1000) both give 1000.
	/// </summary>
	private int getChunkCode(int x, int z) {
		return 1000 * x + z;
	}

	/// <summary>
	/// Puts the list stored for the chunk into the ref argument, so the caller works on the map's
	/// own list; when the chunk has no entry, the caller gets null.
	/// </summary>
	public void GetGrassData(int x, int z, ref System.Collections.Generic.List<GridStreamingChunkGrassData> grassDataList) {
		int chunkKey = getChunkCode(x, z);
		if (!GrassDataMap.TryGetValue(chunkKey, out grassDataList))
			grassDataList = null;
	}

	#region Serialization

	public void Save(System.IO.BinaryWriter writer) {
		writer.Write(GrassDataMap.Count);
		foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<GridStreamingChunkGrassData>> pair in GrassDataMap) {
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++) {
				pair.Value[i].Save(writer);
			}
		}
	}

	/// <summary>
	/// Clears the map first, so loaded chunks replace the current contents rather than merge with
	/// them.
	/// </summary>
	public void Load(System.IO.BinaryReader reader) {
		int mapSize = reader.ReadInt32();
		GrassDataMap.Clear();
		for (int i = 0; i < mapSize; i++) {
			int chunkKey = reader.ReadInt32();
			int listSize = reader.ReadInt32();
			System.Collections.Generic.List<GridStreamingChunkGrassData> list = new System.Collections.Generic.List<GridStreamingChunkGrassData>(listSize);
			for (int j = 0; j < listSize; j++) {
				GridStreamingChunkGrassData data = new GridStreamingChunkGrassData();
				data.Load(reader);
				list.Add(data);
			}
			// Dictionary.Add throws on a repeated key; streams written by Save hold each key only
			// once.
			GrassDataMap.Add(chunkKey, list);
		}
	}

	#endregion
}

/*
 * Holds the world's bounding rectangle and a spawn-zone rectangle on the XZ plane, with Y ignored.
 * It derives the center, width and height, and serializes both rectangles with a version byte.
 */
using System;
using System.IO;
using UnityEngine;
//
public class MapData : ISerializable
{
	public Vector3 Min;					// Min point of the world. Y-component doesn't matter
	public Vector3 Max;					// Max point of the world. Y-component doesn't matter
	//
	public Vector3 ZoneMin;				// Spawn zone. Y-component doesn't matter
	public Vector3 ZoneMax;				// Spawn zone. Y-component doesn't matter
	//
	private byte version = 1;
	//
	public MapData()
	{
	}
	//
	public MapData(Vector3 min, Vector3 max, Vector3 zoneMin, Vector3 zoneMax)
	{
		Min = min;
		Max = max;
		ZoneMin = zoneMin;
		ZoneMax = zoneMax;
	}
	//
	public Vector3 Center
	{
		get
		{
			// Midpoint on X and Z with Y fixed at 0. Example: Min (0, y, 0) and Max (100, y, 50)
			// give (50, 0, 25).
			return new Vector3(Min.x + (Max.x - Min.x) * 0.5f, 0f, Min.z + (Max.z - Min.z) * 0.5f);
		}
	}
	//
	public float Width
	{
		get
		{
			// The absolute value keeps the size positive even if Min and Max are swapped.
			return Math.Abs(Max.x - Min.x);
		}
	}
	//
	public float Height
	{
		get
		{
			return Math.Abs(Max.z - Min.z);
		}
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		//
		UsefulServer.SerializeVector3(writer, Min);
		UsefulServer.SerializeVector3(writer, Max);
		UsefulServer.SerializeVector3(writer, ZoneMin);
		UsefulServer.SerializeVector3(writer, ZoneMax);
	}
	//
	public void Load(BinaryReader reader)
	{
		byte instanceVersion = reader.ReadByte();
		//
		Min = UsefulServer.DeSerializeVector3(reader);
		Max = UsefulServer.DeSerializeVector3(reader);
		//
		if (instanceVersion >= 1)
		{
			ZoneMin = UsefulServer.DeSerializeVector3(reader);
			ZoneMax = UsefulServer.DeSerializeVector3(reader);
		}
	}
}

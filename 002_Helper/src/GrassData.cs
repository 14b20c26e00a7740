/*
 * Holds a grass prefab and a list of cached instances. Only PrefabName is written and read back in
 * binary form.
 */
using System.IO;
using UnityEngine;

public class GrassData
{
	public GameObject Prefab;
	public string PrefabName = string.Empty;
	public BetterList<CachedGrassGameObject> CachedObjectsList = new BetterList<CachedGrassGameObject>();

	public void Save(BinaryWriter writer)
	{
		writer.Write(this.PrefabName);
	}

	public void Load(BinaryReader reader)
	{
		this.PrefabName = reader.ReadString();
	}
}

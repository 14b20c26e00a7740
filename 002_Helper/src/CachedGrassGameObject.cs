/*
 * Pairs a byte ID with a GameObject and caches that object's transform.
 */
using UnityEngine;

public class CachedGrassGameObject
{
	public GameObject Go;
	public Transform Trans;
	public byte ID = byte.MaxValue;

	public CachedGrassGameObject(byte id, GameObject go)
	{
		this.ID = id;
		this.Go = go;
		this.Trans = go.transform;
	}
}

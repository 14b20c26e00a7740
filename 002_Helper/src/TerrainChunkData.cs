/*
 * Plain data holder that pairs a Transform with a GameObject.
 */
using UnityEngine;

public class TerrainChunkData
{
    public Transform transform;
    public GameObject gameObject;

    public TerrainChunkData()
    {
    }
}

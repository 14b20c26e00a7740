/*
 * Stores a prefab, a count and per-axis random rotation settings, and defines no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainRand : MonoBehaviour
{
    public GameObject prefab;
    public int count = 1000;
    public float randomRotationX = 0f;
    public float randomRotationY = 0f;
    public float randomRotationZ = 0f;

}

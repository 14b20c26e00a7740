using UnityEngine;

/// <summary>
/// The scene component a level designer places to describe a spawner; the game itself uses the
/// spawners read from the map's spawn data (SpawnRandomizerServer).
/// </summary>
public class SpawnRandomizer : MonoBehaviour
{
}

/// <summary>
/// The scene component describing a listed spawner (one of several zones); see
/// ListedSpawnRandomizerServer for the runtime side.
/// </summary>
public class ListedSpawnRandomizer : SpawnRandomizer
{
}

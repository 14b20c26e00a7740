/// <summary>
/// Groups of prefabs a spawn zone entry can name, from the "PrefabGroups" data table (see SpawnGroupsDescriptions).
/// </summary>
public class PrefabGroupsDescriptions : SpawnGroupsDescriptions<PrefabGroupsDescriptions>
{
	protected override string getStorageName()
	{
		return StorageNames.PrefabGroups;
	}
}

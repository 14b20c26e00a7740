using System.Collections.Generic;

/// <summary>
/// Groups of mobs a spawn zone entry can name, from the "MobGroups" data table (see SpawnGroupsDescriptions).
/// </summary>
public class MobGroupsDescriptions : SpawnGroupsDescriptions<MobGroupsDescriptions>
{
	protected override string getStorageName()
	{
		return StorageNames.MobGroups;
	}

	/// <summary>True when the group can spawn the mob targetID.</summary>
	public bool CheckIfContains(int groupID, int targetID)
	{
		List<SpawnZonePosition> group;
		if (!groups.TryGetValue(groupID, out group))
			return false;
		for (int i = 0; i < group.Count; i++)
			if (group[i].id == targetID)
				return true;
		return false;
	}
}

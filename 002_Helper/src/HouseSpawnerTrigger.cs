/// <summary>
/// When the player first walks into the house, the mobs of spawn zone SpawnZoneID appear in it (once).
/// It is saved with the special objects, so a fired trigger stays fired.
/// </summary>
public class HouseSpawnerTrigger : HouseTrigger<HouseSpawnerTrigger>
{
	public int SpawnZoneID = -1;
	public float Width = 6f;
	public float Depth = 6f;

	protected override void Fire()
	{
		SpawnRandomizerServer spawner = new SpawnRandomizerServer();
		spawner.SelectedZone = SpawnZoneID;
		spawner.position = CachedTransform.position;
		spawner.Width = Width;
		spawner.Depth = Depth;
		spawner.SpawnType = SpawnZoneType.Once;
		spawner.JustSpawnItThere = false;
		if (MasterSpawner.S != null && DayController.S != null && GameClient.HasPlayer)
			MasterSpawner.S.SpawnSpecificSpawner(spawner, false, DayController.S.CurrentHour, GameClient.player.PlayerData.Day, false);
	}
}

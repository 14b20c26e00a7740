/// <summary>
/// An extra amount of one item promised to a spawn zone's loot.
/// </summary>
public class ExtraItemSpawn
{
	public int ZoneID;
	public int ItemID;
	public int Amount;
}

/// <summary>
/// A bridge over water: while the player stands in any bridge's box, water and puddles are not
/// detected under the player.
/// </summary>
public class BridgeTrigger : PlayerZoneTrigger<BridgeTrigger>
{
	public static bool IsAnyBridgeEntered()
	{
		return IsAnyEntered;
	}
}

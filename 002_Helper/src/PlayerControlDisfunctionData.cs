/// <summary>
/// Controls the player has temporarily lost (for example sprinting, while exhausted or hurt).
/// </summary>
public class PlayerControlDisfunctionData
{
	public bool DisableSprint;
}

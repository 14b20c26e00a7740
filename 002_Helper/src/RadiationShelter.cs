/// <summary>
/// A shelter: while the player is inside one, morale does not fall.
/// </summary>
public class RadiationShelter : PlayerZoneTrigger<RadiationShelter>
{
	public static bool IsPlayerInsideShelter()
	{
		return IsAnyEntered;
	}
}

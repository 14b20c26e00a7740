/// <summary>
/// The information window of a weapon (opens over others, see UIWindowsManager).
/// </summary>
public class WeaponInfoWindow : UIWindow
{
}

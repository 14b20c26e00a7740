/// <summary>
/// The hot keys window opened from the PC in-game menu.
/// </summary>
public class HotKeysWindowWrapper_PC : UIWindow
{
}

/// <summary>
/// The hot keys window opened from the PC in-game menu (a window of its own, closed by its button).
/// </summary>
public class HotKeysWindowWrapper_PC : HotKeysWindow
{
}

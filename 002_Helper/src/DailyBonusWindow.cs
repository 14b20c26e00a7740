/// <summary>
/// The window of the daily bonus.
/// </summary>
public class DailyBonusWindow : UIWindow
{
}

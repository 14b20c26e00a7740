static public class  BuildVersionInfo
{
    /// <summary>
    /// Set before building; being readonly, it cannot change while running.
    /// </summary>
    public static readonly bool IsChina = false; // Change me accordingly
}

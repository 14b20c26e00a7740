/// <summary>
/// Holds the bundle version string as one static read-only value.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string version = "1.3.55";
}

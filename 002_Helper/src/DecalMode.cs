/// <summary>
/// Whether a decal is baked into the scene or built at run time over what it covers.
/// </summary>
public enum DecalMode
{
	Static = 0,
	Dynamic = 1
}

/// <summary>
/// Anti-aliasing setting, stored as a byte in the player settings.
/// </summary>
public enum AATypes : byte
{
	NONE = 0,
	FXAA = 1,
	MSAA2X = 2,
	MSAA4X = 3
}

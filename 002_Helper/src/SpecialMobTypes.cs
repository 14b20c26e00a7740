/// <summary>
/// Special mobs a helper condition can look for; stored as a byte.
/// </summary>
public enum SpecialMobTypes : byte
{
	GHOST = 0,
	HORROR = 1
}

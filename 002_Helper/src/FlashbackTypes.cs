/// <summary>
/// Kind of a HUD flashback: DEFAULT runs on game time, the others on real time.
/// </summary>
public enum FlashbackTypes
{
	DEFAULT = 0,
	RESURRECTION = 1,
	TUTORIAL = 2
}

/*
 * A lazily created singleton whose field initialisers load every UI clip from Resources under
 * Sounds/UI/ the first time Instance is read.
 */
using UnityEngine;

/// <summary>
/// The UI's sound clips, loaded from Resources/Sounds/UI by name.
/// </summary>
public class UISounds
{
	private const string soundsFolder = "Sounds/UI/";

	private static UISounds instance;

	public static UISounds Instance
	{
		get
		{
			// Resources.Load may only be called on Unity's main thread, so the first read of
			// Instance, which runs all the loads, must happen there.
			if (instance == null)
			{
				instance = new UISounds();
			}
			return instance;
		}
	}

	/// <summary>
	/// Each clip is loaded once, at construction. A missing asset leaves its field null instead of
	/// throwing.
	/// </summary>
	public AudioClip WindowOpening = load("WindowOpening");
	public AudioClip DayEndSound = load("DayEnd");
	public AudioClip DaySurvivedSound = load("DaySurvived");
	public AudioClip FishingRodCasting = load("FishingRodCasting");
	public AudioClip FishingBite = load("FishingBite");
	public AudioClip LootBoxOpeningSound = load("LootBoxOpening");
	public AudioClip LockedLootBoxOpeningSound = load("LockedLootBoxOpening");
	public AudioClip CodeLockedLootBoxOpeningSound = load("CodeLockedLootBoxOpening");
	public AudioClip PlayerPanicSound = load("PlayerPanic");
	public AudioClip PlayerResurrectionSound = load("PlayerResurrection");
	public AudioClip UsedConsumableSound = load("UsedConsumable");
	public AudioClip UsedCraftShorcutSound = load("UsedCraftShortcut");

	private static AudioClip load(string name)
	{
		return Resources.Load<AudioClip>(soundsFolder + name);
	}
}

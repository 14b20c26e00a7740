namespace Helper
{
	/// <summary>
	/// Kinds of hint and info messages; each picks the picture shown beside the message. Saved as one byte.
	/// </summary>
	public enum MessageTypes : byte
	{
		INFORMATION,
		QUEST,
		LIGHTBULB,
		ADVENTURE,
		ANOMALY,
		ARTIFACT,
		BACKPACK,
		HEALTH,
		HUNTER_SET,
		LOOT_PICKUP,
		MOBS,
		MOB_NIGHTMARE,
		MOB_THROWER,
		MORALE,
		MUTATED_MUSHROOM,
		PREMIUM_WEAPONS_SET,
		SATIATION,
		SLEEPING_BAG,
		SURVIVAL,
		VIRUS
	}
}

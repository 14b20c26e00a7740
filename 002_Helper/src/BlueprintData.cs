/*
 * A blueprint's data: the component items and amounts it needs, what it yields (an item or a
 * recipe, chosen by EntityType and EntityID), and the game modes that include it. CanBeAssembled
 * compares the player's inventory totals with the required amounts. Save and Load handle the
 * fields in one fixed order, so any change to one must be matched in the other.
 */
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// A blueprint: a set of components that, once all found, assemble into an item or teach a recipe.
/// </summary>
public class BlueprintData
{
	public enum EntityTypes
	{
		ITEM,
		RECIPE,
	}

	private byte version = 0;

	public int ID;
	public string Title = string.Empty;
	public string IconName = string.Empty;
	public EntityTypes EntityType = EntityTypes.ITEM;
	/// <summary>
	/// The item given or the recipe taught.
	/// </summary>
	public int EntityID = -1;
	/// <summary>
	/// Keyed by component item ID, valued by the amount needed; with an empty map CanBeAssembled is
	/// true whenever a player exists.
	/// </summary>
	public Dictionary<int, int> RequiredComponentsMap = new Dictionary<int, int>();
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();

	/// <summary>
	/// The player carries every component in the amount needed.
	/// </summary>
	public bool CanBeAssembled()
	{
		// Without a player there is no inventory to check, so the blueprint counts as not
		// assemblable.
		if (!GameClient.HasPlayer)
			return false;
		ItemsStorage inventory = GameClient.player.Inventory;
		foreach (KeyValuePair<int, int> component in RequiredComponentsMap)
		{
			// For example, a component needed twice but carried once fails the check right away.
			if (inventory.GetTotalAmount(component.Key) < component.Value)
				return false;
		}
		return true;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		// A null title or icon name is written as an empty string, because BinaryWriter throws on
		// a null string.
		writer.Write(Title ?? string.Empty);
		writer.Write(IconName ?? string.Empty);
		// Written as a single byte; Load reads it back with ReadByte.
		writer.Write((byte)EntityType);
		writer.Write(EntityID);
		writer.Write(RequiredComponentsMap.Count);
		foreach (KeyValuePair<int, int> pair in RequiredComponentsMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
		writer.Write(SupportedGameModes.Count);
		foreach (GameModes mode in SupportedGameModes)
			writer.Write((int)mode);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Title = reader.ReadString();
		IconName = reader.ReadString();
		EntityType = (EntityTypes)reader.ReadByte();
		EntityID = reader.ReadInt32();
		// Clearing first keeps no entries from earlier data when the object is reused; if the
		// stream repeats a key, its last amount wins.
		RequiredComponentsMap.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			RequiredComponentsMap[key] = reader.ReadInt32();
		}
		SupportedGameModes.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedGameModes.Add((GameModes)reader.ReadInt32());
	}
}

using System.IO;
using UnityEngine;

/// <summary>
/// One batch being crafted: which recipe, which item and how many, when it started (Time.time),
/// its speed multiplier, the activation value it gives, where its station stands, and the
/// ingredients taken for it (kept so a cancelled craft can give some back).
/// </summary>
public class CraftedItemData
{
	private byte version = 0;

	public int RecipeID = -1;
	public int ItemID = -1;
	public int Quantity = 1;
	public int Activation = 0;
	public float CraftStartTime = 0f;
	public float CraftSpeeMultiplier = 1f;
	public Vector3 NearestLinkedEntityPosition = Vector3.zero;
	public ItemsStorage RemovedItemsStorage;

	public CraftedItemData() { }

	public CraftedItemData(int recipeID, int itemID, int quantity, int activation, float craftStartTime, float craftSpeedMultiplier, ItemsStorage removedItemsStorage)
	{
		RecipeID = recipeID;
		ItemID = itemID;
		Quantity = quantity;
		Activation = activation;
		CraftStartTime = craftStartTime;
		CraftSpeeMultiplier = craftSpeedMultiplier;
		RemovedItemsStorage = removedItemsStorage;
	}

	/// <summary>
	/// The start is saved as time already spent, since Time.time starts again in the next session.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RecipeID);
		writer.Write(ItemID);
		writer.Write(Quantity);
		writer.Write(Activation);
		writer.Write(Time.time - CraftStartTime);
		writer.Write(CraftSpeeMultiplier);
		writer.Write(NearestLinkedEntityPosition.x);
		writer.Write(NearestLinkedEntityPosition.y);
		writer.Write(NearestLinkedEntityPosition.z);
		writer.Write(RemovedItemsStorage != null);
		if (RemovedItemsStorage != null)
			RemovedItemsStorage.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		RecipeID = reader.ReadInt32();
		ItemID = reader.ReadInt32();
		Quantity = reader.ReadInt32();
		Activation = reader.ReadInt32();
		CraftStartTime = Time.time - reader.ReadSingle();
		CraftSpeeMultiplier = reader.ReadSingle();
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		float z = reader.ReadSingle();
		NearestLinkedEntityPosition = new Vector3(x, y, z);
		RemovedItemsStorage = null;
		if (reader.ReadBoolean())
		{
			RemovedItemsStorage = new ItemsStorage();
			RemovedItemsStorage.Load(reader);
		}
	}
}

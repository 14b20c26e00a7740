using System.IO;

/// <summary>
/// One shop: the items it sells, each stored with its type, type index and own data.
/// </summary>
public class ShopData
{
	private byte version = 0;

	public BetterList<Item> ItemsList = new BetterList<Item>();

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ItemsList.size);
		for (int i = 0; i < ItemsList.size; i++)
		{
			Item item = ItemsList.buffer[i];
			writer.Write((int)item.Type);
			writer.Write(item.TypeIndex);
			item.Save(writer);
		}
	}

	/// <summary>
	/// Stops at an unknown item type, since its data length cannot be known.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		ItemsList.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			int typeIndex = reader.ReadInt32();
			Item item = ItemsFactory.CreateItem(type, typeIndex);
			if (item == null)
			{
				UnityEngine.Debug.LogError("Unknown shop item type: " + type);
				break;
			}
			item.Load(reader);
			ItemsList.Add(item);
		}
	}
}

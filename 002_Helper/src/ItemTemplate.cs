using System.IO;
using UnityEngine;

/// <summary>
/// A recipe for a randomised item: a shop item made with durability somewhere in a range (worn
/// weapons and armour found in the world).
/// </summary>
public class ItemTemplate
{
	private byte version = 0;

	public int ItemID = -1;
	public float MinDurability = 1f;
	public float MaxDurability = 1f;

	/// <summary>
	/// A new copy of the shop item with a rolled durability, or null when the item is unknown.
	/// </summary>
	public Item GenerateItem(Player player)
	{
		Item description = ShopsManager.S.GetAnyShopItem(ItemID);
		if (description == null)
			return null;
		Item item = description.Clone();
		item.ShopInfo = null;
		float durability = Mathf.Clamp01(Random.Range(MinDurability, MaxDurability));
		WeaponItem weapon = item as WeaponItem;
		if (weapon != null)
			weapon.Durability = durability;
		ArmorItem armor = item as ArmorItem;
		if (armor != null)
			armor.Durability = durability;
		return item;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ItemID);
		writer.Write(MinDurability);
		writer.Write(MaxDurability);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ItemID = reader.ReadInt32();
		MinDurability = reader.ReadSingle();
		MaxDurability = reader.ReadSingle();
	}
}

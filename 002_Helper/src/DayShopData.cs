/*
 * Describes one entry in a day's shop: a single item, a recipe, or a set that bundles further
 * entries of the same type. Save and Load share a layout that starts with ID, type byte and cost.
 * For a set, this is followed by the icon name, title key and recursively saved children; for
 * other types, by the entity id and amount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;
using Debuffs;

public class DayShopData : ISerializable
{
	public enum EntityTypes
	{
		ITEM,
		RECIPE,
		SET
	}

    public int ID = -1;
    public EntityTypes Type;
    public int EntityID;
    public int Amount;
    public int CostInSkillPoints;
	public string SetIconName = string.Empty;
	public string SetTitleLocalizationKey = string.Empty;
	public List<DayShopData> SetItems = new  List<DayShopData>();

	private string title = string.Empty;

	/// <summary>
	/// The localized title is cached on first read. If the lookup yields an empty string, the cache
	/// stays empty and Locale is asked again next time.
	/// </summary>
	public string Title {
		get {
			if (title.Length == 0){
				title = Locale.Instance.Get(SetTitleLocalizationKey);
			}
			return title;
		}
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(ID);
        writer.Write((byte)Type);
        writer.Write(CostInSkillPoints);

        if (Type == EntityTypes.SET)
        {
            writer.Write(SetIconName);
            writer.Write(SetTitleLocalizationKey);
            writer.Write(SetItems.Count);
            for (int i = 0; i < SetItems.Count; i++)
            {
                SetItems[i].Save(writer);
            }
        }
        else
        {
            writer.Write(EntityID);
            writer.Write(Amount);
        }
    }

    public void Load(BinaryReader reader)
    {
        ID = reader.ReadInt32();
        Type = (EntityTypes)reader.ReadByte();
        CostInSkillPoints = reader.ReadInt32();

        // Fields belonging to the branch not taken keep their previous values.
        if (Type == EntityTypes.SET)
        {
            SetIconName = reader.ReadString();
            SetTitleLocalizationKey = reader.ReadString();

            SetItems.Clear();

            var itemsCount = reader.ReadInt32();
            for (int i = 0; i < itemsCount; i++)
            {
                var child = new DayShopData();
                child.Load(reader);
                SetItems.Add(child);
            }
        }
        else
        {
            EntityID = reader.ReadInt32();
            Amount = reader.ReadInt32();
        }
    }
}

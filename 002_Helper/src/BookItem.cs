using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A book: it teaches recipes and gives skill points. A series book is read part by part; a
/// virtual book only gives its points and never enters the inventory.
/// </summary>
[Serializable]
public class BookItem : Item
{
	private byte innerVersion = 0;

	public List<int> LinkedRecipeIDs = new List<int>();
	public int SkillPoints = 0;
	/// <summary>
	/// A forced book opens its window as soon as it is received.
	/// </summary>
	public bool IsForced = false;
	public bool IsVirtual = false;
	/// <summary>
	/// Number of parts in the series; 0 for a single book.
	/// </summary>
	public int SeriesPartsCount = 0;
	public int CurrentSeriesIndex = 0;
	/// <summary>
	/// A part of another series that must be known first; -1 for none.
	/// </summary>
	public int RequiredBookID = -1;

	public BookItem() { }
	public BookItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	public bool IsPartOfSeries
	{
		get { return SeriesPartsCount > 0; }
	}

	/// <summary>
	/// A series part is read once the player knows it; another book once all its recipes are
	/// learned.
	/// </summary>
	public bool IsRead
	{
		get
		{
			if (!GameClient.HasPlayer)
				return false;
			PlayerData playerData = GameClient.player.PlayerData;
			if (IsPartOfSeries)
				return playerData.GetLastKnownBookPart(ID) >= CurrentSeriesIndex;
			if (LinkedRecipeIDs.Count == 0)
				return false;
			for (int i = 0; i < LinkedRecipeIDs.Count; i++)
			{
				if (!playerData.IsRecipeLearned(LinkedRecipeIDs[i]))
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Whether the book series has a part with this index.
	/// </summary>
	public static bool IsValidSeriesPartIndex(int bookID, int partIndex)
	{
		BookItem book = ShopsManager.S.GetAnyShopItem(bookID) as BookItem;
		if (book == null)
			return false;
		return partIndex >= 0 && partIndex < book.SeriesPartsCount;
	}

	protected override Item cloneItem()
	{
		BookItem item = new BookItem();
		item.LinkedRecipeIDs.AddRange(LinkedRecipeIDs);
		item.SkillPoints = SkillPoints;
		item.IsForced = IsForced;
		item.IsVirtual = IsVirtual;
		item.SeriesPartsCount = SeriesPartsCount;
		item.CurrentSeriesIndex = CurrentSeriesIndex;
		item.RequiredBookID = RequiredBookID;
		return item;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(LinkedRecipeIDs.Count);
		for (int i = 0; i < LinkedRecipeIDs.Count; i++)
			writer.Write(LinkedRecipeIDs[i]);
		writer.Write(SkillPoints);
		writer.Write(IsForced);
		writer.Write(IsVirtual);
		writer.Write(SeriesPartsCount);
		writer.Write(CurrentSeriesIndex);
		writer.Write(RequiredBookID);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		LinkedRecipeIDs.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			LinkedRecipeIDs.Add(reader.ReadInt32());
		SkillPoints = reader.ReadInt32();
		IsForced = reader.ReadBoolean();
		IsVirtual = reader.ReadBoolean();
		SeriesPartsCount = reader.ReadInt32();
		CurrentSeriesIndex = reader.ReadInt32();
		RequiredBookID = reader.ReadInt32();
	}
}

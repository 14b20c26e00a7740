using System.IO;

/// <summary>
/// An NPC of the "NPCs" data table: its name (localized from its identifier), its portrait icon
/// and whether it is a notice board rather than a person.
/// </summary>
public class NPCData
{
	public int ID = -1;
	public string IconName = string.Empty;
	public bool IsNoticeBoard;

	public string Title
	{
		get { return Locale.Instance.Get("NPCs/" + NPCIdentifiers.S.GetValue(ID)); }
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write(IconName);
		writer.Write(IsNoticeBoard);
	}

	public void Load(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		IconName = reader.ReadString();
		IsNoticeBoard = reader.ReadBoolean();
	}
}

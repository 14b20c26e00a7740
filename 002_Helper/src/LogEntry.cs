/*
 * A single message log entry that stores either a localization key for helper messages or a
 * numeric ID for quest-task entries. Its serialized form depends on the entry type, so Save and
 * Load have to branch the same way.
 */
using System.IO;
//
public class LogEntry : ISerializable
{
	private byte version = 0;
	//
	public Helper.MessageTypes MessageType;
	/// <summary>
	/// Helper messages use MessageLocalizationKey, and the quest-task kinds use ID.
	/// </summary>
	public EntryTypes EntryType = EntryTypes.HELPER_MESSAGE;
	public string MessageLocalizationKey = string.Empty;
	//
	public int ID = -1;
	public bool IsNew = true;
	//
	public enum EntryTypes						// Some entries can be translated, some just stay in their init language
	{
		HELPER_MESSAGE,
		QUEST_TASK_CONCLUSION,
		QUEST_TASK_DESCRIPTION,
		QUEST_TASK_DELIVERY_MESSAGE
	}
	//
	public LogEntry()
	{
	}
	//
	public LogEntry(Helper.MessageTypes messageType, EntryTypes entryType, string localizationKey)
	{
		MessageType = messageType;
		EntryType = entryType;
		MessageLocalizationKey = localizationKey;
	}
	//
	public LogEntry(Helper.MessageTypes messageType, EntryTypes entryType, int id)
	{
		MessageType = messageType;
		EntryType = entryType;
		ID = id;
	}
	//
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		// Both enums are written as single bytes, so their values must stay within 0 to 255.
		writer.Write((byte)MessageType);
		writer.Write((byte)EntryType);
		//
		switch (EntryType)
		{
			case EntryTypes.HELPER_MESSAGE:
				writer.Write(MessageLocalizationKey);
				break;
			case EntryTypes.QUEST_TASK_CONCLUSION:
			case EntryTypes.QUEST_TASK_DESCRIPTION:
			case EntryTypes.QUEST_TASK_DELIVERY_MESSAGE:
				writer.Write(ID);
				break;
		}
		//
		writer.Write(IsNew);
	}
	//
	public void Load(BinaryReader reader)
	{
		byte instanceVersion = reader.ReadByte();
		//
		MessageType = (Helper.MessageTypes)reader.ReadByte();
		EntryType = (EntryTypes)reader.ReadByte();
		//
		switch(EntryType)
		{
			case EntryTypes.HELPER_MESSAGE:
				MessageLocalizationKey = reader.ReadString();
				break;
			case EntryTypes.QUEST_TASK_CONCLUSION:
			case EntryTypes.QUEST_TASK_DESCRIPTION:
			case EntryTypes.QUEST_TASK_DELIVERY_MESSAGE:
				ID = reader.ReadInt32();
				break;
		}
		//
		IsNew = reader.ReadBoolean();
	}
}

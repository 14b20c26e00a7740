using System.IO;
using UnityEngine;

/// <summary>
/// The quest a quest giver (or notice board) generated, kept until ResetTime (a Time.time value,
/// saved as the time remaining).
/// </summary>
public class GeneratedQuestData
{
	private Player player;
	public QuestTaskData Quest;
	public float ResetTime;

	public GeneratedQuestData(Player player)
	{
		this.player = player;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(ResetTime - Time.time);
		writer.Write(Quest != null);
		if (Quest != null)
			Quest.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		ResetTime = Time.time + reader.ReadSingle();
		Quest = null;
		if (reader.ReadBoolean())
		{
			Quest = new QuestTaskData(player);
			Quest.Load(reader);
		}
	}
}

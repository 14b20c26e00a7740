using System.IO;
using UnityEngine;

/// <summary>
/// A requirement a task descriptor checks before offering its task: a value of the player or
/// the game compared against Value.
/// </summary>
public class ActionCondition
{
	public enum Types : byte
	{
		PLAYER_LEVEL = 0,
		GAME_DAY = 1,
		QUEST_COMPLETED = 2,
		GLOBAL_TASK_COMPLETED = 3,
		CHALLENGE_TASK_COMPLETED = 4,
		ITEM_AMOUNT = 5
	}

	public Types Type;
	/// <summary>Quest, task or item the condition refers to, where it refers to one.</summary>
	public int ID = -1;
	public float Value;
	public ComparisonTypes ComparisonType = ComparisonTypes.MORE_OR_EQUAL;

	public ActionCondition(Types type)
	{
		Type = type;
	}

	public bool IsConditionMet()
	{
		Player player = GameClient.player;
		if (player == null)
			return false;

		float current = 0f;
		switch (Type)
		{
			case Types.PLAYER_LEVEL:
				current = player.PlayerData.Level;
				break;
			case Types.GAME_DAY:
				current = player.PlayerData.Day;
				break;
			case Types.QUEST_COMPLETED:
				current = player.PlayerData.IsQuestTaskCompleted(ID) ? 1f : 0f;
				break;
			case Types.GLOBAL_TASK_COMPLETED:
				current = GlobalPlayerData.S.IsGlobalTaskCompleted(ID) ? 1f : 0f;
				break;
			case Types.CHALLENGE_TASK_COMPLETED:
				current = player.PlayerData.IsChallengeTaskCompleted(ID) ? 1f : 0f;
				break;
			case Types.ITEM_AMOUNT:
				current = player.Inventory.GetTotalAmount(ID);
				break;
		}
		return global::Helper.HelperData.Compare(current, Value, ComparisonType);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write(Value);
		writer.Write((byte)ComparisonType);
	}

	public void Load(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		Value = reader.ReadSingle();
		ComparisonType = (ComparisonTypes)reader.ReadByte();
	}
}

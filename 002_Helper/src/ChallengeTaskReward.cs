using System.IO;

/// <summary>
/// One reward of a challenge: an item (ID, Amount), a recipe (ID) or skill points (Amount).
/// </summary>
public class ChallengeTaskReward
{
	public enum RewardTypes
	{
		ITEM = 0,
		RECIPE = 1,
		SKILL_POINTS = 2
	}

	public RewardTypes Type;
	public int ID = -1;
	public int Amount = 1;

	public void Save(BinaryWriter writer)
	{
		writer.Write((int)Type);
		writer.Write(ID);
		writer.Write(Amount);
	}

	public void Load(BinaryReader reader)
	{
		Type = (RewardTypes)reader.ReadInt32();
		ID = reader.ReadInt32();
		Amount = reader.ReadInt32();
	}
}

using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A learnable skill: its group, rank and cost, what unlocks it (player level, a prerequisite
/// skill), the maps it is offered on, and the boosts it adds to the player (each adds its value
/// to the named Boosts factor, e.g. CraftSpeedFactor +0.1).
/// </summary>
public class Skill
{
	public enum Groups
	{
		WEAPON,
		SURVIVAL,
		POWER,
	}

	private byte version = 0;

	public Groups Group = Groups.WEAPON;
	public int ID;
	public string LocalizationKey = string.Empty;
	public string IconName = string.Empty;
	public int Rank = 1;
	public int SkillPointsCost = 0;
	public int RequiredLevel = 0;
	/// <summary>
	/// Skill that must be learned first; -1 for none.
	/// </summary>
	public int RequiredSkillID = -1;
	public HashSet<MapTypes> SupportedMapTypes = new HashSet<MapTypes>();
	/// <summary>
	/// Boosts field name to the amount added.
	/// </summary>
	public List<KeyValuePair<string, float>> BoostsList = new List<KeyValuePair<string, float>>();

	public bool IsLockedByPlayerLevel(Player player)
	{
		return player.PlayerData.Level < RequiredLevel;
	}

	public bool IsLockedByPrerequisiteSkill(Player player)
	{
		return RequiredSkillID >= 0 && !GlobalPlayerData.S.IsSkillLearned(RequiredSkillID);
	}

	public bool IsNotEnoughPoints(Player player)
	{
		return GlobalPlayerData.S.SkillPoints < SkillPointsCost;
	}

	public bool IsLocked(Player player)
	{
		return IsLockedByPlayerLevel(player) || IsLockedByPrerequisiteSkill(player) || IsNotEnoughPoints(player);
	}

	/// <summary>
	/// Adds the skill's boosts to the player. Skills are applied again after every stats restore,
	/// so each application starts from the restored values.
	/// </summary>
	public void ApplySkill(Player player, bool bJustLearned)
	{
		Boosts boosts = player.PlayerData.Boosts;
		for (int i = 0; i < BoostsList.Count; i++)
		{
			FieldInfo field = typeof(Boosts).GetField(BoostsList[i].Key, BindingFlags.Public | BindingFlags.Instance);
			if (field == null || field.FieldType != typeof(float))
			{
				Debug.LogError("Skill " + ID + " names an unknown boost " + BoostsList[i].Key);
				continue;
			}
			field.SetValue(boosts, (float)field.GetValue(boosts) + BoostsList[i].Value);
		}
	}

	/// <summary>
	/// One line per boost: its localized name and the change in percent.
	/// </summary>
	public void GetCharacteristics(ref BetterList<string> characteristicsNames, ref BetterList<string> characteristicsValues)
	{
		characteristicsNames.Clear();
		characteristicsValues.Clear();
		for (int i = 0; i < BoostsList.Count; i++)
		{
			float value = BoostsList[i].Value * 100f;
			characteristicsNames.Add(Locale.Instance.Get("UI/Skills/Boosts/" + BoostsList[i].Key));
			characteristicsValues.Add((value >= 0f ? "+" : string.Empty) + value.ToString("0") + "%");
		}
	}

	/// <summary>
	/// The last part of the localization key with the rank, for analytics.
	/// </summary>
	public string GetShortName()
	{
		string key = LocalizationKey ?? string.Empty;
		int slash = key.LastIndexOf('/');
		return (slash >= 0 ? key.Substring(slash + 1) : key) + Rank;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(LocalizationKey ?? string.Empty);
		writer.Write(IconName ?? string.Empty);
		writer.Write(Rank);
		writer.Write(SkillPointsCost);
		writer.Write(RequiredLevel);
		writer.Write(RequiredSkillID);
		writer.Write(SupportedMapTypes.Count);
		foreach (MapTypes mapType in SupportedMapTypes)
			writer.Write((byte)mapType);
		writer.Write(BoostsList.Count);
		for (int i = 0; i < BoostsList.Count; i++)
		{
			writer.Write(BoostsList[i].Key);
			writer.Write(BoostsList[i].Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		LocalizationKey = reader.ReadString();
		IconName = reader.ReadString();
		Rank = reader.ReadInt32();
		SkillPointsCost = reader.ReadInt32();
		RequiredLevel = reader.ReadInt32();
		RequiredSkillID = reader.ReadInt32();
		SupportedMapTypes.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedMapTypes.Add((MapTypes)reader.ReadByte());
		BoostsList.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			string key = reader.ReadString();
			BoostsList.Add(new KeyValuePair<string, float>(key, reader.ReadSingle()));
		}
	}
}

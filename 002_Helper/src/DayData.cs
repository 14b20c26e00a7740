/*
 * Holds one day's rewards: skill points, gold tokens, crystals and a mob skill point multiplier
 * for each game mode, plus the shop entries offered that day. The getters read the current mode
 * from GlobalPlayerData and fall back to the SURVIVAL entry when that mode has no entry of its
 * own. Save writes the four maps and then the shop list, each prefixed by its count. Load reads
 * them back in exactly that order, so the two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

public class DayData : ISerializable
{
    public Dictionary<GameModes, int> SkillPointsMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, int> GoldTokensMap = new Dictionary<GameModes,int>();
    public Dictionary<GameModes, int> CrystalsMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, float> MobSkillPointsMultipliersMap = new Dictionary<GameModes, float>();
	public List<DayShopData> ShopItemsList = new List<DayShopData>();

    public int GetSkillPoints()
    {
        // Example: if the current mode has no key but SURVIVAL maps to 3, the result is 3. When
        // neither key exists, the dictionary indexer throws KeyNotFoundException.
        var mod = SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.SURVIVAL;
        return SkillPointsMap[mod];
    }
    public int GetGoldTokens()
    {
        var mod = GoldTokensMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.SURVIVAL;
        return GoldTokensMap[mod];
    }

    public int GetCrystals()
    {
        var mod = CrystalsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.SURVIVAL;
        return CrystalsMap[mod];
    }

    public float GetMobSkillPointsMultiplier()
    {
        // The multiplier map uses the same lookup, so a mode with no entry inherits SURVIVAL's
        // multiplier.
        var mod = MobSkillPointsMultipliersMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.SURVIVAL;
        return MobSkillPointsMultipliersMap[mod];
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(this.SkillPointsMap.Count);
        foreach (var kvp in this.SkillPointsMap)
        {
            // Each game mode is stored as a single byte, and each value as a four-byte int, or as
            // a float for the multiplier map.
            writer.Write((byte)kvp.Key);
            writer.Write(kvp.Value);
        }

        writer.Write(this.GoldTokensMap.Count);
        foreach (var kvp in this.GoldTokensMap)
        {
            writer.Write((byte)kvp.Key);
            writer.Write(kvp.Value);
        }

        writer.Write(this.CrystalsMap.Count);
        foreach (var kvp in this.CrystalsMap)
        {
            writer.Write((byte)kvp.Key);
            writer.Write(kvp.Value);
        }

        writer.Write(this.MobSkillPointsMultipliersMap.Count);
        foreach (var kvp in this.MobSkillPointsMultipliersMap)
        {
            writer.Write((byte)kvp.Key);
            writer.Write(kvp.Value);
        }

        writer.Write(ShopItemsList.Count);
        for (int i = 0; i < ShopItemsList.Count; i++)
        {
            ShopItemsList[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        // All collections are emptied first, so the same object can be loaded again without Add
        // failing on a duplicate mode.
        SkillPointsMap.Clear();
        GoldTokensMap.Clear();
        CrystalsMap.Clear();
        MobSkillPointsMultipliersMap.Clear();
        ShopItemsList.Clear();

        var count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var mod = (GameModes)reader.ReadByte();
            var pplCnt = reader.ReadInt32();
            SkillPointsMap.Add(mod, pplCnt);
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var mod = (GameModes)reader.ReadByte();
            var pplCnt = reader.ReadInt32();
            GoldTokensMap.Add(mod, pplCnt);
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var mod = (GameModes)reader.ReadByte();
            var pplCnt = reader.ReadInt32();
            CrystalsMap.Add(mod, pplCnt);
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var mod = (GameModes)reader.ReadByte();
            var pointsMultiplier = reader.ReadSingle();
            MobSkillPointsMultipliersMap.Add(mod, pointsMultiplier);
        }

        count = reader.ReadInt32();		
		// Each shop entry reads its own nested data, including any set children.
		for (int i = 0; i < count; i++) {
			var shopItem = new DayShopData();
			shopItem.Load(reader);
			ShopItemsList.Add(shopItem);
		}
    }
}

/*
 * Holds per-monster tuning data keyed by integer id, writes and reads it with
 * BinaryWriter/BinaryReader in a fixed field order, and copies it onto a spawned mob's components.
 * MonstersDescriptions is a lazily created singleton that fills its Descriptions dictionary
 * through Useful.LoadUpdatableData on first access, and Reload clears and refills it.
 * GenerateMonsterById resolves an id to its description and loads the prefab from "Monsters/" plus
 * PrefabName, caching the GameObject per id in a static dictionary. CompleteMonsterSpawn sets the
 * CharacterDamage ID, calls its Init, and can push aggression into a BetterAI.
 * MonsterDescription.Init evaluates every level-dependent value with GetValue(level, time) and
 * writes the results into an AI or BetterAI, an NPCAttack and a CharacterDamage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debuffs;
using CommonNetwork;

/// <summary>
/// One monster's stats: most values are level-dependent wrappers resolved at spawn time, while
/// plain fields are copied unchanged.
/// </summary>
public class MonsterDescription: ISerializable
{
	/// <summary>
	/// The constructor arguments are starting values only; Load overwrites every one of these
	/// fields from the stream.
	/// </summary>
	public LevelDependentFloat ToMeleeRange = new LevelDependentFloat(20);
	public LevelDependentFloat AttackRange = new LevelDependentFloat(20);
	public LevelDependentFloat HearingRange = new LevelDependentFloat(30);
	public LevelDependentFloat HearingMult = new LevelDependentFloat(1);
	public LevelDependentFloat OnHitAgression = new LevelDependentFloat(20);
	public LevelDependentFloat Inaccuracy = new LevelDependentFloat(0.6f);
	public LevelDependentFloat RangedInaccuracy = new LevelDependentFloat(0.6f);
	public LevelDependentFloat Damage = new LevelDependentFloat(10);
	public LevelDependentFloat RangedDamage = new LevelDependentFloat(10);
	public LevelDependentFloat ExplosionRadius = new LevelDependentFloat(0);
	public LevelDependentFloat ExplosionDamage = new LevelDependentFloat(0);
	public LevelDependentFloat MinDamageDelta = new LevelDependentFloat(5);
	public LevelDependentFloat MaxDamageDelta = new LevelDependentFloat(5);
	public LevelDependentDamageType damageType = new LevelDependentDamageType(DamageType.PHYSICAL);
	public LevelDependentDamageType rangedDamageType = new LevelDependentDamageType(DamageType.PHYSICAL);
	public LevelDependentFloat HitPoints = new LevelDependentFloat(100);
	public LevelDependentFloat MinSeeingConeAngle = new LevelDependentFloat(20);
	public LevelDependentFloat MaxSeeingConeAngle = new LevelDependentFloat(180);
	public LevelDependentFloat BackstabConeAngle = new LevelDependentFloat(20);
	public LevelDependentFloat BackstabMult = new LevelDependentFloat(3);
	public LevelDependentFloat MinNoConeDist = new LevelDependentFloat(0);
	public LevelDependentFloat MaxNoConeDist = new LevelDependentFloat(0);
	public LevelDependentFloat BuildingsAgression = new LevelDependentFloat(0);
	public LevelDependentFloat BuildingsRange = new LevelDependentFloat(0);
	/// <summary>
	/// Keyed by game mode. Init reads the current mode's entry or falls back to CasualGameMode, so
	/// one of those two keys must be present.
	/// </summary>
	public Dictionary<GameModes, int> SkillPointsMap = new Dictionary<GameModes, int>();
	public Dictionary<GameModes, int> DropListsMap = new Dictionary<GameModes, int>();
	
	/// <summary>
	/// Holds at most one modifier per damage type; AddMod keeps the first value given for a type.
	/// </summary>
	public Dictionary<DamageType, LevelDependentFloat> DamageMods = new Dictionary<DamageType, LevelDependentFloat>();
	public List<int> LearnedRecipeIDs = new List<int>(1);
	
	public string IconName = string.Empty;
	public string PrefabName = string.Empty;
	public float Mass = 1f;
	public float StandaloneBuildDamageMultiplier = 1f;
	public bool IsAggressive = true;
	public bool IsInvincible = false;
	
	public LevelDependentInt MyType = new LevelDependentInt(0);
	public LevelDependentInt RivalType = new LevelDependentInt(0);
	public LevelDependentString SpawnsPrefab = new LevelDependentString(string.Empty);
	public MobFamilyTypes MobFamilyType;
	public float DropRadius;
	
	public float TTL = 0;
	public bool IsProgressBarAllowed;
	
	public MonsterDescription() {}
	
	/// <summary>
	/// Returns false and leaves the existing modifier untouched when the damage type is already
	/// present; returns true after adding.
	/// </summary>
	public bool AddMod(DamageType key, LevelDependentFloat val)
	{
		if (DamageMods.ContainsKey(key))
		{
			return false;
		}
		
		DamageMods.Add(key, val);
		
		return true;
	}
	
	/// <summary>
	/// Field order here is the binary format and must match Load exactly. SpawnsPrefab is written
	/// right after HitPoints, not in declaration order.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer)
	{
		ToMeleeRange.Save(writer);
		AttackRange.Save(writer);
		HearingRange.Save(writer);
		HearingMult.Save(writer);
		OnHitAgression.Save(writer);
		Inaccuracy.Save(writer);
		RangedInaccuracy.Save(writer);
		Damage.Save(writer);
		RangedDamage.Save(writer);
		ExplosionRadius.Save(writer);
		ExplosionDamage.Save(writer);
		MinDamageDelta.Save(writer);
		MaxDamageDelta.Save(writer);
		damageType.Save(writer);
		rangedDamageType.Save(writer);
		HitPoints.Save(writer);
		SpawnsPrefab.Save(writer);
		MinSeeingConeAngle.Save(writer);
		MaxSeeingConeAngle.Save(writer);
		BackstabConeAngle.Save(writer);
		BackstabMult.Save(writer);
		MinNoConeDist.Save(writer);
		MaxNoConeDist.Save(writer);
		BuildingsAgression.Save(writer);
		BuildingsRange.Save(writer);
		
		// Each map is written as an int32 count followed by pairs of a one-byte game mode key and
		// an int32 value.
		writer.Write(SkillPointsMap.Count);
		foreach (KeyValuePair<GameModes, int> pair in SkillPointsMap)
		{
			writer.Write((byte)pair.Key);
			writer.Write(pair.Value);
		}
		
		writer.Write(DropListsMap.Count);
		foreach (KeyValuePair<GameModes, int> pair in DropListsMap)
		{
			writer.Write((byte)pair.Key);
			writer.Write(pair.Value);
		}
		
		// Each modifier is a one-byte damage type followed by the LevelDependentFloat's own
		// serialized form.
		int modsCount = DamageMods.Count;
		
		writer.Write(modsCount);
		foreach (KeyValuePair<DamageType, LevelDependentFloat> pair in DamageMods)
		{
			writer.Write((byte)pair.Key);
			pair.Value.Save(writer);
		}
		
		// The recipe list is written as an int32 count followed by each int32 id in list order.
		writer.Write(LearnedRecipeIDs.Count);
		for (int i = 0; i < LearnedRecipeIDs.Count; i++)
		{
			writer.Write(LearnedRecipeIDs[i]);
		}
		
		// Plain scalars follow the collections; the enum is written as one byte and the strings
		// use BinaryWriter's length-prefixed form.
		writer.Write((byte)MobFamilyType);
		writer.Write(IconName);
		writer.Write(PrefabName);
		writer.Write(Mass);
		writer.Write(StandaloneBuildDamageMultiplier);
		
		writer.Write(DropRadius);
		writer.Write(TTL);
		writer.Write(IsProgressBarAllowed);
		writer.Write(IsAggressive);
		writer.Write(IsInvincible);
		
		// The two type ids come last, so any field added before them shifts both and must be
		// mirrored in Load.
		MyType.Save(writer);
		RivalType.Save(writer);
	}
	
	/// <summary>
	/// Reads the format written by Save, filling the existing wrapper objects in place instead of
	/// replacing them.
	/// </summary>
	public void Load(System.IO.BinaryReader reader)
	{
		ToMeleeRange.Load(reader);
		AttackRange.Load(reader);
		HearingRange.Load(reader);
		HearingMult.Load(reader);
		OnHitAgression.Load(reader);
		Inaccuracy.Load(reader);
		RangedInaccuracy.Load(reader);
		Damage.Load(reader);
		RangedDamage.Load(reader);
		ExplosionRadius.Load(reader);
		ExplosionDamage.Load(reader);
		MinDamageDelta.Load(reader);
		MaxDamageDelta.Load(reader);
		damageType.Load(reader);
		rangedDamageType.Load(reader);
		HitPoints.Load(reader);
		SpawnsPrefab.Load(reader);
		MinSeeingConeAngle.Load(reader);
		MaxSeeingConeAngle.Load(reader);
		BackstabConeAngle.Load(reader);
		BackstabMult.Load(reader);
		MinNoConeDist.Load(reader);
		MaxNoConeDist.Load(reader);
		BuildingsAgression.Load(reader);
		BuildingsRange.Load(reader);
		
		// Clearing first lets the same instance be loaded again; a key repeated within the stream
		// makes Dictionary.Add throw.
		SkillPointsMap.Clear();
		int SkillPointsCount = reader.ReadInt32();
		for (int i = 0; i < SkillPointsCount; i++)
		{
			GameModes key = (GameModes)reader.ReadByte();
			int val = reader.ReadInt32();
			SkillPointsMap.Add(key, val);
		}
		
		DropListsMap.Clear();
		int DropListsCount = reader.ReadInt32();
		for (int i = 0; i < DropListsCount; i++)
		{
			GameModes key = (GameModes)reader.ReadByte();
			int val = reader.ReadInt32();
			DropListsMap.Add(key, val);
		}
		
		int modsCount = reader.ReadInt32();
		for (int i = 0; i < modsCount; i++)
		{
			// Each modifier gets a fresh LevelDependentFloat whose initial 0 is replaced by its
			// own Load.
			DamageType key = (DamageType)reader.ReadByte();
			LevelDependentFloat val = new LevelDependentFloat(0);
			val.Load(reader);
			DamageMods.Add(key, val);
		}
		
		LearnedRecipeIDs.Clear();
		int recipesCount = reader.ReadInt32();
		for (int i = 0; i < recipesCount; i++)
		{
			int id = reader.ReadInt32();
			LearnedRecipeIDs.Add(id);
		}
		
		// The family type is read back from the single byte Save wrote.
		MobFamilyType = (MobFamilyTypes)reader.ReadByte();
		IconName = reader.ReadString();
		PrefabName = reader.ReadString();
		Mass = reader.ReadSingle();
		StandaloneBuildDamageMultiplier = reader.ReadSingle();
		
		DropRadius = reader.ReadSingle();
		TTL = reader.ReadSingle();
		IsProgressBarAllowed = reader.ReadBoolean();
		IsAggressive = reader.ReadBoolean();
		IsInvincible = reader.ReadBoolean();
		
		MyType.Load(reader);
		RivalType.Load(reader);
	}
	
	/// <summary>
	/// Configures an AI-driven mob; every level-dependent field is resolved with the same level and
	/// time byte, in (level, time) argument order.
	/// </summary>
	public void Init(byte time, int level, AI ai, NPCAttack npcAttack, CharacterDamage cd)
	{
		ai.MyMobType = MyType.GetValue(level, time);
		ai.EnemyType = RivalType.GetValue(level, time);
		ai.toMeleeRange = ToMeleeRange.GetValue(level, time);
		ai.attackRange = AttackRange.GetValue(level, time);
		ai.HearingRange = HearingRange.GetValue(level, time);
		ai.HearingMult = HearingMult.GetValue(level, time);
		ai.OnHitAgresstion = OnHitAgression.GetValue(level, time);
		// Mass is not level-dependent and is copied as is.
		ai.Mass = Mass;
		ai.MinSeeingCone = MinSeeingConeAngle.GetValue(level, time);
		ai.MaxSeeingCone = MaxSeeingConeAngle.GetValue(level, time);
		
		ai.MinNoConeRadius = MinNoConeDist.GetValue(level, time);
		ai.MaxNoConeRadius = MaxNoConeDist.GetValue(level, time);
		
		// Attack values go to NPCAttack, survivability and drop values go to CharacterDamage
		// below.
		npcAttack.inaccuracy = Inaccuracy.GetValue(level, time);
		npcAttack.RangedInaccuracy = RangedInaccuracy.GetValue(level, time);
		npcAttack.damage = Damage.GetValue(level, time);
		npcAttack.rangedDamage = RangedDamage.GetValue(level, time);
		npcAttack.minDamageDelta = MinDamageDelta.GetValue(level, time);
		npcAttack.maxDamageDelta = MaxDamageDelta.GetValue(level, time);
		npcAttack.damageType = damageType.GetValue(level, time);
		npcAttack.rangedDamageType = rangedDamageType.GetValue(level, time);
		npcAttack.StandaloneBuildDamageMultiplier = StandaloneBuildDamageMultiplier;
		
		cd.defaultHitPoints = HitPoints.GetValue(level, time);
		cd.DropsPrefab = SpawnsPrefab.GetValue(level, time);
		cd.BackstabAngle = BackstabConeAngle.GetValue(level, time);
		cd.BackstabMult = BackstabMult.GetValue(level, time);
		cd.MobFamilyType = MobFamilyType;
		cd.IsProgressBarAllowed = IsProgressBarAllowed;
		cd.IsAggressive = IsAggressive;
		cd.IsInvincible = IsInvincible;
		
		cd.DropRadius = DropRadius;
		cd.TTL = TTL;
		
		// Uses the current game mode's drop list if present, else the casual one. Example: a map
		// holding only Casual mapped to 5 gives 5 in any mode. With neither key present the
		// indexer throws KeyNotFoundException.
		cd.DropListID = DropListsMap[DropListsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.CasualGameMode];
		cd.skillPoints = SkillPointsMap[SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.CasualGameMode];
		// Cleared first so modifiers from an earlier Init do not remain; each value is evaluated
		// at this level and time.
		cd.DamageModificators.Clear();
		foreach (KeyValuePair<DamageType, LevelDependentFloat> pair in DamageMods)
		{
			cd.DamageModificators.Add(pair.Key, pair.Value.GetValue(level, time));
		}
		// Assigns the same List reference, so changes made through cd also change this description
		// and every later spawn of it.
		cd.LearnedRecipeIDs = LearnedRecipeIDs;
	}

	/// <summary>
	/// BetterAI variant: AttackRange becomes the vision range, ToMeleeRange and Mass are not used,
	/// and it also sets kamikaze explosion values and building aggression.
	/// </summary>
	public void Init(byte time, int level, BetterAI ai, NPCAttack npcAttack, CharacterDamage cd)
	{
		ai.MyMobType = MyType.GetValue(level, time);
		ai.EnemyType = RivalType.GetValue(level, time);

		ai.VisionProperties.visionRange = AttackRange.GetValue(level, time);
		ai.AgressionProperties.HearingRange = HearingRange.GetValue(level, time);
		ai.AgressionProperties.SoundHearingMod = HearingMult.GetValue(level, time);
		ai.AgressionProperties.OnHitAgression = OnHitAgression.GetValue(level, time);
		ai.VisionProperties.MinVisionCone = MinSeeingConeAngle.GetValue(level, time);
		ai.VisionProperties.MaxVisionCone = MaxSeeingConeAngle.GetValue(level, time);
		ai.VisionProperties.MinNoConeRadius = MinNoConeDist.GetValue(level, time);
		ai.VisionProperties.MaxNoConeRadius = MaxNoConeDist.GetValue(level, time);

		ai.Kamikaze.ExplosionRadius = ExplosionRadius.GetValue(level, time);
		ai.Kamikaze.ExplosionDamage = ExplosionDamage.GetValue(level, time);

		ai.AgressionProperties.BuildingsAgression = BuildingsAgression.GetValue(level, time);
		// The range is stored squared to fill a squared-range field: a BuildingsRange of 10
		// becomes 100.
		float br = BuildingsRange.GetValue(level, time);
		ai.AgressionProperties.BuildingsSqrRange = br * br;

		npcAttack.inaccuracy = Inaccuracy.GetValue(level, time);
		npcAttack.RangedInaccuracy = RangedInaccuracy.GetValue(level, time);
		npcAttack.damage = Damage.GetValue(level, time);
		npcAttack.rangedDamage = RangedDamage.GetValue(level, time);
		npcAttack.minDamageDelta = MinDamageDelta.GetValue(level, time);
		npcAttack.maxDamageDelta = MaxDamageDelta.GetValue(level, time);
		npcAttack.damageType = damageType.GetValue(level, time);
		npcAttack.rangedDamageType = rangedDamageType.GetValue(level, time);
		npcAttack.StandaloneBuildDamageMultiplier = StandaloneBuildDamageMultiplier;

		// From here on the NPCAttack and CharacterDamage setup matches the AI overload, including
		// the game mode fallback and the shared recipe list.
		cd.defaultHitPoints = HitPoints.GetValue(level, time);
		cd.DropsPrefab = SpawnsPrefab.GetValue(level, time);
		cd.BackstabAngle = BackstabConeAngle.GetValue(level, time);
		cd.BackstabMult = BackstabMult.GetValue(level, time);
		cd.MobFamilyType = MobFamilyType;
		cd.IsProgressBarAllowed = IsProgressBarAllowed;
		cd.IsAggressive = IsAggressive;
		cd.IsInvincible = IsInvincible;
		
		cd.DropRadius = DropRadius;
		cd.TTL = TTL;
		
		cd.DropListID = DropListsMap[DropListsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.CasualGameMode];
		cd.skillPoints = SkillPointsMap[SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.CasualGameMode];
		cd.DamageModificators.Clear();
		foreach (KeyValuePair<DamageType, LevelDependentFloat> pair in DamageMods)
		{
			cd.DamageModificators.Add(pair.Key, pair.Value.GetValue(level, time));
		}
		cd.LearnedRecipeIDs = LearnedRecipeIDs;
	}
}

/// <summary>
/// Registry of every MonsterDescription by mob id, plus spawn helpers built on it.
/// </summary>
public class MonstersDescriptions: ISerializable
{
	public Dictionary<int, MonsterDescription> Descriptions = new Dictionary<int, MonsterDescription>();
	
	public MonstersDescriptions() {}
	
	/// <summary>
	/// The first read of S creates the instance and loads its data; later reads return the same
	/// instance. The bool result of LoadData is ignored.
	/// </summary>
	private static MonstersDescriptions _S = null; public static MonstersDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new MonstersDescriptions();
				_S.LoadData();
			}
			
			return _S;
		}
	}

	/// <summary>
	/// Static prefab cache keyed by mob id. Reload does not clear it, so an id loaded before a
	/// reload keeps its old prefab.
	/// </summary>
	private static Dictionary<int, GameObject> loadedMobResources = new Dictionary<int, GameObject>();
	
	/// <summary>
	/// The first description registered for an id wins; later ones return false and are dropped.
	/// </summary>
	public bool AddDescription(int id, MonsterDescription desc)
	{
		if (!Descriptions.ContainsKey(id))
		{
			Descriptions.Add(id, desc);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Delegates to Useful.LoadUpdatableData, passing this instance to be filled, and returns its
	/// result.
	/// </summary>
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("Monsters", "Data", this, 0.0);
	}

	/// <summary>
	/// Works on _S directly rather than through S, so a missing instance is created without loading
	/// twice; Descriptions is cleared so Load's Add calls do not hit existing keys.
	/// </summary>
	public static void Reload()
	{
		if (_S == null)
		{
			_S = new MonstersDescriptions();
		}
		_S.Descriptions.Clear();
		_S.LoadData();
	}

	/// <summary>
	/// Logs an error and returns null for an unknown id, so callers must check for null.
	/// </summary>
	public MonsterDescription GetMonsterByID(int id)
	{
		MonsterDescription md;
		if (Descriptions.TryGetValue(id, out md))
		{
			return md;
		}
		
		Debug.LogError("Unknown mob id: " + id + " at ");
		return null;
	}
	
	/// <summary>
	/// Returns the cached prefab GameObject, not a new instance. Unknown ids return null and are
	/// not cached, so each later call logs again.
	/// </summary>
	public GameObject GenerateMonsterById(int id)
	{
		GameObject mob;
		if (!loadedMobResources.TryGetValue(id, out mob))
		{
			MonsterDescription monsterDesc = GetMonsterByID(id);
			if (monsterDesc == null)
			{
				Debug.LogError("Could not spawn monster with nonexistent ID: " + id);
				return null;
			}

			mob = ResourcesLoader.LoadGameObject("Monsters/" + monsterDesc.PrefabName);
			loadedMobResources.Add(id, mob);
		}

		return mob;
	}

	/// <summary>
	/// The object must carry CharacterDamage; when agression is above 0 it must also carry
	/// BetterAI, and FPSPlayer.Instance must exist.
	/// </summary>
	public void CompleteMonsterSpawn(int id, GameObject go, float agression = 0, HeardSoundData? soundAgressionData = null) 
	{
		var cd = go.GetComponent<CharacterDamage>();
		// The ID is assigned before Init runs.
		cd.ID = id;
		cd.Init();

		// Aggression of 0 or less skips the AI step entirely, so any sound data is ignored in that
		// case.
		if (agression > 0)
		{
			var brainAi = go.GetComponent<BetterAI>();
			// The aggression is tied to the player's current position.
			brainAi.AgressionProperties.JustAddAgression(agression, FPSPlayer.Instance.CachedTransform.position);
			if (soundAgressionData.HasValue)
			{
				brainAi.AgressionProperties.HearSound(soundAgressionData.Value);
			}
		}
	}
	
	/// <summary>
	/// Writes an int32 count, then each id followed by that description's own serialized fields.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer)
	{
		int descriptionCount = Descriptions.Count;
		writer.Write(descriptionCount);
		foreach (KeyValuePair<int, MonsterDescription> desc in Descriptions)
		{
			writer.Write(desc.Key);
			desc.Value.Save(writer);
		}
	}
	
	/// <summary>
	/// Adds to Descriptions without clearing it, so an id already present makes Add throw; Reload
	/// clears before loading for this reason.
	/// </summary>
	public void Load(System.IO.BinaryReader reader)
	{
		int descriptionCount = reader.ReadInt32();
		for (int i = 0; i < descriptionCount; i++)
		{
			int key = reader.ReadInt32();
			MonsterDescription desc = new MonsterDescription();
			desc.Load(reader);
			Descriptions.Add(key, desc);
		}
	}
}

/*
 * Central list of the names under which the game's data sets are stored, plus a table mapping each
 * reloadable name to the Reload method of the class that owns that data. Code such as
 * SpawnZonesDescriptions passes one of these names to its loader. A caller can refresh a single
 * data set by looking up its name in AllLoaders and invoking the action. OverrideFolder gives a
 * folder under the directory that NativePlugin.GetDocumentsDirectory returns, computed once and
 * cached.
 */
using System.Collections.Generic;

public static class StorageNames
{
    /// <summary>
    /// The extension is kept separate, and the other names here carry none.
    /// </summary>
    public const string BytesExtension = ".bytes";
    public const string HelperAreasIDs = "HelperAreasIDs";
    public const string HelperData = "HelperData";
    public const string ChallengeTaskIDs = "ChallengerTaskIDs";
    public const string ChallengeTasks = "ChallengeTasks";
    public const string GlobalTaskIDs = "GlobalTaskIDs";
    public const string GlobalTasks = "GlobalTasks";
    public const string QuestTaskIDs = "QuestTaskIDs";
    public const string QuestTasks = "QuestTasks";
    public const string QuestZoneIDs = "QuestZoneIDs";
    public const string QuestTemplates = "QuestTemplates";
    public const string Settings = "Settings";
    public const string ItemTemplates = "ItemTemplates";
    public const string Levelup = "Levelup";
    /// <summary>
    /// Storage uses the string values, not the constant names, and several differ; DayBonuses, for
    /// example, is stored as Bonuses.
    /// </summary>
    public const string DayBonuses = "Bonuses";
    public const string HelpData = "Help";
    public const string LocationsData = "Locations";
    public const string LootGroups = "LootGroups";
    public const string ShopsData = "ShopsData";
    public const string SkillsData = "Skills";
    public const string ItemIDs = "ItemIDs";
    public const string ItemPropertyIDs = "ItemPropertyIDs";
    public const string BlueprintIDs = "BlueprintIDs";
    public const string BlueprintsData = "Blueprints";
    public const string NotificationsData = "Notifications";
    public const string RecipeIDs = "RecipeIDs";
    public const string RecipesData = "Recipes";
    public const string MapsData = "MapsData";
    public const string MobIDs = "MobIDs";
    public const string MobTypeIDs = "MobTypeIDs";
    public const string Monsters = "Monsters";
    public const string NPCIDs = "NPCIDs";
    public const string NPCs = "NPCs";
    public const string IAP = "IAP";
    public const string IAPIDs = "IAPIDs";
    public const string SpecialOffersData = "SpecialOffers";
    public const string SpecialOffersIDs = "SpecialOffersIDs";
    public const string MapIDs = "MapIDs";
    public const string Maps = "Maps";
    public const string DayBonusIDs = "DayBonusIDs";
    public const string LootGroupIDs = "LootGroupIDs";
    public const string ShopIDs = "ShopIDs";
    public const string DropListIDs = "DropListIDs";
    public const string DropLists = "DropLists";
    public const string ObjectVisibilityTriggerIDs = "ObjectVisibilityTriggerIDs";
    public const string PrefabGroupIDs = "PrefabGroupIDs";
    public const string PrefabGroups = "PrefabGroups";
    public const string MobGroupIDs = "MobGroupIDs";
    public const string MobGroups = "MobGroups";
    public const string SpawnZoneIDs = "SpawnZoneIDs";
    public const string SpawnZones = "SpawnZones";
    public const string DebuffIDs = "DebuffIDs";
    public const string Debuffs = "Debuffs";
    public const string ArtifactStats = "ArtifactStats";
    public const string Artifacts = "Artifacts";
    public const string AnomalyIDs = "AnomalyIDs";
    public const string AnomalyPropertyIDs = "AnomalyPropertyIDs";
    public const string AnomalyProperties = "AnomalyProperties";
    public const string AnomalyAggression = "AnomalyAggresion";
    public const string AnomalyCraftProperties = "AnomalyCraftProperties";
    public const string AnomalyGraphs = "AnomalyGraphs";
    public const string Anomalies = "Anomalies";
    /// <summary>
    /// Folder constants end in a slash so a name can be appended directly.
    /// </summary>
    public const string AnomalyGraphsFolder = "Graphs/";
    public const string LevelTargetsIDs = "LevelTargetsIDs";
    public const string SpawnZonesFolder = "SpawnZones/";
    public const string LevelTargetsFolder = "LevelTargets/";
    public const string CharacterIDs = "CharacterIDs";
    public const string Characters = "Characters";
    public const string TaskGeneratorSet = "TaskGeneratorSet";
    public const string ItemLimits = "ItemLimits";
    public const string GrassData = "Grass";
    /// <summary>
    /// Backing cache for OverrideFolder; null until that property is first read.
    /// </summary>
    static string _overrideFolderPath;

    /// <summary>
    /// Keys must be unique. The collection initializer calls Dictionary.Add, so a repeated key
    /// throws during type initialization and leaves AllLoaders and OverrideFolder unusable. Not
    /// every constant has an entry; QuestTemplates, AnomalyAggression and the folder names have no
    /// loader. Dictionary enumeration order is not guaranteed, so reloading every entry by
    /// iteration cannot rely on identifiers loading before descriptions. Reading a const does not
    /// run this initializer, because constants are compiled into the calling code.
    /// </summary>
    public static readonly Dictionary<string, System.Action> AllLoaders = new Dictionary<string, System.Action>
    {
        {Anomalies, AnomaliesDescriptions.Reload},
        {AnomalyCraftProperties, global::Anomalies.AnomalyCraftSystemProperties.Reload},
        {AnomalyGraphs, global::Anomalies.AnomalyGraphsList.Reload},
        {AnomalyIDs, AnomalyIdentifiers.Reload},
        {AnomalyProperties, global::Anomalies.PossibleAnomalyProperties.Reload},
        {AnomalyPropertyIDs, AnomalyPropertiesIndentirifers.Reload},
        {Artifacts, ArtifactsDescriptions.Reload},
        {ArtifactStats, AllArtifactsStats.Reload},
        {BlueprintIDs, BlueprintIdentifiers.Reload},
        {BlueprintsData, BlueprintsManager.Reload},
        {ChallengeTaskIDs, ChallengeTaskIdentifiers.Reload},
        {ChallengeTasks, ChallengeTasksSettings.Reload},
        {CharacterIDs, CharactersIdentifiers.Reload},
        {Characters, CharactersDescriptions.Reload},
        {DayBonuses, DayBonusesData.Reload},
        {DayBonusIDs, DayBonusIdentifiers.Reload},
        {DebuffIDs, DebuffIdentifiers.Reload},
        {Debuffs, DebuffsDescriptions.Reload},
        {DropListIDs, DropListIdentifiers.Reload},
        {DropLists, DropListsManager.Reload},
        {GlobalTaskIDs, GlobalTaskIdentifiers.Reload},
        {GlobalTasks, GlobalTasksSettings.Reload},
        {GrassData, GrassManager.Reload},
        {HelpData, HelpManager.Reload},
        {HelperAreasIDs, HelperAreasIdentifiers.Reload},
        {HelperData, HelperSystem.Reload},
        {IAP, IAPData.Reload},
        {IAPIDs, IAPIdentifiers.Reload},
        {ItemIDs, ItemIdentifiers.Reload},
        {ItemLimits, ItemLimitDescriptions.Reload},
        {ItemPropertyIDs, ItemPropertyIdentifiers.Reload},
        {ItemTemplates, ItemTemplatesManager.Reload},
        {LevelTargetsIDs, LevelTargetsIdentifiers.Reload},
        {Levelup, LevelupData.Reload},
        {LocationsData, LocationsManager.Reload},
        {LootGroups, LootGroupsManager.Reload},
        {LootGroupIDs, LootGroupIdentifiers.Reload},
        {MapsData, MapDataManager.Reload},
        {MapIDs, MapIdentifiers.Reload},
        {Maps, MapsDescriptions.Reload},
        {MobGroupIDs, MobGroupIndentifiers.Reload},
        {MobGroups, MobGroupsDescriptions.Reload},
        {MobIDs, MobIdentifiers.Reload},
        {MobTypeIDs, MobTypeIdentifiers.Reload},
        {Monsters, MonstersDescriptions.Reload},
        {NotificationsData, NotificationsManager.Reload},
        {NPCIDs, NPCIdentifiers.Reload},
        {NPCs, NPCsManager.Reload},
        {ObjectVisibilityTriggerIDs, ObjectVisibilityTriggerIdentifiers.Reload},
        {PrefabGroupIDs, PrefabGroupIndentifiers.Reload},
        {PrefabGroups, PrefabGroupsDescriptions.Reload},
        {RecipeIDs, RecipeIdentifiers.Reload},
        {RecipesData, RecipesManager.Reload},
        {QuestTaskIDs, QuestTaskIdentifiers.Reload},
        {QuestTasks, QuestTasksSettings.Reload},
        {QuestZoneIDs, QuestZoneIdentifiers.Reload},
        {Settings, GameSettings.Reload},
        {ShopIDs, ShopIdentifiers.Reload},
        {ShopsData, ShopsManager.Reload},
        {SkillsData, PlayerSkills.Reload},
        {SpawnZoneIDs, SpawnZoneIdentifiers.Reload},
        {SpawnZones, SpawnZonesDescriptions.Reload},
        {SpecialOffersData, SpecialOffers.Reload},
        {SpecialOffersIDs, SpecialOffersIdentifiers.Reload},
        {TaskGeneratorSet, TasksGeneratorSettingsReal.Reload}
    };
    
    /// <summary>
    /// Computed on first read and reused afterward.
    /// </summary>
    public static string OverrideFolder
    {
        get
        {
            if (_overrideFolderPath == null)
            {
                // Path.Combine inserts the platform's directory separator between the documents
                // directory and Override.
                _overrideFolderPath = System.IO.Path.Combine(NativePlugin.GetDocumentsDirectory(), "Override");
            }

            return _overrideFolderPath;
        }
    }
}

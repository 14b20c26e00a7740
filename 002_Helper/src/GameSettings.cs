/*
 * Holds the game's tunable settings as one lazily created shared object and defines the binary
 * layout in which they are stored. The static accessor S, Preload and Reload all go through
 * createInstance or LoadData, which passes the instance to Useful.LoadUpdatableData under the
 * names "Settings" and "Data", while the class implements ISerializable through Save and Load.
 * Save writes a version byte and then every field in one fixed order, and Load reads them back in
 * that same order, skipping fields the stored version predates and then recomputing a set of
 * squared distances. InitMapPlayer hands a character and map identifier to each per-character
 * float table, and two helpers pick values by the current map type or game mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;
using UnityEngine;

/// <summary>
/// Fields declared here without initializers start at zero or false and get values only from Load.
/// The Sqr fields at the end are never written or read by Save and Load; they are recomputed at the
/// end of every Load from their unsquared counterparts. Every serialized field must sit at the same
/// position in both Save and Load, because the stream carries no names or tags, only raw values one
/// after another, so reordering or inserting a field on one side alone shifts every value that
/// follows.
/// </summary>
public class GameSettings : ISerializable { public int UnityAdsRewardedZoneReward; public int AdventureModeUnlockDay; public int SurvivalModeUnlockDay; public int ArmorDurabilityThreshold; public int SleepingBagDurabilityThreshold; public int PrimaryMapSleepingBagMinSleepDelay; public int SecondaryMapSleepingBagMinSleepDelay; public int UnityAdsDelay; public int PlayerResurrectionCostInGoldTokens; public int ArtifactActivationSpeedupCostInGoldTokens; public int ArtifactRechargeSpeedupCostInGoldTokens; public int BatteryRechargeSpeedupCostInGoldTokens; public int BoxUnlockingSpeedupCostInGoldTokens; public int ArtifactActivationCostInGoldTokens; public int SpecialRessurrectionArtifactActivationCostInGoldTokens; public float CraftMinCraftTimeToStartQTE; public float CraftMovementSpeedFactor; public float CraftTargetTime; public int PlasmaDeathPenalty; public int ChallengeTasksLimit; public int GlobalTasksLimit; public int FishingDefaultDropList; public float FishingDefaultCastDistance; public float FishingGuaranteedCatchDistance; public float FishingInitialFishingSliderTime; public float FishingLineSpillLimit; public float FishingLineSpillSpeed; public float FishingMaxCastDistance; public float FishingMaxDistanceOffset; public float FishingMaxDuration; public float FishingMaxFishDistance; public float FishingMaxRotationOffset; public float FishingMinWaterDepth; public float FishingSpeedReductionMultiplier; public int FogOfWarTextureWidth; public int FogOfWarTextureHeight; public int FogOfWarAreaRadius; public int DefaultVisibilityDistance; public int iPad3VisibilityDistance; public float GameIntroPagesDelay; public float GameIntroSlidesDelay; public float GameIntro2PagesDelay; public float GameIntro2SlidesDelay; public float HUDBeltInfoShowDelay; public float HUDCheckpointIndicatorShowTime; public float HUDConstructorIndicatorMaxDistance; public float HUDConstructorIndicatorMinDistance; public float HUDConstructorIndicatorTransitionDistance; public float HUDCraftShortcutVanishingAnimationTime; public float HUDCriticalPlayerHealthValue; public float HUDCriticalPlayerMoraleValue; public float HUDCriticalPlayerSatiationValue; public float HUDCrosshairShrinkingDelay; public float HUDCrosshairShrinkingDuration; public float HUDCrosshairStretchingDuration; public float HUDCrosshairSwitchDuration; public float HUDDamageMarksFadeDuration; public int HUDDesiredCraftShortcutsLimit; public float HUDHealthBarMaxTargetDistance; public float HUDLowPlayerHealthValue; public float HUDLowPlayerMoraleValue; public float HUDLowPlayerSatiationValue; public float HUDMaxCrosshairScaleFactor; public float HUDMobIndicatorMaxDistance; public float HUDMobIndicatorMinDistance; public float HUDNightDangerousMoraleValue; public float HUDNightMessageDuration; public float HUDNightMessageInterval; public float HUDPopupMessagesDelay; public float HUDRadarMaxTargetDistance; public float HUDRangedMobIndicatorFadeDuration; public float HUDTaskDetailsDisplayDuration; public float HUDThrowablesCooldownPeriod; public float HUDThrowablesListShowDelay; public float HUDWeaponsListAutoClosureTime; public float HUDWeaponsListShowDelay; public int StoryModeMoraleReductionDecreseSpeedReductionMaxDay; public int StoryModeMoraleReductionDecreseSpeedReductionPercent; public int StoryModeSatiationReductionDecreseSpeedReductionMaxDay; public int StoryModeSatiationReductionDecreseSpeedReductionPercent; public float InteractiveEntitiesProgressBarHidingTime; public float InsanityKnockdownRecoveryPeriod; public float InsanityMaxMoraleAfterSeizure; public float InsanityMinMoraleAfterSeizure; public float InsanityWarpDistance; public int InsanityHealthReductionAfterSeizure; public int InsanityHoursPassedMax; public int InsanityHoursPassedMin; public int InsanityMinHitPointsAfterSeizure; public int InsanityMinSatiationAfterSeizure; public int InsanitySatiationReductionAfterSeizure; public float InsanityWarpProbability; public float InsanitySpawnZonesMinDistance; public float InsanitySpawnZonesMaxDistance; public float InsanitySpawnZonesDistanceScalingFactor; public int InsanitySpawnZonesDistanceScalingStep; public float InteractiveObjectMaxDistance; public float IntroWindowAutoClosurePeriod; public float InventoryOverweightIndicationPeriod; public float ItemPickupSoundDelayTime; public float KnockDownFailMaxCameraPitchAngle; public float KnockDownFailMinCameraPitchAngle; public float KnockDownRecoveryHeightChangeRate; public float KnockDownRecoveryMaxCameraPitchAngle; public float KnockDownRecoveryMinCameraPitchAngle; public float KnockedDownPlayerHeightChangeRate; public float KnockedDownPlayerMaxCameraPitchAngle; public float KnockedDownPlayerMinCameraPitchAngle; public float KnockedDownPlayerCameraRotationSpeedFactor; public float LaunchDeveloperLogoShowTime; public float LaunchGameLogoShowTime; public int LogEntriesLimit; public float FirstMapFirstZoneAreaWidth; public float FirstMapFirstZoneAreaHeight; public float FirstMapSecondZoneAreaWidth; public float FirstMapSecondZoneAreaHeight; public float SecondMapFirstZoneAreaWidth; public float SecondMapFirstZoneAreaHeight; public float SecondMapSecondZoneAreaWidth; public float SecondMapSecondZoneAreaHeight; public float SecondMapThirdZoneAreaWidth; public float SecondMapThirdZoneAreaHeight; public float SecondMapFourthZoneAreaWidth; public float SecondMapFourthZoneAreaHeight; public float SecondMapExpirationMultiplier; public float ManualPickupButtonHeightOffset; public float ManualPickupButtonHeightOffsetStandalone; public float ManualPickupMaxDistance; public float MaxDangerousMobCheckDistance; public int MaxItemsDestructionConfirmationsCount; public int MeleeWeaponsDullingDurabilityThreshold; public int OutburstCountdownStartTime; public int OutburstWarningPeriod; public float PickupObjectsMaxOutlineVisibilityDistance; public float PickupObjectsNotEnoughSpaceMessageCooldownPeriod; public float PickupObjectsTotalOutlineVisibilityDistance; public int PlayerBagRecoveryTime; public float PlayerBattleModeDuration; public float PlayerExplosivesSpawnDistance; public float PlayerInvulnerabilityDuration; public float PlayerSirenSpawnDistance; public float PlasmaDisplayDuration; public int PlayerHitPointsAfterResurrection; public int RatingWindowDay; public int SecondPlaythroughMaxPrimaryQuestIdentifier; public float SpecialWarehouseVanishingDistance; public int StoryModeQuestRequiredForBreakingSticks; public int StoryModeQuestRequiredToUnlockCraft; public int StoryModeQuestRequiredToUnlockRecipes; public int StoryModeQuestRequiredToUnlockSkills; public int StoryModeQuestRequiredToUnlockIAP; public int StoryModeQuestRequiredToUnlockSTORY2; public int RecipeShortcutAlwaysShownInTutorial; public int TutorialModeFinishingCrystalsReward; public int TutorialModeFinishingSkillPointsReward; public int TutorialModeFinishingTokensReward; public int AdCooldownArtifactHours; public int AdCooldownBonusMaterialHours; public int AdCooldownResurrectionHours; public int AdCooldownWarehouseHours; public int FirstPlayerDeathReward; public int SecondPlayerDeathReward; public int ThirdPlayerDeathReward; public int HouseQuestGiverIdentifier; public byte NightMessageMinHour; public byte NightMessageMaxHour; public int NightMessageCampfireIdentifier; public int NightMessageLastDay; public int OutburstMessageSanctuaryIdentifier; public float OutburstMessageTimeTillOutburst; public float ObserverModeDuration; public float ObserverModeFadeTime; public float PlayerOutOfBoundsCheckPeriod; public float PlayerOutOfBoundsCheckRayDistance; public float PlayerOutOfBoundsCheckTimeLimit; public float PrimaryQuestsDelay; public float QTEAdvancedButtonMashingButtonVisibilityTime; public float QTEAdvancedButtonMashingDelay; public float QTEAdvancedButtonMashingInitialDelay; public int QTEAdvancedButtonMashingFailuresLimit; public int QTEAdvancedButtonMashingGoal; public float QTEButtonMashingButtonVisibilityTime; public float QTEButtonMashingDelay; public float QTEButtonMashingInitialDelay; public int QTEButtonMashingFailuresLimit; public int QTEButtonMashingGoal; public float QTESwipeGesturesDelay; public float QTESwipeGesturesInitialDelay; public float QTESwipeGesturesSwipeLength; public float QTESwipeGesturesSwipeTimeLimit; public int QTESwipeGesturesFailuresLimit; public int QTESwipeGesturesGoal; public long QuestBaseMonetaryReward; public long QuestExperienceRewardMultiplier; public long QuestMonetaryRewardLevelMultiplier; public long QuestMonetaryRewardLevelPower; public float GlobalTaskCompletionMessageAutoClosurePeriod; public float QuestCompletionMessageAutoClosurePeriod; public float QuestSphereRadius; public int RangedWeaponsJammingDurabilityThreshold; public float UIInventoryExchangeAnimationDuration; public float UIShopPurchaseAnimationDuration; public float UIStatusBarCurrencyHilightDuration; public float STORY2OptionalQuestsHouseMessageTimeout; public float STORY2OptionalQuestsSparksMessageTimeout; public bool STORY2IsMoraleHidden; public float NoticeBoardRefreshTime; public int StandaloneDeathPenaltyItemsDurabilityCostPercent; public int StandaloneDeathPenaltyItemsExpirationHours; public float StandaloneSplashScreenTTL; public float WaterMaxDepth; public float WaterMinSpeedModifierFactor; public float SqrFishingGuaranteedCatchDistance; public float SqrFishingMaxDistanceOffset; public float SqrFishingMaxFishDistance; public float SqrHUDHealthBarMaxTargetDistance; public float SqrManualPickupMaxDistance; public float SqrMaxDangerousMobCheckDistance; public float SqrMaxOutlineVisibilityDistance; public float SqrSpecialWarehouseVanishingDistance; public float SqrTotalOutlineVisibilityDistance;
	/// <summary>
	/// String fields start as empty strings rather than null, because BinaryWriter.Write(string)
	/// throws ArgumentNullException on null; Save therefore works even before any data is loaded.
	/// Load overwrites every one of these strings without a version check, so these initial values
	/// are only seen before the first Load.
	/// </summary>
	public string AppID = string.Empty;
	public string AppsFlyerKey = string.Empty;
	public string AppsFlyerGCMProjectNumber = string.Empty;
	public string UnityAdsAndroidGameID = string.Empty;
	public string UnityAdsIOSGameID = string.Empty;
	public string UnityAdsDefaultZone = string.Empty;
	public string UnityAdsRewardedZone = string.Empty;
	/// <summary>
	/// Each CharMapFloat serializes itself through its own Save and Load, which are called inline
	/// in the settings stream, and has its own Init, which InitMapPlayer calls with a character and
	/// map identifier. All thirty CharMapFloat fields of the class appear in InitMapPlayer, Save
	/// and Load, so a new one has to be added to all three at matching positions.
	/// </summary>
	public CharMapFloat DefaultWeaponAccuracy = new CharMapFloat();
	public CharMapFloat DefaultWeaponFireRate = new CharMapFloat();
	public CharMapFloat DefaultWeaponHeadShotMultiplier = new CharMapFloat();
	public CharMapFloat DefaultWeaponMaxDamage = new CharMapFloat();
	public CharMapFloat DefaultWeaponMinDamage = new CharMapFloat();
	public CharMapFloat DefaultWeaponRange = new CharMapFloat();
	public CharMapFloat DefaultWeaponRecoil = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundAgressionPoints = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundMemoryTime = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundRange = new CharMapFloat();
	/// <summary>
	/// DefaultPlasmMax and the three plasma floats are read by every Load whatever the stored
	/// version, so these initial values last only until data is loaded; they do not act as
	/// fallbacks for older data.
	/// </summary>
	public int DefaultPlasmMax = 1000000;
	public float DefaultPlasmMultiplier = 1.1f;
	public float PlasmaToCurrencyExchangeRatio = 1f;
	public float PlasmaToExperienceExchangeRatio = 1f;
	/// <summary>
	/// The energy values are read only when the stored version is at least 5 (reduction hours and
	/// recovery cost) or at least 6 (critical percent and sleeping bag item), so older data leaves
	/// 23, 1, 5 and -1 on a fresh instance. Reload reuses the existing instance, so older data then
	/// leaves whatever the previous load put there rather than these initial values.
	/// </summary>
	public int EnergyReductionHours = 23;
	public int EnergyRecoveryCost = 1;
	public int EnergyCriticalPercent = 5;
	public int EnergySleepingBagItemIdentifier = -1;
	/// <summary>
	/// The three fatigue values are read only from data of version 7 or later, and the ad reduction
	/// only from version 8 or later. Data of version 6, for instance, leaves 2.5, 10, 2 and 5 in
	/// place on a fresh instance, and data of version 7 replaces the first three but keeps 5.
	/// </summary>
	public float FatigueSleepDefaultDuration = 2.5f;
	public float FatigueSleepMaxDuration = 10f;
	public float FatigueSleepForcedModeMultiplier = 2f;
	public float FatigueSleepMinutesReducedViaAd = 5f;
	/// <summary>
	/// Both are read only from data of version 1 or later, so version 0 data keeps a session
	/// duration of 5 minutes and a limit of 2 sessions per day on a fresh instance.
	/// </summary>
	public int GameSessionDurationInMinutes = 5;
	public int GameSessionsLimitPerDay = 2;
	/// <summary>
	/// These four strings are written and read as plain length-prefixed strings and are always
	/// overwritten by Load; nothing in this class interprets their contents.
	/// </summary>
	public string AndroidDevelopmentPackageNameHashCode = string.Empty;
	public string AndroidReleasePackageNameHashCode = string.Empty;
	public string AndroidGooglePlayStoreHashCode = string.Empty;
	public string AndroidAmazonStoreHashCode = string.Empty;
	/// <summary>
	/// The -1 is kept when the stored version is below 9, because only data of version 9 or later
	/// carries this value.
	/// </summary>
	public float AndroidLicenseCheckPeriod = -1;
	/// <summary>
	/// These -1 values, and SkillPointsItemID below, are always overwritten by Load, which reads
	/// them without any version check, so -1 is only visible before the first load.
	/// </summary>
	public int STORY2OptionalQuestsHouseRequiredQuest = -1;
	public int STORY2OptionalQuestsSparksRequiredQuest = -1;
	public int SkillPointsItemID = -1;
	/// <summary>
	/// These four strings are stored near the end of the scalar block, after
	/// StandaloneSplashScreenTTL and before the second group of CharMapFloat tables, and are read
	/// without any version check.
	/// </summary>
	public string FyberAndroidAppID = string.Empty;
	public string FyberAndroidSecurityToken = string.Empty;
	public string FyberiOSAppID = string.Empty;
	public string FyberiOSSecurityToken = string.Empty;
	/// <summary>
	/// This second group of twenty tables is stored after the four strings above rather than next
	/// to the ten weapon tables, so its place in the stream is set by the order of calls in Save
	/// and Load, not by the order of declarations.
	/// </summary>
	public CharMapFloat CriticalMoraleDamage = new CharMapFloat();
	public CharMapFloat CriticalMoraleDamagePeriod = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToApplyDamage = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToCauseInsanity = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToIncreaseSatiationReductionSpeed = new CharMapFloat();
	public CharMapFloat CriticalMoraleSatiationPeriodMultiplier = new CharMapFloat();
	public CharMapFloat CriticalSatiationDamage = new CharMapFloat();
	public CharMapFloat CriticalSatiationDamagePeriod = new CharMapFloat();
	public CharMapFloat CriticalSatiationPercent = new CharMapFloat();
	public CharMapFloat CriticalSatiationPercentToIncreaseMoraleReductionSpeed = new CharMapFloat();
	public CharMapFloat CriticalSatiationMoralePeriodMultiplier = new CharMapFloat();
	public CharMapFloat MinHitPointsInTheMorning = new CharMapFloat();
	public CharMapFloat MinMoraleInTheMorning = new CharMapFloat();
	public CharMapFloat MinSatiationInTheMorning = new CharMapFloat();
	public CharMapFloat MoraleReductionPercent = new CharMapFloat();
	public CharMapFloat MoraleReductionPeriod = new CharMapFloat();
	public CharMapFloat SatiationReductionPercent = new CharMapFloat();
	public CharMapFloat SatiationReductionPeriod = new CharMapFloat();
	public CharMapFloat FirstMapNightTimeMoraleReductionPeriodMultiplier = new CharMapFloat();
	public CharMapFloat SecondMapNightTimeMoraleReductionPeriodMultiplier = new CharMapFloat();
	/// <summary>
	/// Keys are stored as single bytes, so only CompletionType values from 0 to 255 come back
	/// unchanged after a Save and Load round trip.
	/// </summary>
	public Dictionary<CompletionType, float> MoralePerCompletion = new Dictionary<CompletionType, float>();
	/// <summary>
	/// Keyed by an int; each MoraleAndSatiation value serializes itself through its own Save and
	/// Load, so the bytes for its fields are defined by that type.
	/// </summary>
	public Dictionary<int, MoraleAndSatiation> InsanitySeizureBonus = new Dictionary<int, MoraleAndSatiation>();
	/// <summary>
	/// Each entry is stored as three ints in a row: the key, then the value's ItemID, then its
	/// Amount.
	/// </summary>
	public Dictionary<int, CraftReplacementData> CraftIngredientsReplacementMap = new Dictionary<int, CraftReplacementData>();
	public Dictionary<int, int> TutorialQuestsNeededToUnblockShortcutsMap = new Dictionary<int, int>();
	/// <summary>
	/// The capacity of 5 only presizes the list; it is no limit, since Load clears the list and
	/// adds however many entries the stream lists.
	/// </summary>
	public List<DailyRewardData> DailyRewardsList = new List<DailyRewardData>(5);
	/// <summary>
	/// Starts as {3, 5}; Load replaces its contents only for data of version 1 or later, so version
	/// 0 data keeps these two days on a fresh instance.
	/// </summary>
	public List<int> PlayerActivityTrackingPivotalDaysList = new List<int>(2) { 3, 5 };
	/// <summary>
	/// Both puddle maps are int-to-int and stored as a count followed by key and value pairs;
	/// Dictionary.Add in Load throws ArgumentException on a repeated key, so the stored data must
	/// list each key once.
	/// </summary>
	public Dictionary<int, int> AcidPuddleExchangeMap = new Dictionary<int, int>();
	public Dictionary<int, int> WaterPuddleExhchangeMap = new Dictionary<int, int>();
	/// <summary>
	/// The GPU identifier sets are stored as a count followed by each int. HashSet.Add ignores
	/// repeats, so duplicate ids in the data shrink a set without an error, and since a HashSet has
	/// no defined enumeration order, Save may write a set's ids in an order different from the one
	/// they were read in.
	/// </summary>
	public HashSet<int> StandaloneQualityBeautifulGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFantasticGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFastGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFastestGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityGoodGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualitySimpleGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneLowRTQualityGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneLowestRTQualityGPUIdentifiersSet = new HashSet<int>();
	/// <summary>
	/// Stored like the GPU sets, as a count and then each int, and cleared and refilled by every
	/// Load.
	/// </summary>
	public HashSet<int> FishItemsIdentifiers = new HashSet<int>();
	/// <summary>
	/// Despite the List suffix these three are HashSets; GetUnlockedRecipeIDsSet hands one of them
	/// out directly, chosen by the current game mode.
	/// </summary>
	public HashSet<int> STORY2ModeUnlockedRecipeIDsList = new HashSet<int>();
	public HashSet<int> SurvivalModeUnlockedRecipeIDsList = new HashSet<int>();
	public HashSet<int> Survival2ModeUnlockedRecipeIDsList = new HashSet<int>();
	/// <summary>
	/// The three Android sets hold strings, each written length-prefixed, so the size of their
	/// section in the stream depends on the text they contain.
	/// </summary>
	public HashSet<string> AndroidHiEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidLowEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidAbsoluteGarbageDevicesGPUNamesSet = new HashSet<string>();
	/// <summary>
	/// 5 * 60 evaluates to 300; Load always reads this value last without a version check, so the
	/// initializer only matters before data is loaded.
	/// </summary>
	public float GameSaveInterval = 5 * 60;
	/// <summary>
	/// The format version that Save writes as the first byte; Load never changes it and instead
	/// compares the byte it reads against thresholds from 1 to 9. Save writes every field, the
	/// version-gated ones included, so this value must stay at or above 9, the highest threshold
	/// Load checks, or reading Save's own output would skip values that were written and misalign
	/// the rest.
	/// </summary>
	private byte version = 9;
	/// <summary>
	/// The single shared instance; it stays null until S, Preload or Reload first creates it, and
	/// after that it is only reloaded, never replaced.
	/// </summary>
	private static GameSettings instance = null;
	/// <summary>
	/// The first read creates and loads the instance, and every later read returns the same object,
	/// so the first caller of S also pays the cost of LoadData.
	/// </summary>
	public static GameSettings S { get { if (instance == null) { createInstance(); } return instance; } }

	/// <summary>
	/// Lets startup code trigger the load at a chosen moment instead of on the first read of S;
	/// once an instance exists, calling it again does nothing and does not reload.
	/// </summary>
	public static void Preload()
	{
		if (instance == null)
		{
			createInstance();
		}
	}

	/// <summary>
	/// Reads the data again into the existing instance, so references already held to it, its
	/// collections and its CharMapFloat objects all see the new values; only when no instance
	/// exists yet does it create one. The bool from LoadData is discarded. Version-gated fields
	/// that the new data does not carry keep the values of the previous load, not their
	/// initializers.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	/// <summary>
	/// True once any of S, Preload or Reload has created the instance; it says nothing about
	/// whether the data load succeeded, since that result is ignored.
	/// </summary>
	public static bool IsInitialized { get { return (instance != null); } }

	/// <summary>
	/// The instance is assigned before LoadData runs, so anything reached during loading that reads
	/// S gets this same, partly filled object instead of starting a second creation. The bool
	/// result of LoadData is ignored here as well.
	/// </summary>
	private static void createInstance() { instance = new GameSettings(); instance.LoadData(); }
	/// <summary>
	/// Chooses the delay from the current map type on every read: PRIMARY gives
	/// PrimaryMapSleepingBagMinSleepDelay, and any other map type gives
	/// SecondaryMapSleepingBagMinSleepDelay.
	/// </summary>
	public int SleepingBagMinSleepDelay { get { return Useful.GetCurrentMapType() == MapTypes.PRIMARY ? PrimaryMapSleepingBagMinSleepDelay : SecondaryMapSleepingBagMinSleepDelay; } }

	/// <summary>
	/// Returns the live set held by this object, not a copy, so a caller that adds or removes IDs
	/// changes them for every other user until the next Load clears and refills the set.
	/// </summary>
	public HashSet<int> GetUnlockedRecipeIDsSet()
	{
		// Stays null for any game mode other than the three handled below, so callers must be
		// ready for a null result.
		HashSet<int> unlockedRecipeIDsSet = null;
		// The mode is read from GlobalPlayerData.S on each call, so the result follows mode
		// changes without any caching here.
		switch (GlobalPlayerData.S.CurrentGameMode)
		{
			// ADVENTURE maps to the set named STORY2ModeUnlockedRecipeIDsList; mode names and
			// field names differ, so this switch is the only record of which set belongs to which
			// mode.
			case GameModes.ADVENTURE:
				unlockedRecipeIDsSet = STORY2ModeUnlockedRecipeIDsList;
				break;
			case GameModes.SURVIVAL:
				unlockedRecipeIDsSet = SurvivalModeUnlockedRecipeIDsList;
				break;
			case GameModes.SURVIVAL2:
				unlockedRecipeIDsSet = Survival2ModeUnlockedRecipeIDsList;
				break;
		}
		return unlockedRecipeIDsSet;
	}

	/// <summary>
	/// Passes this object to Useful.LoadUpdatableData with the names "Settings" and "Data" and a
	/// final argument of 0, and returns its bool; both callers in this class ignore that result.
	/// </summary>
	protected bool LoadData() { return Useful.LoadUpdatableData("Settings", "Data", this, 0); }

	/// <summary>
	/// Calls Init with the same character and map identifiers on every CharMapFloat field of the
	/// class, in declaration order. Nothing in this class calls it, and neither Load nor Reload
	/// repeats it, so callers decide when it runs relative to loading.
	/// </summary>
	public void InitMapPlayer(int charID, int mapID)
	{
		DefaultWeaponAccuracy.Init(charID, mapID);
		DefaultWeaponFireRate.Init(charID, mapID);
		DefaultWeaponHeadShotMultiplier.Init(charID, mapID);
		DefaultWeaponMaxDamage.Init(charID, mapID);
		DefaultWeaponMinDamage.Init(charID, mapID);
		DefaultWeaponRange.Init(charID, mapID);
		DefaultWeaponRecoil.Init(charID, mapID);
		DefaultWeaponSoundAgressionPoints.Init(charID, mapID);
		DefaultWeaponSoundMemoryTime.Init(charID, mapID);
		DefaultWeaponSoundRange.Init(charID, mapID);
		CriticalMoraleDamage.Init(charID, mapID);
		CriticalMoraleDamagePeriod.Init(charID, mapID);
		CriticalMoralePercentToApplyDamage.Init(charID, mapID);
		CriticalMoralePercentToCauseInsanity.Init(charID, mapID);
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Init(charID, mapID);
		CriticalMoraleSatiationPeriodMultiplier.Init(charID, mapID);
		CriticalSatiationDamage.Init(charID, mapID);
		CriticalSatiationDamagePeriod.Init(charID, mapID);
		CriticalSatiationPercent.Init(charID, mapID);
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Init(charID, mapID);
		CriticalSatiationMoralePeriodMultiplier.Init(charID, mapID);
		MinHitPointsInTheMorning.Init(charID, mapID);
		MinMoraleInTheMorning.Init(charID, mapID);
		MinSatiationInTheMorning.Init(charID, mapID);
		MoraleReductionPercent.Init(charID, mapID);
		MoraleReductionPeriod.Init(charID, mapID);
		SatiationReductionPercent.Init(charID, mapID);
		SatiationReductionPeriod.Init(charID, mapID);
		FirstMapNightTimeMoraleReductionPeriodMultiplier.Init(charID, mapID);
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Init(charID, mapID);
	}

	/// <summary>
	/// Writes the settings as one flat positional stream: the version byte, then each value in
	/// exactly the order Load reads it, with each collection written as an Int32 count followed by
	/// its elements. Every field is written unconditionally; version checks exist only in Load, for
	/// reading older data. The Sqr fields are not written, since Load derives them.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		// One byte that Load reads with ReadByte before anything else and uses to decide which
		// optional fields are present in the rest of the stream.
		writer.Write(version);
		// BinaryWriter writes each string as a 7-bit encoded length followed by its UTF-8 bytes,
		// and ReadString in Load expects that same encoding, so an empty string takes a single
		// length byte.
		writer.Write(AppID); // [AppID]
		writer.Write(AppsFlyerKey); // [AppsFlyerKey]
		writer.Write(AppsFlyerGCMProjectNumber); // [AppsFlyerGCMProjectNumber]
		writer.Write(UnityAdsAndroidGameID); // [UnityAdsAndroidGameID]
		writer.Write(UnityAdsIOSGameID); // [UnityAdsIOSGameID]
		writer.Write(UnityAdsDefaultZone); // [UnityAdsDefaultZone]
		writer.Write(UnityAdsRewardedZone); // [UnityAdsRewardedZone]
		// From here the scalar fields use BinaryWriter's fixed sizes: 4 bytes per int and float, 8
		// per long, 1 per byte or bool. Load must use the matching ReadInt32, ReadSingle,
		// ReadInt64, ReadByte or ReadBoolean for each one, because a reader of the wrong width
		// shifts every later value.
		writer.Write(UnityAdsRewardedZoneReward); // [UnityAdsRewardedZoneReward]
		writer.Write(AdventureModeUnlockDay); // [AdventureModeUnlockDay]
		writer.Write(SurvivalModeUnlockDay); // [SurvivalModeUnlockDay]
		writer.Write(ArmorDurabilityThreshold); // [ArmorDurabilityThreshold]
		writer.Write(SleepingBagDurabilityThreshold); // [SleepingBagDurabilityThreshold]
		writer.Write(PrimaryMapSleepingBagMinSleepDelay); // [PrimaryMapSleepingBagMinSleepDelay]
		writer.Write(SecondaryMapSleepingBagMinSleepDelay); // [SecondaryMapSleepingBagMinSleepDelay]
		writer.Write(UnityAdsDelay); // [UnityAdsDelay]
		writer.Write(PlayerResurrectionCostInGoldTokens); // [PlayerResurrectionCostInGoldTokens]
		writer.Write(ArtifactActivationSpeedupCostInGoldTokens); // [ArtifactActivationSpeedupCostInGoldTokens]
		writer.Write(ArtifactRechargeSpeedupCostInGoldTokens); // [ArtifactRechargeSpeedupCostInGoldTokens]
		writer.Write(BatteryRechargeSpeedupCostInGoldTokens); // [BatteryRechargeSpeedupCostInGoldTokens]
		writer.Write(BoxUnlockingSpeedupCostInGoldTokens); // [BoxUnlockingSpeedupCostInGoldTokens]
		writer.Write(ArtifactActivationCostInGoldTokens); // [ArtifactActivationCostInGoldTokens]
		writer.Write(SpecialRessurrectionArtifactActivationCostInGoldTokens); // [SpecialRessurrectionArtifactActivationCostInGoldTokens]
		// The three craft values are floats, written after the block of ints above; Load reads
		// them with ReadSingle at the same position.
		writer.Write(CraftMinCraftTimeToStartQTE); // [CraftMinCraftTimeToStartQTE]
		writer.Write(CraftMovementSpeedFactor); // [CraftMovementSpeedFactor]
		writer.Write(CraftTargetTime); // [CraftTargetTime]
		// The ten weapon tables are written by their own Save methods in the middle of the stream,
		// so their byte length is whatever CharMapFloat writes; Load calls Load on the same
		// objects in the same order.
		DefaultWeaponAccuracy.Save(writer); // [DefaultWeaponAccuracy]
		DefaultWeaponFireRate.Save(writer); // [DefaultWeaponFireRate]
		DefaultWeaponHeadShotMultiplier.Save(writer); // [DefaultWeaponHeadShotMultiplier]
		DefaultWeaponMaxDamage.Save(writer); // [DefaultWeaponMaxDamage]
		DefaultWeaponMinDamage.Save(writer); // [DefaultWeaponMinDamage]
		DefaultWeaponRange.Save(writer); // [DefaultWeaponRange]
		DefaultWeaponRecoil.Save(writer); // [DefaultWeaponRecoil]
		DefaultWeaponSoundAgressionPoints.Save(writer); // [DefaultWeaponSoundAgressionPoints]
		DefaultWeaponSoundMemoryTime.Save(writer); // [DefaultWeaponSoundMemoryTime]
		DefaultWeaponSoundRange.Save(writer); // [DefaultWeaponSoundRange]
		// DefaultPlasmMax is an int and DefaultPlasmMultiplier a float, with the int
		// PlasmaDeathPenalty between them; the mixed types must be read back in this same order.
		writer.Write(DefaultPlasmMax); // [DefaultPlasmMax]
		writer.Write(PlasmaDeathPenalty); // [PlasmaDeathPenalty]
		writer.Write(DefaultPlasmMultiplier); // [DefaultPlasmMultiplier]
		writer.Write(PlasmaToCurrencyExchangeRatio); // [PlasmaToCurrencyExchangeRatio]
		writer.Write(PlasmaToExperienceExchangeRatio); // [PlasmaToExperienceExchangeRatio]
		// Both task limits are ints and are read without a version check right before the first
		// version-gated block in Load.
		writer.Write(ChallengeTasksLimit); // [ChallengeTasksLimit]
		writer.Write(GlobalTasksLimit); // [GlobalTasksLimit]
		// These energy and fatigue fields are always written, although Load reads them only for
		// version 5 or later (hours and cost), 6 or later (critical percent and sleeping bag
		// item), 7 or later (the three fatigue values) and 8 or later (the ad reduction).
		writer.Write(EnergyReductionHours); // [EnergyReductionHours]
		writer.Write(EnergyRecoveryCost); // [EnergyRecoveryCost]
		writer.Write(EnergyCriticalPercent); // [EnergyCriticalPercent]
		writer.Write(EnergySleepingBagItemIdentifier); // [EnergySleepingBagItemIdentifier]
		writer.Write(FatigueSleepDefaultDuration); // [FatigueSleepDefaultDuration]
		writer.Write(FatigueSleepMaxDuration); // [FatigueSleepMaxDuration]
		writer.Write(FatigueSleepForcedModeMultiplier); // [FatigueSleepForcedModeMultiplier]
		writer.Write(FatigueSleepMinutesReducedViaAd); // [FatigueSleepMinutesReducedViaAd]
		// FishingDefaultDropList is an int followed by twelve fishing floats; Load reads all
		// thirteen for every version.
		writer.Write(FishingDefaultDropList); // [FishingDefaultDropList]
		writer.Write(FishingDefaultCastDistance); // [FishingDefaultCastDistance]
		writer.Write(FishingGuaranteedCatchDistance); // [FishingGuaranteedCatchDistance]
		writer.Write(FishingInitialFishingSliderTime); // [FishingInitialFishingSliderTime]
		writer.Write(FishingLineSpillLimit); // [FishingLineSpillLimit]
		writer.Write(FishingLineSpillSpeed); // [FishingLineSpillSpeed]
		writer.Write(FishingMaxCastDistance); // [FishingMaxCastDistance]
		writer.Write(FishingMaxDistanceOffset); // [FishingMaxDistanceOffset]
		writer.Write(FishingMaxDuration); // [FishingMaxDuration]
		writer.Write(FishingMaxFishDistance); // [FishingMaxFishDistance]
		writer.Write(FishingMaxRotationOffset); // [FishingMaxRotationOffset]
		writer.Write(FishingMinWaterDepth); // [FishingMinWaterDepth]
		writer.Write(FishingSpeedReductionMultiplier); // [FishingSpeedReductionMultiplier]
		// The three fog-of-war values are ints, read right before the version 1 session pair in
		// Load.
		writer.Write(FogOfWarTextureWidth); // [FogOfWarTextureWidth]
		writer.Write(FogOfWarTextureHeight); // [FogOfWarTextureHeight]
		writer.Write(FogOfWarAreaRadius); // [FogOfWarAreaRadius]
		// Always written; Load reads these two only when the stored version is at least 1.
		writer.Write(GameSessionDurationInMinutes); // [GameSessionDurationInMinutes]
		writer.Write(GameSessionsLimitPerDay); // [GameSessionsLimitPerDay]
		writer.Write(DefaultVisibilityDistance); // [DefaultVisibilityDistance]
		writer.Write(iPad3VisibilityDistance); // [iPad3VisibilityDistance]
		writer.Write(GameIntroPagesDelay); // [GameIntroPagesDelay]
		writer.Write(GameIntroSlidesDelay); // [GameIntroSlidesDelay]
		writer.Write(GameIntro2PagesDelay); // [GameIntro2PagesDelay]
		writer.Write(GameIntro2SlidesDelay); // [GameIntro2SlidesDelay]
		writer.Write(HUDBeltInfoShowDelay); // [HUDBeltInfoShowDelay]
		writer.Write(HUDCheckpointIndicatorShowTime); // [HUDCheckpointIndicatorShowTime]
		writer.Write(HUDConstructorIndicatorMaxDistance); // [HUDConstructorIndicatorMaxDistance]
		writer.Write(HUDConstructorIndicatorMinDistance); // [HUDConstructorIndicatorMinDistance]
		writer.Write(HUDConstructorIndicatorTransitionDistance); // [HUDConstructorIndicatorTransitionDistance]
		writer.Write(HUDCraftShortcutVanishingAnimationTime); // [HUDCraftShortcutVanishingAnimationTime]
		writer.Write(HUDCriticalPlayerHealthValue); // [HUDCriticalPlayerHealthValue]
		writer.Write(HUDCriticalPlayerMoraleValue); // [HUDCriticalPlayerMoraleValue]
		writer.Write(HUDCriticalPlayerSatiationValue); // [HUDCriticalPlayerSatiationValue]
		writer.Write(HUDCrosshairShrinkingDelay); // [HUDCrosshairShrinkingDelay]
		writer.Write(HUDCrosshairShrinkingDuration); // [HUDCrosshairShrinkingDuration]
		writer.Write(HUDCrosshairStretchingDuration); // [HUDCrosshairStretchingDuration]
		writer.Write(HUDCrosshairSwitchDuration); // [HUDCrosshairSwitchDuration]
		writer.Write(HUDDamageMarksFadeDuration); // [HUDDamageMarksFadeDuration]
		writer.Write(HUDDesiredCraftShortcutsLimit); // [HUDDesiredCraftShortcutsLimit]
		writer.Write(HUDHealthBarMaxTargetDistance); // [HUDHealthBarMaxTargetDistance]
		writer.Write(HUDLowPlayerHealthValue); // [HUDLowPlayerHealthValue]
		writer.Write(HUDLowPlayerMoraleValue); // [HUDLowPlayerMoraleValue]
		writer.Write(HUDLowPlayerSatiationValue); // [HUDLowPlayerSatiationValue]
		writer.Write(HUDMaxCrosshairScaleFactor); // [HUDMaxCrosshairScaleFactor]
		writer.Write(HUDMobIndicatorMaxDistance); // [HUDMobIndicatorMaxDistance]
		writer.Write(HUDMobIndicatorMinDistance); // [HUDMobIndicatorMinDistance]
		writer.Write(HUDNightDangerousMoraleValue); // [HUDNightDangerousMoraleValue]
		writer.Write(HUDNightMessageDuration); // [HUDNightMessageDuration]
		writer.Write(HUDNightMessageInterval); // [HUDNightMessageInterval]
		writer.Write(HUDPopupMessagesDelay); // [HUDPopupMessagesDelay]
		writer.Write(HUDRadarMaxTargetDistance); // [HUDRadarMaxTargetDistance]
		writer.Write(HUDRangedMobIndicatorFadeDuration); // [HUDRangedMobIndicatorFadeDuration]
		writer.Write(HUDTaskDetailsDisplayDuration); // [HUDTaskDetailsDisplayDuration]
		writer.Write(HUDThrowablesCooldownPeriod); // [HUDThrowablesCooldownPeriod]
		writer.Write(HUDThrowablesListShowDelay); // [HUDThrowablesListShowDelay]
		writer.Write(HUDWeaponsListAutoClosureTime); // [HUDWeaponsListAutoClosureTime]
		writer.Write(HUDWeaponsListShowDelay); // [HUDWeaponsListShowDelay]
		// Written as four ints; Load reads the morale pair only for version 4 or later and the
		// satiation pair only for version 3 or later, so data of version 3 carries the satiation
		// pair but not the morale pair.
		writer.Write(StoryModeMoraleReductionDecreseSpeedReductionMaxDay); // [StoryModeMoraleReductionDecreseSpeedReductionMaxDay]
		writer.Write(StoryModeMoraleReductionDecreseSpeedReductionPercent); // [StoryModeMoraleReductionDecreseSpeedReductionPercent]
		writer.Write(StoryModeSatiationReductionDecreseSpeedReductionMaxDay); // [StoryModeSatiationReductionDecreseSpeedReductionMaxDay]
		writer.Write(StoryModeSatiationReductionDecreseSpeedReductionPercent); // [StoryModeSatiationReductionDecreseSpeedReductionPercent]
		// Four length-prefixed strings, read by Load without any version check.
		writer.Write(AndroidDevelopmentPackageNameHashCode); // [AndroidDevelopmentPackageNameHashCode]
		writer.Write(AndroidReleasePackageNameHashCode); // [AndroidReleasePackageNameHashCode]
		writer.Write(AndroidGooglePlayStoreHashCode); // [AndroidGooglePlayStoreHashCode]
		writer.Write(AndroidAmazonStoreHashCode); // [AndroidAmazonStoreHashCode]
		// Always written; Load reads it only for version 9 or later, the highest threshold it
		// checks.
		writer.Write(AndroidLicenseCheckPeriod); // [AndroidLicenseCheckPeriod]
		writer.Write(InteractiveEntitiesProgressBarHidingTime); // [InteractiveEntitiesProgressBarHidingTime]
		writer.Write(InsanityKnockdownRecoveryPeriod); // [InsanityKnockdownRecoveryPeriod]
		writer.Write(InsanityMaxMoraleAfterSeizure); // [InsanityMaxMoraleAfterSeizure]
		writer.Write(InsanityMinMoraleAfterSeizure); // [InsanityMinMoraleAfterSeizure]
		writer.Write(InsanityWarpDistance); // [InsanityWarpDistance]
		// The insanity block mixes floats and ints; the ints start here and the floats resume with
		// InsanityWarpProbability, so the types in Load must follow this exact sequence.
		writer.Write(InsanityHealthReductionAfterSeizure); // [InsanityHealthReductionAfterSeizure]
		writer.Write(InsanityHoursPassedMax); // [InsanityHoursPassedMax]
		writer.Write(InsanityHoursPassedMin); // [InsanityHoursPassedMin]
		writer.Write(InsanityMinHitPointsAfterSeizure); // [InsanityMinHitPointsAfterSeizure]
		// Always written; Load reads it only for version 2 or later, so older data leaves it at 0
		// on a fresh instance.
		writer.Write(InsanityMinSatiationAfterSeizure); // [InsanityMinSatiationAfterSeizure]
		writer.Write(InsanitySatiationReductionAfterSeizure); // [InsanitySatiationReductionAfterSeizure]
		writer.Write(InsanityWarpProbability); // [InsanityWarpProbability]
		writer.Write(InsanitySpawnZonesMinDistance); // [InsanitySpawnZonesMinDistance]
		writer.Write(InsanitySpawnZonesMaxDistance); // [InsanitySpawnZonesMaxDistance]
		writer.Write(InsanitySpawnZonesDistanceScalingFactor); // [InsanitySpawnZonesDistanceScalingFactor]
		writer.Write(InsanitySpawnZonesDistanceScalingStep); // [InsanitySpawnZonesDistanceScalingStep]
		writer.Write(InteractiveObjectMaxDistance); // [InteractiveObjectMaxDistance]
		writer.Write(IntroWindowAutoClosurePeriod); // [IntroWindowAutoClosurePeriod]
		writer.Write(InventoryOverweightIndicationPeriod); // [InventoryOverweightIndicationPeriod]
		writer.Write(ItemPickupSoundDelayTime); // [ItemPickupSoundDelayTime]
		writer.Write(KnockDownFailMaxCameraPitchAngle); // [KnockDownFailMaxCameraPitchAngle]
		writer.Write(KnockDownFailMinCameraPitchAngle); // [KnockDownFailMinCameraPitchAngle]
		writer.Write(KnockDownRecoveryHeightChangeRate); // [KnockDownRecoveryHeightChangeRate]
		writer.Write(KnockDownRecoveryMaxCameraPitchAngle); // [KnockDownRecoveryMaxCameraPitchAngle]
		writer.Write(KnockDownRecoveryMinCameraPitchAngle); // [KnockDownRecoveryMinCameraPitchAngle]
		writer.Write(KnockedDownPlayerHeightChangeRate); // [KnockedDownPlayerHeightChangeRate]
		writer.Write(KnockedDownPlayerMaxCameraPitchAngle); // [KnockedDownPlayerMaxCameraPitchAngle]
		writer.Write(KnockedDownPlayerMinCameraPitchAngle); // [KnockedDownPlayerMinCameraPitchAngle]
		writer.Write(KnockedDownPlayerCameraRotationSpeedFactor); // [KnockedDownPlayerCameraRotationSpeedFactor]
		writer.Write(LaunchDeveloperLogoShowTime); // [LaunchDeveloperLogoShowTime]
		writer.Write(LaunchGameLogoShowTime); // [LaunchGameLogoShowTime]
		// LogEntriesLimit is the only int between the logo times and the zone sizes; the twelve
		// zone width and height values after it are floats.
		writer.Write(LogEntriesLimit); // [LogEntriesLimit]
		writer.Write(FirstMapFirstZoneAreaWidth); // [FirstMapFirstZoneAreaWidth]
		writer.Write(FirstMapFirstZoneAreaHeight); // [FirstMapFirstZoneAreaHeight]
		writer.Write(FirstMapSecondZoneAreaWidth); // [FirstMapSecondZoneAreaWidth]
		writer.Write(FirstMapSecondZoneAreaHeight); // [FirstMapSecondZoneAreaHeight]
		writer.Write(SecondMapFirstZoneAreaWidth); // [SecondMapFirstZoneAreaWidth]
		writer.Write(SecondMapFirstZoneAreaHeight); // [SecondMapFirstZoneAreaHeight]
		writer.Write(SecondMapSecondZoneAreaWidth); // [SecondMapSecondZoneAreaWidth]
		writer.Write(SecondMapSecondZoneAreaHeight); // [SecondMapSecondZoneAreaHeight]
		writer.Write(SecondMapThirdZoneAreaWidth); // [SecondMapThirdZoneAreaWidth]
		writer.Write(SecondMapThirdZoneAreaHeight); // [SecondMapThirdZoneAreaHeight]
		writer.Write(SecondMapFourthZoneAreaWidth); // [SecondMapFourthZoneAreaWidth]
		writer.Write(SecondMapFourthZoneAreaHeight); // [SecondMapFourthZoneAreaHeight]
		writer.Write(SecondMapExpirationMultiplier); // [SecondMapExpirationMultiplier]
		writer.Write(ManualPickupButtonHeightOffset); // [ManualPickupButtonHeightOffset]
		writer.Write(ManualPickupButtonHeightOffsetStandalone); // [ManualPickupButtonHeightOffsetStandalone]
		writer.Write(ManualPickupMaxDistance); // [ManualPickupMaxDistance]
		writer.Write(MaxDangerousMobCheckDistance); // [MaxDangerousMobCheckDistance]
		writer.Write(MaxItemsDestructionConfirmationsCount); // [MaxItemsDestructionConfirmationsCount]
		writer.Write(MeleeWeaponsDullingDurabilityThreshold); // [MeleeWeaponsDullingDurabilityThreshold]
		writer.Write(OutburstCountdownStartTime); // [OutburstCountdownStartTime]
		writer.Write(OutburstWarningPeriod); // [OutburstWarningPeriod]
		writer.Write(PickupObjectsMaxOutlineVisibilityDistance); // [PickupObjectsMaxOutlineVisibilityDistance]
		writer.Write(PickupObjectsNotEnoughSpaceMessageCooldownPeriod); // [PickupObjectsNotEnoughSpaceMessageCooldownPeriod]
		writer.Write(PickupObjectsTotalOutlineVisibilityDistance); // [PickupObjectsTotalOutlineVisibilityDistance]
		writer.Write(PlayerBagRecoveryTime); // [PlayerBagRecoveryTime]
		writer.Write(PlayerBattleModeDuration); // [PlayerBattleModeDuration]
		writer.Write(PlayerExplosivesSpawnDistance); // [PlayerExplosivesSpawnDistance]
		writer.Write(PlayerInvulnerabilityDuration); // [PlayerInvulnerabilityDuration]
		writer.Write(PlayerSirenSpawnDistance); // [PlayerSirenSpawnDistance]
		writer.Write(PlasmaDisplayDuration); // [PlasmaDisplayDuration]
		writer.Write(PlayerHitPointsAfterResurrection); // [PlayerHitPointsAfterResurrection]
		writer.Write(RatingWindowDay); // [RatingWindowDay]
		writer.Write(SecondPlaythroughMaxPrimaryQuestIdentifier); // [SecondPlaythroughMaxPrimaryQuestIdentifier]
		writer.Write(SpecialWarehouseVanishingDistance); // [SpecialWarehouseVanishingDistance]
		writer.Write(StoryModeQuestRequiredForBreakingSticks); // [StoryModeQuestRequiredForBreakingSticks]
		writer.Write(StoryModeQuestRequiredToUnlockCraft); // [StoryModeQuestRequiredToUnlockCraft]
		writer.Write(StoryModeQuestRequiredToUnlockRecipes); // [StoryModeQuestRequiredToUnlockRecipes]
		writer.Write(StoryModeQuestRequiredToUnlockSkills); // [StoryModeQuestRequiredToUnlockSkills]
		writer.Write(StoryModeQuestRequiredToUnlockIAP); // [StoryModeQuestRequiredToUnlockIAP]
		writer.Write(StoryModeQuestRequiredToUnlockSTORY2); // [StoryModeQuestRequiredToUnlockSTORY2]
		writer.Write(RecipeShortcutAlwaysShownInTutorial); // [RecipeShortcutAlwaysShownInTutorial]
		writer.Write(TutorialModeFinishingCrystalsReward); // [TutorialModeFinishingCrystalsReward]
		writer.Write(TutorialModeFinishingSkillPointsReward); // [TutorialModeFinishingSkillPointsReward]
		writer.Write(TutorialModeFinishingTokensReward); // [TutorialModeFinishingTokensReward]
		writer.Write(AdCooldownArtifactHours); // [AdCooldownArtifactHours]
		writer.Write(AdCooldownBonusMaterialHours); // [AdCooldownBonusMaterialHours]
		writer.Write(AdCooldownResurrectionHours); // [AdCooldownResurrectionHours]
		writer.Write(AdCooldownWarehouseHours); // [AdCooldownWarehouseHours]
		writer.Write(FirstPlayerDeathReward); // [FirstPlayerDeathReward]
		writer.Write(SecondPlayerDeathReward); // [SecondPlayerDeathReward]
		writer.Write(ThirdPlayerDeathReward); // [ThirdPlayerDeathReward]
		writer.Write(HouseQuestGiverIdentifier); // [HouseQuestGiverIdentifier]
		// NightMessageMinHour and NightMessageMaxHour are bytes and written as one byte each, so
		// they can hold only 0 to 255.
		writer.Write(NightMessageMinHour); // [NightMessageMinHour]
		writer.Write(NightMessageMaxHour); // [NightMessageMaxHour]
		writer.Write(NightMessageCampfireIdentifier); // [NightMessageCampfireIdentifier]
		writer.Write(NightMessageLastDay); // [NightMessageLastDay]
		writer.Write(OutburstMessageSanctuaryIdentifier); // [OutburstMessageSanctuaryIdentifier]
		writer.Write(OutburstMessageTimeTillOutburst); // [OutburstMessageTimeTillOutburst]
		writer.Write(ObserverModeDuration); // [ObserverModeDuration]
		writer.Write(ObserverModeFadeTime); // [ObserverModeFadeTime]
		writer.Write(PlayerOutOfBoundsCheckPeriod); // [PlayerOutOfBoundsCheckPeriod]
		writer.Write(PlayerOutOfBoundsCheckRayDistance); // [PlayerOutOfBoundsCheckRayDistance]
		writer.Write(PlayerOutOfBoundsCheckTimeLimit); // [PlayerOutOfBoundsCheckTimeLimit]
		writer.Write(PrimaryQuestsDelay); // [PrimaryQuestsDelay]
		writer.Write(QTEAdvancedButtonMashingButtonVisibilityTime); // [QTEAdvancedButtonMashingButtonVisibilityTime]
		writer.Write(QTEAdvancedButtonMashingDelay); // [QTEAdvancedButtonMashingDelay]
		writer.Write(QTEAdvancedButtonMashingInitialDelay); // [QTEAdvancedButtonMashingInitialDelay]
		writer.Write(QTEAdvancedButtonMashingFailuresLimit); // [QTEAdvancedButtonMashingFailuresLimit]
		writer.Write(QTEAdvancedButtonMashingGoal); // [QTEAdvancedButtonMashingGoal]
		writer.Write(QTEButtonMashingButtonVisibilityTime); // [QTEButtonMashingButtonVisibilityTime]
		writer.Write(QTEButtonMashingDelay); // [QTEButtonMashingDelay]
		writer.Write(QTEButtonMashingInitialDelay); // [QTEButtonMashingInitialDelay]
		writer.Write(QTEButtonMashingFailuresLimit); // [QTEButtonMashingFailuresLimit]
		writer.Write(QTEButtonMashingGoal); // [QTEButtonMashingGoal]
		writer.Write(QTESwipeGesturesDelay); // [QTESwipeGesturesDelay]
		writer.Write(QTESwipeGesturesInitialDelay); // [QTESwipeGesturesInitialDelay]
		writer.Write(QTESwipeGesturesSwipeLength); // [QTESwipeGesturesSwipeLength]
		writer.Write(QTESwipeGesturesSwipeTimeLimit); // [QTESwipeGesturesSwipeTimeLimit]
		writer.Write(QTESwipeGesturesFailuresLimit); // [QTESwipeGesturesFailuresLimit]
		writer.Write(QTESwipeGesturesGoal); // [QTESwipeGesturesGoal]
		// The four quest reward values are longs and take 8 bytes each; Load reads them with
		// ReadInt64.
		writer.Write(QuestBaseMonetaryReward); // [QuestBaseMonetaryReward]
		writer.Write(QuestExperienceRewardMultiplier); // [QuestExperienceRewardMultiplier]
		writer.Write(QuestMonetaryRewardLevelMultiplier); // [QuestMonetaryRewardLevelMultiplier]
		writer.Write(QuestMonetaryRewardLevelPower); // [QuestMonetaryRewardLevelPower]
		writer.Write(GlobalTaskCompletionMessageAutoClosurePeriod); // [GlobalTaskCompletionMessageAutoClosurePeriod]
		writer.Write(QuestCompletionMessageAutoClosurePeriod); // [QuestCompletionMessageAutoClosurePeriod]
		writer.Write(QuestSphereRadius); // [QuestSphereRadius]
		writer.Write(RangedWeaponsJammingDurabilityThreshold); // [RangedWeaponsJammingDurabilityThreshold]
		writer.Write(UIInventoryExchangeAnimationDuration); // [UIInventoryExchangeAnimationDuration]
		writer.Write(UIShopPurchaseAnimationDuration); // [UIShopPurchaseAnimationDuration]
		writer.Write(UIStatusBarCurrencyHilightDuration); // [UIStatusBarCurrencyHilightDuration]
		writer.Write(STORY2OptionalQuestsHouseMessageTimeout); // [STORY2OptionalQuestsHouseMessageTimeout]
		writer.Write(STORY2OptionalQuestsHouseRequiredQuest); // [STORY2OptionalQuestsHouseRequiredQuest]
		writer.Write(STORY2OptionalQuestsSparksMessageTimeout); // [STORY2OptionalQuestsSparksMessageTimeout]
		writer.Write(STORY2OptionalQuestsSparksRequiredQuest); // [STORY2OptionalQuestsSparksRequiredQuest]
		// A bool is written as one byte; Load reads it with ReadBoolean, which treats any non-zero
		// byte as true.
		writer.Write(STORY2IsMoraleHidden); // [STORY2IsMoraleHidden]
		writer.Write(NoticeBoardRefreshTime); // [NoticeBoardRefreshTime]
		writer.Write(SkillPointsItemID); // [SkillPointsItemID]
		writer.Write(StandaloneDeathPenaltyItemsDurabilityCostPercent); // [StandaloneDeathPenaltyItemsDurabilityCostPercent]
		writer.Write(StandaloneDeathPenaltyItemsExpirationHours); // [StandaloneDeathPenaltyItemsExpirationHours]
		writer.Write(StandaloneSplashScreenTTL); // [StandaloneSplashScreenTTL]
		// Four length-prefixed strings that sit between the standalone values and the second group
		// of CharMapFloat tables.
		writer.Write(FyberAndroidAppID); // [FyberAndroidAppID]
		writer.Write(FyberAndroidSecurityToken); // [FyberAndroidSecurityToken]
		writer.Write(FyberiOSAppID); // [FyberiOSAppID]
		writer.Write(FyberiOSSecurityToken); // [FyberiOSSecurityToken]
		// The twenty tables of the second group are written by their own Save methods, in the same
		// order Load reads them.
		CriticalMoraleDamage.Save(writer); // [CriticalMoraleDamage]
		CriticalMoraleDamagePeriod.Save(writer); // [CriticalMoraleDamagePeriod]
		CriticalMoralePercentToApplyDamage.Save(writer); // [CriticalMoralePercentToApplyDamage]
		CriticalMoralePercentToCauseInsanity.Save(writer); // [CriticalMoralePercentToCauseInsanity]
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Save(writer); // [CriticalMoralePercentToIncreaseSatiationReductionSpeed]
		CriticalMoraleSatiationPeriodMultiplier.Save(writer); // [CriticalMoraleSatiationPeriodMultiplier]
		CriticalSatiationDamage.Save(writer); // [CriticalSatiationDamage]
		CriticalSatiationDamagePeriod.Save(writer); // [CriticalSatiationDamagePeriod]
		CriticalSatiationPercent.Save(writer); // [CriticalSatiationPercent]
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Save(writer); // [CriticalSatiationPercentToIncreaseMoraleReductionSpeed]
		CriticalSatiationMoralePeriodMultiplier.Save(writer); // [CriticalSatiationMoralePeriodMultiplier]
		MinHitPointsInTheMorning.Save(writer); // [MinHitPointsInTheMorning]
		MinMoraleInTheMorning.Save(writer); // [MinMoraleInTheMorning]
		MinSatiationInTheMorning.Save(writer); // [MinSatiationInTheMorning]
		MoraleReductionPercent.Save(writer); // [MoraleReductionPercent]
		MoraleReductionPeriod.Save(writer); // [MoraleReductionPeriod]
		SatiationReductionPercent.Save(writer); // [SatiationReductionPercent]
		SatiationReductionPeriod.Save(writer); // [SatiationReductionPeriod]
		FirstMapNightTimeMoraleReductionPeriodMultiplier.Save(writer); // [FirstMapNightTimeMoraleReductionPeriodMultiplier]
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Save(writer); // [SecondMapNightTimeMoraleReductionPeriodMultiplier]
		// The last two scalar floats before the collections begin.
		writer.Write(WaterMaxDepth); // [WaterMaxDepth]
		writer.Write(WaterMinSpeedModifierFactor); // [WaterMinSpeedModifierFactor]
		// Collections start here; each one is an Int32 count and then its entries, and Load clears
		// the target collection before adding what it reads, so no entries survive from a previous
		// load.
		writer.Write(MoralePerCompletion.Count); // [MoralePerCompletion]
		foreach (KeyValuePair<CompletionType, float> item in MoralePerCompletion)
		{
			// The enum key is cast to byte, so an enum value above 255 loses its high bits here
			// and would come back from Load as a different value.
			writer.Write((byte)item.Key);
			writer.Write(item.Value);
		}
		// After the int key each value writes its own fields, so the bytes taken per entry depend
		// on MoraleAndSatiation.Save.
		writer.Write(InsanitySeizureBonus.Count); // [InsanitySeizureBonus]
		foreach (KeyValuePair<int, MoraleAndSatiation> item in InsanitySeizureBonus)
		{
			writer.Write(item.Key);
			item.Value.Save(writer);
		}
		// Per entry: key, ItemID and Amount, each an int, so an entry takes 12 bytes; with 2
		// entries this section takes 4 + 2 * 12 = 28 bytes.
		writer.Write(CraftIngredientsReplacementMap.Count); // [CraftIngredientsReplacementMap]
		foreach (KeyValuePair<int, CraftReplacementData> item in CraftIngredientsReplacementMap)
		{
			writer.Write(item.Key);
			writer.Write(item.Value.ItemID);
			writer.Write(item.Value.Amount);
		}
		// Key and value are both ints, so 3 entries take 4 + 3 * 8 = 28 bytes including the count.
		writer.Write(TutorialQuestsNeededToUnblockShortcutsMap.Count); // [TutorialQuestsNeededToUnblockShortcutsMap]
		foreach (KeyValuePair<int, int> item in TutorialQuestsNeededToUnblockShortcutsMap)
		{
			writer.Write(item.Key);
			writer.Write(item.Value);
		}
		// Written by index, so Load rebuilds the list in the same order it had here; each entry
		// writes its own fields through DailyRewardData.Save.
		writer.Write(DailyRewardsList.Count); // [DailyRewardsList]
		for (int i = 0; i < DailyRewardsList.Count; i++)
		{
			DailyRewardsList[i].Save(writer);
		}
		// Always written; Load reads this list only for version 1 or later.
		writer.Write(PlayerActivityTrackingPivotalDaysList.Count); // [PlayerActivityTrackingPivotalDaysList]
		for (int i = 0; i < PlayerActivityTrackingPivotalDaysList.Count; i++)
		{
			writer.Write(PlayerActivityTrackingPivotalDaysList[i]);
		}
		// The two puddle maps follow the same count and key and value layout, in this order.
		writer.Write(AcidPuddleExchangeMap.Count); // [AcidPuddleExchangeMap]
		foreach (KeyValuePair<int, int> item in AcidPuddleExchangeMap)
		{
			writer.Write(item.Key);
			writer.Write(item.Value);
		}
		writer.Write(WaterPuddleExhchangeMap.Count); // [WaterPuddleExhchangeMap]
		foreach (KeyValuePair<int, int> item in WaterPuddleExhchangeMap)
		{
			writer.Write(item.Key);
			writer.Write(item.Value);
		}
		// Each of the eight standalone GPU sets is a count followed by its ints; all eight must
		// stay in this order, which Load repeats set by set.
		writer.Write(StandaloneQualityBeautifulGPUIdentifiersSet.Count); // [StandaloneQualityBeautifulGPUIdentifiersSet]
		foreach (int item in StandaloneQualityBeautifulGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneQualityFantasticGPUIdentifiersSet.Count); // [StandaloneQualityFantasticGPUIdentifiersSet]
		foreach (int item in StandaloneQualityFantasticGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneQualityFastGPUIdentifiersSet.Count); // [StandaloneQualityFastGPUIdentifiersSet]
		foreach (int item in StandaloneQualityFastGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneQualityFastestGPUIdentifiersSet.Count); // [StandaloneQualityFastestGPUIdentifiersSet]
		foreach (int item in StandaloneQualityFastestGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneQualityGoodGPUIdentifiersSet.Count); // [StandaloneQualityGoodGPUIdentifiersSet]
		foreach (int item in StandaloneQualityGoodGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneQualitySimpleGPUIdentifiersSet.Count); // [StandaloneQualitySimpleGPUIdentifiersSet]
		foreach (int item in StandaloneQualitySimpleGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneLowRTQualityGPUIdentifiersSet.Count); // [StandaloneLowRTQualityGPUIdentifiersSet]
		foreach (int item in StandaloneLowRTQualityGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		writer.Write(StandaloneLowestRTQualityGPUIdentifiersSet.Count); // [StandaloneLowestRTQualityGPUIdentifiersSet]
		foreach (int item in StandaloneLowestRTQualityGPUIdentifiersSet)
		{
			writer.Write(item);
		}
		// Stored like the GPU sets; Load reads it right after the eighth GPU set.
		writer.Write(FishItemsIdentifiers.Count); // [FishItemsIdentifiers]
		foreach (int item in FishItemsIdentifiers)
		{
			writer.Write(item);
		}
		// The three recipe sets follow in the order STORY2, Survival, Survival2, and Load refills
		// them in that same order.
		writer.Write(STORY2ModeUnlockedRecipeIDsList.Count); // [STORY2ModeUnlockedRecipeIDsList]
		foreach (int item in STORY2ModeUnlockedRecipeIDsList)
		{
			writer.Write(item);
		}
		writer.Write(SurvivalModeUnlockedRecipeIDsList.Count); // [SurvivalModeUnlockedRecipeIDsList]
		foreach (int item in SurvivalModeUnlockedRecipeIDsList)
		{
			writer.Write(item);
		}
		writer.Write(Survival2ModeUnlockedRecipeIDsList.Count); // [Survival2ModeUnlockedRecipeIDsList]
		foreach (int item in Survival2ModeUnlockedRecipeIDsList)
		{
			writer.Write(item);
		}
		// Each string is written length-prefixed, so this section has no fixed size per entry.
		writer.Write(AndroidHiEndDevicesGPUNamesSet.Count); // [AndroidHiEndDevicesGPUNamesSet]
		foreach (string item in AndroidHiEndDevicesGPUNamesSet)
		{
			writer.Write(item);
		}
		writer.Write(AndroidLowEndDevicesGPUNamesSet.Count); // [AndroidLowEndDevicesGPUNamesSet]
		foreach (string item in AndroidLowEndDevicesGPUNamesSet)
		{
			writer.Write(item);
		}
		writer.Write(AndroidAbsoluteGarbageDevicesGPUNamesSet.Count); // [AndroidAbsoluteGarbageDevicesGPUNamesSet]
		foreach (string item in AndroidAbsoluteGarbageDevicesGPUNamesSet)
		{
			writer.Write(item);
		}
		// The last value in the stream; nothing follows it, and Load reads it unconditionally
		// right before computing the squared distances.
		writer.Write(GameSaveInterval); // [GameSaveInterval]
	}

	/// <summary>
	/// Reads the stream written by Save, field by field in the same order, into this existing
	/// object. Values that the stored version predates are skipped and keep what they held;
	/// everything else is replaced, including every collection except the pivotal days list, which
	/// is also skipped for version 0. After the last value it derives the Sqr fields. A stream that
	/// ends early makes BinaryReader throw EndOfStreamException, with the fields read so far
	/// already replaced.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		// Kept in a local; the version field is not updated from it. Any value above 9 is treated
		// like 9, since every check below is a greater-or-equal comparison.
		byte loadedVersion = reader.ReadByte();
		AppID = reader.ReadString(); // [AppID]
		AppsFlyerKey = reader.ReadString(); // [AppsFlyerKey]
		AppsFlyerGCMProjectNumber = reader.ReadString(); // [AppsFlyerGCMProjectNumber]
		UnityAdsAndroidGameID = reader.ReadString(); // [UnityAdsAndroidGameID]
		UnityAdsIOSGameID = reader.ReadString(); // [UnityAdsIOSGameID]
		UnityAdsDefaultZone = reader.ReadString(); // [UnityAdsDefaultZone]
		UnityAdsRewardedZone = reader.ReadString(); // [UnityAdsRewardedZone]
		UnityAdsRewardedZoneReward = reader.ReadInt32(); // [UnityAdsRewardedZoneReward]
		AdventureModeUnlockDay = reader.ReadInt32(); // [AdventureModeUnlockDay]
		SurvivalModeUnlockDay = reader.ReadInt32(); // [SurvivalModeUnlockDay]
		ArmorDurabilityThreshold = reader.ReadInt32(); // [ArmorDurabilityThreshold]
		SleepingBagDurabilityThreshold = reader.ReadInt32(); // [SleepingBagDurabilityThreshold]
		PrimaryMapSleepingBagMinSleepDelay = reader.ReadInt32(); // [PrimaryMapSleepingBagMinSleepDelay]
		SecondaryMapSleepingBagMinSleepDelay = reader.ReadInt32(); // [SecondaryMapSleepingBagMinSleepDelay]
		UnityAdsDelay = reader.ReadInt32(); // [UnityAdsDelay]
		PlayerResurrectionCostInGoldTokens = reader.ReadInt32(); // [PlayerResurrectionCostInGoldTokens]
		ArtifactActivationSpeedupCostInGoldTokens = reader.ReadInt32(); // [ArtifactActivationSpeedupCostInGoldTokens]
		ArtifactRechargeSpeedupCostInGoldTokens = reader.ReadInt32(); // [ArtifactRechargeSpeedupCostInGoldTokens]
		BatteryRechargeSpeedupCostInGoldTokens = reader.ReadInt32(); // [BatteryRechargeSpeedupCostInGoldTokens]
		BoxUnlockingSpeedupCostInGoldTokens = reader.ReadInt32(); // [BoxUnlockingSpeedupCostInGoldTokens]
		ArtifactActivationCostInGoldTokens = reader.ReadInt32(); // [ArtifactActivationCostInGoldTokens]
		SpecialRessurrectionArtifactActivationCostInGoldTokens = reader.ReadInt32(); // [SpecialRessurrectionArtifactActivationCostInGoldTokens]
		CraftMinCraftTimeToStartQTE = reader.ReadSingle(); // [CraftMinCraftTimeToStartQTE]
		CraftMovementSpeedFactor = reader.ReadSingle(); // [CraftMovementSpeedFactor]
		CraftTargetTime = reader.ReadSingle(); // [CraftTargetTime]
		// Each table reads its own section through CharMapFloat.Load, so the bytes it consumes
		// must match what its Save wrote.
		DefaultWeaponAccuracy.Load(reader); // [DefaultWeaponAccuracy]
		DefaultWeaponFireRate.Load(reader); // [DefaultWeaponFireRate]
		DefaultWeaponHeadShotMultiplier.Load(reader); // [DefaultWeaponHeadShotMultiplier]
		DefaultWeaponMaxDamage.Load(reader); // [DefaultWeaponMaxDamage]
		DefaultWeaponMinDamage.Load(reader); // [DefaultWeaponMinDamage]
		DefaultWeaponRange.Load(reader); // [DefaultWeaponRange]
		DefaultWeaponRecoil.Load(reader); // [DefaultWeaponRecoil]
		DefaultWeaponSoundAgressionPoints.Load(reader); // [DefaultWeaponSoundAgressionPoints]
		DefaultWeaponSoundMemoryTime.Load(reader); // [DefaultWeaponSoundMemoryTime]
		DefaultWeaponSoundRange.Load(reader); // [DefaultWeaponSoundRange]
		// Read as int, int, float, float, float, matching the order Save wrote them in.
		DefaultPlasmMax = reader.ReadInt32(); // [DefaultPlasmMax]
		PlasmaDeathPenalty = reader.ReadInt32(); // [PlasmaDeathPenalty]
		DefaultPlasmMultiplier = reader.ReadSingle(); // [DefaultPlasmMultiplier]
		PlasmaToCurrencyExchangeRatio = reader.ReadSingle(); // [PlasmaToCurrencyExchangeRatio]
		PlasmaToExperienceExchangeRatio = reader.ReadSingle(); // [PlasmaToExperienceExchangeRatio]
		ChallengeTasksLimit = reader.ReadInt32(); // [ChallengeTasksLimit]
		GlobalTasksLimit = reader.ReadInt32(); // [GlobalTasksLimit]
		// When the stored version is below 5, these two reads are skipped and the next bytes are
		// taken as the following fields, so data of that version must not contain energy values at
		// this point.
		if (loadedVersion >= 5)
		{
			EnergyReductionHours = reader.ReadInt32(); // [EnergyReductionHours]
			EnergyRecoveryCost = reader.ReadInt32(); // [EnergyRecoveryCost]
		}
		// Read only for version 6 or later; for version 5 data the reader moves on with
		// EnergyCriticalPercent and EnergySleepingBagItemIdentifier left as they were.
		if (loadedVersion >= 6)
		{
			EnergyCriticalPercent = reader.ReadInt32(); // [EnergyCriticalPercent]
			EnergySleepingBagItemIdentifier = reader.ReadInt32(); // [EnergySleepingBagItemIdentifier]
		}
		// Three floats read only for version 7 or later; version 7 data supplies these three but
		// not FatigueSleepMinutesReducedViaAd, which keeps its value of 5 on a fresh instance.
		if (loadedVersion >= 7)
		{
			FatigueSleepDefaultDuration = reader.ReadSingle(); // [FatigueSleepDefaultDuration]
			FatigueSleepMaxDuration = reader.ReadSingle(); // [FatigueSleepMaxDuration]
			FatigueSleepForcedModeMultiplier = reader.ReadSingle(); // [FatigueSleepForcedModeMultiplier]
		}
		// Without braces only the single read on the next line depends on this check;
		// FishingDefaultDropList below is read for every version.
		if (loadedVersion >= 8)
			FatigueSleepMinutesReducedViaAd = reader.ReadSingle(); // [FatigueSleepMinutesReducedViaAd]
		// One int and then twelve floats, all read without a version check.
		FishingDefaultDropList = reader.ReadInt32(); // [FishingDefaultDropList]
		FishingDefaultCastDistance = reader.ReadSingle(); // [FishingDefaultCastDistance]
		FishingGuaranteedCatchDistance = reader.ReadSingle(); // [FishingGuaranteedCatchDistance]
		FishingInitialFishingSliderTime = reader.ReadSingle(); // [FishingInitialFishingSliderTime]
		FishingLineSpillLimit = reader.ReadSingle(); // [FishingLineSpillLimit]
		FishingLineSpillSpeed = reader.ReadSingle(); // [FishingLineSpillSpeed]
		FishingMaxCastDistance = reader.ReadSingle(); // [FishingMaxCastDistance]
		FishingMaxDistanceOffset = reader.ReadSingle(); // [FishingMaxDistanceOffset]
		FishingMaxDuration = reader.ReadSingle(); // [FishingMaxDuration]
		FishingMaxFishDistance = reader.ReadSingle(); // [FishingMaxFishDistance]
		FishingMaxRotationOffset = reader.ReadSingle(); // [FishingMaxRotationOffset]
		FishingMinWaterDepth = reader.ReadSingle(); // [FishingMinWaterDepth]
		FishingSpeedReductionMultiplier = reader.ReadSingle(); // [FishingSpeedReductionMultiplier]
		FogOfWarTextureWidth = reader.ReadInt32(); // [FogOfWarTextureWidth]
		FogOfWarTextureHeight = reader.ReadInt32(); // [FogOfWarTextureHeight]
		FogOfWarAreaRadius = reader.ReadInt32(); // [FogOfWarAreaRadius]
		// Read only for version 1 or later; version 0 data goes straight from FogOfWarAreaRadius
		// to DefaultVisibilityDistance.
		if (loadedVersion >= 1)
		{
			GameSessionDurationInMinutes = reader.ReadInt32(); // [GameSessionDurationInMinutes]
			GameSessionsLimitPerDay = reader.ReadInt32(); // [GameSessionsLimitPerDay]
		}
		// These two are ints, while the four intro delays after them are floats.
		DefaultVisibilityDistance = reader.ReadInt32(); // [DefaultVisibilityDistance]
		iPad3VisibilityDistance = reader.ReadInt32(); // [iPad3VisibilityDistance]
		GameIntroPagesDelay = reader.ReadSingle(); // [GameIntroPagesDelay]
		GameIntroSlidesDelay = reader.ReadSingle(); // [GameIntroSlidesDelay]
		GameIntro2PagesDelay = reader.ReadSingle(); // [GameIntro2PagesDelay]
		GameIntro2SlidesDelay = reader.ReadSingle(); // [GameIntro2SlidesDelay]
		HUDBeltInfoShowDelay = reader.ReadSingle(); // [HUDBeltInfoShowDelay]
		HUDCheckpointIndicatorShowTime = reader.ReadSingle(); // [HUDCheckpointIndicatorShowTime]
		HUDConstructorIndicatorMaxDistance = reader.ReadSingle(); // [HUDConstructorIndicatorMaxDistance]
		HUDConstructorIndicatorMinDistance = reader.ReadSingle(); // [HUDConstructorIndicatorMinDistance]
		HUDConstructorIndicatorTransitionDistance = reader.ReadSingle(); // [HUDConstructorIndicatorTransitionDistance]
		HUDCraftShortcutVanishingAnimationTime = reader.ReadSingle(); // [HUDCraftShortcutVanishingAnimationTime]
		HUDCriticalPlayerHealthValue = reader.ReadSingle(); // [HUDCriticalPlayerHealthValue]
		HUDCriticalPlayerMoraleValue = reader.ReadSingle(); // [HUDCriticalPlayerMoraleValue]
		HUDCriticalPlayerSatiationValue = reader.ReadSingle(); // [HUDCriticalPlayerSatiationValue]
		HUDCrosshairShrinkingDelay = reader.ReadSingle(); // [HUDCrosshairShrinkingDelay]
		HUDCrosshairShrinkingDuration = reader.ReadSingle(); // [HUDCrosshairShrinkingDuration]
		HUDCrosshairStretchingDuration = reader.ReadSingle(); // [HUDCrosshairStretchingDuration]
		HUDCrosshairSwitchDuration = reader.ReadSingle(); // [HUDCrosshairSwitchDuration]
		HUDDamageMarksFadeDuration = reader.ReadSingle(); // [HUDDamageMarksFadeDuration]
		// HUDDesiredCraftShortcutsLimit is the only int in this run of HUD floats, so it needs
		// ReadInt32 at exactly this position.
		HUDDesiredCraftShortcutsLimit = reader.ReadInt32(); // [HUDDesiredCraftShortcutsLimit]
		HUDHealthBarMaxTargetDistance = reader.ReadSingle(); // [HUDHealthBarMaxTargetDistance]
		HUDLowPlayerHealthValue = reader.ReadSingle(); // [HUDLowPlayerHealthValue]
		HUDLowPlayerMoraleValue = reader.ReadSingle(); // [HUDLowPlayerMoraleValue]
		HUDLowPlayerSatiationValue = reader.ReadSingle(); // [HUDLowPlayerSatiationValue]
		HUDMaxCrosshairScaleFactor = reader.ReadSingle(); // [HUDMaxCrosshairScaleFactor]
		HUDMobIndicatorMaxDistance = reader.ReadSingle(); // [HUDMobIndicatorMaxDistance]
		HUDMobIndicatorMinDistance = reader.ReadSingle(); // [HUDMobIndicatorMinDistance]
		HUDNightDangerousMoraleValue = reader.ReadSingle(); // [HUDNightDangerousMoraleValue]
		HUDNightMessageDuration = reader.ReadSingle(); // [HUDNightMessageDuration]
		HUDNightMessageInterval = reader.ReadSingle(); // [HUDNightMessageInterval]
		HUDPopupMessagesDelay = reader.ReadSingle(); // [HUDPopupMessagesDelay]
		HUDRadarMaxTargetDistance = reader.ReadSingle(); // [HUDRadarMaxTargetDistance]
		HUDRangedMobIndicatorFadeDuration = reader.ReadSingle(); // [HUDRangedMobIndicatorFadeDuration]
		HUDTaskDetailsDisplayDuration = reader.ReadSingle(); // [HUDTaskDetailsDisplayDuration]
		HUDThrowablesCooldownPeriod = reader.ReadSingle(); // [HUDThrowablesCooldownPeriod]
		HUDThrowablesListShowDelay = reader.ReadSingle(); // [HUDThrowablesListShowDelay]
		HUDWeaponsListAutoClosureTime = reader.ReadSingle(); // [HUDWeaponsListAutoClosureTime]
		HUDWeaponsListShowDelay = reader.ReadSingle(); // [HUDWeaponsListShowDelay]
		// The morale pair needs version 4 and the satiation pair below needs version 3, so version
		// 3 data sets only the satiation pair and leaves the morale pair at 0 on a fresh instance.
		if (loadedVersion >= 4)
		{
			StoryModeMoraleReductionDecreseSpeedReductionMaxDay = reader.ReadInt32(); // [StoryModeMoraleReductionDecreseSpeedReductionMaxDay]
			StoryModeMoraleReductionDecreseSpeedReductionPercent = reader.ReadInt32(); // [StoryModeMoraleReductionDecreseSpeedReductionPercent]
		}
		if (loadedVersion >= 3)
		{
			StoryModeSatiationReductionDecreseSpeedReductionMaxDay = reader.ReadInt32(); // [StoryModeSatiationReductionDecreseSpeedReductionMaxDay]
			StoryModeSatiationReductionDecreseSpeedReductionPercent = reader.ReadInt32(); // [StoryModeSatiationReductionDecreseSpeedReductionPercent]
		}
		// Four strings read without a version check; the version 9 float follows them.
		AndroidDevelopmentPackageNameHashCode = reader.ReadString(); // [AndroidDevelopmentPackageNameHashCode]
		AndroidReleasePackageNameHashCode = reader.ReadString(); // [AndroidReleasePackageNameHashCode]
		AndroidGooglePlayStoreHashCode = reader.ReadString(); // [AndroidGooglePlayStoreHashCode]
		AndroidAmazonStoreHashCode = reader.ReadString(); // [AndroidAmazonStoreHashCode]
		// Only data of version 9 or later carries this float, otherwise it keeps -1 on a fresh
		// instance; as at the other checks without braces, only the next statement is guarded.
		if (loadedVersion >= 9)
			AndroidLicenseCheckPeriod = reader.ReadSingle(); // [AndroidLicenseCheckPeriod]
		InteractiveEntitiesProgressBarHidingTime = reader.ReadSingle(); // [InteractiveEntitiesProgressBarHidingTime]
		InsanityKnockdownRecoveryPeriod = reader.ReadSingle(); // [InsanityKnockdownRecoveryPeriod]
		InsanityMaxMoraleAfterSeizure = reader.ReadSingle(); // [InsanityMaxMoraleAfterSeizure]
		InsanityMinMoraleAfterSeizure = reader.ReadSingle(); // [InsanityMinMoraleAfterSeizure]
		InsanityWarpDistance = reader.ReadSingle(); // [InsanityWarpDistance]
		InsanityHealthReductionAfterSeizure = reader.ReadInt32(); // [InsanityHealthReductionAfterSeizure]
		InsanityHoursPassedMax = reader.ReadInt32(); // [InsanityHoursPassedMax]
		InsanityHoursPassedMin = reader.ReadInt32(); // [InsanityHoursPassedMin]
		InsanityMinHitPointsAfterSeizure = reader.ReadInt32(); // [InsanityMinHitPointsAfterSeizure]
		// Version 2 or later only; the read of InsanitySatiationReductionAfterSeizure on the line
		// after it is unconditional.
		if (loadedVersion >= 2)
			InsanityMinSatiationAfterSeizure = reader.ReadInt32(); // [InsanityMinSatiationAfterSeizure]
		InsanitySatiationReductionAfterSeizure = reader.ReadInt32(); // [InsanitySatiationReductionAfterSeizure]
		InsanityWarpProbability = reader.ReadSingle(); // [InsanityWarpProbability]
		InsanitySpawnZonesMinDistance = reader.ReadSingle(); // [InsanitySpawnZonesMinDistance]
		InsanitySpawnZonesMaxDistance = reader.ReadSingle(); // [InsanitySpawnZonesMaxDistance]
		InsanitySpawnZonesDistanceScalingFactor = reader.ReadSingle(); // [InsanitySpawnZonesDistanceScalingFactor]
		InsanitySpawnZonesDistanceScalingStep = reader.ReadInt32(); // [InsanitySpawnZonesDistanceScalingStep]
		InteractiveObjectMaxDistance = reader.ReadSingle(); // [InteractiveObjectMaxDistance]
		IntroWindowAutoClosurePeriod = reader.ReadSingle(); // [IntroWindowAutoClosurePeriod]
		InventoryOverweightIndicationPeriod = reader.ReadSingle(); // [InventoryOverweightIndicationPeriod]
		ItemPickupSoundDelayTime = reader.ReadSingle(); // [ItemPickupSoundDelayTime]
		KnockDownFailMaxCameraPitchAngle = reader.ReadSingle(); // [KnockDownFailMaxCameraPitchAngle]
		KnockDownFailMinCameraPitchAngle = reader.ReadSingle(); // [KnockDownFailMinCameraPitchAngle]
		KnockDownRecoveryHeightChangeRate = reader.ReadSingle(); // [KnockDownRecoveryHeightChangeRate]
		KnockDownRecoveryMaxCameraPitchAngle = reader.ReadSingle(); // [KnockDownRecoveryMaxCameraPitchAngle]
		KnockDownRecoveryMinCameraPitchAngle = reader.ReadSingle(); // [KnockDownRecoveryMinCameraPitchAngle]
		KnockedDownPlayerHeightChangeRate = reader.ReadSingle(); // [KnockedDownPlayerHeightChangeRate]
		KnockedDownPlayerMaxCameraPitchAngle = reader.ReadSingle(); // [KnockedDownPlayerMaxCameraPitchAngle]
		KnockedDownPlayerMinCameraPitchAngle = reader.ReadSingle(); // [KnockedDownPlayerMinCameraPitchAngle]
		KnockedDownPlayerCameraRotationSpeedFactor = reader.ReadSingle(); // [KnockedDownPlayerCameraRotationSpeedFactor]
		LaunchDeveloperLogoShowTime = reader.ReadSingle(); // [LaunchDeveloperLogoShowTime]
		LaunchGameLogoShowTime = reader.ReadSingle(); // [LaunchGameLogoShowTime]
		// The one int between the logo floats and the twelve zone floats.
		LogEntriesLimit = reader.ReadInt32(); // [LogEntriesLimit]
		FirstMapFirstZoneAreaWidth = reader.ReadSingle(); // [FirstMapFirstZoneAreaWidth]
		FirstMapFirstZoneAreaHeight = reader.ReadSingle(); // [FirstMapFirstZoneAreaHeight]
		FirstMapSecondZoneAreaWidth = reader.ReadSingle(); // [FirstMapSecondZoneAreaWidth]
		FirstMapSecondZoneAreaHeight = reader.ReadSingle(); // [FirstMapSecondZoneAreaHeight]
		SecondMapFirstZoneAreaWidth = reader.ReadSingle(); // [SecondMapFirstZoneAreaWidth]
		SecondMapFirstZoneAreaHeight = reader.ReadSingle(); // [SecondMapFirstZoneAreaHeight]
		SecondMapSecondZoneAreaWidth = reader.ReadSingle(); // [SecondMapSecondZoneAreaWidth]
		SecondMapSecondZoneAreaHeight = reader.ReadSingle(); // [SecondMapSecondZoneAreaHeight]
		SecondMapThirdZoneAreaWidth = reader.ReadSingle(); // [SecondMapThirdZoneAreaWidth]
		SecondMapThirdZoneAreaHeight = reader.ReadSingle(); // [SecondMapThirdZoneAreaHeight]
		SecondMapFourthZoneAreaWidth = reader.ReadSingle(); // [SecondMapFourthZoneAreaWidth]
		SecondMapFourthZoneAreaHeight = reader.ReadSingle(); // [SecondMapFourthZoneAreaHeight]
		SecondMapExpirationMultiplier = reader.ReadSingle(); // [SecondMapExpirationMultiplier]
		ManualPickupButtonHeightOffset = reader.ReadSingle(); // [ManualPickupButtonHeightOffset]
		ManualPickupButtonHeightOffsetStandalone = reader.ReadSingle(); // [ManualPickupButtonHeightOffsetStandalone]
		ManualPickupMaxDistance = reader.ReadSingle(); // [ManualPickupMaxDistance]
		MaxDangerousMobCheckDistance = reader.ReadSingle(); // [MaxDangerousMobCheckDistance]
		MaxItemsDestructionConfirmationsCount = reader.ReadInt32(); // [MaxItemsDestructionConfirmationsCount]
		MeleeWeaponsDullingDurabilityThreshold = reader.ReadInt32(); // [MeleeWeaponsDullingDurabilityThreshold]
		OutburstCountdownStartTime = reader.ReadInt32(); // [OutburstCountdownStartTime]
		OutburstWarningPeriod = reader.ReadInt32(); // [OutburstWarningPeriod]
		PickupObjectsMaxOutlineVisibilityDistance = reader.ReadSingle(); // [PickupObjectsMaxOutlineVisibilityDistance]
		PickupObjectsNotEnoughSpaceMessageCooldownPeriod = reader.ReadSingle(); // [PickupObjectsNotEnoughSpaceMessageCooldownPeriod]
		PickupObjectsTotalOutlineVisibilityDistance = reader.ReadSingle(); // [PickupObjectsTotalOutlineVisibilityDistance]
		PlayerBagRecoveryTime = reader.ReadInt32(); // [PlayerBagRecoveryTime]
		PlayerBattleModeDuration = reader.ReadSingle(); // [PlayerBattleModeDuration]
		PlayerExplosivesSpawnDistance = reader.ReadSingle(); // [PlayerExplosivesSpawnDistance]
		PlayerInvulnerabilityDuration = reader.ReadSingle(); // [PlayerInvulnerabilityDuration]
		PlayerSirenSpawnDistance = reader.ReadSingle(); // [PlayerSirenSpawnDistance]
		PlasmaDisplayDuration = reader.ReadSingle(); // [PlasmaDisplayDuration]
		PlayerHitPointsAfterResurrection = reader.ReadInt32(); // [PlayerHitPointsAfterResurrection]
		RatingWindowDay = reader.ReadInt32(); // [RatingWindowDay]
		SecondPlaythroughMaxPrimaryQuestIdentifier = reader.ReadInt32(); // [SecondPlaythroughMaxPrimaryQuestIdentifier]
		SpecialWarehouseVanishingDistance = reader.ReadSingle(); // [SpecialWarehouseVanishingDistance]
		StoryModeQuestRequiredForBreakingSticks = reader.ReadInt32(); // [StoryModeQuestRequiredForBreakingSticks]
		StoryModeQuestRequiredToUnlockCraft = reader.ReadInt32(); // [StoryModeQuestRequiredToUnlockCraft]
		StoryModeQuestRequiredToUnlockRecipes = reader.ReadInt32(); // [StoryModeQuestRequiredToUnlockRecipes]
		StoryModeQuestRequiredToUnlockSkills = reader.ReadInt32(); // [StoryModeQuestRequiredToUnlockSkills]
		StoryModeQuestRequiredToUnlockIAP = reader.ReadInt32(); // [StoryModeQuestRequiredToUnlockIAP]
		StoryModeQuestRequiredToUnlockSTORY2 = reader.ReadInt32(); // [StoryModeQuestRequiredToUnlockSTORY2]
		RecipeShortcutAlwaysShownInTutorial = reader.ReadInt32(); // [RecipeShortcutAlwaysShownInTutorial]
		TutorialModeFinishingCrystalsReward = reader.ReadInt32(); // [TutorialModeFinishingCrystalsReward]
		TutorialModeFinishingSkillPointsReward = reader.ReadInt32(); // [TutorialModeFinishingSkillPointsReward]
		TutorialModeFinishingTokensReward = reader.ReadInt32(); // [TutorialModeFinishingTokensReward]
		AdCooldownArtifactHours = reader.ReadInt32(); // [AdCooldownArtifactHours]
		AdCooldownBonusMaterialHours = reader.ReadInt32(); // [AdCooldownBonusMaterialHours]
		AdCooldownResurrectionHours = reader.ReadInt32(); // [AdCooldownResurrectionHours]
		AdCooldownWarehouseHours = reader.ReadInt32(); // [AdCooldownWarehouseHours]
		FirstPlayerDeathReward = reader.ReadInt32(); // [FirstPlayerDeathReward]
		SecondPlayerDeathReward = reader.ReadInt32(); // [SecondPlayerDeathReward]
		ThirdPlayerDeathReward = reader.ReadInt32(); // [ThirdPlayerDeathReward]
		HouseQuestGiverIdentifier = reader.ReadInt32(); // [HouseQuestGiverIdentifier]
		// Read as single bytes to match Save; reading either of them as an int would consume three
		// bytes too many and misalign everything after.
		NightMessageMinHour = reader.ReadByte(); // [NightMessageMinHour]
		NightMessageMaxHour = reader.ReadByte(); // [NightMessageMaxHour]
		NightMessageCampfireIdentifier = reader.ReadInt32(); // [NightMessageCampfireIdentifier]
		NightMessageLastDay = reader.ReadInt32(); // [NightMessageLastDay]
		OutburstMessageSanctuaryIdentifier = reader.ReadInt32(); // [OutburstMessageSanctuaryIdentifier]
		OutburstMessageTimeTillOutburst = reader.ReadSingle(); // [OutburstMessageTimeTillOutburst]
		ObserverModeDuration = reader.ReadSingle(); // [ObserverModeDuration]
		ObserverModeFadeTime = reader.ReadSingle(); // [ObserverModeFadeTime]
		PlayerOutOfBoundsCheckPeriod = reader.ReadSingle(); // [PlayerOutOfBoundsCheckPeriod]
		PlayerOutOfBoundsCheckRayDistance = reader.ReadSingle(); // [PlayerOutOfBoundsCheckRayDistance]
		PlayerOutOfBoundsCheckTimeLimit = reader.ReadSingle(); // [PlayerOutOfBoundsCheckTimeLimit]
		PrimaryQuestsDelay = reader.ReadSingle(); // [PrimaryQuestsDelay]
		QTEAdvancedButtonMashingButtonVisibilityTime = reader.ReadSingle(); // [QTEAdvancedButtonMashingButtonVisibilityTime]
		QTEAdvancedButtonMashingDelay = reader.ReadSingle(); // [QTEAdvancedButtonMashingDelay]
		QTEAdvancedButtonMashingInitialDelay = reader.ReadSingle(); // [QTEAdvancedButtonMashingInitialDelay]
		QTEAdvancedButtonMashingFailuresLimit = reader.ReadInt32(); // [QTEAdvancedButtonMashingFailuresLimit]
		QTEAdvancedButtonMashingGoal = reader.ReadInt32(); // [QTEAdvancedButtonMashingGoal]
		QTEButtonMashingButtonVisibilityTime = reader.ReadSingle(); // [QTEButtonMashingButtonVisibilityTime]
		QTEButtonMashingDelay = reader.ReadSingle(); // [QTEButtonMashingDelay]
		QTEButtonMashingInitialDelay = reader.ReadSingle(); // [QTEButtonMashingInitialDelay]
		QTEButtonMashingFailuresLimit = reader.ReadInt32(); // [QTEButtonMashingFailuresLimit]
		QTEButtonMashingGoal = reader.ReadInt32(); // [QTEButtonMashingGoal]
		QTESwipeGesturesDelay = reader.ReadSingle(); // [QTESwipeGesturesDelay]
		QTESwipeGesturesInitialDelay = reader.ReadSingle(); // [QTESwipeGesturesInitialDelay]
		QTESwipeGesturesSwipeLength = reader.ReadSingle(); // [QTESwipeGesturesSwipeLength]
		QTESwipeGesturesSwipeTimeLimit = reader.ReadSingle(); // [QTESwipeGesturesSwipeTimeLimit]
		QTESwipeGesturesFailuresLimit = reader.ReadInt32(); // [QTESwipeGesturesFailuresLimit]
		QTESwipeGesturesGoal = reader.ReadInt32(); // [QTESwipeGesturesGoal]
		// Read as longs with ReadInt64, 8 bytes each, to match Save.
		QuestBaseMonetaryReward = reader.ReadInt64(); // [QuestBaseMonetaryReward]
		QuestExperienceRewardMultiplier = reader.ReadInt64(); // [QuestExperienceRewardMultiplier]
		QuestMonetaryRewardLevelMultiplier = reader.ReadInt64(); // [QuestMonetaryRewardLevelMultiplier]
		QuestMonetaryRewardLevelPower = reader.ReadInt64(); // [QuestMonetaryRewardLevelPower]
		GlobalTaskCompletionMessageAutoClosurePeriod = reader.ReadSingle(); // [GlobalTaskCompletionMessageAutoClosurePeriod]
		QuestCompletionMessageAutoClosurePeriod = reader.ReadSingle(); // [QuestCompletionMessageAutoClosurePeriod]
		QuestSphereRadius = reader.ReadSingle(); // [QuestSphereRadius]
		RangedWeaponsJammingDurabilityThreshold = reader.ReadInt32(); // [RangedWeaponsJammingDurabilityThreshold]
		UIInventoryExchangeAnimationDuration = reader.ReadSingle(); // [UIInventoryExchangeAnimationDuration]
		UIShopPurchaseAnimationDuration = reader.ReadSingle(); // [UIShopPurchaseAnimationDuration]
		UIStatusBarCurrencyHilightDuration = reader.ReadSingle(); // [UIStatusBarCurrencyHilightDuration]
		STORY2OptionalQuestsHouseMessageTimeout = reader.ReadSingle(); // [STORY2OptionalQuestsHouseMessageTimeout]
		STORY2OptionalQuestsHouseRequiredQuest = reader.ReadInt32(); // [STORY2OptionalQuestsHouseRequiredQuest]
		STORY2OptionalQuestsSparksMessageTimeout = reader.ReadSingle(); // [STORY2OptionalQuestsSparksMessageTimeout]
		STORY2OptionalQuestsSparksRequiredQuest = reader.ReadInt32(); // [STORY2OptionalQuestsSparksRequiredQuest]
		// Any non-zero byte reads as true.
		STORY2IsMoraleHidden = reader.ReadBoolean(); // [STORY2IsMoraleHidden]
		NoticeBoardRefreshTime = reader.ReadSingle(); // [NoticeBoardRefreshTime]
		SkillPointsItemID = reader.ReadInt32(); // [SkillPointsItemID]
		StandaloneDeathPenaltyItemsDurabilityCostPercent = reader.ReadInt32(); // [StandaloneDeathPenaltyItemsDurabilityCostPercent]
		StandaloneDeathPenaltyItemsExpirationHours = reader.ReadInt32(); // [StandaloneDeathPenaltyItemsExpirationHours]
		StandaloneSplashScreenTTL = reader.ReadSingle(); // [StandaloneSplashScreenTTL]
		// Four strings read without a version check, right before the second group of tables.
		FyberAndroidAppID = reader.ReadString(); // [FyberAndroidAppID]
		FyberAndroidSecurityToken = reader.ReadString(); // [FyberAndroidSecurityToken]
		FyberiOSAppID = reader.ReadString(); // [FyberiOSAppID]
		FyberiOSSecurityToken = reader.ReadString(); // [FyberiOSSecurityToken]
		// The second group of tables reloads in the same order Save wrote it.
		CriticalMoraleDamage.Load(reader); // [CriticalMoraleDamage]
		CriticalMoraleDamagePeriod.Load(reader); // [CriticalMoraleDamagePeriod]
		CriticalMoralePercentToApplyDamage.Load(reader); // [CriticalMoralePercentToApplyDamage]
		CriticalMoralePercentToCauseInsanity.Load(reader); // [CriticalMoralePercentToCauseInsanity]
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Load(reader); // [CriticalMoralePercentToIncreaseSatiationReductionSpeed]
		CriticalMoraleSatiationPeriodMultiplier.Load(reader); // [CriticalMoraleSatiationPeriodMultiplier]
		CriticalSatiationDamage.Load(reader); // [CriticalSatiationDamage]
		CriticalSatiationDamagePeriod.Load(reader); // [CriticalSatiationDamagePeriod]
		CriticalSatiationPercent.Load(reader); // [CriticalSatiationPercent]
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Load(reader); // [CriticalSatiationPercentToIncreaseMoraleReductionSpeed]
		CriticalSatiationMoralePeriodMultiplier.Load(reader); // [CriticalSatiationMoralePeriodMultiplier]
		MinHitPointsInTheMorning.Load(reader); // [MinHitPointsInTheMorning]
		MinMoraleInTheMorning.Load(reader); // [MinMoraleInTheMorning]
		MinSatiationInTheMorning.Load(reader); // [MinSatiationInTheMorning]
		MoraleReductionPercent.Load(reader); // [MoraleReductionPercent]
		MoraleReductionPeriod.Load(reader); // [MoraleReductionPeriod]
		SatiationReductionPercent.Load(reader); // [SatiationReductionPercent]
		SatiationReductionPeriod.Load(reader); // [SatiationReductionPeriod]
		FirstMapNightTimeMoraleReductionPeriodMultiplier.Load(reader); // [FirstMapNightTimeMoraleReductionPeriodMultiplier]
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Load(reader); // [SecondMapNightTimeMoraleReductionPeriodMultiplier]
		WaterMaxDepth = reader.ReadSingle(); // [WaterMaxDepth]
		WaterMinSpeedModifierFactor = reader.ReadSingle(); // [WaterMinSpeedModifierFactor]
		// Cleared before reading so that a Reload into the existing instance keeps no entries from
		// the previous data; Add would otherwise throw on any key already present.
		MoralePerCompletion.Clear();
		// len is reused for every collection; a negative count read here makes the loop run zero
		// times and leaves the collection empty.
		int len = reader.ReadInt32(); // [MoralePerCompletion]
		for (int i = 0; i < len; i++)
		{
			// The key comes from one byte cast back to CompletionType; a byte that matches no enum
			// member still becomes a value of that type without an error.
			CompletionType key = (CompletionType)reader.ReadByte();
			float val = reader.ReadSingle();
			// Dictionary.Add throws ArgumentException if the stream repeats a key, which stops the
			// load partway with later fields not yet read.
			MoralePerCompletion.Add(key, val);
		}

		InsanitySeizureBonus.Clear();
		len = reader.ReadInt32(); // [InsanitySeizureBonus]
		for (int i = 0; i < len; i++)
		{
			int key = reader.ReadInt32();
			// A new MoraleAndSatiation is created per entry and filled by its own Load, so entries
			// never share an object.
			MoraleAndSatiation val = new MoraleAndSatiation();
			val.Load(reader);
			InsanitySeizureBonus.Add(key, val);
		}

		CraftIngredientsReplacementMap.Clear();
		len = reader.ReadInt32(); // [CraftIngredientsReplacementMap]
		for (int i = 0; i < len; i++)
		{
			int key = reader.ReadInt32();
			// ItemID and Amount are assigned in the same order Save wrote them, so swapping these
			// two reads would silently swap the values.
			CraftReplacementData val = new CraftReplacementData();
			val.ItemID = reader.ReadInt32();
			val.Amount = reader.ReadInt32();
			CraftIngredientsReplacementMap.Add(key, val);
		}

		TutorialQuestsNeededToUnblockShortcutsMap.Clear();
		len = reader.ReadInt32(); // [TutorialQuestsNeededToUnblockShortcutsMap]
		for (int i = 0; i < len; i++)
		{
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			TutorialQuestsNeededToUnblockShortcutsMap.Add(key, val);
		}

		// Each entry is a new DailyRewardData filled by its own Load and appended, keeping the
		// order in which Save wrote them.
		DailyRewardsList.Clear();
		len = reader.ReadInt32(); // [DailyRewardsList]
		for (int i = 0; i < len; i++)
		{
			DailyRewardData val = new DailyRewardData();
			val.Load(reader);
			DailyRewardsList.Add(val);
		}
		// For version 0 data this list is neither cleared nor read, so it keeps {3, 5} on a fresh
		// instance or the previous data's days on Reload; it is the only collection whose clearing
		// depends on the version.
		if (loadedVersion >= 1)
		{
			PlayerActivityTrackingPivotalDaysList.Clear();
			len = reader.ReadInt32(); // [PlayerActivityTrackingPivotalDaysList]
			for (int i = 0; i < len; i++)
			{
				int val = reader.ReadInt32();
				PlayerActivityTrackingPivotalDaysList.Add(val);
			}
		}

		// Both puddle maps are cleared and rebuilt from key and value pairs, and a repeated key
		// throws as in the maps above.
		AcidPuddleExchangeMap.Clear();
		len = reader.ReadInt32(); // [AcidPuddleExchangeMap]
		for (int i = 0; i < len; i++)
		{
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			AcidPuddleExchangeMap.Add(key, val);
		}

		WaterPuddleExhchangeMap.Clear();
		len = reader.ReadInt32(); // [WaterPuddleExhchangeMap]
		for (int i = 0; i < len; i++)
		{
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			WaterPuddleExhchangeMap.Add(key, val);
		}

		// Each set is cleared and refilled; HashSet.Add silently drops a repeated id, so a count
		// of 4 with one id repeated leaves 3 entries while still consuming all 4 ints.
		StandaloneQualityBeautifulGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualityBeautifulGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualityBeautifulGPUIdentifiersSet.Add(val);
		}

		StandaloneQualityFantasticGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualityFantasticGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualityFantasticGPUIdentifiersSet.Add(val);
		}

		StandaloneQualityFastGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualityFastGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualityFastGPUIdentifiersSet.Add(val);
		}

		StandaloneQualityFastestGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualityFastestGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualityFastestGPUIdentifiersSet.Add(val);
		}

		StandaloneQualityGoodGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualityGoodGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualityGoodGPUIdentifiersSet.Add(val);
		}

		StandaloneQualitySimpleGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneQualitySimpleGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneQualitySimpleGPUIdentifiersSet.Add(val);
		}

		StandaloneLowRTQualityGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneLowRTQualityGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneLowRTQualityGPUIdentifiersSet.Add(val);
		}

		StandaloneLowestRTQualityGPUIdentifiersSet.Clear();
		len = reader.ReadInt32(); // [StandaloneLowestRTQualityGPUIdentifiersSet]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			StandaloneLowestRTQualityGPUIdentifiersSet.Add(val);
		}

		// Read like the GPU sets, right after the eighth one.
		FishItemsIdentifiers.Clear();
		len = reader.ReadInt32(); // [FishItemsIdentifiers]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			FishItemsIdentifiers.Add(val);
		}

		// These are the sets GetUnlockedRecipeIDsSet hands out; a caller still holding one sees it
		// emptied and refilled here, since the same object is reused.
		STORY2ModeUnlockedRecipeIDsList.Clear();
		len = reader.ReadInt32(); // [STORY2ModeUnlockedRecipeIDsList]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			STORY2ModeUnlockedRecipeIDsList.Add(val);
		}

		SurvivalModeUnlockedRecipeIDsList.Clear();
		len = reader.ReadInt32(); // [SurvivalModeUnlockedRecipeIDsList]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			SurvivalModeUnlockedRecipeIDsList.Add(val);
		}

		Survival2ModeUnlockedRecipeIDsList.Clear();
		len = reader.ReadInt32(); // [Survival2ModeUnlockedRecipeIDsList]
		for (int i = 0; i < len; i++)
		{
			int val = reader.ReadInt32();
			Survival2ModeUnlockedRecipeIDsList.Add(val);
		}

		// The three string sets are read with ReadString and cleared first, like the int sets.
		AndroidHiEndDevicesGPUNamesSet.Clear();
		len = reader.ReadInt32(); // [AndroidHiEndDevicesGPUNamesSet]
		for (int i = 0; i < len; i++)
		{
			string val = reader.ReadString();
			AndroidHiEndDevicesGPUNamesSet.Add(val);
		}

		AndroidLowEndDevicesGPUNamesSet.Clear();
		len = reader.ReadInt32(); // [AndroidLowEndDevicesGPUNamesSet]
		for (int i = 0; i < len; i++)
		{
			string val = reader.ReadString();
			AndroidLowEndDevicesGPUNamesSet.Add(val);
		}

		AndroidAbsoluteGarbageDevicesGPUNamesSet.Clear();
		len = reader.ReadInt32(); // [AndroidAbsoluteGarbageDevicesGPUNamesSet]
		for (int i = 0; i < len; i++)
		{
			string val = reader.ReadString();
			AndroidAbsoluteGarbageDevicesGPUNamesSet.Add(val);
		}

		// The final value of the stream; any bytes after it are left unread.
		GameSaveInterval = reader.ReadSingle(); // [GameSaveInterval]
		//precalced values
		SqrFishingGuaranteedCatchDistance = FishingGuaranteedCatchDistance * FishingGuaranteedCatchDistance;
		// The squared distances are derived only here, after every source value has been read,
		// together with SqrFishingGuaranteedCatchDistance just above; callers can compare them
		// with squared distances, so a ManualPickupMaxDistance of 3 gives 9, and an object 2.5
		// away has squared distance 6.25, below 9. A negative source squares to a positive value,
		// and changing a source field later leaves its square stale until the next Load.
		SqrFishingMaxDistanceOffset = FishingMaxDistanceOffset * FishingMaxDistanceOffset;
		SqrFishingMaxFishDistance = FishingMaxFishDistance * FishingMaxFishDistance;
		SqrHUDHealthBarMaxTargetDistance = HUDHealthBarMaxTargetDistance * HUDHealthBarMaxTargetDistance;
		SqrManualPickupMaxDistance = ManualPickupMaxDistance * ManualPickupMaxDistance;
		SqrMaxDangerousMobCheckDistance = MaxDangerousMobCheckDistance * MaxDangerousMobCheckDistance;
		// The names differ here: SqrMaxOutlineVisibilityDistance comes from
		// PickupObjectsMaxOutlineVisibilityDistance, and SqrTotalOutlineVisibilityDistance below
		// comes from PickupObjectsTotalOutlineVisibilityDistance.
		SqrMaxOutlineVisibilityDistance = PickupObjectsMaxOutlineVisibilityDistance * PickupObjectsMaxOutlineVisibilityDistance;
		SqrSpecialWarehouseVanishingDistance = SpecialWarehouseVanishingDistance * SpecialWarehouseVanishingDistance;
		SqrTotalOutlineVisibilityDistance = PickupObjectsTotalOutlineVisibilityDistance * PickupObjectsTotalOutlineVisibilityDistance;
	}
}

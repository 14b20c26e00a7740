/*
 * Holds one player's per-playthrough character state: stats, reference-counted status flags,
 * timers, quest and recipe progress, log entries and in-app purchase balances. It writes and reads
 * that state as a versioned binary record. Level, experience and the two account currencies are
 * not stored here; they are forwarded to the owner's Account. HP, damage, coroutines and the
 * knock-down state go to FPSPlayer.Instance when it exists, and otherwise fall back to stored
 * values. The constructor runs InitPlayer to load the character's base stats, Load runs it again
 * before reading, and Reset returns most fields to start-of-game values while keeping a chain of
 * completed quests. Save and Load must handle fields in exactly the same order.
 */
using CommonNetwork;
using Debuffs;
using Soomla.Store;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The main external class that should be used to access all player's character data.
/// Character data is being generally managed by it
/// and is stored in PlayerData and some nested non-MonoBehaviour classes.
/// </summary>
public class PlayerData : ISupportDebuffs, ISerializable
{
	/// <summary>
	/// Signature of the stChange listener; the StaminaMultiplier setter calls it with the ratio of
	/// the new multiplier to the old one, not with the new value itself.
	/// </summary>
	public delegate void StaminaMulChange ( float mul );

	/// <summary>
	/// Player whose Account, Inventory, InventorySlots and tasksManager this class reads and
	/// updates; set once by the constructor.
	/// </summary>
	private Player Owner;

	public bool[] EnteredMapZones = new bool[10];

	/// <summary>
	/// True for a fresh character; Load sets it to false and Reset sets it back to true.
	/// </summary>
	public bool IsFirstGameStart = true;

	public bool AreQuestTasksAllowed;

	public bool HasPlayerSeenIntro;

	public bool WasPlayerGivenSleepingBag;

	public bool WasFatigueTimeReduced;

	/// <summary>
	/// Set by AddExperience on every level gained and kept across Save and Load, so a pending
	/// level-up report survives a restart.
	/// </summary>
	public bool ReportLevelUp;

	/// <summary>
	/// When true, Save also writes DaySurvivalReportPooledSkillPoints and Load reads it back, so
	/// this flag must be written before that value.
	/// </summary>
	public bool ReportDaySurvival;

	public bool IsTutorialOver;

	public bool IsInPurgatory;

	public bool IsInventoryAvailable;

	public bool IsWeaponThrowingAvailable;

	public bool IsConstructionMode;

	public bool IsDarkNight;

	public bool WasDailyQuestReported;

	/// <summary>
	/// Records whether the day-survival report came from a loaded save; Load copies
	/// ReportDaySurvival into it, or forces both to true on a story-mode checkpoint load.
	/// </summary>
	public bool DaySurvivalReportLoadedFromGameSave;

	/// <summary>
	/// Strength value that Reset restores; InitPlayer overrides Strength with the character
	/// description's value.
	/// </summary>
	public const float DefaultStrength = 20f;

	public float Armor;

	/// <summary>
	/// Absolute Time.time at which the report is due, or zero when unset; Save writes it as seconds
	/// remaining and Load adds the current Time.time back.
	/// </summary>
	public float STORY2HouseQuestsReportTime;

	public float STORY2SparksQuestsReportTime;

	public float RadiationLevel;

	/// <summary>
	/// Counter behind GetNextPlaceholdeTriggerUniqueIdentifier; it is saved so identifiers keep
	/// increasing across sessions, and Reset returns it to zero.
	/// </summary>
	public long NextPlaceholdeTriggerUniqueID;

	/// <summary>
	/// Save writes this as a single byte, so only indices 0 to 255 survive a save and load.
	/// </summary>
	public int WeaponIndex;

	public int CompletedTutorialQuestsCount;

	/// <summary>
	/// Number of log entries still marked new; addLogEntry and MarkLogEntryAsViewed keep it in step
	/// with LogEntriesList.
	/// </summary>
	public int NewLogEntriesCount;

	public int MovementBlocksCount;

	public int ActivatedArtifactsCount;

	/// <summary>
	/// Skill points held back by AddSkillPoints when bPool is true; AddPooledSkillPoints moves them
	/// into the global balance and zeroes this field.
	/// </summary>
	public int PooledSkillPoints;

	public int DaySurvivalReportPooledSkillPoints;

	public int LastPlaythroughSkillsPoints;

	public int LastPlaythroughSurvivedDays;

	/// <summary>
	/// Earliest DayController full time at which sleeping is allowed; zero means no restriction
	/// (see IsSleepPossible).
	/// </summary>
	public int NextSleepTime;

	public int FatigueSleepActivationsCount;

	public bool IsFatigueState;

	/// <summary>
	/// Plasma held, kept between 0 and MaxPlasm by AddPlasm; ReducePlasmaAfterDeath scales it down
	/// by a percentage.
	/// </summary>
	public int CurrentPlasm;

	/// <summary>
	/// Number of plasma steps taken so far; it is the exponent in AddPlasm's step size, so each
	/// pick adds more than the previous one.
	/// </summary>
	private int CurPlasmPicks;

	/// <summary>
	/// Reward chest for the most recent level-up; null when there is none to report. Save writes a
	/// presence flag before its contents.
	/// </summary>
	public ItemsStorage ItemRewards;

	/// <summary>
	/// Invoked by AddExperience with the new level after each single level gained.
	/// </summary>
	public Action<int> onLevelUp;

	/// <summary>
	/// Invoked by AddExperience with the new level after each single level lost.
	/// </summary>
	public Action<int> onLevelDown;

	public bool HasSavedListSpawnersSeed;

	/// <summary>
	/// Only meaningful when HasSavedListSpawnersSeed is true; both are saved together.
	/// </summary>
	public int ListSpawnersSeed;

	public bool HasSavedPosition;

	/// <summary>
	/// Cached from the equipped anomaly detector whenever DisableRadar is set; while true,
	/// DisableRadar reads false regardless of its counter.
	/// </summary>
	private bool bAnomalyDetectorResistsInterference;

	/// <summary>
	/// Set for the duration of ExperimentalSOOMLABalanceOverride; while set, SynchronizeIAP returns
	/// immediately.
	/// </summary>
	private bool bDisableIAPSynchronization;

	/// <summary>
	/// Set by Load when the stored version is 27 or higher; CanLoadOffers exposes it.
	/// </summary>
	private bool bCanLoadOffers;

	/// <summary>
	/// AddExperience ignores non-negative gains once Level reaches this value.
	/// </summary>
	private const int MaxLevel = 20;

	/// <summary>
	/// Hit points to restore on load; -1 until InitPlayer or Reset assigns a real value.
	/// </summary>
	public float SavedHitPoints = -1f;

	/// <summary>
	/// Absolute Time.time at which observer mode ends; -1 means inactive. Save stores it relative
	/// to Time.time and Load restores only positive values.
	/// </summary>
	public float ObserverModeEndTime = -1f;

	public float RainEffectStarTime = -1f;

	public float RainEffectEndTime = -1f;

	/// <summary>
	/// Unlike the start and end times, the two fade durations are saved as-is, not relative to
	/// Time.time.
	/// </summary>
	public float RainFadeInTime = -1f;

	public float RainFadeOutTime = -1f;

	public float ThunderEffectEndTime = -1f;

	public float MaxHealth = 100f;

	public float Satiation = 100f;

	public float Morale = 100f;

	public float Strength = 20f;

	public float Stamina = 10f;

	public float Vitality = 10f;

	public Action< bool > OnLogChange;

	public Action OnStrChange;

	/// <summary>
	/// Weapon to return to when observer mode ends; -1 means none is remembered.
	/// </summary>
	public int WeaponIndexBeforeObserverMode = -1;

	public int SelectedThrowableItemID = -1;

	public int SelectedQuestID = -1;

	public int DefaultBackpackID = -1;

	public int Day = 1;

	/// <summary>
	/// Earliest moment the matching ad may be shown; DateTime.MinValue means available now (see
	/// CanShowAd). Saved as ticks.
	/// </summary>
	public DateTime NextArtfictsAdTime = DateTime.MinValue;

	public DateTime NextBonusMaterialAdTime = DateTime.MinValue;

	public DateTime NextResurrectionAdTime = DateTime.MinValue;

	public DateTime NextWarehouseAdTime = DateTime.MinValue;

	/// <summary>
	/// -1 until a daily bonus index has been assigned.
	/// </summary>
	public int NextDailyBonusIndex = -1;

	public DateTime NextDailyBonusTime = DateTime.MinValue;

	public DateTime FatigueSleepEndTime = DateTime.MinValue;

	/// <summary>
	/// Upper bound for CurrentPlasm; Load replaces it with GameSettings.S.DefaultPlasmMax and Reset
	/// restores this literal.
	/// </summary>
	public int MaxPlasm = 1000000;

	/// <summary>
	/// Growth base for plasma steps: a step after n picks adds floor(1000 * PlasmMultiplier^n).
	/// </summary>
	public float PlasmMultiplier = 1.1f;

	/// <summary>
	/// Kept within [0.02, 0.98] by the BlackoutPower setter once that setter has run; until then it
	/// holds its initial 1.
	/// </summary>
	[HideInInspector]
	public float BlackoutCameraRollingPowerFactor = 1f;

	[HideInInspector]
	public float BlackoutSpeedFactor = 1f;

	/// <summary>
	/// Created in the constructor with this instance as its target; Reset clears its debuffs.
	/// </summary>
	private DebuffsController debuffsController;

	/// <summary>
	/// Stored overweight amount; the setter does no processing.
	/// </summary>
	private float _OverweightValue;

	/// <summary>
	/// Amount subtracted from the boosted maximum health in MaxHP; ChangeMaxHP adds to it, so a
	/// positive value lowers max HP.
	/// </summary>
	private float _MaxHPModificator;

	/// <summary>
	/// This and the following _isNear*, _Disable*, _NoShooting and _isKnockedDown integers are
	/// reference counts behind the matching bool properties. Each true assignment adds one and each
	/// false assignment subtracts one, clamped at zero.
	/// </summary>
	private int _isParalyzed;

	private int _isAroundCamp;

	private int _isNearAnvil;

	private int _isNearFireplace;

	private int _isNearFumatory;

	private int _isNearLabBench;

	private int _isNearPotStill;

	private int _isNearSanctuary;

	private int _isNearWorkbench;

	private int _isNearMetalWorkbench;

	private int _isNearStove;

	private int _isKnockedDown;

	private int _DisableDetector;

	private int _NoShooting;

	private int _DisableRadar;

	private int _DisableIndicator;

	/// <summary>
	/// Reference count behind RadiationBlock; unlike the other counters it is not clamped at zero
	/// and is tested with != 0.
	/// </summary>
	private int _RadiationBlock;

	private int _MoraleReductionBlock;

	/// <summary>
	/// Listener for stamina multiplier changes; Reset sets it to null, so subscribers must register
	/// again after a reset.
	/// </summary>
	public StaminaMulChange stChange;

	/// <summary>
	/// Location IDs that have saved data; the HasSavedData property reads and edits the entry for
	/// GameClient.S.CurrentLocationID.
	/// </summary>
	public List< int > _HasSavedData = new List< int >();

	public Vector3 SavedPosition = Vector3.zero;

	public Vector3 SavedRotation = Vector3.zero;

	public Vector3 SpawnPoint = Vector3.zero;

	/// <summary>
	/// Boost factors that StrengthValue, VitalityValue, MaxHP, AccuracyMultiplier, RecoilMultiplier
	/// and RadiationMult multiply in.
	/// </summary>
	public Boosts Boosts = new Boosts();

	/// <summary>
	/// Spawn zone index per name; Load skips repeated names instead of throwing.
	/// </summary>
	public Dictionary<string, int> PlayerSpawnZoneIndexes = new Dictionary< string, int >();

	/// <summary>
	/// Death descriptions grouped by location ID; AddDeath creates the list on first use.
	/// </summary>
	public Dictionary<int, List<DeathDescription>> Deaths = new Dictionary< int, List< DeathDescription > >();

	public Dictionary<int, int> STORY2AvailableNPCQuestsMaps = new Dictionary< int, int >();

	public HashSet<int> PurchasedBonusesHash = new HashSet< int >();

	/// <summary>
	/// Multiplier per damage type, built as a product by AddDamageMod; InitPlayer seeds it from the
	/// character description.
	/// </summary>
	public Dictionary<DamageType, float> DamageModificators = new Dictionary< DamageType, float >();

	/// <summary>
	/// Every multiplier below starts at 1, which leaves its value unchanged; Reset restores most of
	/// them to 1.
	/// </summary>
	private float _StrengthMultiplier = 1f;

	private float _StaminaMultiplier = 1f;

	private float _VitalityMultiplier = 1f;

	private float _OverallResistance = 1f;

	private float _SlowdownMultiplier = 1f;

	private float _MeeleeDamageMultiplier = 1f;

	private float _WeaponDurabMultiplier = 1f;

	private float _ArmorDurabMultiplier = 1f;

	private float _SilencerMult = 1f;

	private float _CraftSpeedMult = 1f;

	private float _InvisibleMult = 1f;

	/// <summary>
	/// Current fog visibility distance; the FogVisibilityDistance setter rescales
	/// RenderSettings.fogEndDistance from this old value to the new one.
	/// </summary>
	private float _FogVisibilityDistance = GameSettings.S.DefaultVisibilityDistance;

	private float _FogMultiplier = 1f;

	private float _DrunkMultiplier = 1f;

	/// <summary>
	/// Stored with the accuracy boost divided out; the getter multiplies the boost back in.
	/// </summary>
	private float _AccuracyMultiplier = 1f;

	private float _RecoilMultiplier = 1f;

	private float _RadiationModificator = 1f;

	/// <summary>
	/// Campfire constructions the player is currently near; the last one added is treated as the
	/// current camp.
	/// </summary>
	private BetterList<ICampfireConstruction> _currentCamp = new BetterList< ICampfireConstruction >();

	private float _BlackoutPower = 1f;
	
	private float _RadiationMult = 1f;

	/// <summary>
	/// Scratch list for UpdateCooldowns, so expired keys can be removed after the enumeration ends.
	/// </summary>
	private BetterList<int> tempIDsList = new BetterList< int >();

	/// <summary>
	/// Scratch list passed by reference to TakePlayerItems when blueprint components are consumed.
	/// </summary>
	private BetterList<Item> tempItemsList = new BetterList< Item >();

	/// <summary>
	/// One entry per AddBlackout call, duplicates included; an empty list means no blackout is
	/// active.
	/// </summary>
	private BetterList<BlackoutTypes> AppliedBlackouts = new BetterList< BlackoutTypes >();
	
	/// <summary>
	/// Format version written first by Save; Load compares the stored byte against it to skip
	/// fields that older saves lack. It must be raised whenever a field is added to Save.
	/// </summary>
	private byte version = 35;

	/// <summary>
	/// Last balance seen for each store virtual good; filled by InitializeSoomlaGoodsBalancesMap
	/// and updated by ProcessSoomlaItemBalanceChange.
	/// </summary>
	private System.Collections.Generic.Dictionary< VirtualGood, int > soomlaGoodsBalancesMap = new System.Collections.Generic.Dictionary< VirtualGood, int >();

	/// <summary>
	/// Number of purchases already granted to this playthrough, per IAP container ID;
	/// SynchronizeIAP compares it with store balances to decide how many purchases or refunds to
	/// process.
	/// </summary>
	private Dictionary<int, int> SynchedIAPContainersMap = new Dictionary< int, int >();

	/// <summary>
	/// Item ID mapped to the Time.time at which its cooldown ends; expired entries stay until
	/// UpdateCooldowns removes them.
	/// </summary>
	private Dictionary<int, float> ItemCooldownsMap = new Dictionary< int, float >();

	/// <summary>
	/// Challenge task ID mapped to how many times that task was completed.
	/// </summary>
	private Dictionary<int, int> CompletedChallengeTasksMap = new Dictionary< int, int >();

	/// <summary>
	/// Book item ID mapped to the index of the last part the player knows.
	/// </summary>
	private Dictionary<int, int> KnownBookPartsMap = new Dictionary< int, int >();

	public HashSet<int> CompletedQuestTaskIDs = new HashSet< int >();

	private HashSet<int> InstalledExtensionIDs = new HashSet< int >();

	private HashSet<int> AssembledBlueprintsIDs = new HashSet< int >();

	private HashSet<int> LearnedRecipesIDs = new HashSet< int >();

	private HashSet<int> FoundSecretRecipesIDs = new HashSet< int >();

	private HashSet<int> ViewedItemIDs = new HashSet< int >();

	private HashSet<int> ViewedRecipeIDs = new HashSet< int >();

	private HashSet<int> ReportedAvailableRecipesIDs = new HashSet< int >();

	private HashSet<int> ReportedSpecialOffersIDs = new HashSet< int >();

	private HashSet<int> UnlockedTutorialRecipeIDs = new HashSet< int >();

	public HashSet<string> VisitedMapObjectNames = new HashSet< string >();

	public HashSet<int> FavouriteRecipeIDs = new HashSet< int >();

	public BetterList<LogEntry> LogEntriesList = new BetterList< LogEntry >();

	public Dictionary<int, int> DailyItemsSpawns = new Dictionary< int, int >();

	public Dictionary<int, int> OverallItemsSpawns = new Dictionary< int, int >();

	/// <summary>
	/// This and the next five fields are lazily filled singleton caches used only by
	/// SynchronizeIAP.
	/// </summary>
	private GlobalPlayerData globalPlayerData;

	private GameSettings gameSettings;

	private IAPIdentifiers iapIdentifiers;

	private IAPData iapData;

	private ShopsManager shopsManager;

	private ArtifactsDescriptions artifactsDescriptions;

	/// <summary>
	/// InitPlayer reads GlobalPlayerData, GameSettings and CharactersDescriptions singletons, so
	/// those must be ready before a PlayerData is constructed.
	/// </summary>
	public PlayerData( Player owner )
	{
		this.Owner = owner;
		this.debuffsController = new DebuffsController( this );

		InitPlayer();
	}

	/// <summary>
	/// Static flag read once by Load; in story mode Load forces the day-survival report and clears
	/// the flag again.
	/// </summary>
	public static bool IsCheckpointLoading = false;

	/// <summary>
	/// Forwards to the owner's Account, so level is shared with the account rather than saved by
	/// this class.
	/// </summary>
	public int Level
	{
		get
		{
			return this.Owner.Account.Level;
		}
		set
		{
			this.Owner.Account.Level = value;
		}
	}

	public long Experience
	{
		get
		{
			return this.Owner.Account.Experience;
		}
		set
		{
			this.Owner.Account.Experience = value;
		}
	}

	/// <summary>
	/// Soft currency is the account's Gold; AddMoney and CanAffordPrice use it for
	/// Item.CurrencyTypes.Ingame.
	/// </summary>
	public long SoftCurrency
	{
		get
		{
			return this.Owner.Account.Gold;
		}
		set
		{
			this.Owner.Account.Gold = value;
		}
	}

	/// <summary>
	/// Hard currency is the account's Crystals, used for Item.CurrencyTypes.Real.
	/// </summary>
	public long HardCurrency
	{
		get
		{
			return this.Owner.Account.Crystals;
		}
		set
		{
			this.Owner.Account.Crystals = value;
		}
	}

	public int PlasmaPoints
	{
		get
		{
			return this.CurrentPlasm;
		}
	}

	/// <summary>
	/// Rounds down after scaling, e.g. 1234 plasma with a ratio of 0.5 gives floor(617.0) = 617.
	/// </summary>
	public int PlasmaToSoftCurrencyExchangeValue
	{
		get
		{
			return Mathf.FloorToInt( (float)this.CurrentPlasm * GameSettings.S.PlasmaToCurrencyExchangeRatio );
		}
	}

	public int PlasmaToExperienceExchangeValue
	{
		get
		{
			return Mathf.FloorToInt( (float)this.CurrentPlasm * GameSettings.S.PlasmaToExperienceExchangeRatio );
		}
	}

	/// <summary>
	/// Scoped to the current location: the getter checks its ID and the setter adds it (never
	/// twice) or removes it.
	/// </summary>
	public bool HasSavedData
	{
		get
		{
			return this._HasSavedData.Contains( GameClient.S.CurrentLocationID );
		}
		set
		{
			int currentLocationID = GameClient.S.CurrentLocationID;
			if ( !value )
			{
				this._HasSavedData.Remove( currentLocationID );
			}
			else if ( !this._HasSavedData.Contains( currentLocationID ) )
			{
				this._HasSavedData.Add( currentLocationID );
			}
		}
	}

	public bool Blackout
	{
		get
		{
			return this.AppliedBlackouts.Count > 0;
		}
	}

	public DebuffsController myDebuffsController
	{
		get
		{
			return this.debuffsController;
		}
	}

	/// <summary>
	/// Does nothing when the value is unchanged; otherwise it stores the value, makes the live
	/// player re-evaluate overweight, and then notifies OnStrChange.
	/// </summary>
	public float StrengthMultiplier
	{
		get
		{
			return this._StrengthMultiplier;
		}
		set
		{
			if ( value != this._StrengthMultiplier )
			{
				this._StrengthMultiplier = value;

				if ( FPSPlayer.Instance != null )
				{
					FPSPlayer.Instance.ProcessOverweightDebuff();
				}
				
				if ( this.OnStrChange != null )
				{
					this.OnStrChange();
				}
			}
		}
	}

	/// <summary>
	/// Base strength times boost factor times multiplier, e.g. 20 * 1.5 * 0.8 = 24.
	/// </summary>
	public float StrengthValue
	{
		get
		{
			return this.Strength * this.Boosts.StrengthFactor * this.StrengthMultiplier;
		}
	}

	/// <summary>
	/// The listener receives new/old before the field changes. For example, moving from 1 to 1.25
	/// passes 1.25, and going back from 1.25 to 1 passes 0.8, so a listener can rescale stamina
	/// values it already holds.
	/// </summary>
	public float StaminaMultiplier
	{
		get
		{
			return this._StaminaMultiplier;
		}
		set
		{
			if ( value != this._StaminaMultiplier )
			{
				if ( this.stChange != null )
				{
					this.stChange( value / this._StaminaMultiplier );
				}

				this._StaminaMultiplier = value;
			}
		}
	}

	/// <summary>
	/// Base stamina scaled by the multiplier only; the boosts are not applied here, e.g. 10 * 1.25
	/// = 12.5.
	/// </summary>
	public float StaminaAmount
	{
		get
		{
			return this.Stamina * this.StaminaMultiplier;
		}
	}

	public float VitalityMultiplier
	{
		get
		{
			return this._VitalityMultiplier;
		}
		set
		{
			this._VitalityMultiplier = value;
		}
	}

	public float FullResistance
	{
		get
		{
			return this._OverallResistance;
		}
		set
		{
			this._OverallResistance = value;
		}
	}

	public float VitalityValue
	{
		get
		{
			return this.VitalityMultiplier * this.Boosts.VitalityFactor * this.Vitality;
		}
	}

	public float SlowdownMultiplier
	{
		get
		{
			return this._SlowdownMultiplier;
		}
		set
		{
			this._SlowdownMultiplier = value;
		}
	}

	public float OverweightValue
	{
		get
		{
			return this._OverweightValue;
		}
		set
		{
			this._OverweightValue = value;
		}
	}

	public float MeleeDamageMultiplier
	{
		get
		{
			return this._MeeleeDamageMultiplier;
		}
		set
		{
			this._MeeleeDamageMultiplier = value;
		}
	}

	public float WeaponDurabMultiplier
	{
		get
		{
			return this._WeaponDurabMultiplier;
		}
		set
		{
			this._WeaponDurabMultiplier = value;
		}
	}

	public float ArmorDurabMultiplier
	{
		get
		{
			return this._ArmorDurabMultiplier;
		}
		set
		{
			this._ArmorDurabMultiplier = value;
		}
	}

	public float SilencerMult
	{
		get
		{
			return this._SilencerMult;
		}
		set
		{
			this._SilencerMult = value;
		}
	}

	public float CraftSpeedMultiplier
	{
		get
		{
			return this._CraftSpeedMult;
		}
		set
		{
			this._CraftSpeedMult = value;
		}
	}

	public float InvisibleMult
	{
		get
		{
			return this._InvisibleMult;
		}
		set
		{
			this._InvisibleMult = value;
		}
	}

	/// <summary>
	/// Rescales the fog end distance proportionally: it divides out the fog multiplier, scales by
	/// new/old distance, and reapplies the multiplier. For example, end 150 with multiplier 1.5 and
	/// distance 100 raised to 200 gives 150 / 1.5 = 100, then 100 / 100 * 200 * 1.5 = 300.
	/// </summary>
	public float FogVisibilityDistance
	{
		get
		{
			return this._FogVisibilityDistance;
		}
		set
		{
			if ( this._FogVisibilityDistance != value )
			{
				float actualFogEnd = RenderSettings.fogEndDistance / this._FogMultiplier;
				RenderSettings.fogEndDistance = actualFogEnd / this._FogVisibilityDistance * value * this._FogMultiplier;
				this._FogVisibilityDistance = value;
			}
		}
	}

	/// <summary>
	/// Divides both fog distances by the multiplier, so a larger value brings fog closer, e.g. end
	/// 300 at multiplier 1 becomes 150 at multiplier 2. Values of zero or below are replaced with
	/// 0.01. The new value is applied and stored only while FPSPlayer.Instance exists and the value
	/// differs.
	/// </summary>
	public float FogMultiplier
	{
		get
		{
			return this._FogMultiplier;
		}
		set
		{
			float distConst = value;
			if ( distConst <= 0f )
			{
				distConst = 0.01f;
			}
			
			if ( FPSPlayer.Instance != null && value != this._FogMultiplier )
			{
				RenderSettings.fogStartDistance = RenderSettings.fogStartDistance * this._FogMultiplier / distConst;
				RenderSettings.fogEndDistance = RenderSettings.fogEndDistance * this._FogMultiplier / distConst;
				
				this._FogMultiplier = distConst;
			}
		}
	}

	public float DrunkMultiplier
	{
		get
		{
			return this._DrunkMultiplier;
		}
		set
		{
			this._DrunkMultiplier = value;
		}
	}

	/// <summary>
	/// The setter divides out the current accuracy boost so the getter returns the assigned value
	/// while the boost is unchanged. For example, boost 0.8 and assigned 1.2 store 1.5 and read
	/// back 1.2; a later boost change scales what is read.
	/// </summary>
	public float AccuracyMultiplier
	{
		get
		{
			return this._AccuracyMultiplier * this.Boosts.RangedWeaponAccuracyFactor;
		}
		set
		{
			this._AccuracyMultiplier = value / this.Boosts.RangedWeaponAccuracyFactor;
		}
	}

	/// <summary>
	/// Same scheme as AccuracyMultiplier, using the recoil boost factor.
	/// </summary>
	public float RecoilMultiplier
	{
		get
		{
			return this._RecoilMultiplier * this.Boosts.RangedWeaponRecoilFactor;
		}
		set
		{
			this._RecoilMultiplier = value / this.Boosts.RangedWeaponRecoilFactor;
		}
	}
	
	public float MaxHPModificator
	{
		get
		{
			return this._MaxHPModificator;
		}
		set
		{
			this._MaxHPModificator = value;
		}
	}
	
	/// <summary>
	/// Values within 0.01 of 1 snap to exactly 1, which absorbs float drift from repeated multiply
	/// and divide pairs.
	/// </summary>
	public float RadiationModificator
	{
		get
		{
			return this._RadiationModificator;
		}
		set
		{
			if ( Math.Abs( 1f - value ) < 0.01 )
			{
				this._RadiationModificator = 1f;
			}
			else
			{
				this._RadiationModificator = value;
			}
		}
	}

	/// <summary>
	/// Reference counted: two sources setting true give 2, one setting false leaves 1, and the
	/// player stays paralyzed. Extra false assignments cannot push the count below zero.
	/// </summary>
	public bool IsParalyzed
	{
		get
		{
			return this._isParalyzed > 0;
		}
		set
		{
			this._isParalyzed = Mathf.Max( this._isParalyzed + ( value ? 1 : -1 ), 0 );
		}
	}

	/// <summary>
	/// Counted the same way; AddCamp and RemoveCamp move this counter.
	/// </summary>
	public bool IsAroundCamp
	{
		get
		{
			return this._isAroundCamp > 0;
		}
		set
		{
			this._isAroundCamp = Mathf.Max( this._isAroundCamp + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearAnvil
	{
		get
		{
			return this._isNearAnvil > 0;
		}
		set
		{
			this._isNearAnvil = Mathf.Max( this._isNearAnvil + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearFireplace
	{
		get
		{
			return this._isNearFireplace > 0;
		}
		set
		{
			this._isNearFireplace = Mathf.Max( this._isNearFireplace + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearFumatory
	{
		get
		{
			return this._isNearFumatory > 0;
		}
		set
		{
			this._isNearFumatory = Mathf.Max( this._isNearFumatory + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearLabBench
	{
		get
		{
			return this._isNearLabBench > 0;
		}
		set
		{
			this._isNearLabBench = Mathf.Max( this._isNearLabBench + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearPotStill
	{
		get
		{
			return this._isNearPotStill > 0;
		}
		set
		{
			this._isNearPotStill = Mathf.Max( this._isNearPotStill + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearSanctuary
	{
		get
		{
			return this._isNearSanctuary > 0;
		}
		set
		{
			this._isNearSanctuary = Mathf.Max( this._isNearSanctuary + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearWorkbench
	{
		get
		{
			return this._isNearWorkbench > 0;
		}
		set
		{
			this._isNearWorkbench = Mathf.Max( this._isNearWorkbench + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearMetalWorkbench
	{
		get
		{
			return this._isNearMetalWorkbench > 0;
		}
		set
		{
			this._isNearMetalWorkbench = Mathf.Max( this._isNearMetalWorkbench + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool IsNearStove
	{
		get
		{
			return this._isNearStove > 0;
		}
		set
		{
			this._isNearStove = Mathf.Max( this._isNearStove + ( value ? 1 : -1 ), 0 );
		}
	}

	/// <summary>
	/// Same counting, but the live player is told only when the count crosses between zero and
	/// non-zero, so nested knock-downs do not toggle it repeatedly.
	/// </summary>
	public bool IsKnockedDown
	{
		get
		{
			return this._isKnockedDown > 0;
		}
		set
		{
			int newVal = Mathf.Max( this._isKnockedDown + ( value ? 1 : -1 ), 0 );
			if ( ( newVal > 0 ) != ( this._isKnockedDown > 0 ) )
			{
				if ( FPSPlayer.Instance != null )
				{
					FPSPlayer.Instance.IsKnockedDown = ( newVal > 0 );
				}
			}

			this._isKnockedDown = newVal;
		}
	}

	public bool DisableDetector
	{
		get
		{
			return this._DisableDetector > 0;
		}
		set
		{
			this._DisableDetector = Mathf.Max( this._DisableDetector + ( value ? 1 : -1 ), 0 );
		}
	}

	public bool NoShooting
	{
		get
		{
			return this._NoShooting > 0;
		}
		set
		{
			this._NoShooting = Mathf.Max( this._NoShooting + ( value ? 1 : -1 ), 0 );
		}
	}

	/// <summary>
	/// A detector that resists interference overrides the counter. The setter re-reads that ability
	/// from the equipped detector on every change; with no detector equipped, the last cached value
	/// is kept.
	/// </summary>
	public bool DisableRadar
	{
		get
		{
			return !this.bAnomalyDetectorResistsInterference
				&& ( this._DisableRadar > 0 );
		}
		set
		{
			this._DisableRadar = Mathf.Max( this._DisableRadar + ( value ? 1 : -1 ), 0 );

			AnomalyDetectorItem anomalyItem = ( AnomalyDetectorItem ) this.Owner.InventorySlots.GetItemForSlot( (int)InventorySlots.MainSlotGroupIDs.AnomalyDetector );
			if ( anomalyItem != null )
			{
				this.bAnomalyDetectorResistsInterference = anomalyItem.DoesResistInterference;
			}
		}
	}

	public bool DisableIndicator
	{
		get
		{
			return this._DisableIndicator > 0;
		}
		set
		{
			this._DisableIndicator = Mathf.Max( this._DisableIndicator + ( value ? 1 : -1 ), 0 );
		}
	}

	/// <summary>
	/// Both blackout factors follow the assigned power, clamped to [0.02, 0.98]; for example,
	/// StopBlackout's power of 1 yields 0.98.
	/// </summary>
	public float BlackoutPower
	{
		get
		{
			return this._BlackoutPower;
		}
		set
		{
			this._BlackoutPower = value;

			float factor = Mathf.Clamp( this._BlackoutPower, 0.02f, 0.98f );

			this.BlackoutCameraRollingPowerFactor = factor;
			this.BlackoutSpeedFactor = factor;
		}
	}

	/// <summary>
	/// Counter-based like the other flags, but unclamped; the getter is true while the count is
	/// non-zero.
	/// </summary>
	public bool RadiationBlock
	{
		get
		{
			return this._RadiationBlock != 0;
		}
		set
		{
			this._RadiationBlock += value ? 1 : -1;
		}
	}

	/// <summary>
	/// While RadiationBlock is active the getter returns 0. Otherwise it combines the stored value
	/// with the virus-resist boost and RadiationModificator. The setter multiplies into the stored
	/// value, so applying x and later 1/x cancels out.
	/// </summary>
	public float RadiationMult
	{
		get
		{
			return this._RadiationBlock == 0 
					? (this._RadiationMult * this.Boosts.VirusResistFactor * this._RadiationModificator)
					: 0;
		}
		set
		{
			this._RadiationMult *= value;
		}
	}

	/// <summary>
	/// Unclamped reference count, true while non-zero.
	/// </summary>
	public bool MoraleReductionBlock
	{
		get
		{
			return this._MoraleReductionBlock != 0;
		}
		set
		{
			this._MoraleReductionBlock += value ? 1 : -1;
		}
	}

	public BlackoutTypes CurrentBlackoutType { get; private set; }

	/// <summary>
	/// Reads the live player's HP and falls back to MaxHP when no player exists, so code without a
	/// scene sees full health.
	/// </summary>
	public float HP
	{
		get
		{
			if ( FPSPlayer.Instance != null )
			{
				return FPSPlayer.Instance.HP;
			}

			return this.MaxHP;
		}
	}

	/// <summary>
	/// A positive amount lowers max HP because the modificator is subtracted. If current HP then
	/// exceeds the new maximum, the excess is applied as untyped damage. For example, MaxHP 100 and
	/// HP 100 with amount 20 gives max 80 and 20 damage.
	/// </summary>
	public void ChangeMaxHP( float amount, DeathReason source )
	{
		this.MaxHPModificator += amount;

		if ( this.HP > this.MaxHP )
		{
			this.ApplyDamage( null, this.HP - this.MaxHP, DamageType.NOTYPE, false, source, false, false, 0f );
		}
	}

	/// <summary>
	/// Boosted base health minus the modificator, e.g. 100 * 1.2 - 20 = 100.
	/// </summary>
	public float MaxHP
	{
		get
		{
			return this.MaxHealth * this.Boosts.MaxHealthFactor - this.MaxHPModificator;
		}
	}

	/// <summary>
	/// Percentage used by AddExperience, where 100 is neutral. Only the first VIP item is checked;
	/// its expiry is refreshed first, and an expired or missing VIP gives 100.
	/// </summary>
	public int ExperienceMultiplier
	{
		get
		{
			List<Item> vipItems = this.Owner.Inventory.GetItems( Item.Types.VIP, 1 );
			if ( vipItems != null && vipItems.Count > 0 )
			{
				VIPItem vip = (VIPItem) vipItems[ 0 ];
				vip.CheckIfExpired();
				if ( !vip.HasExpired )
				{
					return vip.ExperienceMultiplier;
				}
			}

			return 100;
		}
	}

	/// <summary>
	/// Null when no live player exists, so callers must check the result.
	/// </summary>
	public Transform CachedTransform
	{
		get
		{
			if ( FPSPlayer.Instance != null )
			{
				return FPSPlayer.Instance.CachedTransform;
			}

			return null;
		}
	}

	public bool IsPlayer
	{
		get
		{
			return true;
		}
	}

	public string Name
	{
		get
		{
			return "Player";
		}
	}

	public bool CanLoadOffers()
	{
		return this.bCanLoadOffers;
	}

	/// <summary>
	/// Each added camp increments the around-camp counter, so the flag stays true until every added
	/// camp has been removed.
	/// </summary>
	public void AddCamp( ICampfireConstruction camp )
	{
		IsAroundCamp = true;
		this._currentCamp.Add( camp );
	}

	public void RemoveCamp( ICampfireConstruction camp )
	{
		IsAroundCamp = false;
		this._currentCamp.Remove( camp );
	}

	public BetterList<ICampfireConstruction> GetCampfires()
	{
		return this._currentCamp;
	}

	/// <summary>
	/// Returns the most recently added camp still in the list, or null when none is near.
	/// </summary>
	public ICampfireConstruction GetCurrentCamp()
	{
		if ( this._currentCamp.size > 0 )
		{
			ICampfireConstruction result = this._currentCamp[ this._currentCamp.size - 1 ];

			return result;
		}

		return null;
	}

	/// <summary>
	/// The first blackout starts the HUD effect with its type. DEFAULT takes precedence over VIRUS:
	/// if VIRUS is running and DEFAULT arrives, the effect is stopped hard and restarted as
	/// DEFAULT. Other combinations are only recorded. Every call is recorded, so each needs a
	/// matching RemoveBlackout.
	/// </summary>
	public void AddBlackout( BlackoutTypes type )
	{
		if ( this.AppliedBlackouts.Count == 0 )
		{
			this.CurrentBlackoutType = type;

			BlackoutTypes local_0 = this.CurrentBlackoutType;

			this.StartBlackout( 0.5f, 2f, 1f, 1f, local_0 );
		}
		else if ( this.CurrentBlackoutType == BlackoutTypes.VIRUS 
				&& type == BlackoutTypes.DEFAULT )
		{
			this.CurrentBlackoutType = type;

			this.StopBlackout( true );

			BlackoutTypes local_0 = this.CurrentBlackoutType;

			this.StartBlackout( 0.5f, 2f, 1f, 1f, local_0 );
		}

		this.AppliedBlackouts.Add( type );
	}

	/// <summary>
	/// Removes one recorded entry. When none remain, the effect stops. Otherwise the type becomes
	/// DEFAULT if any DEFAULT entry is left and VIRUS if not, and the effect restarts only when
	/// that type changed. Removing a type that was never added logs an error and changes nothing.
	/// </summary>
	public void RemoveBlackout( BlackoutTypes type )
	{
		if ( this.AppliedBlackouts.Count > 0 && this.AppliedBlackouts.Contains( type ) )
		{
			this.AppliedBlackouts.Remove( type );

			if ( this.AppliedBlackouts.Count == 0 )
			{
				this.StopBlackout();
			}
			else
			{
				BlackoutTypes oldType = this.CurrentBlackoutType;

				if ( this.AppliedBlackouts.Contains( BlackoutTypes.DEFAULT ) )
				{
					this.CurrentBlackoutType = BlackoutTypes.DEFAULT;
				}
				else
				{
					this.CurrentBlackoutType = BlackoutTypes.VIRUS;
				}

				if ( oldType != this.CurrentBlackoutType )
				{
					this.StopBlackout( true );

					BlackoutTypes local_0 = this.CurrentBlackoutType;

					this.StartBlackout( 0.5f, 2f, 1f, 1f, local_0 );
				}
			}
		}
		else
		{
			Debug.LogError( "Blackout disabled before being enabled" );
		}
	}

	/// <summary>
	/// Queries the nearest campfire, fireplace and stove and keeps the smallest squared distance.
	/// Because the comparisons are strict, a tie keeps the earlier kind in that order. With none
	/// found, it returns null and sqrDist = -1.
	/// </summary>
	public ICampfireConstruction GetClosestCampfire( Vector3 position, bool bCheckPlayerVisibility, out float sqrDist )
	{
		float outSqrDist1 = 0f, outSqrDist2 = 0f, outSqrDist3 = 0f;
		Campfire campfire = Campfire.GetNearest( position, bCheckPlayerVisibility, out outSqrDist1 );
		Fireplace fireplace = Fireplace.GetNearest( position, bCheckPlayerVisibility, out outSqrDist2 );
		Stove stove = Stove.GetNearest( position, bCheckPlayerVisibility, out outSqrDist3 );

		if ( campfire == null && fireplace == null && stove == null )
		{
			sqrDist = -1f;
			return null;
		}

		ICampfireConstruction result = campfire;
		sqrDist = outSqrDist1;
		if ( fireplace != null )
		{
			if ( result == null || outSqrDist2 < sqrDist )
			{
				result = fireplace;
				sqrDist = outSqrDist2;
			}
		}
		if ( stove != null )
		{
			if ( result == null || outSqrDist3 < sqrDist )
			{
				result = stove;
				sqrDist = outSqrDist3;
			}
		}

		return result;
	}

	/// <summary>
	/// Same selection as GetClosestCampfire, limited to fireplaces and stoves.
	/// </summary>
	public ICampfireConstruction GetClosestFireplace( Vector3 position, bool bCheckPlayerVisibility, out float sqrDist )
	{
		float outSqrDist1 = 0f, outSqrDist2 = 0f;
		Fireplace fireplace = Fireplace.GetNearest( position, bCheckPlayerVisibility, out outSqrDist1 );
		Stove stove = Stove.GetNearest( position, bCheckPlayerVisibility, out outSqrDist2 );

		if ( fireplace == null && stove == null )
		{
			sqrDist = -1f;
			return null;
		}

		ICampfireConstruction result = fireplace;
		sqrDist = outSqrDist1;
		if ( stove != null )
		{
			if ( result == null || outSqrDist2 < sqrDist )
			{
				result = stove;
				sqrDist = outSqrDist2;
			}
		}

		return result;
	}

	/// <summary>
	/// A popup is shown only when the controller adds the debuff as a separate entry. It is also
	/// limited to buffs other than the two heal-over-time kinds and to debuffs outside the damage,
	/// poison and area kinds, and the live player must be initialized.
	/// </summary>
	public void ApplyDebuff( Debuffs.BaseDebuff debuffData )
	{
		Debuffs.AdditionReturnType retVal = this.debuffsController.ApplyDebuff( debuffData );
		
		if ( retVal == AdditionReturnType.ADDSEPARATE )
		{
			if ( ( debuffData.isBuff && debuffData.type != DebuffType.DOTHEAL && debuffData.type != DebuffType.PERIODICHEAL )
			    || ( !debuffData.isBuff && debuffData.type != DebuffType.DAMAGE && debuffData.type != DebuffType.POISON
			        && debuffData.type != DebuffType.AOE && debuffData.type != DebuffType.DOTAOE && debuffData.type != DebuffType.DOTDAMAGE ) )
			{
				if ( FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized )
				{
					FPSPlayer.Instance.ShowPopupDebuff( debuffData );
				}
			}
		}
	}

	/// <summary>
	/// Forwards to the live player with an unknown hit direction; nothing happens without a live
	/// player.
	/// </summary>
	public void ApplyDamage( Transform attacker, float damage, DamageType damageType, bool bAttackedByPlayer, DeathReason source,
	                        bool bFromDebuff, bool bRangedAttack, float impulse, Color? painColor = null )
	{
		if ( FPSPlayer.Instance != null )
		{
			FPSPlayer.Instance.ApplyDamage( attacker, damage, damageType, source, bFromDebuff, CharacterDamage.DamageDirection.UNKNOWN_SIDE,
			                               bRangedAttack, painColor );
		}
	}

	/// <summary>
	/// Clamps satiation to 0..100 and sends the floored value to the HUD. A change of 5 or more in
	/// either direction plays the critical animation even when clamping absorbed it, e.g. 97 + 10
	/// stores 100 and still animates.
	/// </summary>
	public void ChangeSatiation( float amount, DeathReason source )
	{
		this.Satiation = Mathf.Min( Mathf.Max( 0, this.Satiation + amount ), 100 );

		if ( HUD.Instance != null )
		{
			HUD.Instance.UpdateSatiation( Mathf.FloorToInt( this.Satiation ) );
			if ( Mathf.Abs( amount ) >= 5 )
			{
				HUD.Instance.PlayCriticalSatiationChangeAnimation();
			}
		}
	}

	/// <summary>
	/// Same clamping and HUD rules as ChangeSatiation, applied to morale.
	/// </summary>
	public void ChangeMorale( float amount, DeathReason source )
	{
		this.Morale = Mathf.Min( Mathf.Max( 0, this.Morale + amount ), 100 );

		if ( HUD.Instance != null )
		{
			HUD.Instance.UpdateMorale( Mathf.FloorToInt( this.Morale ) );
			if ( Mathf.Abs( amount ) >= 5 )
			{
				HUD.Instance.PlayCriticalMoraleChangeAnimation();
			}
		}
	}

	/// <summary>
	/// Allowed when no DayController exists, when no restriction is set, or once the current time
	/// reaches NextSleepTime. Otherwise timeLeft holds the difference read as minutes, e.g. 900 -
	/// 840 gives 60 minutes.
	/// </summary>
	public bool IsSleepPossible( out TimeSpan timeLeft )
	{
		timeLeft = TimeSpan.Zero;
		if ( DayController.S == null )
		{
			return true;
		}

		int dayTime = DayController.S.CurrentFullTime;

		if ( this.NextSleepTime == 0 || dayTime >= this.NextSleepTime )
		{
			return true;
		}
		else
		{
			timeLeft = TimeSpan.FromMinutes( this.NextSleepTime - DayController.S.CurrentFullTime );
			return false;
		}
	}

	/// <summary>
	/// Each ad type has its own next-allowed time; an unlisted type keeps DateTime.MinValue and is
	/// always allowed. For example, if the next time is 10:30 and it is now 10:00, this returns
	/// false with 30 minutes left.
	/// </summary>
	public bool CanShowAd( AdActionTypes actionType, out TimeSpan timeLeft )
	{
		timeLeft = TimeSpan.Zero;
		if ( DayController.S == null )
		{
			return true;
		}

		DateTime nextTime = DateTime.MinValue;

		switch ( actionType )
		{
			case AdActionTypes.ARTIFACTS:
				nextTime = this.NextArtfictsAdTime;
				break;

			case AdActionTypes.BONUS_MATERIAL:
				nextTime = this.NextBonusMaterialAdTime;
				break;

			case AdActionTypes.RESURRECTION:
				nextTime = this.NextResurrectionAdTime;
				break;

			case AdActionTypes.WAREHOUSES:
				nextTime = this.NextWarehouseAdTime;
				break;
		}

		DateTime currentTime = Useful.GetCurrentTime();
		if ( nextTime == DateTime.MinValue || currentTime >= nextTime )
		{
			return true;
		}
		else
		{
			timeLeft = nextTime - currentTime;
			return false;
		}
	}

	public void ResetCharacteristics()
	{
		this.Morale = 100;
		this.Satiation = 100;
	}

	/// <summary>
	/// Modifiers stack multiplicatively, and removal divides the same factor back out. For example,
	/// 0.5 then 0.8 gives 0.4, and removing 0.5 leaves 0.8. NOTYPE is ignored, and removing a type
	/// with no entry logs an error. An entry stays in the map even when it returns to 1.
	/// </summary>
	public void AddDamageMod( DamageType type, float mul, bool bRemoveModifier )
	{
		if ( type == DamageType.NOTYPE )
		{
			return;
		}

		if ( !this.DamageModificators.ContainsKey( type ) )
		{
			if ( bRemoveModifier )
			{
				Debug.LogError( "Damage modifiers logic failure!" );
			}
			else
			{
				this.DamageModificators.Add( type, mul );
			}
		}
		else
		{
			if ( bRemoveModifier )
			{
				this.DamageModificators[ type ] /= mul;
			}
			else
			{
				this.DamageModificators[ type ] *= mul;
			}
		}
	}

	/// <summary>
	/// HUD.Instance must exist; it is used without a null check.
	/// </summary>
	private void StartBlackout( float maxAlpha = 0.5f, float fadeLength = 2f, float delayBetweenBlinks = 1f,
	                          float cameraRollingFactor = 1f, BlackoutTypes blackoutType = BlackoutTypes.DEFAULT )
	{
		HUD.Instance.StartBlackout( maxAlpha, fadeLength, delayBetweenBlinks, blackoutType );
	}

	/// <summary>
	/// Power returns to 1 before the HUD stops, so the blackout factors settle at their clamped
	/// maximum.
	/// </summary>
	private void StopBlackout( bool bHard = false )
	{
		this.BlackoutPower = 1f;

		HUD.Instance.StopBlackout( bHard );
	}

	/// <summary>
	/// PlayerData is not a MonoBehaviour, so coroutines run on the live player; with no player,
	/// this returns null and the coroutine does not start.
	/// </summary>
	public UnityEngine.Coroutine StartCoroutine( System.Collections.IEnumerator cor )
	{
		if ( FPSPlayer.Instance != null )
		{
			return FPSPlayer.Instance.StartCoroutine( cor );
		}

		return null;
	}

	public void StopCoroutine( string method )
	{
		if ( FPSPlayer.Instance != null )
		{
			FPSPlayer.Instance.StopCoroutine( method );
		}
	}

	/// <summary>
	/// Scales points by ExperienceMultiplier with integer division, e.g. 15 * 150 / 100 = 22.
	/// Experience is cumulative and compared directly with each level's NeededExperience. Gains
	/// raise the level while the next level's threshold is met. Losses lower it while experience is
	/// below the previous level's threshold or is zero.
	/// </summary>
	public void AddExperience( long points )
	{
		if ( points >= 0 && this.Level >= MaxLevel )
		{
			return;
		}

		this.Experience += points * this.ExperienceMultiplier / 100;
		// A loss that goes below zero clamps to zero; at level 1 there is nothing left to level
		// down, so the method stops after refreshing the status bar.
		if ( this.Experience < 0 )
		{
			this.Experience = 0;

			if ( UIStatusBar.Instance != null )
			{
				UIStatusBar.Instance.UpdateExperience();
			}

			if ( this.Level == 1 )
			{
				return;
			}
		}

		while ( true )
		{
			if ( points >= 0 )
			{
				// LevelupData.S returns null past the last defined level, which ends the loop.
				LevelData currentLevelData = LevelupData.S[ this.Level + 1 ];
				if ( currentLevelData != null && this.Experience >= currentLevelData.NeededExperience )
				{
					this.Level ++;
					// Level-up skill points go into the pool, because bPool defaults to true.
					this.AddSkillPoints( currentLevelData.SkillPoints, CurrencyChangeReason.AwardForLevelup );
					// Recursive call: the reward experience can itself trigger further level-ups
					// before this loop checks the next level again.
					this.AddExperience( currentLevelData.ExperienceReward );
					this.AddMoney( Item.CurrencyTypes.Ingame, currentLevelData.SoftCurrencyReward );
					this.AddMoney( Item.CurrencyTypes.Real, currentLevelData.HardCurrencyReward );
					if ( currentLevelData.ItemRewardsDropListID != -1 )
					{
						// The chest is assigned when GenerateChest invokes the callback, which can
						// happen after this method has returned.
						this.Owner.GenerateChest( currentLevelData.ItemRewardsDropListID, ( ItemsStorage chest ) => {
							this.ItemRewards = chest;
						} );
					}
					else
					{
						this.ItemRewards = new ItemsStorage();
					}

					this.ReportLevelUp = true;
					this.Owner.tasksManager.RefreshQuestsRequest = true;

					if ( this.onLevelUp != null )
					{
						this.onLevelUp( this.Level );
					}

					// Re-checks against the next level, so one large gain can raise several
					// levels, e.g. exp 2500 against thresholds 1000 and 2000 goes up twice.
					continue;
				}
			}
			else
			{
				LevelData currentLevelData = LevelupData.S[ this.Level - 1 ];
				if ( currentLevelData != null && (this.Experience < currentLevelData.NeededExperience || this.Experience == 0) )
				{
					this.Level --;
					this.AddSkillPoints( -currentLevelData.SkillPoints, CurrencyChangeReason.CheatsDebug );

					if ( this.onLevelDown != null )
					{
						this.onLevelDown( this.Level );
					}

					continue;
				}
			}

			break;
		}

		if ( UIStatusBar.Instance != null )
		{
			UIStatusBar.Instance.UpdateExperience();
		}
	}

	/// <summary>
	/// Gold tokens go to GlobalPlayerData rather than the Account currencies used by AddMoney.
	/// </summary>
	public void AddGoldTokens( int tokens, CommonNetwork.CurrencyChangeReason reason, bool bShowPopupMessage = true )
	{
		GlobalPlayerData.S.GainCurrency( CommonNetwork.CurrencyType.GOLD_TOKENS, tokens, reason );
		if ( HUD.Instance != null && bShowPopupMessage )
		{
			HUD.Instance.ShowPopupMessage( Locale.Instance.Get( "Items/GOLD_TOKENS" ) + " x " + tokens.ToString(), 1f,
			                               UIColors.Instance.ItemPickupMessageColor, "Items", "golden_token", string.Empty, string.Empty,
			                               UIPopupLabel.IconAlignTypes.LEFT, true );
		}
	}

	public void AddCrystals( int crystals, CommonNetwork.CurrencyChangeReason reason, bool bShowPopupMessage = true )
	{
		GlobalPlayerData.S.GainCurrency( CommonNetwork.CurrencyType.CRYSTALS, crystals, reason );
		if ( HUD.Instance != null && bShowPopupMessage )
		{
			HUD.Instance.ShowPopupMessage( Locale.Instance.Get( "Items/CRYSTALS" ) + " x " + crystals.ToString(), 1f,
			                               UIColors.Instance.ItemPickupMessageColor, "Items", "crystal", string.Empty, string.Empty,
			                               UIPopupLabel.IconAlignTypes.LEFT, true );
		}
	}

	/// <summary>
	/// With bPool, points only accumulate locally. Without it, they go straight to the global
	/// balance and are reported to analytics. Playthrough statistics and the social highscore
	/// update only for positive, non-pooled gains. Afterwards a negative pool is floored at zero,
	/// and a negative global balance is passed to SpendCurrency.
	/// </summary>
	public void AddSkillPoints( int points, CommonNetwork.CurrencyChangeReason reason, bool bPool = true, bool bChangeStatistics = true )
	{
		if ( bPool )
		{
			this.PooledSkillPoints += points;
		}
		else
		{
			GlobalPlayerData.S.GainCurrency( CommonNetwork.CurrencyType.SKILL_POINTS, points, reason );

			string eventName = points >= 0 ? "Gained skill points" : "Lost skill points";
			string skillPoints = GlobalPlayerData.S.SkillPoints.ToString();
			AppsFlyer.TrackEvent( eventName, skillPoints );
			AppMetrica.TempMap.Clear();
			AppMetrica.TempMap.Add( "SP", skillPoints );
			AppMetrica.Instance.ReportEvent( eventName, AppMetrica.TempMap );
		}

		if ( points > 0 && !bPool )
		{
			if ( bChangeStatistics )
			{
				this.Owner.PlayerStatistics.CollectedSkillPointsPerDay += points;
				this.Owner.PlayerStatistics.CurrentPlaythroughSkillsPoints += points;
				this.Owner.PlayerStatistics.TotalCollectedSkillPoints += points;
			}

			NativeSocialServiceManager.ReportSocialServiceHighscore();
		}

		if ( bPool && this.PooledSkillPoints < 0 )
		{
			this.PooledSkillPoints = 0;
		}
		else if ( !bPool && GlobalPlayerData.S.SkillPoints < 0 )
		{
			GlobalPlayerData.S.SpendCurrency( CommonNetwork.CurrencyType.SKILL_POINTS, GlobalPlayerData.S.SkillPoints, CommonNetwork.CurrencyChangeReason.CheatsDebug );
		}
	}

	/// <summary>
	/// Moves the whole pool into the global balance as a non-pooled level-up award, then zeroes the
	/// pool and returns the amount moved.
	/// </summary>
	public int AddPooledSkillPoints()
	{
		int skillPoints = this.PooledSkillPoints;
		this.AddSkillPoints( skillPoints, CommonNetwork.CurrencyChangeReason.AwardForLevelup, false );

		this.PooledSkillPoints = 0;

		return skillPoints;
	}

	/// <summary>
	/// Currency types other than Ingame and Real always return false.
	/// </summary>
	public bool CanAffordPrice( Item.CurrencyTypes currencyType, long price )
	{
		return ( currencyType == Item.CurrencyTypes.Ingame && price <= this.SoftCurrency )
				|| ( currencyType == Item.CurrencyTypes.Real && price <= this.HardCurrency );
	}

	/// <summary>
	/// A negative amount subtracts; there is no floor at zero here.
	/// </summary>
	public void AddMoney( Item.CurrencyTypes currencyType, long amount )
	{
		switch ( currencyType )
		{
			case Item.CurrencyTypes.Ingame:
				this.SoftCurrency += amount;
				if ( UIStatusBar.Instance != null )
				{
					UIStatusBar.Instance.UpdateSoftCurrency();
				}
				break;

			case Item.CurrencyTypes.Real:
				this.HardCurrency += amount;
				if ( UIStatusBar.Instance != null )
				{
					UIStatusBar.Instance.UpdateHardCurrency();
				}
				break;
		}
	}

	/// <summary>
	/// Pushes locally recorded purchase counts back into store balances that report fewer. It never
	/// lowers a balance. Special items are compared with the global synced map, everything else
	/// with this playthrough's map. SynchronizeIAP is blocked while this runs.
	/// </summary>
	public void ExperimentalSOOMLABalanceOverride()
	{
		this.bDisableIAPSynchronization = true;

		foreach ( VirtualGood vg in GameLauncher.SoomlaGoods )
		{
			int soomlaBalance = vg.GetBalance();

			int id = IAPIdentifiers.S.FindIDByValue( vg.ItemId );
			IAPContainer container = IAPData.S[ id ];

			if ( container == null || !container.SupportedGameModes.Contains( GlobalPlayerData.S.CurrentGameMode ) )
			{
				continue;
			}

			if ( container.Type == IAPContainer.EntityTypes.ITEM )
			{
				Item item = ShopsManager.S.GetAnyShopItem( container.EntityID );
				if ( item == null )
				{
					item = ArtifactsDescriptions.S.GetItemByID( container.EntityID );
				}

				if ( item == null )
				{
					continue;
				}

				if ( item.Type == Item.Types.SPECIAL )
				{
					int balanceSaved = 0;

					if ( GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue( id, out balanceSaved )
							&& balanceSaved > soomlaBalance )
					{
						VirtualGoodsStorage.SetBalance( vg, balanceSaved );
					}

					continue;
				}
			}

			int localBalance = 0;

			if ( this.SynchedIAPContainersMap.TryGetValue( id, out localBalance )
					&& localBalance > soomlaBalance )
			{
				VirtualGoodsStorage.SetBalance( vg, localBalance );
			}
		}

		this.bDisableIAPSynchronization = false;
	}

	/// <summary>
	/// Must run before SynchronizeIAP; goods missing from this map are treated there as balance 0
	/// with a warning.
	/// </summary>
	public void InitializeSoomlaGoodsBalancesMap()
	{
		this.soomlaGoodsBalancesMap.Clear();

		foreach ( VirtualGood vg in GameLauncher.SoomlaGoods )
		{
			int soomlaBalance = vg.GetBalance();

			this.soomlaGoodsBalancesMap.Add( vg, soomlaBalance );
		}
	}

	/// <summary>
	/// An unknown good is still recorded after the warning, so later synchronization includes it.
	/// </summary>
	public void ProcessSoomlaItemBalanceChange( VirtualGood data, int newBalance )
	{
		if ( !this.soomlaGoodsBalancesMap.ContainsKey( data ) )
		{
			Debug.LogWarning( "Unexpected virtual good " + data.ItemId + " balance change!" );
		}

		this.soomlaGoodsBalancesMap[ data ] = newBalance;
	}

	/// <summary>
	/// True as soon as any tracked virtual good has a positive balance.
	/// </summary>
	public bool IsPlayerAPayingCustomer()
	{
        foreach (KeyValuePair<VirtualGood, int> kvp in this.soomlaGoodsBalancesMap)
        {
            if (kvp.Value > 0)
            {
                return true;
            }
        }

		return false;
	}

	/// <summary>
	/// Reconciles store balances with what has been granted. For each good with a positive balance,
	/// the difference is processed as purchases or refunds. For example, balance 3 against 1
	/// granted gives two purchase calls and records 3. Goods whose balance is zero or below are
	/// skipped entirely. Containers bought with virtual currency are then granted up to their
	/// recorded count and never refunded.
	/// </summary>
	public void SynchronizeIAP()
	{
		if ( this.bDisableIAPSynchronization )
		{
			return;
		}

		if ( this.globalPlayerData == null )
		{
			this.globalPlayerData = GlobalPlayerData.S;
		}
		if ( this.gameSettings == null )
		{
			this.gameSettings = GameSettings.S;
		}
		if ( this.iapIdentifiers == null )
		{
			this.iapIdentifiers = IAPIdentifiers.S;
		}
		if ( this.iapData == null )
		{
			this.iapData = IAPData.S;
		}
		if ( this.shopsManager == null )
		{
			this.shopsManager = ShopsManager.S;
		}
		if ( this.artifactsDescriptions == null )
		{
			this.artifactsDescriptions = ArtifactsDescriptions.S;
		}
        
		bool bGlobalIAPProcessed = false;

		// HACK: the IAPs purchased within tutorial become available only when tutorial is finished.
		bool bIsIAPLocked = this.globalPlayerData.IsTutorialStoryMode() && !this.IsTutorialOver;
		if ( bIsIAPLocked )
		{
		    // IAPs become unlocked on an early stage if the player completes the required quest.
		    if ( IsQuestTaskCompleted( this.gameSettings.StoryModeQuestRequiredToUnlockIAP ) )
		    {
		        bIsIAPLocked = false;
		    }
		}

		foreach ( VirtualGood vg in GameLauncher.SoomlaGoods )
		{
			int soomlaBalance;

			if ( !this.soomlaGoodsBalancesMap.TryGetValue( vg, out soomlaBalance ) )
			{
				Debug.LogWarning( "Balance for item " + vg.ItemId + " not found!" );
				soomlaBalance = 0;
			}

			if ( soomlaBalance <= 0 )
			{
				continue;
			}

			int id = this.iapIdentifiers.FindIDByValue( vg.ItemId );
			IAPContainer container = this.iapData[ id ];

			if ( container == null || !container.SupportedGameModes.Contains( this.globalPlayerData.CurrentGameMode ) )
			{
				continue;
			}

			// Items are always global.
			if ( container.Type == IAPContainer.EntityTypes.ITEM )
			{
				Item item = this.shopsManager.GetAnyShopItem( container.EntityID );
				if ( item == null )
				{
					item = this.artifactsDescriptions.GetItemByID( container.EntityID );
				}

				if ( item == null )
				{
					continue;
				}

				// Special items are tracked in GlobalPlayerData rather than per playthrough; any
				// change is registered there and triggers a global save at the end.
				if ( item.Type == Item.Types.SPECIAL )
				{
					int balanceSaved;
					if ( !this.globalPlayerData.SynchedIAPContainersMap.TryGetValue( id, out balanceSaved ) )
					{
						balanceSaved = 0;
					}

					if ( balanceSaved < soomlaBalance )
					{
						for ( int counter = balanceSaved; counter < soomlaBalance; ++counter )
						{
							this.Owner.ProcessIAPItemPurchase( container, true, true );
						}
					}
					else if ( balanceSaved > soomlaBalance )
					{
						for ( int counter = soomlaBalance; counter < balanceSaved; ++counter )
						{
							this.Owner.ProcessIAPItemRefund( container );
						}
					}

					if ( balanceSaved != soomlaBalance )
					{
						this.globalPlayerData.RegisterGlobalIAPContainerPurchase( id, soomlaBalance );
						bGlobalIAPProcessed = true;
					}

					continue;
				}
			}

			// bRedeemedBefore picks between updating an existing map entry and adding a new one.
			bool bRedeemedBefore = true;
			int balance;
            if (!this.SynchedIAPContainersMap.TryGetValue( id, out balance ) )
            {
                bRedeemedBefore = false;
                balance = 0;
            }

			if ( balance < soomlaBalance )
			{
				for ( int counter = balance; counter < soomlaBalance; ++counter )
				{
					this.Owner.ProcessIAPItemPurchase( container, !bIsIAPLocked, !bIsIAPLocked );
				}
			}
			else if ( balance > soomlaBalance )
			{
				for ( int counter = soomlaBalance; counter < balance; ++counter )
				{
					this.Owner.ProcessIAPItemRefund( container );
				}
			}

			if ( balance != soomlaBalance )
			{
				if ( bRedeemedBefore )
				{
					this.SynchedIAPContainersMap[ id ] = soomlaBalance;
				}
				else
				{
					this.SynchedIAPContainersMap.Add( id, soomlaBalance );
				}
			}
		}

		// Virtual-currency purchases for the current mode are only granted upward; a map count
		// above the recorded value is never taken back.
		GlobalModeData globalModeData = this.globalPlayerData.GetModeData( this.globalPlayerData.CurrentGameMode );
		if ( globalModeData != null )
		{
			foreach ( KeyValuePair< int, int > kvp in globalModeData.PurchasedForVirtualCurrencyContainersMap )
			{
				IAPContainer container = this.iapData[ kvp.Key ];
				if ( container == null || !container.SupportedGameModes.Contains( this.globalPlayerData.CurrentGameMode ) )
				{
					continue;
				}

				bool bRedeemedBefore = true;
				int balance;
				if ( !this.SynchedIAPContainersMap.TryGetValue( kvp.Key, out balance ) )
				{
					bRedeemedBefore = false;
					balance = 0;
				}

				if ( balance < kvp.Value )
				{
					for ( int counter = balance; counter < kvp.Value; counter++ )
					{
						this.Owner.ProcessIAPItemPurchase( container, !bIsIAPLocked, !bIsIAPLocked, true, true );
					}

					if ( bRedeemedBefore )
					{
						this.SynchedIAPContainersMap[ kvp.Key ] = kvp.Value;
					}
					else
					{
						this.SynchedIAPContainersMap.Add( kvp.Key, kvp.Value );
					}
				}
			}
		}

		// Popups for everything processed above are shown together after the loops.
		this.Owner.ShowAgregatedIAPPopupMessages();

		// HACK: save properly something that can be possibly lost when IAPs are loaded in the old versions.
		if ( bGlobalIAPProcessed )
		{
			this.globalPlayerData.SaveData();
		}
	}

	/// <summary>
	/// Counts one more purchase of the container for this playthrough, so SynchronizeIAP will not
	/// grant it again.
	/// </summary>
	public void RegisterIAPContainerPurchasedForVirtualCurrency( IAPContainer container )
	{
		if ( this.SynchedIAPContainersMap.ContainsKey( container.ID ) )
		{
			this.SynchedIAPContainersMap[ container.ID ] ++;
		}
		else
		{
			this.SynchedIAPContainersMap.Add( container.ID, 1 );
		}
	}
	
	/// <summary>
	/// Uses Add, so the target map must not already hold any of these keys or an ArgumentException
	/// is thrown.
	/// </summary>
	public void CopySynchedIAPContainersMap( Dictionary<int, int> containersMap )
	{
		foreach ( KeyValuePair< int, int > kvp in this.SynchedIAPContainersMap )
		{
			containersMap.Add( kvp.Key, kvp.Value );
		}
	}
	
	/// <summary>
	/// Replaces this playthrough's synced counts with a copy of the given map.
	/// </summary>
	public void TransferIAPContainersPurchasedForVirtualCurrencyData( Dictionary<int, int> containersMap )
	{
		this.SynchedIAPContainersMap.Clear();

		foreach ( KeyValuePair< int, int > kvp in containersMap )
		{
			this.SynchedIAPContainersMap.Add( kvp.Key, kvp.Value );
		}
	}

	/// <summary>
	/// Collects expired keys first and removes them afterwards, because removing from a Dictionary
	/// during foreach throws.
	/// </summary>
	public void UpdateCooldowns()
	{
		this.tempIDsList.Clear();

		foreach ( KeyValuePair<int, float> cooldown in this.ItemCooldownsMap )
		{
			if ( Time.time >= cooldown.Value )
			{
				this.tempIDsList.Add( cooldown.Key );
			}
		}

		for ( int i = 0; i < this.tempIDsList.size; i++ )
		{
			this.ItemCooldownsMap.Remove( this.tempIDsList[ i ] );
		}
	}

	/// <summary>
	/// Starting a cooldown for an item that already has one overwrites the end time rather than
	/// extending it.
	/// </summary>
	public void StartItemCooldown( int itemID, float cooldownTime )
	{
		if ( this.ItemCooldownsMap.ContainsKey( itemID ) )
		{
			this.ItemCooldownsMap[ itemID ] = Time.time + cooldownTime;
		}
		else
		{
			this.ItemCooldownsMap.Add( itemID, Time.time + cooldownTime );
		}
	}

	/// <summary>
	/// Returns the absolute end time only while the cooldown is still running, and -1 otherwise,
	/// including for expired entries not yet purged.
	/// </summary>
	public float GetItemCooldownEndTime( int itemID )
	{
		float cooldownTime = -1f;
		if ( this.ItemCooldownsMap.TryGetValue( itemID, out cooldownTime ) )
		{
			if ( cooldownTime > Time.time )
			{
				return cooldownTime;
			}
		}

		return -1f;
	}
	
	public bool IsChallengeTaskCompleted( int challengeTaskID )
	{
		return this.CompletedChallengeTasksMap.ContainsKey( challengeTaskID );
	}
	
	public bool IsQuestTaskCompleted( int questTaskID )
	{
		return this.CompletedQuestTaskIDs.Contains( questTaskID );
	}
	
	/// <summary>
	/// -1 means no part of this book is known yet.
	/// </summary>
	public int GetLastKnownBookPart( int itemID )
	{
		int part = -1;
		return this.KnownBookPartsMap.TryGetValue( itemID, out part ) ? part : -1;
	}
	
	/// <summary>
	/// The first part is 0 when nothing is known; otherwise it is the last known part plus one,
	/// e.g. 2 gives 3.
	/// </summary>
	public int GetNextKnownBookPart( int itemID )
	{
		int part = this.GetLastKnownBookPart( itemID );
		
		return part == -1 ? 0 : ( part + 1 );
	}
	
	/// <summary>
	/// Counts only generated quests that are taken, not completed and taken in the currently loaded
	/// location, and whose descriptor has a non-zero cooldown. The task list is read from
	/// GameClient.player rather than Owner.
	/// </summary>
	public bool IsSpecialContractActive( int id )
	{
		QuestTasksSettings tasksSettings = QuestTasksSettings.S;
		foreach ( QuestTaskData task in GameClient.player.tasksManager.QuestTasks )
		{
			if ( task.ID == id
			    && task.IsGeneratedQuest
			    && task.IsTaken
			    && task.State == BaseTaskData.States.NOTCOMPLETED
			    && task.TakenLocationID == GameClient.player.LoadedLocationID )
			{
				QuestTaskDescriptor desc = tasksSettings.GetQuestDescriptor( task.ID );
				if ( desc != null && desc.CooldownTime != TimeSpan.Zero )
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public bool IsQuestActive( int questTaskID )
	{
	    foreach ( QuestTaskData task in GameClient.player.tasksManager.QuestTasks )
	    {
	        if ( task.ID == questTaskID
	            && task.IsTaken
	            && task.State == BaseTaskData.States.NOTCOMPLETED
	            && task.TakenLocationID == GameClient.player.LoadedLocationID )
	        {
	            return true;
	        }
	    }
	    
	    return false;
	}

	/// <summary>
	/// The completed set is checked first. Otherwise a task matches if it is taken and still open,
	/// or is in the COMPLETED state, in both cases only in the loaded location.
	/// </summary>
	public bool IsQuestTakenOrCompleted( int questTaskID )
	{
	    if ( this.IsQuestTaskCompleted( questTaskID ) )
	    {
	        return true;
	    }
	    
	    foreach ( QuestTaskData task in GameClient.player.tasksManager.QuestTasks )
	    {
	        if ( task.ID == questTaskID
	            && (task.IsTaken && task.State == BaseTaskData.States.NOTCOMPLETED
	                || task.State == BaseTaskData.States.COMPLETED)
	            && task.TakenLocationID == GameClient.player.LoadedLocationID )
	        {
	            return true;
	        }
	    }
	    
	    return false;
	}
	
	/// <summary>
	/// True when any completed quest's descriptor is marked as the final primary quest.
	/// </summary>
	public bool IsQuestLineCompleted()
	{
		QuestTasksSettings tasksSettings = QuestTasksSettings.S;
		foreach ( int questTaskID in this.CompletedQuestTaskIDs )
		{
			QuestTaskDescriptor desc = tasksSettings.GetQuestDescriptor( questTaskID );
			if ( desc != null && desc.IsFinalPrimaryQuest )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Repeated completions increment the count; GetCompletedChallengeTasksCount sums these counts.
	/// </summary>
	public void RegisterCompletedChallengeTask( int challengeTaskID )
	{
		if ( this.CompletedChallengeTasksMap.ContainsKey( challengeTaskID ) )
		{
			this.CompletedChallengeTasksMap[ challengeTaskID ] ++;
		}
		else
		{
			this.CompletedChallengeTasksMap.Add( challengeTaskID, 1 );
		}
	}
	
	/// <summary>
	/// Duplicates are ignored. For tutorial quests outside survival mode, a next tutorial quest
	/// marked as skipped is completed at the same time and its unlock is applied, with a HUD
	/// message if one exists. The tutorial ends when the completed-tutorial count reaches the
	/// mode's total, or when this quest is the final tutorial quest.
	/// </summary>
	public void RegisterCompletedQuestTask( int questTaskID, bool bTutorialQuest )
	{
		if ( this.IsQuestTaskCompleted( questTaskID ) )
		{
			return;
		}
		
		this.CompletedQuestTaskIDs.Add( questTaskID );
		
		if ( bTutorialQuest )
		{
			QuestTaskDescriptor extraNextTaskDesc = QuestTasksSettings.S.GetNextTutorialQuestDescriptor(
					GlobalPlayerData.S.CurrentGameMode, questTaskID );
			if ( extraNextTaskDesc != null && extraNextTaskDesc.IsSkipped
					&& GlobalPlayerData.S.CurrentGameMode != GameModes.SURVIVAL )
			{
				this.CompletedQuestTaskIDs.Add( extraNextTaskDesc.QuestTaskID );

				switch ( extraNextTaskDesc.UnlockedActionType )
				{
					case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
						if ( !this.IsInventoryAvailable )
						{
							this.IsInventoryAvailable = true;

							if ( HUD.Instance != null )
							{
								HUD.Instance.OnFunctionalityUnlock( QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS );

								HUD.Instance.ShowPopupMessage( Locale.Instance.Get( "UI/Tutorial/InventoryBecameAvailableMessage" ),
								                              3f, UIColors.Instance.AvailableRecipeReportColor,
								                              string.Empty, string.Empty, string.Empty, string.Empty,
								                              UIPopupLabel.IconAlignTypes.LEFT, true );
							}
						}
						break;

					case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
						if ( !this.IsWeaponThrowingAvailable )
						{
							this.IsWeaponThrowingAvailable = true;

							if ( HUD.Instance != null )
							{
								HUD.Instance.OnFunctionalityUnlock( QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS );

								HUD.Instance.ShowPopupMessage(
										Locale.Instance.Get( "UI/Tutorial/ThrowableWeaponsBecameAvailableMessage" ),
										3f, UIColors.Instance.AvailableRecipeReportColor,
										string.Empty, string.Empty, string.Empty, string.Empty,
										UIPopupLabel.IconAlignTypes.LEFT, true );
							}
						}
						break;
				}
			}
		    
			// tutorial quests are over, the player now is playing normal gameplay
			QuestTaskDescriptor questDesc = QuestTasksSettings.S.GetQuestDescriptor( questTaskID );
			GameModes mode = GlobalPlayerData.S.CurrentGameMode;
			// In survival mode the final tutorial quest ends the tutorial only if it is also
			// marked skipped. CompletedTutorialQuestsCount is read here but not incremented by
			// this method.
			if ( this.CompletedTutorialQuestsCount >= QuestTasksSettings.S.GetTutorialQuestsCount( mode )
					|| ( questDesc != null && questDesc.IsFinalTutorialQuest
							&& ( mode != GameModes.SURVIVAL || questDesc.IsSkipped ) ) )
			{
				this.IsTutorialOver = true;

				if ( GlobalPlayerData.S.IsTutorialStoryMode() )
				{
					AppsFlyer.TrackEvent( "Story completed tutorial", string.Empty );
					AppMetrica.Instance.ReportEvent( "Story completed tutorial" );
				}
			}
		}
	}
	
	public void ClearCompletedChallengeTasksMap()
	{
		this.CompletedChallengeTasksMap.Clear();
	}
	
	public void SetLastKnownBookPart( int itemID, int part )
	{
		if ( !this.KnownBookPartsMap.ContainsKey( itemID ) )
		{
			this.KnownBookPartsMap.Add( itemID, part );
		}
		else
		{
			this.KnownBookPartsMap[ itemID ] = part;
		}
	}
	
	public void ClearCompletedQuestTaskIDs()
	{
		this.CompletedQuestTaskIDs.Clear();
	}
	
	/// <summary>
	/// Skipped quests are excluded except in survival mode, and in story mode tutorial quests are
	/// excluded as well. A completed ID without a descriptor is not counted.
	/// </summary>
	public int GetCompletedQuestTasksCount( bool bPrimary )
	{
		int counter = 0;
		QuestTasksSettings tasksSettings = QuestTasksSettings.S;
		GameModes currentMode = GlobalPlayerData.S.CurrentGameMode;
		foreach ( int questTaskID in this.CompletedQuestTaskIDs )
		{
			QuestTaskDescriptor desc = tasksSettings.GetQuestDescriptor( questTaskID );
			if ( desc != null && (!desc.IsSkipped || currentMode == GameModes.SURVIVAL) && desc.IsPrimaryQuest == bPrimary )
			{
				if ( currentMode == GameModes.STORY && desc.IsTutorialQuest )
				{
					continue;
				}

				counter ++;
			}
		}

		return counter;
	}

	/// <summary>
	/// Applies the same filters as GetCompletedQuestTasksCount to all descriptors of the current
	/// map, so the two counts can be compared; survival mode reports 0.
	/// </summary>
	public int GetRegisteredQuestTasks( bool bPrimary )
	{
		if ( GlobalPlayerData.S.IsSurvivalMode() )
		{
			return 0;
		}

		int counter = 0;
		GameModes currentMode = GlobalPlayerData.S.CurrentGameMode;
		List<QuestTaskDescriptor> questTaskDescriptors = QuestTasksSettings.S.GetDescriptors(
				GlobalPlayerData.S.CurrentMapID );
		if ( questTaskDescriptors != null )
		{
			for ( int qq = 0; qq < questTaskDescriptors.Count; qq++ )
			{
				QuestTaskDescriptor desc = questTaskDescriptors[ qq ];
				if ( ( !desc.IsSkipped || currentMode == GameModes.SURVIVAL ) && desc.IsPrimaryQuest == bPrimary )
				{
					if ( currentMode == GameModes.STORY && desc.IsTutorialQuest )
					{
						continue;
					}

					counter ++;
				}
			}
		}

		return counter;
	}
	
	/// <summary>
	/// Sums completion counts, so a challenge completed three times counts three.
	/// </summary>
	public int GetCompletedChallengeTasksCount()
	{
		int counter = 0;
		foreach ( KeyValuePair<int, int> kvp in this.CompletedChallengeTasksMap )
		{
			counter += kvp.Value;
		}
		
		return counter;
	}
	
	public bool IsExtensionInstalled( int extensionID )
	{
		return this.InstalledExtensionIDs.Contains( extensionID );
	}
	
	public void RegisterInstalledExtension( int extensionID )
	{
		this.InstalledExtensionIDs.Add( extensionID );
	}
	
	/// <summary>
	/// Decrements the new-entry counter unconditionally, so it should be called once for each entry
	/// that is still new.
	/// </summary>
	public void MarkLogEntryAsViewed( LogEntry entry )
	{
		entry.IsNew = false;
		this.NewLogEntriesCount --;

		if ( this.OnLogChange != null )
		{
			this.OnLogChange( false );
		}
	}
	
	public bool IsRecipeBeingFavourite( int recipeID )
	{
		return this.FavouriteRecipeIDs.Contains( recipeID );
	}
	
	/// <summary>
	/// Adding an existing favourite or removing an absent one is a no-op.
	/// </summary>
	public void ChangeRecipeState( int recipeID, bool bFavourite )
	{
		if ( bFavourite && !this.FavouriteRecipeIDs.Contains( recipeID ) )
		{
			this.FavouriteRecipeIDs.Add( recipeID );
		}
		else if ( !bFavourite && this.FavouriteRecipeIDs.Contains( recipeID ) )
		{
			this.FavouriteRecipeIDs.Remove( recipeID );
		}
	}
	
	public int GetAssembledBlueprintsCount()
	{
		return this.AssembledBlueprintsIDs.Count;
	}
	
	public bool IsBlueprintAssembled( int blueprintID )
	{
		return this.AssembledBlueprintsIDs.Contains( blueprintID );
	}
	
	/// <summary>
	/// Returns false when the blueprint is already assembled. Otherwise it consumes every required
	/// component, records the blueprint, then either adds one copy of the resulting item or learns
	/// the resulting recipe. It returns true even when the item or recipe could not be granted.
	/// </summary>
	public bool AssembleBlueprint( int blueprintID )
	{
		if ( this.AssembledBlueprintsIDs.Contains( blueprintID ) )
		{
			return false;
		}
		
		BlueprintData desc = BlueprintsManager.S[ blueprintID ];
		foreach ( KeyValuePair<int, int> kvp in desc.RequiredComponentsMap)
		{
			int amount = kvp.Value;
			GameClient.player.TakePlayerItems( kvp.Key, RecipeData.InteractionTypes.DEFAULT, ref this.tempItemsList, ref amount, null );
		}
		this.AssembledBlueprintsIDs.Add( blueprintID );
		
		switch ( desc.EntityType )
		{
		case BlueprintData.EntityTypes.ITEM:
			Item item = ShopsManager.S.GetAnyShopItem( desc.EntityID );
			if ( item == null )
			{
                item = ArtifactsDescriptions.S.GetItemByID(desc.EntityID);
            }
			if (item != null)
			{
				// Cloned so the shop or artifact template is not added to the inventory or
				// modified.
				item = item.Clone();
				item.Amount = 1;

				this.Owner.Inventory.AddItem( item );

				if ( HUD.Instance != null )
				{
					HUD.Instance.ShowPopupMessage( HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY,
					                              item.Title, 1f, UIColors.Instance.ItemPickupMessageColor, "Items",
					                              item.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT,
					                              true );
				}

				if ( item.Type == Item.Types.BOOK )
				{
					BookItem book = (BookItem) item;
					if ( book.IsForced )
					{
						UI.ShowItemInformationWindow( item );
					}
					else if ( HUD.Instance != null )
					{
						HUD.Instance.RegisterItemMessage( item );
					}
				}
				else if ( item.Type == Item.Types.ARTIFACT )
				{
					if ( HUD.Instance != null )
					{
						HUD.Instance.RegisterItemMessage( item );
					}
				}
			}
			break;

		case BlueprintData.EntityTypes.RECIPE:
			// The popup is shown only when the recipe was newly learned; HUD.Instance must exist
			// here because it is used without a null check.
			if ( GameClient.player.PlayerData.LearnRecipe( desc.EntityID ) )
			{
				RecipeData recipeDesc = RecipesManager.S[ desc.EntityID ];
				if ( recipeDesc != null )
				{
					Item recipeResult = ShopsManager.S.GetAnyShopItem( recipeDesc.ResultingItemID );
					if ( recipeResult == null )
					{
						recipeResult = ArtifactsDescriptions.S.GetItemByID( recipeDesc.ResultingItemID );
					}
						
					// The localized recipe title is preferred, and the item's own title is the
					// fallback.
					string key = "Recipes/" + ItemIdentifiers.S.GetValue(recipeResult.ID);
					string productTitle = Locale.Instance.ContainsKey( key ) ? Locale.Instance.Get( key ) : recipeResult.Title;
					string recipeLearned = string.Format( Locale.Instance.Get( "UI/LearnedRecipeReport" ), productTitle );
					HUD.Instance.ShowPopupMessage( HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, recipeLearned,
						3f, UIColors.Instance.AvailableRecipeReportColor, string.Empty, string.Empty, string.Empty,
						string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true );
				}
				else
				{
					Debug.LogError( "Blueprint " + BlueprintIdentifiers.S.GetValue( blueprintID ) + " has recipe id: " + desc.EntityID + ", which is unknown!" );
				}
			}
			
			break;
		}
		
		return true;
	}
	
	public bool IsRecipeLearned( int recipeID )
	{
		return this.LearnedRecipesIDs.Contains( recipeID );
	}
	
	/// <summary>
	/// Rejects recipes already known, unknown, unsupported in the current mode or disabled.
	/// bStandalonePlayer is fixed to false here, so MOBILE_ONLY recipes pass and STANDALONE_ONLY
	/// recipes are rejected. A successful call notifies the tasks manager and returns true.
	/// </summary>
	public bool LearnRecipe( int recipeID )
	{
		if ( this.LearnedRecipesIDs.Contains( recipeID ) )
		{
			return false;
		}

		RecipeData desc = RecipesManager.S[ recipeID ];
		if ( desc == null || !desc.SupportedGameModes.Contains( GlobalPlayerData.S.CurrentGameMode )
				|| desc.PlatformType == PlatformTypes.DISABLED )
		{
			return false;
		}
		
		bool bStandalonePlayer = false;
		
		if ( desc.PlatformType == PlatformTypes.MOBILE_ONLY && bStandalonePlayer
				|| desc.PlatformType == PlatformTypes.STANDALONE_ONLY && !bStandalonePlayer )
		{
			return false;
		}
		
		this.LearnedRecipesIDs.Add( recipeID );
		this.Owner.tasksManager.OnPlayerLearnedRecipe( recipeID );
		
		return true;
	}
	
	/// <summary>
	/// Forgetting a recipe that is not learned is a no-op.
	/// </summary>
	public void ForgetRecipe( int recipeID )
	{
		this.LearnedRecipesIDs.Remove( recipeID );
	}
	
	public bool IsRecipeUnlockedInTutorial( int recipeID )
	{
		return this.UnlockedTutorialRecipeIDs.Contains( recipeID );
	}
	
	public void RegisterUnlockedRecipeInTutorial( int recipeID )
	{
		if ( !this.UnlockedTutorialRecipeIDs.Contains( recipeID ) )
		{
			this.UnlockedTutorialRecipeIDs.Add( recipeID );
		}
	}
	
	/// <summary>
	/// Counts learned recipes that are not bonus recipes. A recipe in the configured unlocked set
	/// is counted only if it is also available by default; every other recipe is counted.
	/// </summary>
	public int GetLearnedRecipesCount()
	{
		int counter = 0;
		RecipesManager recipesManager = RecipesManager.S;
		HashSet<int> unlockedRecipeSet = GameSettings.S.GetUnlockedRecipeIDsSet();
		foreach ( int recipeID in this.LearnedRecipesIDs )
		{
			RecipeData desc = recipesManager[ recipeID ];
			if ( desc != null && !desc.IsBonusRecipe
			    && ( desc.IsAvailableByDefault || (unlockedRecipeSet == null || !unlockedRecipeSet.Contains( recipeID )) ) )
			{
				counter ++;
			}
		}
		
		return counter;
	}
	
	public void RegisterFoundSecretRecipe( int recipeID )
	{
		if ( !this.FoundSecretRecipesIDs.Contains( recipeID ) )
		{
			this.FoundSecretRecipesIDs.Add( recipeID );
		}
	}
	
	/// <summary>
	/// An item is new until MarkItemAsViewed records its ID.
	/// </summary>
	public bool IsItemNew( int itemID )
	{
		return !this.ViewedItemIDs.Contains( itemID );
	}
	
	public void MarkItemAsViewed( int itemID )
	{
		this.ViewedItemIDs.Add( itemID );
	}
	
	public bool IsRecipeNew( int recipeID )
	{
		return !this.ViewedRecipeIDs.Contains( recipeID );
	}
	
	public void MarkRecipeAsViewed( int recipeID )
	{
		this.ViewedRecipeIDs.Add( recipeID );
	}
	
	public bool WasAvailableRecipeReported( int recipeID )
	{
		return this.ReportedAvailableRecipesIDs.Contains( recipeID );
	}
	
	public void RegisterAvailableRecipeReport( int recipeID )
	{
		this.ReportedAvailableRecipesIDs.Add( recipeID );
	}
	
	public void RemoveAvailableRecipeReport( int recipeID )
	{
		this.ReportedAvailableRecipesIDs.Remove( recipeID );
	}
	
	public bool WasSpecialOfferReported( int offerID )
	{
		return this.ReportedSpecialOffersIDs.Contains( offerID );
	}
	
	public void RegisterSpecialOfferReport( int offerID )
	{
		this.ReportedSpecialOffersIDs.Add( offerID );
	}
	
	public void RegisterLogEntry( Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, string localizationKey )
	{
		addLogEntry( new LogEntry( messageType, entryType, localizationKey ) );
	}
	
	public void RegisterLogEntry( Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, int id )
	{
		addLogEntry( new LogEntry( messageType, entryType, id ) );
	}
	
	/// <summary>
	/// Newest entries go to the front. When the list grows past GameSettings.S.LogEntriesLimit, the
	/// oldest entry is dropped, and the new-entry counter is lowered if that entry was still new.
	/// For example, at limit 50 the 51st insert drops the last entry.
	/// </summary>
	private void addLogEntry( LogEntry entry )
	{
		this.LogEntriesList.Insert( 0, entry );
		this.NewLogEntriesCount ++;
		
		if ( this.LogEntriesList.size > GameSettings.S.LogEntriesLimit )
		{
			if ( this.LogEntriesList.buffer[ this.LogEntriesList.size - 1 ].IsNew )
			{
				this.NewLogEntriesCount --;
			}
			
			this.LogEntriesList.RemoveAt( this.LogEntriesList.size - 1 );
		}

		if ( this.OnLogChange != null )
		{
			this.OnLogChange( true );
		}
	}
	
	/// <summary>
	/// Returns the current value and then advances it, so the first call after Reset returns 0.
	/// </summary>
	public long GetNextPlaceholdeTriggerUniqueIdentifier()
	{
		this.NextPlaceholdeTriggerUniqueID ++;
		return this.NextPlaceholdeTriggerUniqueID - 1L;
	}
	
	/// <summary>
	/// Simulates AddPlasm on copies without changing state, so the two loops must stay identical.
	/// From 0 with multiplier 1.1 and 3 picks: the first pick sets 1000, the second adds floor(1000
	/// * 1.1) = 1100 for 2100, and the third adds 1210 for 3310.
	/// </summary>
	public int HowManyPlasmaPointsWillBeActuallyAdded( int initialAmount )
	{
		if ( initialAmount <= 0 || this.CurrentPlasm >= this.MaxPlasm )
		{
			return 0;
		}
		
		int originalPlasm = this.CurrentPlasm;
		int actualPlasm = this.CurrentPlasm;
		int plasmPicks = this.CurPlasmPicks;
		
		while ( initialAmount > 0 )
		{
			// Below 1000, a pick jumps straight to 1000 instead of adding; for example, 500
			// becomes 1000.
			if ( actualPlasm > 999 )
			{
				actualPlasm += Mathf.FloorToInt( 1000 * Mathf.Pow( this.PlasmMultiplier, plasmPicks ) );
			}
			else
			{
				actualPlasm = 1000;
			}
			
			// Reaching the cap stops early and does not count as a pick.
			if ( actualPlasm >= this.MaxPlasm )
			{
				actualPlasm = this.MaxPlasm;
				break;
			}
			else
			{
				actualPlasm = Mathf.Min( actualPlasm, this.MaxPlasm );
				initialAmount --;
				plasmPicks ++;
			}
		}
		
		return actualPlasm - originalPlasm;
	}
	
	/// <summary>
	/// Same stepping as HowManyPlasmaPointsWillBeActuallyAdded, but it updates CurrentPlasm and
	/// CurPlasmPicks. The gained amount is then shown on the HUD and passed to the tasks manager.
	/// </summary>
	public void AddPlasm( int amount )
	{
		if ( amount <= 0 || this.CurrentPlasm >= this.MaxPlasm )
		{
			return;
		}
		
		int originalPlasm = this.CurrentPlasm;
		
		while ( amount > 0 )
		{
			if ( this.CurrentPlasm > 999 )
			{
				this.CurrentPlasm += Mathf.FloorToInt( 1000 * Mathf.Pow( this.PlasmMultiplier, this.CurPlasmPicks ) );
			}
			else
			{
				this.CurrentPlasm = 1000;
			}
			
			if ( this.CurrentPlasm >= this.MaxPlasm )
			{
				this.CurrentPlasm = this.MaxPlasm;
				break;
			}
			else
			{
				this.CurrentPlasm = Mathf.Min( this.CurrentPlasm, this.MaxPlasm );
				amount --;
				this.CurPlasmPicks ++;
			}
		}
		
		if ( HUD.Instance != null )
		{
			HUD.Instance.OnPlasmaAmountChange( this.CurrentPlasm );
			HUD.Instance.ShowPopupMessage( Locale.Instance.Get( "UI/PlasmaPickupMessage" )
					.Replace( "{x}", ( this.CurrentPlasm - originalPlasm ).ToString() ), 10f,
			                              UIColors.Instance.PlasmaPickupMessageColor, string.Empty, string.Empty, string.Empty,
			                              string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true );
		}

		this.Owner.tasksManager.onPlasmPickup( this.CurrentPlasm - originalPlasm );
	}
	
	/// <summary>
	/// Keeps the configured percentage with integer division, e.g. 2500 * 40 / 100 = 1000.
	/// CurPlasmPicks is not reduced, so later picks keep their larger step size.
	/// </summary>
	public void ReducePlasmaAfterDeath()
	{
		this.CurrentPlasm = this.CurrentPlasm * GameSettings.S.PlasmaDeathPenalty / 100;
	}

	public void AddDeath( int locID, DeathDescription desc )
	{
		List<DeathDescription> deaths;
		if ( this.Deaths.TryGetValue( locID, out deaths ) )
		{
			deaths.Add( desc );
		}
		else
		{
			deaths = new List<DeathDescription>();
			deaths.Add( desc );
			this.Deaths.Add( locID, deaths );
		}
	}

	/// <summary>
	/// Returns the character to start-of-game values: it clears debuffs, modifiers, counters,
	/// timers, plasma and several ID sets. Learned and favourite recipes keep their non-bonus
	/// entries. Completed quests keep only the prerequisite chain of the configured
	/// second-playthrough quest. Viewed items and recipes, blueprints, book parts, deaths and
	/// visited names are left unchanged.
	/// </summary>
	public void Reset()
	{
		this.myDebuffsController.ClearDebuffs( false );

		this.DamageModificators.Clear();
		this._currentCamp.Clear();

		this.stChange = null;

		this._StrengthMultiplier = 1f;
		this._StaminaMultiplier = 1f;
		this._VitalityMultiplier = 1f;
		this._OverallResistance = 1f;
		this._SlowdownMultiplier = 1f;
		this._SilencerMult = 1f;
		this._InvisibleMult = 1f;
		this._FogMultiplier = 1f;
		this._DrunkMultiplier = 1f;
		this._AccuracyMultiplier = 1f;
		this._RecoilMultiplier = 1f;
		this._MaxHPModificator = 0f;
		
		this._isParalyzed = 0;
		this._isAroundCamp = 0;
		this._isKnockedDown = 0;
		this._DisableDetector = 0;
		this._NoShooting = 0;
		this._DisableRadar = 0;
		this._DisableIndicator = 0;
		
		this.IsFirstGameStart = true;
		this.AreQuestTasksAllowed = false;
		this.ReportLevelUp = false;
		this.ReportDaySurvival = false;
		this.DaySurvivalReportPooledSkillPoints = 0;
		this.IsDarkNight = false;
		this.WasDailyQuestReported = false;
		this.WasPlayerGivenSleepingBag = false;
		this.WasFatigueTimeReduced = false;
		
		// Uses MaxHealth as it stands before it is set back to 100 below, with the HP modificator
		// already zeroed.
		this.SavedHitPoints = this.MaxHP;
		this.ObserverModeEndTime = -1f;
		this.RainEffectStarTime = -1f;
		this.RainEffectEndTime = -1f;
		
		this.MaxHealth = 100f;
		this.Armor = 0f;
		this.Satiation = 100f;
		this.Morale = 100f;
		this.Strength = DefaultStrength;
		this.Stamina = 10f;
		this.Vitality = 10f;
		this.RadiationLevel = 0f;
		this.NextPlaceholdeTriggerUniqueID = 0L;
		
		this.WeaponIndex = 0;
		this.WeaponIndexBeforeObserverMode = -1;
		this.SelectedThrowableItemID = -1;
		this.SelectedQuestID = -1;
		this.NewLogEntriesCount = 0;
		this.DefaultBackpackID = -1;
		this.MovementBlocksCount = 0;
		this.ActivatedArtifactsCount = 0;
		this.PooledSkillPoints = 0;
		this.Day = 1;
		this.NextSleepTime = 0;
		this.NextArtfictsAdTime = DateTime.MinValue;
		this.NextBonusMaterialAdTime = DateTime.MinValue;
		this.NextResurrectionAdTime = DateTime.MinValue;
		this.NextWarehouseAdTime = DateTime.MinValue;
		this.FatigueSleepActivationsCount = 0;
		this.NextDailyBonusIndex = -1;
		this.NextDailyBonusTime = DateTime.MinValue;
		this.FatigueSleepEndTime = DateTime.MinValue;
		this.IsFatigueState = false;
		this.CurrentPlasm = 0;
		this.MaxPlasm = 1000000;
		this.PlasmMultiplier = 1.1f;
		this.CurPlasmPicks = 0;
		
		this.bAnomalyDetectorResistsInterference = false;
		
		this.InstalledExtensionIDs.Clear();
		this.FoundSecretRecipesIDs.Clear();
		this.ReportedAvailableRecipesIDs.Clear();
		this.ReportedSpecialOffersIDs.Clear();
		this.ItemCooldownsMap.Clear();
		this.SynchedIAPContainersMap.Clear();

		// IDs are collected first and removed afterwards, because a HashSet cannot be modified
		// while it is enumerated.
		List<int> recipesForRemove = new List<int>();
		foreach ( int recipeID in this.LearnedRecipesIDs )
		{
			RecipeData recipeDesc = RecipesManager.S[ recipeID ];
			if ( recipeDesc == null || recipeDesc.IsBonusRecipe )
			{
				recipesForRemove.Add( recipeID );
			}
		}
		for ( int counter = 0; counter < recipesForRemove.Count; counter++ )
		{
			this.LearnedRecipesIDs.Remove( recipesForRemove[ counter ] );
		}

		recipesForRemove.Clear();
		foreach ( int recipeID in this.FavouriteRecipeIDs )
		{
			RecipeData recipeDesc = RecipesManager.S[ recipeID ];
			if ( recipeDesc == null || recipeDesc.IsBonusRecipe )
			{
				recipesForRemove.Add( recipeID );
			}
		}
		for ( int counter = 0; counter < recipesForRemove.Count; counter++ )
		{
			this.FavouriteRecipeIDs.Remove( recipesForRemove[ counter ] );
		}

		// NOTE: optionally getting data from second playthrough.
		List<QuestTaskDescriptor> questTasksForAdd = new List<QuestTaskDescriptor>();
		int maxPrimaryQuestID = GameSettings.S.SecondPlaythroughMaxPrimaryQuestIdentifier;
		
		// The completed quests must be collected before the set is cleared, because the walk
		// checks membership in it.
		getSecondPlaythroughCompletedQuestTasks( maxPrimaryQuestID, ref questTasksForAdd );

		this.CompletedQuestTaskIDs.Clear();
		
		// HACK: re-adding the needed quest tasks after reset.
		for ( int counter = 0; counter < questTasksForAdd.Count; counter++ )
		{
			QuestTaskDescriptor questDesc = questTasksForAdd[ counter ];
			this.CompletedQuestTaskIDs.Add( questDesc.QuestTaskID );
		}

		this.LogEntriesList.Clear();
		this.ItemRewards = null;
		// Clears the saved-data mark only for the current location; other locations keep theirs.
		this.HasSavedData = false;
		this.HasSavedPosition = false;
		this.SavedPosition = Vector3.zero;
		this.SavedRotation = Vector3.zero;
		this.HasSavedListSpawnersSeed = false;
	}

	/// <summary>
	/// Walks the required-quest graph depth first from questTaskID and collects descriptors of
	/// quests already completed. -1 ends a branch. A prerequisite shared by two quests is collected
	/// twice, and the HashSet absorbs the duplicate. Every ID reached must have a descriptor,
	/// because its RequiredQuestIDsList is read.
	/// </summary>
	private void getSecondPlaythroughCompletedQuestTasks( int questTaskID, ref List<QuestTaskDescriptor> tasksList )
	{
		if ( questTaskID != -1 )
		{
			QuestTaskDescriptor task = QuestTasksSettings.S.GetQuestDescriptor( questTaskID );

			if ( this.CompletedQuestTaskIDs.Contains( questTaskID ) )
			{
				tasksList.Add( task );
			}
			
			for ( int rr = 0; rr < task.RequiredQuestIDsList.Count; rr++ )
			{
				int requiredQuestID = task.RequiredQuestIDsList[ rr ];
				getSecondPlaythroughCompletedQuestTasks( requiredQuestID, ref tasksList );
			}
		}
	}

	/// <summary>
	/// Writes every field in a fixed order that Load reads back. Collections are written as a count
	/// followed by entries. Time.time-based moments are stored as seconds remaining, because
	/// Time.time restarts from zero in a new session, and DateTimes are stored as ticks.
	/// </summary>
	public void Save( BinaryWriter writer )
	{
		writer.Write( version );

		writer.Write( this.PlayerSpawnZoneIndexes.Count );
		foreach ( KeyValuePair<string, int> kvp in this.PlayerSpawnZoneIndexes )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}

		writer.Write( this.NextPlaceholdeTriggerUniqueID );
		writer.Write( (byte)this.WeaponIndex );
		writer.Write( this.WeaponIndexBeforeObserverMode );
		writer.Write( this.SelectedThrowableItemID );
		writer.Write( this.SelectedQuestID );
		writer.Write( this.ReportLevelUp );
		writer.Write( this.ReportDaySurvival );
		writer.Write( this.IsTutorialOver );
		writer.Write( this.IsInPurgatory );
		writer.Write( this.IsInventoryAvailable );
		writer.Write( this.IsWeaponThrowingAvailable );
		writer.Write( this.IsConstructionMode );
		writer.Write( this.IsDarkNight );
		writer.Write( this.WasDailyQuestReported );
		writer.Write( this.AreQuestTasksAllowed );
		writer.Write( this.HasPlayerSeenIntro );
		writer.Write( this.WasPlayerGivenSleepingBag );
		writer.Write( this.WasFatigueTimeReduced );

		// Conditional field; Load reads it only when the same flag was true and the version is at
		// least 26.
		if ( this.ReportDaySurvival )
		{
			writer.Write( this.DaySurvivalReportPooledSkillPoints );
		}

		writer.Write( this.SavedHitPoints );
		// An inactive -1 is stored as a negative number, and Load adds Time.time back only to
		// positive values, so inactive markers stay non-positive.
		writer.Write( this.ObserverModeEndTime - Time.time );
		writer.Write( this.RainEffectStarTime - Time.time );
		writer.Write( this.RainEffectEndTime - Time.time );
		writer.Write( this.RainFadeInTime );
		writer.Write( this.RainFadeOutTime );
		writer.Write( this.ThunderEffectEndTime - Time.time );
		writer.Write( this.MaxHealth );
		writer.Write( this.Armor );
		writer.Write( this.Satiation );
		writer.Write( this.Morale );
		writer.Write( this.Strength );
		writer.Write( this.Stamina );
		writer.Write( this.Vitality );
		writer.Write( this.Day );
		writer.Write( this.NextSleepTime );
		writer.Write( this.NextArtfictsAdTime.Ticks );
		writer.Write( this.NextBonusMaterialAdTime.Ticks );
		writer.Write( this.NextResurrectionAdTime.Ticks );
		writer.Write( this.NextWarehouseAdTime.Ticks );
		writer.Write( this.FatigueSleepActivationsCount );
		writer.Write( this.NextDailyBonusIndex );
		writer.Write( this.NextDailyBonusTime.Ticks );
		writer.Write( this.FatigueSleepEndTime.Ticks );
		writer.Write( this.IsFatigueState );
		writer.Write( this.RadiationLevel );
		writer.Write( this.CurrentPlasm );
		writer.Write( this.CompletedTutorialQuestsCount );
		writer.Write( this.NewLogEntriesCount );
		writer.Write( this.DefaultBackpackID );
		writer.Write( this.MovementBlocksCount );
		writer.Write( this.ActivatedArtifactsCount );
		writer.Write( this.PooledSkillPoints );
		writer.Write( this.LastPlaythroughSkillsPoints );
		writer.Write( this.LastPlaythroughSurvivedDays );
		// Zero marks an unset report time and is kept as zero rather than made relative.
		writer.Write( this.STORY2HouseQuestsReportTime == 0
				? this.STORY2HouseQuestsReportTime : ( this.STORY2HouseQuestsReportTime - Time.time ) );
		writer.Write( this.STORY2SparksQuestsReportTime == 0
				? this.STORY2SparksQuestsReportTime : ( this.STORY2SparksQuestsReportTime - Time.time ) );

		// Expired cooldowns are purged first so that no negative remaining times are written.
		this.UpdateCooldowns();

		writer.Write( this.SynchedIAPContainersMap.Count );
		foreach ( KeyValuePair<int, int> kvp in this.SynchedIAPContainersMap )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}
		
		writer.Write( this.ItemCooldownsMap.Count );
		foreach ( KeyValuePair<int, float> kvp in this.ItemCooldownsMap )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value - Time.time );
		}

		writer.Write( this.CompletedChallengeTasksMap.Count );
		foreach ( KeyValuePair<int, int> kvp in this.CompletedChallengeTasksMap )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}
		
		writer.Write( this.KnownBookPartsMap.Count );
		foreach ( KeyValuePair<int, int> kvp in this.KnownBookPartsMap )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}
		
		writer.Write( this.CompletedQuestTaskIDs.Count );
		foreach ( int questTaskID in this.CompletedQuestTaskIDs )
		{
			writer.Write( questTaskID );
		}

		writer.Write( this.InstalledExtensionIDs.Count );
		foreach ( int extensionID in this.InstalledExtensionIDs )
		{
			writer.Write( extensionID );
		}

		writer.Write( this.FavouriteRecipeIDs.Count );
		foreach ( int recipeID in this.FavouriteRecipeIDs )
		{
			writer.Write( recipeID );
		}

		writer.Write( this.AssembledBlueprintsIDs.Count );
		foreach( int blueprintID in this.AssembledBlueprintsIDs )
		{
			writer.Write( blueprintID );
		}

		writer.Write( this.LearnedRecipesIDs.Count );
		foreach ( int id in this.LearnedRecipesIDs )
		{
			writer.Write( id );
		}

		writer.Write( this.FoundSecretRecipesIDs.Count );
		foreach ( int recipeID in this.FoundSecretRecipesIDs )
		{
			writer.Write( recipeID );
		}
		
		writer.Write( this.ViewedItemIDs.Count );
		foreach ( int itemID in this.ViewedItemIDs )
		{
			writer.Write( itemID );
		}
		
		writer.Write( this.ViewedRecipeIDs.Count );
		foreach ( int recipeID in this.ViewedRecipeIDs )
		{
			writer.Write( recipeID );
		}
		
		writer.Write( this.ReportedAvailableRecipesIDs.Count );
		foreach ( int recipeID in this.ReportedAvailableRecipesIDs )
		{
			writer.Write( recipeID );
		}
		
		writer.Write( this.ReportedSpecialOffersIDs.Count );
		foreach ( int offerID in this.ReportedSpecialOffersIDs )
		{
			writer.Write( offerID );
		}
		
		writer.Write( this.UnlockedTutorialRecipeIDs.Count );
		foreach ( int recipeID in this.UnlockedTutorialRecipeIDs )
		{
			writer.Write( recipeID );
		}

		writer.Write( this.VisitedMapObjectNames.Count );
		foreach ( string name in this.VisitedMapObjectNames )
		{
			writer.Write( name );
		}
		
		writer.Write( this.LogEntriesList.size );
		for ( int i = 0; i < this.LogEntriesList.size; i++ )
		{
			this.LogEntriesList[ i ].Save( writer );
		}
		
		writer.Write( this.ItemRewards != null );
		if ( this.ItemRewards != null )
		{
			this.ItemRewards.Save( writer );
		}
		
		int deathCount = this.Deaths.Count;
		writer.Write( deathCount );
		foreach ( KeyValuePair<int,List<DeathDescription>> kvp in this.Deaths )
		{
			writer.Write( kvp.Key );
			int innerDeaths = kvp.Value.Count;
			writer.Write( innerDeaths );
			for ( int i = 0; i < innerDeaths; ++i )
			{
				kvp.Value[ i ].Save( writer );
			}
		}

		writer.Write( this.STORY2AvailableNPCQuestsMaps.Count );
		foreach ( KeyValuePair<int, int> kvp in this.STORY2AvailableNPCQuestsMaps )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}

		writer.Write( this.PurchasedBonusesHash.Count );
		foreach ( int bonusID in this.PurchasedBonusesHash )
		{
			writer.Write( bonusID );
		}

		// Refreshes position and look rotation from the live player before they are written.
		if ( FPSPlayer.Instance != null )
		{
			this.SavedPosition = FPSPlayer.Instance.CachedTransform.position;
			SmoothMouseLook mouseLook = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
			this.SavedRotation = new Vector3( mouseLook.rotationX, mouseLook.rotationY, 0 );
		}

		int dataLimit = this._HasSavedData.Count;
		writer.Write( dataLimit );
		for ( int i = 0; i < dataLimit; ++i )
		{
			writer.Write( this._HasSavedData[ i ] );
		}

		writer.Write( this.HasSavedPosition );
		UsefulServer.SerializeVector3( writer, this.SavedPosition );
		UsefulServer.SerializeVector3( writer, this.SavedRotation );
		UsefulServer.SerializeVector3( writer, this.SpawnPoint );

		writer.Write( this.HasSavedListSpawnersSeed );
		writer.Write( this.ListSpawnersSeed );

		deathCount = this.DailyItemsSpawns.Count;
		writer.Write( deathCount );
		foreach ( KeyValuePair<int, int> kvp in this.DailyItemsSpawns )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}

		deathCount = this.OverallItemsSpawns.Count;
		writer.Write( deathCount );
		foreach ( KeyValuePair<int, int> kvp in this.OverallItemsSpawns )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value );
		}
	}
	
	/// <summary>
	/// Reads fields in Save's order and skips any field whose version gate the stored byte does not
	/// meet. The damage modifiers are cleared before InitPlayer seeds them again, so they do not
	/// stack. Each collection is cleared before it is filled, except _HasSavedData, which is
	/// appended to.
	/// </summary>
	public void Load( BinaryReader reader )
	{
		this.DamageModificators.Clear();
		this.InitPlayer();

		this.MaxPlasm = GameSettings.S.DefaultPlasmMax;
		this.PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;

		this.IsFirstGameStart = false;
		byte savedVersion = reader.ReadByte();
		// Offers are only loadable from saves of version 27 or higher.
		this.bCanLoadOffers = savedVersion >= 27;

		this.PlayerSpawnZoneIndexes.Clear();

		int itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			string name = reader.ReadString();
			int val = reader.ReadInt32();
			if ( !this.PlayerSpawnZoneIndexes.ContainsKey( name ) )
			{
				this.PlayerSpawnZoneIndexes.Add( name, val );
			}
		}
		if ( savedVersion >= 1 )
		{
			this.NextPlaceholdeTriggerUniqueID = reader.ReadInt64 ();
		}
		this.WeaponIndex = reader.ReadByte();
		if ( savedVersion >= 22 )
		{
			this.WeaponIndexBeforeObserverMode = reader.ReadInt32();
		}
		this.SelectedThrowableItemID = reader.ReadInt32();
		if ( savedVersion >= 11 )
		{
			this.SelectedQuestID = reader.ReadInt32();
		}
		this.ReportLevelUp = reader.ReadBoolean();
		this.ReportDaySurvival = reader.ReadBoolean();
		this.IsTutorialOver = reader.ReadBoolean();
		// A story mode with no tutorial quests defined cannot finish its tutorial through quests,
		// so the tutorial is marked over here.
		if ( GlobalPlayerData.S.IsStoryMode() && !this.IsTutorialOver
				&& QuestTasksSettings.S.GetTutorialQuestsCount( GlobalPlayerData.S.CurrentGameMode ) == 0 )
		{
			// NOTE: HACK: no tutorial quests, tutorial is over.
			this.IsTutorialOver = true;
		}
		this.IsInPurgatory = reader.ReadBoolean();
		this.IsInventoryAvailable = reader.ReadBoolean();
		this.IsWeaponThrowingAvailable = reader.ReadBoolean();
		if ( savedVersion >= 20 )
		{
			this.IsConstructionMode = reader.ReadBoolean();
		}
		if ( savedVersion >= 23 )
		{
			this.IsDarkNight = reader.ReadBoolean();
		}
		if ( savedVersion >= 33 )
		{
			this.WasDailyQuestReported = reader.ReadBoolean();
		}
		this.AreQuestTasksAllowed = reader.ReadBoolean();
		this.HasPlayerSeenIntro = reader.ReadBoolean();
		if ( savedVersion >= 31 )
		{
			this.WasPlayerGivenSleepingBag = reader.ReadBoolean();
		}
		if ( savedVersion >= 32 )
		{
			this.WasFatigueTimeReduced = reader.ReadBoolean();
		}
		if ( savedVersion >= 26 && this.ReportDaySurvival )
		{
			this.DaySurvivalReportPooledSkillPoints = reader.ReadInt32();
		}

		this.DaySurvivalReportLoadedFromGameSave = this.ReportDaySurvival;
		// The checkpoint flag is consumed here, so only the first story-mode load after a
		// checkpoint forces the day-survival report.
		if ( PlayerData.IsCheckpointLoading && GlobalPlayerData.S.IsStoryMode() )
		{
			this.ReportDaySurvival = true;
			this.DaySurvivalReportLoadedFromGameSave = true;
			PlayerData.IsCheckpointLoading = false;
		}

		this.SavedHitPoints = reader.ReadSingle();
		if ( savedVersion >= 13 )
		{
			this.ObserverModeEndTime = reader.ReadSingle();
			// Converts the saved remaining seconds back to an absolute Time.time; non-positive
			// values are left as they are.
			if ( this.ObserverModeEndTime > 0f )
			{
				this.ObserverModeEndTime += Time.time;
			}
		}
		if ( savedVersion >= 15 )
		{
			this.RainEffectStarTime = reader.ReadSingle();
			if ( this.RainEffectStarTime > 0f )
			{
				this.RainEffectStarTime += Time.time;
			}
		}
		if ( savedVersion >= 14 )
		{
			this.RainEffectEndTime = reader.ReadSingle();
			if ( this.RainEffectEndTime > 0f )
			{
				this.RainEffectEndTime += Time.time;
			}
		}
		if ( savedVersion >= 16 )
		{
			this.RainFadeInTime = reader.ReadSingle();
			this.RainFadeOutTime = reader.ReadSingle();
		}
		if ( savedVersion >= 17 )
		{
			this.ThunderEffectEndTime = reader.ReadSingle();
			if ( this.ThunderEffectEndTime > 0f )
			{
				this.ThunderEffectEndTime += Time.time;
			}
		}
		this.MaxHealth = reader.ReadSingle();
		this.Armor = reader.ReadSingle();
		this.Satiation = reader.ReadSingle();
		this.Morale = reader.ReadSingle();
		this.Strength = reader.ReadSingle();
		this.Stamina = reader.ReadSingle();
		this.Vitality = reader.ReadSingle();

		this.Day = reader.ReadInt32();
		this.NextSleepTime = reader.ReadInt32();
		// Ad and fatigue times exist from version 25, and later gates inside add more. Saves from
		// versions 18 to 24 stored other integers there, which are read and discarded to keep the
		// stream aligned.
		if ( savedVersion >= 25 )
		{
			long tempTime = reader.ReadInt64();
			this.NextArtfictsAdTime = new DateTime( tempTime );
		    
			if ( savedVersion >= 28 )
			{
				tempTime = reader.ReadInt64();
				this.NextBonusMaterialAdTime = new DateTime( tempTime );
			}

			tempTime = reader.ReadInt64();
			this.NextResurrectionAdTime = new DateTime( tempTime );
			tempTime = reader.ReadInt64();
			this.NextWarehouseAdTime = new DateTime( tempTime );

		    if ( savedVersion >= 34 )
		    {
		        this.FatigueSleepActivationsCount = reader.ReadInt32();
		    }

			if (savedVersion >= 29)
			{
				this.NextDailyBonusIndex = reader.ReadInt32();
				tempTime = reader.ReadInt64();
				this.NextDailyBonusTime = new DateTime(tempTime);
			}
		    
			if ( savedVersion >= 30 )
			{
				tempTime = reader.ReadInt64();
				this.FatigueSleepEndTime = new DateTime( tempTime );
			}

			if ( savedVersion >= 35 )
			{
				this.IsFatigueState = reader.ReadBoolean();
			}
		}
		else if ( savedVersion >= 18 )
		{
			reader.ReadInt32();
			
			if ( savedVersion >= 24 )
			{
				reader.ReadInt32();
				reader.ReadInt32();
			}
		}
		this.RadiationLevel = reader.ReadSingle();
		this.CurrentPlasm = reader.ReadInt32();
		this.CompletedTutorialQuestsCount = reader.ReadInt32();
		this.NewLogEntriesCount = reader.ReadInt32();
		this.DefaultBackpackID = reader.ReadInt32();
		this.MovementBlocksCount = reader.ReadInt32();
		if ( savedVersion >= 19 )
		{
			this.ActivatedArtifactsCount = reader.ReadInt32();
		}
		if ( savedVersion >= 3 )
		{
			this.PooledSkillPoints = reader.ReadInt32();
		}
		this.LastPlaythroughSkillsPoints = reader.ReadInt32();
		this.LastPlaythroughSurvivedDays = reader.ReadInt32();
		if ( savedVersion >= 9 )
		{
			this.STORY2HouseQuestsReportTime = reader.ReadSingle();
			if ( this.STORY2HouseQuestsReportTime != 0 )
			{
				this.STORY2HouseQuestsReportTime += Time.time;
			}
			this.STORY2SparksQuestsReportTime = reader.ReadSingle();
			if ( this.STORY2SparksQuestsReportTime != 0 )
			{
				this.STORY2SparksQuestsReportTime += Time.time;
			}
		}
		
		if ( savedVersion >= 2 )
		{
			this.SynchedIAPContainersMap.Clear();
			int itemCount = reader.ReadInt32();
			for ( int i = 0; i < itemCount; ++i )
			{
				int key = reader.ReadInt32();
				int val = reader.ReadInt32();
				if ( !this.SynchedIAPContainersMap.ContainsKey( key ) )
				{
					this.SynchedIAPContainersMap.Add( key, val );
				}
			}
		}
		
		this.ItemCooldownsMap.Clear();
		int cooldownCount = reader.ReadInt32();
		for ( int i = 0; i < cooldownCount; ++i )
		{
			int key = reader.ReadInt32();
			// Cooldowns are restored as the current Time.time plus the saved remaining seconds.
			float val = Time.time + reader.ReadSingle();
			this.ItemCooldownsMap.Add( key, val );
		}
	    
		this.CompletedChallengeTasksMap.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			this.CompletedChallengeTasksMap.Add( key, val );
		}
		
		if ( savedVersion >= 12 )
		{
			this.KnownBookPartsMap.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				int key = reader.ReadInt32();
				int val = reader.ReadInt32();
				this.KnownBookPartsMap.Add( key, val );
			}
		}
	    
		this.CompletedQuestTaskIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.CompletedQuestTaskIDs.Add( key );
		}
	    
		this.InstalledExtensionIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.InstalledExtensionIDs.Add( key );
		}
		
		this.FavouriteRecipeIDs.Clear();
		itemsCount = reader.ReadInt32();
		RecipesManager recipesManager = RecipesManager.S;
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			// Favourites whose recipe no longer exists are dropped, but each ID is still read so
			// the stream stays aligned.
			if ( recipesManager [key] != null )
			{
				this.FavouriteRecipeIDs.Add( key );
			}
		}
		
		if ( savedVersion >= 7 )
		{
			this.AssembledBlueprintsIDs.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				int key = reader.ReadInt32();
				this.AssembledBlueprintsIDs.Add( key );
			}
		}
	    
		this.LearnedRecipesIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.LearnedRecipesIDs.Add( key );
		}
		
		this.FoundSecretRecipesIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.FoundSecretRecipesIDs.Add( key );
		}
		
		if ( savedVersion >= 6 )
		{
			this.ViewedItemIDs.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				int key = reader.ReadInt32();
				this.ViewedItemIDs.Add( key );
			}
			
			this.ViewedRecipeIDs.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				int key = reader.ReadInt32();
				this.ViewedRecipeIDs.Add( key );
			}
		}
		
		// In an unfinished tutorial story mode, the configured shortcut recipe is left out of the
		// reported set, so it counts as not yet reported.
		int recipeIDFor_StartTask_PICKUP_RECIPE = -1;
		if ( GlobalPlayerData.S.IsTutorialStoryMode() && !this.IsTutorialOver )
		{
			recipeIDFor_StartTask_PICKUP_RECIPE = GameSettings.S.RecipeShortcutAlwaysShownInTutorial;
		}
		this.ReportedAvailableRecipesIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			if ( key != recipeIDFor_StartTask_PICKUP_RECIPE )
			{
				this.ReportedAvailableRecipesIDs.Add( key );
			}
		}
		
		if ( savedVersion >= 21 )
		{
			this.ReportedSpecialOffersIDs.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				int key = reader.ReadInt32();
				this.ReportedSpecialOffersIDs.Add( key );
			}
		}
		
		this.UnlockedTutorialRecipeIDs.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.UnlockedTutorialRecipeIDs.Add( key );
		}
		
		if ( savedVersion >= 4 )
		{
			this.VisitedMapObjectNames.Clear();
			itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; ++i )
			{
				string key = reader.ReadString();
				this.VisitedMapObjectNames.Add( key );
			}
		}
		
		this.LogEntriesList.Clear();
		itemsCount = reader.ReadInt32();
		for ( int i = 0; i < itemsCount; ++i )
		{
			LogEntry entry = new LogEntry();
			entry.Load( reader );
			this.LogEntriesList.Add( entry );
		}
		
		bool bHasItems = reader.ReadBoolean();
		if ( bHasItems )
		{
			this.ItemRewards = new ItemsStorage();
			this.ItemRewards.Load( reader );
		}
		
		this.Deaths.Clear();
		int deathCount = reader.ReadInt32();
		for ( int i = 0; i < deathCount; ++i )
		{
			int zoneID = reader.ReadInt32();
			List<DeathDescription> zoneDeaths = new List<DeathDescription>();
			int innerDeaths = reader.ReadInt32();
			for ( int j = 0; j < innerDeaths; ++j )
			{
				DeathDescription desc = new DeathDescription();
				desc.Load( reader );
				zoneDeaths.Add( desc );
			}
			this.Deaths.Add( zoneID, zoneDeaths );
		}

		if ( savedVersion >= 10 )
		{
			this.STORY2AvailableNPCQuestsMaps.Clear();
			int NPCCount = reader.ReadInt32();
			for ( int i = 0; i < NPCCount; ++i )
			{
				int key = reader.ReadInt32();
				int available = reader.ReadInt32();
				this.STORY2AvailableNPCQuestsMaps.Add( key, available );
			}
		}

		this.PurchasedBonusesHash.Clear();
		int bonusHashItemsCount = reader.ReadInt32();
		for ( int i = 0; i < bonusHashItemsCount; ++i )
		{
			int key = reader.ReadInt32();
			this.PurchasedBonusesHash.Add( key );
		}

		// Location IDs are appended to the list already held, without clearing it first.
		int dataLimit = reader.ReadInt32();
		for ( int i = 0; i < dataLimit; ++i )
		{
			this._HasSavedData.Add( reader.ReadInt32() );
		}

		this.HasSavedPosition = reader.ReadBoolean();
		this.SavedPosition = UsefulServer.DeSerializeVector3( reader );
		this.SavedRotation = UsefulServer.DeSerializeVector3( reader );
		this.SpawnPoint = UsefulServer.DeSerializeVector3( reader );
		
		// Learned skills are applied again after the base stats have been loaded; this does not
		// read the stream, so its position between reads does not matter.
		foreach ( int id in GlobalPlayerData.S.LearnedSkillIDs )
		{
			Skill skill = PlayerSkills.S.GetSkill( id );
			if ( skill != null )
			{
				skill.ApplySkill( this.Owner, false );
			}
		}

		if ( savedVersion >= 5 )
		{
			this.HasSavedListSpawnersSeed = reader.ReadBoolean();
			this.ListSpawnersSeed = reader.ReadInt32();
		}

		// Spawn counters are cleared for every version, so saves older than version 8 start with
		// no recorded spawns.
		this.DailyItemsSpawns.Clear();
		this.OverallItemsSpawns.Clear();
		if ( savedVersion >= 8 )
		{
			deathCount = reader.ReadInt32();
			for ( int i = 0; i < deathCount; ++i )
			{
				int zoneID = reader.ReadInt32();
				int val = reader.ReadInt32();
				this.DailyItemsSpawns.Add( zoneID, val );
			}

			deathCount = reader.ReadInt32();
			for ( int i = 0; i < deathCount; ++i )
			{
				int zoneID = reader.ReadInt32();
				int val = reader.ReadInt32();
				this.OverallItemsSpawns.Add( zoneID, val );
			}
		}
	}
	
	/// <summary>
	/// Loads strength, vitality, stamina and max health from the current character's description.
	/// Full hit points go to the live player, or into SavedHitPoints when none exists. The
	/// character's damage modifiers are multiplied into DamageModificators, so that map must be
	/// empty beforehand, as the constructor and Load ensure.
	/// </summary>
	public void InitPlayer()
	{
		int charID = GlobalPlayerData.S.GetCharID();
		GameSettings.S.InitMapPlayer( charID, GlobalPlayerData.S.CurrentMapID );
		CharacterDescription charDesc = CharactersDescriptions.S.GetCharByID( charID );
		this.Strength = charDesc.Strength;
		this.Vitality = charDesc.Vitality;
		this.Stamina = charDesc.Stamina;
		this.MaxHealth = charDesc.MaxHealth;
		
		if ( FPSPlayer.Instance != null )
		{
			FPSPlayer.Instance.hitPoints = this.MaxHealth;
		}
		else
		{
			this.SavedHitPoints = this.MaxHealth;
		}
		
		for ( int i = 0; i < charDesc.DamageTypes.Count; i ++ )
		{
			this.AddDamageMod( charDesc.DamageTypes[ i ], charDesc.DamageMods[ i ], false );
		}
	}
	
	/// <summary>
	/// Adds the configured morale amount for the completion type; types without a configured amount
	/// change nothing. On secondary maps nothing happens while morale is hidden there.
	/// </summary>
	public void CompleteSomething( CompletionType type, DeathReason reason = DeathReason.SUICIDE )
	{
		if ( Useful.GetCurrentMapType() == MapTypes.SECONDARY )
		{
			if ( GameSettings.S.STORY2IsMoraleHidden )
			{
				return;
			}
		}

		float mul;
		if ( GameSettings.S.MoralePerCompletion.TryGetValue( type, out mul ) )
		{
			ChangeMorale( mul, reason );
		}
	}

	/// <summary>
	/// Returns how many of amount may spawn under the item's daily and overall limits and adds that
	/// number to both counters; a limit of zero or below means unlimited. For example, daily 5 with
	/// 3 used, overall 10 with 9 used, and amount 4 gives min(4, 2) = 2, then min(2, 1) = 1.
	/// </summary>
	public int CheckItemLimit( int id, int amount, ItemLimitDescription descr )
	{
		int available = amount;
		
		bool bNeedToAdd1 = false;
		bool bNeedToAdd2 = false;
		
		int count = 0;
		if ( descr.DailyLimit > 0 )
		{
			if ( !this.DailyItemsSpawns.TryGetValue( id, out count ) )
			{
				bNeedToAdd1 = true;
				count = 0;
			}
			available = Mathf.Min( available, descr.DailyLimit - count );
		}
		
		// The overall limit is checked only if the daily limit left something, and the daily
		// counter is updated only after this step, so both record the same final amount.
		if ( available > 0 && descr.OverallLimit > 0 )
		{
			if ( !this.OverallItemsSpawns.TryGetValue( id, out count ) )
			{
				bNeedToAdd2 = true;
				count = 0;
			}
			available = Mathf.Min( available, descr.OverallLimit - count );
			if ( available > 0 )
			{
				if ( bNeedToAdd2 )
				{
					this.OverallItemsSpawns.Add( id, available );
				}
				else
				{
					this.OverallItemsSpawns[ id ] += available;
				}
			}
		}
		
		if ( available > 0 && descr.DailyLimit > 0 )
		{
			if ( bNeedToAdd1 )
			{
				this.DailyItemsSpawns.Add( id, available );
			}
			else
			{
				this.DailyItemsSpawns[ id ] += available;
			}
		}
		
		return available;
	}
}

/*
 * Holds the in-game HUD: a single scene-wide instance that AddToScene creates from a prefab and
 * publishes through Instance, so static helpers such as AllowPlayerJump and
 * OnLastPlacedPlaceholderChanged can reach it. The inspector-assigned widget, prefab and layout
 * fields are combined at run time with private timers, flags, cached default sizes, interpolators
 * and reusable lists that the other parts of this partial class read and update. Several setters
 * push their value straight to the widgets. CrosshairScaleFactor resizes the crosshair from
 * settings and defaultCrosshairSize, so both must be filled before it is set, and CrosshairType
 * only stamps a switch deadline for later per-frame code. The static comparators return -1, 0 or 1
 * to order throwables, weapons and nearby constructions for list sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    /// <summary>
    /// Because these flags are const, every condition that tests them is fixed at compile time;
    /// changing one needs a rebuild and cannot be done from the inspector or at run time.
    /// </summary>
    private const bool AllowMaterialsForAds = true;
    private const bool AllowFishCatchingAreaRepositioning = true;
    private const bool AlignQuestSelectorVariants = true;
    /// <summary>
    /// These state numbers are compile-time constants, so any comparison against them is baked into
    /// the build and must be kept in step with the numbering of whatever state value they are
    /// compared to.
    /// </summary>
    private const int AILookingForPlayerState = 2;
    private const int AIAttackingState = 3;

	/// <summary>
	/// Public fields are serialized by Unity, so each widget reference is assigned on the HUD
	/// prefab rather than in code; renaming a field drops its saved reference unless the prefab is
	/// reassigned.
	/// </summary>
	public UILabel AnomalyOutburstLabel;
	public UILabel AnomalyOutburstWarningLabel;
    public UILabel CurrentDayLabel;
    public UILabel ObserverLabel;
    public UILabel InventoryWeightLabel;
    public UILabel InventoryWeightLabel_Standalone;
    public UILabel PlayerHealthLabel;
    public UILabel PlayerSatiationLabel;
    public UILabel PlayerMoraleLabel;
    public UILabel PlayerStaminaLabel;
    public UILabel PlayerVirusLabel;
    public UILabel CraftHeaderLabel;
    public UILabel CampfireFuelHeaderLabel;
    public UILabel ConstructionActionsLabel;
    public UILabel ConstructionHeaderLabel;
    public UILabel CurrentTargetLabel;
    public UILabel MessageLabel;
    public UILabel PauseLabel;
    public UILabel PlasmaAmountLabel;
    public UILabel OutburstCountdownLabel;
    public UILabel TargetHealthBarLabel;
    public UILabel InfoMessageLabel;
    public UISprite InfoMessageBackground;
    public UICollisionControl InfoMessageCollisionControl;
    public UILabel InfoMessageQueueLabel;
    public UISprite InfoMessageQueueLabelBackground;
    public UILabel NightMessageLabel;
    public UILabel NightMessageInteractionTipLabel;
    public UISprite NightMessageBackground;
    public UIIndicator NightMessageIndicator;
    public UICustomButton NightMessageButton;
    public UICollisionControl NightMessageIndicatorCollision;
    public UICheckButton StoreButton;
    public UICheckButton StoreButton_Standalone;
    public UICheckButton PauseButton;
    public UICustomButton DebugConsoleButton;
    public UICustomButton TimeIndicatorButton;
    public UICustomButton CompassButton;
    public UIWeaponButton FireButton;
    public UICustomButton JumpButton;
    public UICustomButton RunButton;
    public UICustomButton PushOffButton;
    public UICustomButton LootPickupButton;
    public UICustomButton ConstructionModeButton;
    public UICustomButton IndicatorButton;
    public UICheckButton SpecialStoreButton;
    /// <summary>
    /// Button arrays whose length comes from the prefab; code that indexes them has to stay within
    /// the sizes configured there.
    /// </summary>
    public UIQuestButton[] QuestButtons;
    public UIThrowableButton[] ThrowableButtons;
    public UIThrowableButton ThrowablesSelector_Standalone;
    public UIWeaponButton[] WeaponButtons;
    public UIWeaponButton WeaponSelector_Standalone;
    public UICustomProgressBar SelectedWeaponDurabilityProgressBar;
    public UICustomProgressBar SelectedWeaponDurabilityProgressBar_Standalone;
    public UICustomProgressBar TargetHealthBar;
    public UICheckButton CrouchButton;
    public UICheckButton InventoryButton;
    public UICheckButton InventoryButton_Standalone;
    public UISprite AnomalyOutburstWarningIcon;
    public UISprite RadarBackground;
    public UISprite Compass;
    public UISprite Crosshair;
    public UISprite AutoAttackIndicator;
    public UISprite AutoAttackBlockedIndicator;
    public UISprite TreasureIndicator;
    public UITexture Joystick;
    public UITexture JoystickBackground;
    public UISprite HealthIcon;
    public UISprite SatiationIcon;
    public UISprite MoraleIcon;
    public UISprite StaminaIcon;
    public UISprite VirusIcon; 

    public UISprite VirusGradeIcon;
    public UISprite CharacteristicsBackground;
    public UISprite MenuButtonsBackground;
    public UISprite TimeIndicatorOverlay;
    public UIControlsGroup ArtifactIndicatorsGroup;
    public UIControlsGroup CampfireFuelGroup;
    public UIControlsGroup CraftShortcutsGroup;
    public UIControlsGroup ContractsGroup;
    public UIControlsGroup SpecialOffersGroup;
    public UIControlsGroup DebuffsGroup;
    public UIControlsGroup SlotsGroup;
    public UIInteracitveArea TimeIndicatorInteractiveArea;

    public UIInteracitveArea HealthInteractiveArea;
    public UIInteracitveArea SatiationInteractiveArea;
    public UIInteracitveArea MoraleInteractiveArea;
    public UIInteracitveArea StaminaInteractiveArea;
    public UIInteracitveArea VirusInteractiveArea;
    public UISprite CraftIndicator;
    public UILabel CraftIndicatorLabel;
    public UICheckButton ActiveTaskCheckButton;
    public UICheckButton ActiveTaskCheckButton_Standalone;
    public UISprite ActiveTaskProgressBackground;
    public UISprite ActiveTaskProgressBackground_Standalone;
    public UISprite ActiveTaskCompletionIcon;
    public UISprite ActiveTaskCompletionIcon_Standalone;
    public UILabel ActiveTaskProgressLabel;
    public UILabel ActiveTaskProgressLabel_Standalone;
    public UILabel ActiveTaskTTLLabel;
    public UILabel FlashbackMessageLabel;
    public UILabel FlashbackMessageSkipLabel;
    public UISprite TaskDetailsBackground;
    public UILabel TaskDetailsDescriptionLabel;
    public UISprite TaskDetailsGradient;
    public UICustomButton TaskDetailsQuestLogButton;
    public UICustomButton TaskDetailsFocusButton;
    public UICustomButton TaskRefuseButton;
    public UICollisionControl TaskDetailsCollisionControl;
    public UIIndicator QuestIndicator;
    public UIIndicator PlaceholderIndicator;
    public UISprite FishCatchingBackground;
    public UISprite FishCatchingArea;
    public UISprite FishCatchingSlider;
    public UITexture FishCatchingTexture;
    public UITexture BlackoutTexture;
    public UITexture FlashbackTexture;
    public UITexture LeftFlashbackFiller;
    public UITexture RightFlashbackFiller;
    public UITexture MapDynamicTexture;
    public UITexture TimeIndicatorBackground;
    public UITexture TimeIndicatorArrow;
    public UITexture LeftDamageMark;
    public UITexture RightDamageMark;
    public UITexture BrokenArmorIndicator;
    public UITexture BrokenArmorPlateIndicator;
    public UILabel SaveIndicatorLabel;
    public UITexture SaveIndicatorTexture;
    public UITexture SaveIndicatorOverlayTexture;
    public UIPanel MainPanel;
    public UIPanel ButtonsPanel;
    public UIPanel PainPanel;
    public UIPanel BlackoutPanel;

    public UIPanel FlashbacksPanel;

    public UIPanel FlashbacksMessagePanel;

    public UIPanel ConstructionIndicatorsPanel;
    public UIPanel MobIndicatorsPanel;
    public UIPanel ThreeDimensionalLabelsPanel;
    public UIPanel TopMostThreeDimensionalLabelsPanel;
    public GameObject PopupLabelsParent;
    public GameObject RadarObjects;
    public Transform RightAnchor;
    public Transform TopLeftAnchor;
    public Transform CharacteristicsTarget;
    public Transform ConstructionMenuTarget;
    public Transform InventoryTarget;
    public Transform MenuTarget;
    public Transform RecipesTarget;
    public Transform WeaponSelectorTarget;
    public AudioSource SpecialSoundsSource;
    public AudioSource DialogsSource;
    public GameObject ArtifactIndicatorPrefab;
    public GameObject CampfireFuelButtonPrefab;
    public GameObject CraftShortcutPrefab;
    public GameObject StandaloneCraftShortcutPrefab;
    public GameObject SpecialOfferPrefab;
    public GameObject ContractPrefab;
    public GameObject DebuffButtonPrefab;
    public GameObject ConstructionIndicatorPrefab;
    public GameObject MobIndicatorPrefab;
    public GameObject MobKeywordPrefab;
    public GameObject RangedMobIndicatorPrefab;
    public GameObject PopupLabelPrefab;
    public GameObject RadarObjectPrefab;
    public GameObject SlotButtonPrefab;
    public GameObject StandaloneSlotButtonPrefab;
    public GameObject ThreeDimensionalButtonPrefab;
    public GameObject ThreeDimensionalCraftButtonPrefab;
    public GameObject ThreeDimensionalInteractionButtonPrefab;
    public GameObject ThreeDimensionalPickupButtonPrefab;
    public GameObject ThreeDimensionalTopMostButtonPrefab;
    public GameObject ThreeDimensionalClockPrefab;
    public GameObject ThreeDimensionalLabelPrefab;
    public GameObject ThreeDimensionalProgressPrefab;
    public GameObject TopMostThreeDimensionalLabelPrefab;
    public GameObject PainPrefab;
    /// <summary>
    /// Layout tuning values edited in the inspector; they are plain numbers with no validation
    /// here, so a zero or negative entry is used as given.
    /// </summary>
    public float StandaloneBrokenItemsIndicatorsXPos;
    public float InvisibleRangedMobsRadiusDelta;
    public float VisibleRangedMobsRadiusDelta;
    public float ArrowIndicatorsRadius;
    public float ArrowIndicatorsXOffset;
    public float iPhoneCampfireFuelGroupXPosition;
    public float iPhoneCampfireFuelGroupYPosition;
    public float iPhoneCampfireHeaderLabelsYPosition;
    public float DefaultConstructionIndicatorWidth;
    public float DefaultConstructionIndicatorHeight;
    public float TwelveHourFormatCurrentDayLabelXPos;
    public int PrimaryMapCharacteristicsBackgroundWidthDelta;
    public float PrimaryMapDebuffsGroupXDelta;
    /// <summary>
    /// Inspector-set rectangles; the matching private default* copies below exist so a value
    /// altered at run time can be returned to its starting value.
    /// </summary>
    public Rect HealthBarArea;
    public Rect JoystickMovementArea;
    public Rect ThrowablesActiveArea;
    public Vector2 ConstructionIndicatorsCenterPoint;
    public Vector2 ConstructionIndicatorsFocalPoint;
    public Vector2 MobIndicatorsCenterPoint;
    public Vector2 MobIndicatorsFocalPoint;
    /// <summary>
    /// A field initializer only supplies the starting value for a new component; once the prefab
    /// has serialized a value, that stored value wins over 3 and 0.45.
    /// </summary>
    public float TDLMinDistance = 3f;
    public float TDLMultiplier = 0.45f;
    /// <summary>
    /// Static fields are not serialized by Unity and are shared by the whole process, so they keep
    /// their values across HUD instances and scene reloads until code changes them.
    /// </summary>
    public static bool IsTreasureDetectorAllowed = false;
    public static float TreasureDetectorMinDistance = 0f;
    /// <summary>
    /// Minimum and maximum pairs: distances run from 0 to 50 and blink durations from 0.1 to 1, so
    /// any mapping between them has to keep each minimum below its maximum.
    /// </summary>
    public static float TreasureDetectorMaxDistance = 50f;
    public static float TreasureDetectorMinBlinkDuration = 0.1f;
    public static float TreasureDetectorMaxBlinkDuration = 1f;
    public static float MaxMobIndicatorsAngleDelta = 6f;
    public static bool ForcebShowUnlockedRecipes = false;
    /// <summary>
    /// Backing store for AllowPlayerJump; being static, it can be set before any HUD exists and
    /// still holds the choice afterwards.
    /// </summary>
    private static bool bAllowPlayerJump = false;
    /// <summary>
    /// Cached once per instance so repeated type checks against the interface do not redo the
    /// typeof lookup.
    /// </summary>
    private readonly Type interactiveObjectType = typeof(IInteractiveObject);
    /// <summary>
    /// readonly only blocks reassigning the array; its elements can still be overwritten at run
    /// time.
    /// </summary>
    private readonly int[] PrimaryWeaponSlots = new int[] { 6, 3 };
    private float sqrSphereRadius;
    private Rect defaultHealthBarArea;
    private Rect defaultJoystickMovementArea;
    private Rect defaultThrowablesActiveArea;
    private Shader defaultQuestIndicatorTextureShader;
    /// <summary>
    /// Remembers the last popup animation type alongside lastPopupMessageTime, so the next popup
    /// can be timed or animated relative to the previous one.
    /// </summary>
    private PopupMessageAnimationTypes lastPopupMessageAnimationType;
    private PickupObject lastNearestPickupObject;
    private Throwable lastNearestThrowableObject;
    private GameObject throwingHandsObject;
    private float crosshairScaleFactor;
    private float maxCrosshairDistance;
    /// <summary>
    /// Time-related fields default to 0; the ones set from Time.time, such as crosshairChangeTime
    /// and nextArrowIndicatorsUpdateTime, hold absolute game times rather than durations.
    /// </summary>
    private float messageHideTime;
    private float messageShowTime;
    private float fireButtonCooldownTime;
    private float fireButtonCooldownEndTime;
    private float infoMessageClosureTime;
    private float outburstRefreshTime;
    private float plasmaAmountLabelVanishingTime;
    private float playerDeathTime;
    private float mobIndicatorsCircleRadius;
    private float nextActivityTrackerUpdateTime;
    /// <summary>
    /// OnLastPlacedPlaceholderChanged sets this to the current Time.time, which makes an arrow
    /// indicator refresh due at once instead of waiting for the regular schedule.
    /// </summary>
    private float nextArrowIndicatorsUpdateTime;
    private float nextMobIndicatorsUpdateTime;
    private float nextRadarObjectsUpdateTime;
    private float nextThrowTime;
    private float throwingTime;
    private float nextRecipesCheckTime;
    private float taskDetailsClosureTime;
    private float weaponsListHideTime;
    private float weaponsListShowTime;
    private float throwablesListShowTime;
    private float questsListShowTime;
    private float beltItemInfoShowTime;
    private float timeIndicatorShowTime;
    private float healthCharacteristicInfoShowTime;
    private float satiationCharacteristicInfoShowTime;
    private float moraleCharacteristicInfoShowTime;
    private float staminaCharacteristicInfoShowTime;
    private float virusCharacteristicInfoShowTime;
    private float lastPopupMessageTime;
    private float defaultFlashbackMessageSkipLabelYPos;
    private float defaultCurrentDayLabelXPos;
    private float defaultInfoMessageBackgroundHeight;
    private float defaultInfoMessageLabelHeight;
    private float sqrConstructionIndicatorMaxDistance;
    private float sqrConstructionIndicatorMinDistance;
    private float sqrMobIndicatorMaxDistance;
    private float sqrMobIndicatorMinDistance;
    private float saveIndicatorDegrees;
    private float saveIndicatorVanishingTime;
    private float xDefaultNightMessageLabelPosition;
    private float nightMessageTime;
    private float unreadBookNotificationEndTime;
    private float fishingSliderStartTime;
    private float fishingSliderTime;
    private float defaultTimeIndicatorOverlayWidth;
    private float yDefaultActiveTaskCheckButtonArrowSpritePos;
    private float yDefaultQuestButtonVariantsPos;
    /// <summary>
    /// Despite its capitalized name this is a private instance field, not a property or constant.
    /// </summary>
    private float NightMessageIndicatorRadius;
    private float treasureBlinkDuration;
    private float nextTreasureBlinkTime;
    private float yFirstArmorIndicatorPos;
    private float ySecondArmorIndicatorPos;
    private float savedBlackoutPanelAlpha;
    private int defaultFishCatchingAreaHeight;
    private int defaultNightMessageLabelWidth;
    private int previouslySelectedWeaponIndex;
    private int fishingFailedAttempts;
    private int dialogIndex;
    private int oldOffersCount;
    private int oldContractsCount;
    private bool bBlackout;
    private bool bForbidWindowsOpening;
    private bool bWasPressed;
    private bool bWeaponsListIsBeingShown;
    private bool bThrowablesListIsBeingShown;
    private bool bWasThrowablesListShown;
    private bool bQuestsListIsBeingShown;
    private bool bWasQuestsListShown;
    private bool bBlockNearbyConstructionShortcutsUpdate;
    private bool bConstructionCanBeBuilt;
    private bool bFenceCanBeUpgraded;
    private bool bForceNearbyConstructionUpdate;
    private bool bFishing;
    private bool bReverseFishingSlider;
    private bool bStopFlashback;
    private bool bConnectedToServer;
    private bool bBlockFatigue;
    private bool bPhonesResolution;
    private bool bOverweight;
    private Coroutine serverConnectionCheckCoroutine;
    private Action onFlashbackFinished;
    private FlashbackTypes currentFlashbackType;
    private RecipeData.Types nearbyConstructionType;
    private ConstructionPlaceholderTrigger nearestPlaceholderTrigger;
    private ConstructionBlock nearestUpgradableConstructionBlock;
    private QuestTaskData currentSpecialContract;
    private UIBeltButton pressedBeltButton;
    private UIDebuffButton enemyAlertNotificator;
    private UIDebuffButton radiationShelterNotificator;
    private UIThrowableButton hilightedThrowableButton;
    private UIQuestButton hilightedQuestButton;
    /// <summary>
    /// Default sizes start at zero and are meant to be captured from the widgets later; until then
    /// any size computed from them, such as the crosshair size in CrosshairScaleFactor, comes out
    /// as zero.
    /// </summary>
    private Vector2 defaultInventoryButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultRecipesButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultTasksButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultTimeIndicatorBackgroundTextureSize = Vector2.zero;
    private Vector2 defaultTimeIndicatorArrowTextureSize = Vector2.zero;
    private Vector2 defaultNightMessageButtonIconSize = Vector2.zero;
    private Vector2 defaultNightMessageButtonIconPos = Vector2.zero;
    private Vector2 defaultHealthIconSize = Vector2.zero;
    private Vector2 defaultMoraleIconSize = Vector2.zero;
    private Vector2 defaultSatiationIconSize = Vector2.zero;
    private Vector2 defaultStaminaIconSize = Vector2.zero;
    private Vector2 defaultVirusIconSize = Vector2.zero;
    private Vector2 initialCrosshairPosition = Vector2.zero;
    private Vector2 targetCrosshairPosition = Vector2.zero;
    /// <summary>
    /// Defaults to white until the real label color is captured.
    /// </summary>
    private Color defaultContractButtonLabelColor = Color.white;
    private Vector2 defaultCrosshairSize = Vector2.zero;
    private Vector2 constructionIndicatorsCircleRadius = Vector2.zero;
    /// <summary>
    /// Color strings start empty; text built from them before they are filled simply carries no
    /// color prefix.
    /// </summary>
    private string encodedInsufficientAmountColor = string.Empty;
    private string encodedAllIngredientsAddedColor = string.Empty;
    private string encodedNPCColor = string.Empty;
    private string encodedPlayerColor = string.Empty;
    /// <summary>
    /// These fields start at -1 instead of C#'s default 0.
    /// </summary>
    private float timeTillOutburstInSecondsLimit = -1f;
    private float flashbackStartTime = -1f;
    private int curPlaceholderIconID = -1;
    private int cutQuestIndicatorItemID = -1;
    private int joystickTouchID = -1;
    private int QTERecipeID = -1;
    private int lastShownCampfireNightMessageDay = -1;
    private int staminaPercent = -1;
    /// <summary>
    /// Stays true until the first update pass has run; OnLastPlacedPlaceholderChanged checks it and
    /// does nothing while it is still true.
    /// </summary>
    private bool bFirstUpdate = true;
    private bool bRecalculatePopupMessagesTimings = true;
    private bool bAllowPainSetRemoval = true;
    /// <summary>
    /// An identity curve from (0,0) to (1,1): Evaluate(0.3) returns 0.3, so a flashback driven by
    /// this default progresses linearly until another curve is assigned.
    /// </summary>
    private AnimationCurve currentFlashbackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>
    /// The collections below are created once with the component and then refilled instead of
    /// reallocated; the temp* ones are scratch space, so two operations must not use the same one
    /// at the same time.
    /// </summary>
    private Dictionary<int, UIDebuffButton> debuffTypesMap = new Dictionary<int, UIDebuffButton>();
    private Dictionary<Item, UIArtifactIndicatorButton> artifactIndicatorsMap = new Dictionary<Item, UIArtifactIndicatorButton>();
    private HashSet<UIArtifactIndicatorButton> tempArtifactIndicatorsSet = new HashSet<UIArtifactIndicatorButton>();
    private HashSet<Transform> rangedMobsMap = new HashSet<Transform>();
    /// <summary>
    /// Keyed by Transform, so each transform can hold only one callback; adding a second one for
    /// the same key with Add throws, while the indexer replaces it.
    /// </summary>
    private Dictionary<Transform, Action> pushOffCallbacksMap = new Dictionary<Transform, Action>();
    private Dictionary<int, int> campfireIngredientsMap = new Dictionary<int, int>();
    private Dictionary<int, int> tempRequirementsMap = new Dictionary<int, int>();
    private BetterList<Item> tempItemsList = new BetterList<Item>();
    private BetterList<ThrowableItem> tempThrowableItemsList = new BetterList<ThrowableItem>();
    private BetterList<QuestTaskData> tempQuestList = new BetterList<QuestTaskData>();
    private BetterList<MysteryBoxReportData> mysteryBoxReportsList = new BetterList<MysteryBoxReportData>();
    private BetterList<QuestMessageData> questMessagesList = new BetterList<QuestMessageData>();
    private BetterList<UIArtifactIndicatorButton> artifactIndicators = new BetterList<UIArtifactIndicatorButton>();
    private BetterList<UICraftShortcutButton> craftShortcutButtons = new BetterList<UICraftShortcutButton>();
    private BetterList<UICraftShortcutButton> animatedCraftShortcutButtons = new BetterList<UICraftShortcutButton>();
    private BetterList<UICustomButton> campfireFuelButtons = new BetterList<UICustomButton>();
    private BetterList<UICustomButton> contractButtons = new BetterList<UICustomButton>();
    private BetterList<UICustomButton> specialOfferButtons = new BetterList<UICustomButton>();
    private BetterList<UIBeltButton> slotButtons = new BetterList<UIBeltButton>();
    private BetterList<UIDebuffButton> debuffButtonsList = new BetterList<UIDebuffButton>();
    private BetterList<UIDebuffButton> clickerNotificationsList = new BetterList<UIDebuffButton>();
    /// <summary>
    /// Debuffs kept back for later display instead of being shown as soon as they arrive.
    /// </summary>
    private BetterList<Debuffs.BaseDebuff> queuedDebuffsList = new BetterList<Debuffs.BaseDebuff>();
    private BetterList<UIPopupLabel> cachedPopupLabelsList = new BetterList<UIPopupLabel>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedTopMostThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalCraftButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalInteractionButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalPickupButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalClock> cachedThreeDimensionalClocks = new BetterList<ThreeDimensionalClock>();
    private BetterList<ThreeDimensionalLabel> cachedThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();
    private BetterList<ThreeDimensionalLabel> cachedTopMostThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();
    private BetterList<ThreeDimensionalProgress> cachedThreeDimensionalProgresses = new BetterList<ThreeDimensionalProgress>();
    private BetterList<Delayed3DLabel> delayed3DLabelsList = new BetterList<Delayed3DLabel>();
    private BetterList<UIPain> painCache = new BetterList<UIPain>();
    /// <summary>
    /// A HashSet paired with painCache gives constant-time membership tests for pain effects while
    /// the list keeps an ordered pool.
    /// </summary>
    private HashSet<UIPain> painSet = new HashSet<UIPain>();
    private BetterList<ConstructionData> constructionsList = new BetterList<ConstructionData>();
    private BetterList<UISprite> constructionIndicatorsList = new BetterList<UISprite>();
    private BetterList<UISprite> mobIndicatorsList = new BetterList<UISprite>();
    private BetterList<RangedMobData> rangedMobIndicatorsList = new BetterList<RangedMobData>();
    private BetterList<UISprite> cachedRangedMobIndicatorsList = new BetterList<UISprite>();
    private BetterList<MessageData> messagesList = new BetterList<MessageData>();
    private BetterList<NearbyMobData> nearbyMobsList = new BetterList<NearbyMobData>();
    private BetterList<PopupMessageData> popupMessagesList = new BetterList<PopupMessageData>();
    private BetterList<DelayedPopupMessageData> delayedPopupMessages = new BetterList<DelayedPopupMessageData>();
    private BetterList<BaseTaskData.OffsetData> offsetsList = new BetterList<BaseTaskData.OffsetData>();
    private BetterList<BaseTaskData.OffsetData> emptyOffsetsList = new BetterList<BaseTaskData.OffsetData>();
    private BetterList<MobInfoControl> keywordControlsList = new BetterList<MobInfoControl>();
    private BetterList<QuestTaskData> completedQuestTasksWhichNeedReporting = new BetterList<QuestTaskData>();
    private BetterList<QuestTaskData> questTasksWhichNeedDeliveryStartReporting = new BetterList<QuestTaskData>();
    private BetterList<QuestTaskData> optionalQuestsWhichNeedCompletion = new BetterList<QuestTaskData>();
    private BetterList<UITargetData> targetsList = new BetterList<UITargetData>();
    private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();
    private BetterList<NightMessageObject> nightObjectMessagesQueue = new BetterList<NightMessageObject>();
    private BetterList<UIRadarObject> radarObjectsList = new BetterList<UIRadarObject>();
    private Dictionary<int, WeaponItem> tempWeaponsMap = new Dictionary<int, WeaponItem>();
    private BetterList<WeaponItem> tempWeaponsList = new BetterList<WeaponItem>();
    private BetterList<int> tempIDsList = new BetterList<int>();
    private BetterList<NearestConstructionData> nearestConstructionsList = new BetterList<NearestConstructionData>();
    private BetterList<QuestTaskData> nonShownQuestTasksList = new BetterList<QuestTaskData>();
    /// <summary>
    /// Holds enumerators that have not been passed to StartCoroutine yet, in first-in, first-out
    /// order.
    /// </summary>
    private Queue<IEnumerator> nonStartedCoroutines = new Queue<IEnumerator>();
    private NightMessageModes oldNightMessageMode;
    private NightMessageStates nightMessageState;
    private CrosshairTypes crosshairType;
    private float fCrosshairStretchAnimation;
    private float crosshairChangeTime;
    /// <summary>
    /// Each interpolator drives one animated value, such as an icon's alpha or size, with a
    /// matching bReverse*InterpolatorMode flag below for the direction of the stat icons.
    /// </summary>
    private CustomInterpolator blackoutFadeInterpolator;
    private CustomInterpolator crosshairPositionInterpolator;
    private CustomInterpolator inventoryButtonInterpolator;
    private CustomInterpolator recipesButtonInterpolator;
    private CustomInterpolator tasksButtonInterpolator;
    private CustomInterpolator crosshairInterpolator;
    private CustomInterpolator timeIndicatorInterpolator;
    private CustomInterpolator damageMarksInterpolator;
    private CustomInterpolator healthIconInterpolator;
    private CustomInterpolator satiationIconInterpolator;
    private CustomInterpolator moraleIconInterpolator;
    private CustomInterpolator staminaIconInterpolator;
    private CustomInterpolator virusIconInterpolator;
    private CustomInterpolator healthIconSizeInterpolator;
    private CustomInterpolator moraleIconSizeInterpolator;
    private CustomInterpolator staminaIconSizeInterpolator;
    private CustomInterpolator satiationIconSizeInterpolator;
    private CustomInterpolator virusIconSizeInterpolator;
    private IEnumerator blackoutRoutine;
    private QuestTaskData activeTask;
    private ThreeDimensionalButton pickupButton;
    /// <summary>
    /// A public, writable flag, so code outside the HUD can set it directly as well as read it.
    /// </summary>
    public bool CanPickItem;
    private bool bReverseHealthInterpolatorMode;
    private bool bReverseSatiationInterpolatorMode;
    private bool bReverseMoraleInterpolatorMode;
    private bool bReverseStaminaInterpolatorMode;
    private bool bReverseVirusInterpolatorMode;
    private int curRadarObjectsIndex;
    private int radarEastCulledObjectCount;
    private int radarWestCulledObjectCount;
    private int hitPoints;
    private float delayedCrosshairAnimationTime;
    private float delayedCrosshairAnimationStretchMode;
    private AudioManager audioManager;
    private BlueprintsManager bluePrintsManager;
    private Locale locale;
    private Player player;
    private GlobalPlayerData globalPlayerData;
    private GameSettings settings;
    private UIColors uiColors;
    private RecipesManager recipesManager;
    private ShopsManager shopManager;
    private IAPData iapData;
    private ArtifactsDescriptions artifactsDescriptions;
    private DayController dayController;

    /// <summary>
    /// Set by AddToScene; the private setter keeps other classes from replacing the published
    /// instance.
    /// </summary>
    public static HUD Instance { get; private set; }

    /// <summary>
    /// Only readable from outside; the inspector-editable MoveStickRadius below holds the value
    /// that may be adjusted, starting at 44.
    /// </summary>
    public float MoveStickOriginalRadius { get; private set; }
    public float MinIconsAlpha = 0.3f;
    public float MoveStickRadius = 44f;

    public Vector2 StandaloneActiveTaskPos = Vector2.zero;
    public Vector2 StandaloneCraftIndicatorsPos = Vector2.zero;
    public Vector2 StandaloneCraftShortcutsGroupPos = Vector2.zero;
    public Vector2 StandaloneSlotsGroupPos = Vector2.zero;
    public Vector2 defaultPopupLabelPos = Vector2.zero;
    /// <summary>
    /// Inspector-tunable message timing: MessageTTL is the default message lifetime and
    /// NextPopupMessageDelayFactor scales the gap before the next popup.
    /// </summary>
    public float MessageTTL = 2f;
    public float NextPopupMessageDelayFactor = 0.55f;
    /// <summary>
    /// Static so it can be changed without a HUD reference; the jump button is updated immediately
    /// only when a HUD instance exists, otherwise just the flag is stored.
    /// </summary>
    public static bool AllowPlayerJump
    {
        get
        {
            return HUD.bAllowPlayerJump;
        }
        set
        {
            HUD.bAllowPlayerJump = value;
            // Instance is a MonoBehaviour, so this uses Unity's overloaded null test, which is
            // also true for a HUD that has been destroyed, keeping a dead JumpButton from being
            // touched.
            if (HUD.Instance != null)
            {
                HUD.Instance.JumpButton.Visible = HUD.bAllowPlayerJump;
            }
        }
    }

    /// <summary>
    /// The stored factor is always clamped to 0..1 and maps linearly onto
    /// 1..HUDMaxCrosshairScaleFactor; it needs settings and defaultCrosshairSize to be filled
    /// before the first change.
    /// </summary>
    private float CrosshairScaleFactor
    {
        get
        {
            return this.crosshairScaleFactor;
        }
        set
        {
            // The equality check compares the unclamped input, so passing 1.7 twice recomputes
            // each time even though both results are clamped to 1 and give the same size.
            if (this.crosshairScaleFactor != value)
            {
                this.crosshairScaleFactor = Mathf.Clamp01(value);
                // With HUDMaxCrosshairScaleFactor 2 and a factor of 0.5, num is 1 + 0.5 * (2 - 1)
                // = 1.5; a factor of 0 always gives 1, the default size.
                float num = 1f + this.crosshairScaleFactor * (this.settings.HUDMaxCrosshairScaleFactor - 1f);
                // With a default size of 40 x 40 and num 1.5, the crosshair becomes 60 x 60;
                // RoundToInt is needed because widget dimensions are integers.
                this.Crosshair.width = Mathf.RoundToInt(this.defaultCrosshairSize.x * num);
                this.Crosshair.height = Mathf.RoundToInt(this.defaultCrosshairSize.y * num);
            }
        }
    }

    /// <summary>
    /// Changing the type does not redraw anything here; it only records the new type and a deadline
    /// that the per-frame crosshair code can animate toward.
    /// </summary>
    public HUD.CrosshairTypes CrosshairType
    {
        get
        {
            return this.crosshairType;
        }
        set
        {
            // Assigning the same type again returns early, so an animation already in progress is
            // not restarted.
            if (this.crosshairType != value)
            {
                this.crosshairType = value;
                float hudCrosshairSwitchDuration = this.settings.HUDCrosshairSwitchDuration;
                // The deadline is absolute: at Time.time 10 with a 0.25 switch duration,
                // crosshairChangeTime becomes 10.25.
                this.crosshairChangeTime = Time.time + hudCrosshairSwitchDuration;
            }
        }
    }

    /// <summary>
    /// Write-only; it toggles the whole HUD GameObject, which in Unity stops its Update calls and
    /// any coroutines running on it until it is activated again.
    /// </summary>
    public bool Visible
    {
        set
        {
            base.CachedGameObject.SetActive(value);
        }
    }

    public QuestTaskData ActiveTask
    {
        get
        {
            return this.activeTask;
        }
    }

    public HUD.UITargetData CurrentTarget { get; private set; }

    public AudioManager AudioManager
    {
        get
        {
            return this.audioManager;
        }
    }

    /// <summary>
    /// Returns a flag cached by other parts of the class rather than recomputing it, so the value
    /// reflects the last evaluation, not the current frame.
    /// </summary>
    public bool CanCurrentConstructionBeBuilt
    {
        get
        {
            return this.bConstructionCanBeBuilt;
        }
    }

    public bool CanCurrentFenceBeUpgraded
    {
        get
        {
            return this.bFenceCanBeUpgraded;
        }
    }

    /// <summary>
    /// Sorts throwables by ascending Priority; equal priorities return 0 and their relative order
    /// is left to the sort routine.
    /// </summary>
    private static int ThrowableItemsComparator(ThrowableItem throwable, ThrowableItem anotherThrowableItem)
    {
        if (throwable.Priority < anotherThrowableItem.Priority)
        {
            return -1;
        }
        if (throwable.Priority > anotherThrowableItem.Priority)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Sorts weapons by descending ID: comparing ID 3 with ID 7 returns 1, so the weapon with ID 7
    /// is placed first.
    /// </summary>
    private static int WeaponItemsComparator(WeaponItem weapon, WeaponItem anotherWeapon)
    {
        if (weapon.ID < anotherWeapon.ID)
        {
            return 1;
        }
        if (weapon.ID > anotherWeapon.ID)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Sorts by ascending squared distance; squaring keeps the same order as real distances, so no
    /// square root is needed, and the nearest entry comes first.
    /// </summary>
    private static int NearestConstructionsComparator(HUD.NearestConstructionData data, HUD.NearestConstructionData anotherData)
    {
        if (data.SquareDistance < anotherData.SquareDistance)
        {
            return -1;
        }
        if (data.SquareDistance > anotherData.SquareDistance)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Loads the HUD prefab at "UI/Global/HUD" under the first registered UICamera and publishes it
    /// as Instance; at least one UICamera must exist or the list index throws.
    /// </summary>
    public static void AddToScene()
    {
        Instance = UI.AddUIObject<HUD>(UICamera.list[0].CachedGameObject, "UI/Global/HUD");
    }

    /// <summary>
    /// The order FIREWOOD then WEAPON is fixed here; readonly keeps the array reference, but its
    /// elements could still be rewritten.
    /// </summary>
    public static readonly Item.Types[] CampfireFuelTypesOrder = new Item.Types[]
    {
        Item.Types.FIREWOOD,
        Item.Types.WEAPON
    };

    /// <summary>
    /// Forces an immediate refresh of the arrow indicators by moving the next-update time to now
    /// before calling updateArrowIndicators; it is skipped when no HUD exists or before its first
    /// update pass.
    /// </summary>
    public static void OnLastPlacedPlaceholderChanged()
    {
        if (Instance != null && !Instance.bFirstUpdate)
        {
            Instance.nextArrowIndicatorsUpdateTime = Time.time;
            Instance.updateArrowIndicators();
        }
    }
}

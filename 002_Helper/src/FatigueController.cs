/*
 * Shows a full-screen fatigue overlay that fades in, counts down the player's remaining fatigue
 * time, and fades out before destroying itself. AddToScene creates the instance, and Awake wires
 * the button handlers, blocks input and starts the fade-in in the APPEARENCE state. Update ticks
 * fatigue and refreshes the timer every frame, and drives the panel alpha until the interpolator
 * stops, then unblocks input and returns to DEFAULT. Remove starts the fade-out only from DEFAULT,
 * and Update destroys the object when that fade ends. The pause and special-store check buttons
 * copy their state onto the HUD's matching buttons.
 */
using UnityEngine;

using System;

using CommonNetwork;


public class FatigueController: CachedMonoBehaviour
{
  /// <summary>
  /// Set by AddToScene and cleared in OnDestroy; Remove and Update reach the live overlay through
  /// it.
  /// </summary>
  public static FatigueController Instance { get; private set; }


  public UICustomButton AwakeButton;
  public UICustomButton ReduceSleepTimeButton;
  public UICheckButton SpecialStoreButton;
  public UICheckButton PauseButton;
  public UISprite Shadow;
  public UILabel HeaderLabel;
  public UILabel TimerLabel;

  BoxCollider2D BoxCollision;
  /// <summary>
  /// Computed once in Start; the Visible setter and Update both AND it into the reduce-sleep
  /// button's visibility, so false keeps that button hidden.
  /// </summary>
  bool bAllowReduceSleepTimeButton;


  public static void AddToScene()
  {
    Instance = UI.AddUIObject<FatigueController>(UICamera.list[0].CachedGameObject, "UI/Global/FatigueController");
  }


  public static void Remove()
  {
    // A call during the fade-in or an ongoing fade-out is ignored, so the interpolator is not
    // restarted mid-animation.
    if (Instance != null && Instance.state == States.DEFAULT)
    {
      // Input stays blocked until Update sees the fade-out finish.
      UI.IsInputBlocked = true;
      Instance.TimerLabel.Visible = false;
      Instance.state = States.VANISHING;
      Instance.alphaInterpolator.Start();
    }
  }


  public bool Visible
  {
    set
    {
      AwakeButton.Visible = value;
      ReduceSleepTimeButton.Visible = bAllowReduceSleepTimeButton && value;
      SpecialStoreButton.Visible = value;
      PauseButton.Visible = value;
      HeaderLabel.Visible = value;
      TimerLabel.Visible = value;
    }
  }


  enum States
  {
    DEFAULT = 0,
    APPEARENCE,
    VANISHING,
  }


  void Awake()
  {
    // The interpolator always runs from 0 to 1; the fade-out reuses it by inverting the value in
    // Update rather than swapping the endpoints.
    alphaInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.FatigueControllerAlphaCurve, true);
    alphaInterpolator.StartValue = 0.0f;
    alphaInterpolator.TargetValue = 1.0f;

    panel = GetComponent<UIPanel>();

    // The shadow and the collider are sized to the UI root's active area, so the overlay spans the
    // whole screen.
    Shadow.width = UIRoot.Root.activeWidth;
    Shadow.height = UIRoot.Root.activeHeight;
    BoxCollision = GetComponent<BoxCollider2D>();
    UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

    AwakeButton.onClickAction = onAwakeButtonClick;
    ReduceSleepTimeButton.onClickAction = onReduceSleepTimeButtonClick;

    SpecialStoreButton.DynamicIconSubFolder = "CraftFilters";
    SpecialStoreButton.DynamicIcon = "crystal_shop";
    SpecialStoreButton.onCheckAction = onSpecialStoreButtonCheck;

    PauseButton.DynamicIconSubFolder = "HUD";
    PauseButton.DynamicIcon = "pauseIcon";
    PauseButton.onCheckAction = onPauseButtonCheck;

    player = GameClient.player;
    hud = HUD.Instance;

    bool bIsPhoneAspectRatio;
    bool bIsPhoneResolution = Useful.IsPhoneResolution(out bIsPhoneAspectRatio);
    // On phone resolutions the awake and reduce-sleep buttons get bigger sprites, fonts and
    // colliders. The pause and store buttons are scaled by 1.5 and moved onto the HUD's own
    // buttons.
    if (bIsPhoneResolution)
    {
      HeaderLabel.fontSize = 40;

      UISprite sprite = AwakeButton.GetSprite(0);
      UISprite iconSprite = AwakeButton.GetSprite(1);
      UISprite backgroundSprite = AwakeButton.GetSprite(2);
      UILabel label = AwakeButton.GetLabel(0);
      UILabel anotherLabel = AwakeButton.GetLabel(1);
      sprite.width = 460;
      sprite.height = 92;
      iconSprite.width = 50;
      iconSprite.height = 50;
      backgroundSprite.width = 460;
      backgroundSprite.height = 92;

      UI.RepositionX(iconSprite, 142);

      label.fontSize = 40;
      anotherLabel.fontSize = 40;

      UI.RepositionX(label, -52);
      UI.RepositionX(anotherLabel, 194);

      UI.ResizeBoxCollider(AwakeButton.BoxCollision, 500, 126);
      UI.RepositionY(AwakeButton, 28);

      sprite = ReduceSleepTimeButton.GetSprite(0);
      backgroundSprite = ReduceSleepTimeButton.GetSprite(1);
      label = ReduceSleepTimeButton.GetLabel(0);
      UITexture texture = ReduceSleepTimeButton.GetTexture(0);
      sprite.width = 460;
      sprite.height = 92;
      backgroundSprite.width = 460;
      backgroundSprite.height = 92;
      label.fontSize = 40;

      UI.RepositionX(label, -38);

      texture.width = 64;
      texture.height = 64;

      UI.RepositionX(texture, 176);

      UI.ResizeBoxCollider(ReduceSleepTimeButton.BoxCollision, 500, 126);
      UI.RepositionY(ReduceSleepTimeButton, -98);

      float scale = 1.5f;
      PauseButton.ScaleContents(scale, scale);
      SpecialStoreButton.ScaleContents(scale, scale);

      // The HUD buttons sit two transforms deep, so their grandparent offset is added to their
      // local position. For example, a local x of 40 under a grandparent at x 300 gives 340.
      float parentPositionX = hud.PauseButton.CachedTransform.parent.parent.localPosition.x;
      float parentPositionY = hud.PauseButton.CachedTransform.parent.parent.localPosition.y;

      UI.RepositionXY(PauseButton, hud.PauseButton.CachedTransform.localPosition.x + parentPositionX, hud.PauseButton.CachedTransform.localPosition.y + parentPositionY);
      UI.RepositionXY(SpecialStoreButton, hud.SpecialStoreButton.CachedTransform.localPosition.x + parentPositionX,
                                          hud.SpecialStoreButton.CachedTransform.localPosition.y + parentPositionY);
    }

    // The overlay starts hidden and fully transparent; Start makes the widgets visible, and Update
    // raises the alpha while the interpolator runs.
    Visible = false;
    panel.alpha = 0.0f;
    UI.IsInputBlocked = true;
    state = States.APPEARENCE;

    alphaInterpolator.Start();
  }


  public void Start()
  {
    // Paired with the false call in OnDestroy.
    hud.ProcessFatigueController(true);

    // The localized text holds literal backslash-n sequences, which are turned into real line
    // breaks here.
    HeaderLabel.text = Locale.Instance.Get("UI/Fatigue/Description").Replace("\\n", "\n");

    AwakeButton.Text = Locale.Instance.Get("UI/Fatigue/Awake");
    AwakeButton.OverlayText = GameSettings.S.EnergyRecoveryCost.ToString();

    ReduceSleepTimeButton.DynamicIconSubFolder = "Info";
    ReduceSleepTimeButton.DynamicIcon = "TV";
    ReduceSleepTimeButton.Text = Locale.Instance.Get("UI/Fatigue/LowerSleepTime");
    ReduceSleepTimeButton.GetTexture(0).Visible = false;
    bAllowReduceSleepTimeButton = GameClient.AreAdsAllowed &&
                                  GameLauncher.IsUnityAdsInitialized &&
                                  GameClient.S.CanShowAdvertisement(true) &&
                                  GlobalPlayerData.S.CurrentGameMode != GameModes.TOWER_DEFENSE;

    // The timer is filled before the widgets are shown, so the first visible frame already shows a
    // value.
    updateTimer();
    Visible = true;
  }


  void OnDestroy()
  {
    // Reads HUD.Instance afresh rather than the cached field, and skips the call when no HUD
    // exists.
    var hud = HUD.Instance;
    if (hud != null)
      hud.ProcessFatigueController(false);
    Instance = null;
  }


  void Update()
  {
    updateTimer();

    PlayerFatigue.Tick(player);

    // Recomputed every frame, so the button appears and disappears as ad offers come and go.
    ReduceSleepTimeButton.Visible = bAllowReduceSleepTimeButton && GameClient.S.IsAdOfferAvailable(true);

    if (alphaInterpolator.IsActive)
    {
      float value = alphaInterpolator.GetValue();

      // While vanishing, the curve value is inverted so the alpha falls from 1 to 0. For example,
      // a curve value of 0.25 gives an alpha of 0.75.
      if (state == States.VANISHING)
        value = 1.0f - value;

      panel.alpha = value;
    }
    else if (state != States.DEFAULT)
    {
      // Reached once, on the first frame after the fade ends; resetting the state to DEFAULT below
      // keeps this branch from repeating.
      UI.IsInputBlocked = false;
      panel.alpha = alphaInterpolator.TargetValue;

      if (state == States.VANISHING)
        Destroy(Instance.CachedGameObject);

      state = States.DEFAULT;
    }
  }


  void onAwakeButtonClick(UICustomButton button)
  {
    var cost = GameSettings.S.EnergyRecoveryCost;

    // With too few gold tokens, nothing is charged and the shop opens filtered to special IAP
    // items.
    if (GlobalPlayerData.S.GoldTokens < cost)
    {
      ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
      ShopWindow.SpecialShopMode = true;

      UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
    }
    else
    {
      GlobalPlayerData.S.SpendCurrency(CurrencyType.GOLD_TOKENS,
                                       cost,
                                       CurrencyChangeReason.Sleept_Time_Recovery);

      PlayerFatigue.Deactivate(player);
    }
  }


  void onReduceSleepTimeButtonClick(UICustomButton button)
  {
    // reduceSleepTime runs after a shown ad. In the callback, a false flag means there was no
    // offer and true means the ad was cancelled.
    Useful.ShowAdvertisement(true, reduceSleepTime, delegate(bool bSkipped)
    {
      if (!bSkipped)
      {
        UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/NoAdOffer"));
        AnalyticsEventsManager.TrackAdEvent(AdEventTypes.SLEEP_TIME_REDUCTION, AdEventStatusTypes.NO_OFFER);
      }
      else
      {
        AnalyticsEventsManager.TrackAdEvent(AdEventTypes.SLEEP_TIME_REDUCTION, AdEventStatusTypes.AD_CANCELLED);
      }
    });
  }


  void onSpecialStoreButtonCheck(UICheckButton button)
  {
    // Only forwards the checked state; the HUD button handles the effect.
    hud.SpecialStoreButton.IsChecked = button.IsChecked;
  }


  void onPauseButtonCheck(UICheckButton button)
  {
    hud.PauseButton.IsChecked = button.IsChecked;
    // The icon follows the HUD button's state after assignment, showing resume while paused.
    PauseButton.DynamicIcon = hud.PauseButton.IsChecked ? "resumeIcon" : "pauseIcon";
  }


  void reduceSleepTime()
  {
    // Cuts the remaining sleep by the minutes set in game settings, then logs the ad as shown.
    PlayerFatigue.ReduceFatigueTime(player, GameSettings.S.FatigueSleepMinutesReducedViaAd);
    AnalyticsEventsManager.TrackAdEvent(AdEventTypes.SLEEP_TIME_REDUCTION, AdEventStatusTypes.AD_SHOWN);
  }


  void disableSleepTimeReductionButton(bool bDisable)
  {
    ReduceSleepTimeButton.IsDisabled = bDisable;
    ReduceSleepTimeButton.GetTexture(0).color = bDisable ? Color.gray : Color.white;
    ReduceSleepTimeButton.GetLabel(0).color = bDisable ? Color.gray : Color.white;
  }

  
  void updateTimer()
  {
    TimeSpan ttl = PlayerFatigue.GetTTL(player);
    // TimeSpan.Hours excludes whole days, so a time left of 1 day 2 hours shows 02 in the hours
    // field.
    TimerLabel.text = UI.ConvertTime(ttl.Hours) + ":" + UI.ConvertTime(ttl.Minutes) + ":" + UI.ConvertTime(ttl.Seconds);
  }


  Player player;
  HUD hud;

  UIPanel panel;
  CustomInterpolator alphaInterpolator;
  /// <summary>
  /// Moves from APPEARENCE to DEFAULT when the fade-in ends, and from DEFAULT to VANISHING through
  /// Remove.
  /// </summary>
  States state;
}

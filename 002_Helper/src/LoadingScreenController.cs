/*
 * Shows a full-screen loading overlay with a spinning indicator, a localized loading label, a tip
 * and a map picture. Static fields carry the spinner angle, the tip and the map picture from one
 * instance to the next, so a new loading screen continues where the last one stopped unless
 * ResetSavedIndicatorDegrees is set. Awake lays out the screen and picks its content, Update turns
 * the indicator, fills the label and can clear the tip, and OnDestroy unloads textures, stores the
 * angle and clears Instance. AddToScene creates the screen.
 */
using System;
using UnityEngine;
using Math = System.Math;

public class LoadingScreenController : CachedMonoBehaviour
{
    /// <summary>
    /// Set by AddToScene and cleared in OnDestroy, so HasInstance reports whether a loading screen
    /// is up.
    /// </summary>
    public static LoadingScreenController Instance { get; private set; }

    public UISprite Shadow;
    public UITexture LogoTexture;
    public UITexture MapTexture;
    public UITexture StatusIndicator;
    public UITexture StatusOverlay;
    public UILabel LoadingLabel;
    public UILabel TipHeaderLabel;
    public UILabel TipLabel;
    public UILabel ErrorLabel;
    public UICustomButton UpdateButton;
    public Vector2 PhonesResolutionTipHeaderLabelPos;
    public Vector2 PhonesResolutionTipLabelPos;

    private BoxCollider2D BoxCollision;
    private int percent;
    private float indicatorDegrees;
    private static float savedIndicatorDegrees;
    private static MapTypes savedTipMapType;
    /// <summary>
    /// -1 means no map picture has been chosen yet, so Awake picks one.
    /// </summary>
    private static int savedMapIndex = -1;
    /// <summary>
    /// -1 means no tip has been chosen yet, so Awake draws a random one.
    /// </summary>
    private static int savedTipIndex = -1;
    /// <summary>
    /// When true, Awake draws a new tip and map picture and starts the spinner from 0 instead of
    /// resuming the saved state.
    /// </summary>
    public static bool ResetSavedIndicatorDegrees;


    public static void AddToScene()
    {
        Instance = UI.AddUIObject<LoadingScreenController>(UICamera.list[0].CachedGameObject, "UI/Global/LoadingScreen");
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    public int Percent
    {
        get { return percent; }
        set
        {
            // Out-of-range values are clamped: 150 is stored as 100 and -5 as 0.
            value = Mathf.Clamp(value, 0, 100);
            if (percent != value)
            {
                percent = value;
            }
        }
    }
    public int PanelDepth
    {
        get
        {
            // Reads 0 when the object has no UIPanel, and the setter then does nothing.
            UIPanel panel = GetComponent<UIPanel>();
            return panel != null ? panel.depth : 0;
        }
        set
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
                panel.depth = value;
        }
    }
    public void ShowVersionMismatchError()
    {
        ErrorLabel.text = Locale.Instance.Get("UI/VersionsMismatch");
        ErrorLabel.Visible = true;
        UpdateButton.Text = Locale.Instance.Get("UI/UpdateClient");
        // Sends the update button to the platform store page for the configured app ID.
        UpdateButton.onClickAction = (UICustomButton button) =>
        {
            NativePlugin.OpenNativeStorePage(GameSettings.S.AppID);
        };
        UpdateButton.Visible = true;
    }

    private void Awake()
    {
        // The shadow is 4 units larger than the active UI area in each dimension.
        Shadow.width = UIRoot.Root.activeWidth + 4;
        Shadow.height = UIRoot.Root.activeHeight + 4;

        BoxCollision = this.GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        UpdateButton.Visible = false;
        ErrorLabel.Visible = false;

        // Left empty until Update finds the locale initialized.
        LoadingLabel.text = string.Empty;
        UI.LoadDynamicTexture(StatusIndicator, "/HUD/loading_circle_small");
        StatusIndicator.width = 64;
        StatusIndicator.height = 64;

        bool bIsPhoneAspectRatio = false;
        // On phone resolutions the tip uses larger text and the positions set in the inspector.
        if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio) == true)
        {
            TipHeaderLabel.fontSize = 34;
            TipLabel.fontSize = 34;
            TipLabel.width = 946;
            UI.RepositionXY(TipHeaderLabel, PhonesResolutionTipHeaderLabelPos.x, PhonesResolutionTipHeaderLabelPos.y);
            UI.RepositionXY(TipLabel, PhonesResolutionTipLabelPos.x, PhonesResolutionTipLabelPos.y);
        }

        // Worked out once here; Update can still clear the tip later.
        bool shouldTipBeHidden = this.shouldTipBeHidden();
        TipHeaderLabel.text = string.Empty;
        if (ResetSavedIndicatorDegrees || savedTipIndex == -1)
        {
            // The launcher object being present selects tips for any map; otherwise tips come from
            // the current map type.
            savedTipMapType = GameLauncher.InstanceGameObject ? MapTypes.ANY : Useful.GetCurrentMapType();
            // A hidden tip leaves none to carry on from: the next screen draws one for its own map.
            savedTipIndex = -1;
            TipLabel.text = shouldTipBeHidden == true ? string.Empty : UI.GetRandomTipOfTheDay(savedTipMapType, out savedTipIndex);
        }
        else
        {
            // Continues from the saved tip index, which GetTipOfTheDay may move through its ref
            // argument.
            TipLabel.text = shouldTipBeHidden == true ? string.Empty : UI.GetTipOfTheDay(savedTipMapType, ref savedTipIndex);
        }

        // The logo and map picture appear only together with a tip.
        if (shouldTipBeHidden == false)
        {
            if (LogoTexture != null)
                UI.LoadDynamicTexture(LogoTexture, "/Menu/logo");

            if (ResetSavedIndicatorDegrees || savedMapIndex == -1)
            {
                // Random.Range with integers excludes the upper bound, so the picture index is 1
                // to 5.
                savedMapIndex = UnityEngine.Random.Range(1, 6);
            }
            UI.LoadDynamicTexture(MapTexture, "/Menu/" + savedMapIndex);
        }
        else
        {
            if (LogoTexture != null)
                LogoTexture.Visible = false;
            MapTexture.Visible = false;
        }

        // Removed again in OnDestroy.
        UICamera.onScreenResize += onScreenResize;

        // On reset only the stored angle is zeroed; this instance keeps its field default of 0.
        if (ResetSavedIndicatorDegrees)
        {
            savedIndicatorDegrees = 0;
        }
        else
        {
            indicatorDegrees = savedIndicatorDegrees;
            Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);
        }
    }

    private void Update()
    {
        // Capping the step at 0.5 s limits a single-frame turn to 50 degrees after a long stall;
        // the normal rate is 100 degrees per second in the negative direction.
        float deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.5f);
        indicatorDegrees -= deltaTime * 100;
        Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);

        // The empty-text check makes this assignment happen only once, as soon as localization is
        // ready.
        if (LoadingLabel.text.Length == 0 && Locale.IsInitialized)
            LoadingLabel.text = Locale.Instance.Get("UI/Loading");

        if (TipLabel.text.Length > 0)
        {
            // Rechecked every frame because the story intro or player data can appear after Awake;
            // unlike shouldTipBeHidden, this does not hide the tip when there is no player.
            if (StoryIntroWindow.Instance != null
                || (!GameLauncher.InstanceGameObject && GameClient.HasPlayer && GlobalPlayerData.IsInitialized && (GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.BATTLE
                || GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.ClusterBattle) && !GameClient.player.PlayerData.HasPlayerSeenIntro))
            {
                TipHeaderLabel.text = string.Empty;
                TipLabel.text = string.Empty;
            }
        }
    }

    private bool shouldTipBeHidden()
    {
        // The launcher object being present always hides the tip; otherwise it is hidden during
        // the story intro, without a player, or in a battle or cluster battle before the player
        // has seen the intro.
        if (GameLauncher.InstanceGameObject)
            return true;

        return StoryIntroWindow.Instance != null || !GameClient.HasPlayer || (GlobalPlayerData.IsInitialized && (GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.BATTLE
            || GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.ClusterBattle) && !GameClient.player.PlayerData.HasPlayerSeenIntro);
    }

    #region Event Handlers
    private void OnDestroy()
    {
        UICamera.onScreenResize -= onScreenResize;
        if (LogoTexture != null)
            UITexturesManager.Unload(LogoTexture);
        UITexturesManager.Unload(MapTexture);
        UITexturesManager.Unload(StatusIndicator);
        UITexturesManager.Unload(StatusOverlay);
        // Stored so the next loading screen resumes the spinner from this angle.
        savedIndicatorDegrees = indicatorDegrees;
        Instance = null;
    }

    private void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
        UI.ForceUpdateBoxColliders(this.CachedGameObject);
    }
    #endregion Event Handlers
}

/*
 * Runs a looping in-game day clock and drives the lighting that follows from it. Each frame Update
 * counts down timeLeft and an energy timer, rolls over the day, works out the hour, the day phase
 * and a 0..1 fraction of the day, then samples gradients and curves with that fraction to set fog,
 * skybox and ambient light. Low-end devices use render-settings fog; other devices use global
 * shader values and a skydome that blends two textures picked from the FrameHour/FrameTex
 * keyframes. A mist event checked each frame starts coroutines that ease the cached cur* fog
 * values toward mist targets and back, and Update stops resampling while they hold them. Static
 * Save/Load store minutes and energy factor, buffering them in static fields when no instance
 * exists. Awake must run before Start and Update because it sets timeLeft, the energy duration,
 * StartTime and the low-end flag they read.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

public class DayController : MonoBehaviour
{
	public const bool AllowSunShaftsEffect = false;


    public Gradient DirectionalLightColor = new Gradient();
    /// <summary>
    /// Real seconds per full 24-hour game day; with the default 600, one game hour lasts 25
    /// seconds.
    /// </summary>
    public float DayLength = 600;
    public int StartDay = 1;
    /// <summary>
    /// Hour of day at which timeLeft equals DayLength; initializeStartTime replaces it with the
    /// map's value and keeps it within 0..23.
    /// </summary>
    public int StartTime = 10;
    public Gradient SkyboxGradient = new Gradient();
    public Gradient FogColor = new Gradient();
    public Gradient AmbientLightColor = new Gradient();
    public AnimationCurve FogHeight = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public AnimationCurve FogFalloff = AnimationCurve.Linear(0f, 0.1f, 1f, 0.1f);
    public AnimationCurve FogDensity = AnimationCurve.Linear(0f, 5f, 1f, 5f);
    /// <summary>
    /// High-end fog overrides: when dbgFogGDensity is zero or more, Update passes these three
    /// values to SetHighendColors instead of the curves; the default -1 turns the override off.
    /// </summary>
    public float dbgFogHeight;
    public float dbgFogFalloff = 0.02f;
    public float dbgFogGDensity = -1f;

    /// <summary>
    /// Fallback hour used when the map's start time is outside 0..23.
    /// </summary>
    public const byte MorningStart = 6;

    /// <summary>
    /// Raised only through the CurrentDayTime setter, and only when the phase actually changes.
    /// </summary>
    public Action<TimeOfTheDay> OnTimeOfTheDayChanged;

    public Gradient LowendSkyboxGradient = new Gradient();
    public Gradient LowendFogColor = new Gradient();
    public Gradient LowendAmbientLightColor = new Gradient();
    public AnimationCurve LowendFogDistanceMult = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve LowendFogDensity = AnimationCurve.Linear(0f, 0.03f, 1f, 0.03f);

    /// <summary>
    /// Loaded lazily in Update from Resources, with the asset name chosen by map type.
    /// </summary>
    private MistEvent mistEventData;

    /// <summary>
    /// Fog and skybox state applied every frame; Update refills these from the curves only when no
    /// mist transition is holding them, otherwise the mist coroutines move them.
    /// </summary>
    private float curFogHeight = 0;
    private float curFogFalloff = 0;
    private float curFogDensity = 0;
    private Color curFogColor = Color.white;
    private Color curSkyboxColor = Color.white;

    public bool UsingLowendDevice = false;

    //ToD rendering effects
    public AnimationCurve DirtyLensFlaresThreshold = AnimationCurve.Linear(0f, 1f, 1f, 0.3f);

    public AnimationCurve SunShaftIntensity = AnimationCurve.Linear(0f, 1f, 1f, 5f);
    public Gradient SunShaftColor = new Gradient();

    // Sky Animation
    public List<int> FrameHour = new List<int>();
    public List<Texture> FrameTex = new List<Texture>();
    public List<Flare> FrameFlares = new List<Flare>();

    /// <summary>
    /// Real seconds left until the clock comes back to StartTime; -1 marks it unset so Awake fills
    /// in DayLength.
    /// </summary>
    [HideInInspector]
    [NonSerialized]
    public float timeLeft = -1f;
    /// <summary>
    /// Real seconds of energy left; counts down with time and is clamped at 0, with -1 marking it
    /// unset for Awake.
    /// </summary>
    float EnergyTTL = -1f;

    /// <summary>
    /// Backing field that updateTimeOfTheDay writes directly in its withCheat branch so that no
    /// change event fires.
    /// </summary>
    TimeOfTheDay currentDayTime = TimeOfTheDay.Night;
    bool dayIsSet;
    /// <summary>
    /// Localization key shown once by Update when no UI or gameplay state blocks it, then cleared.
    /// </summary>
    string requestedMessage;

    public TimeOfTheDay CurrentDayTime
    {
        get
        {
            return currentDayTime;
        }
        set
        {
            // Comparing first keeps repeated writes of the same phase from raising the event every
            // frame.
            if (currentDayTime != value)
            {
                currentDayTime = value;
                if (OnTimeOfTheDayChanged != null)
                {
                    OnTimeOfTheDayChanged.Invoke(currentDayTime);
                }
            }
        }
    }

    public byte CurrentHour
    {
        get
        {
            // Example: StartTime 10, DayLength 600, timeLeft 150 gives an elapsed fraction of
            // 0.75, or 18 hours, so 10 + 18 = 28 wraps to 4. The largest sum, 23 + 24 = 47, still
            // fits in a byte before the wrap.
            byte res = (byte)(StartTime + Mathf.FloorToInt((1 - timeLeft / DayLength) * 24));
            if (res > 23) res -= 24;
            return res;
        }
    }

    public float curMinutes
    {
        get
        {
            // Fractional minutes since midnight; with the same example, 28 hours wraps to 4 and
            // becomes 240 minutes.
            float res = StartTime + (1 - timeLeft / DayLength) * 24;
            if (res >= 24) res -= 24;
            res *= 60;
            return res;
        }
    }

    public int CurrentFullTime
    {
        get
        {
            int day = GameClient.player.PlayerData.Day;
            float min = curMinutes;
            // Clock times before StartTime, or an exhausted timeLeft, count toward the following
            // day. Example: Day 3, StartTime 10, clock at 04:00 gives day 4, so 4 * 1440 + 240 =
            // 6000.
            if (min < StartTime * 60 || timeLeft <= 0f)
                day += 1;
            return day * 60 * 24 + Mathf.FloorToInt(min);
        }
    }

    public int CurrentFrameIndex { get; private set; }

    static DayController _S;
    /// <summary>
    /// Lazily found singleton, cached after the first lookup and cleared in OnDestroy.
    /// </summary>
    public static DayController S
    {
        get
        {
            if (_S == null)
                _S = FindObjectOfType<DayController>();
            return _S;
        }
    }

    /// <summary>
    /// Checks only the cached field, so it stays false until Awake or the S getter has run.
    /// </summary>
    public static bool HasInstance()
    {
        return _S != null;
    }

    GlobalPlayerData globalPlayerData;
    FPSPlayer fpsPlayer;

    // Sky Domes
    GameObject skydomeObject;
    Transform skydomeTransform;
    MeshRenderer skydomeRenderer;
    Texture skyTex0, skyTex1;

    float energyDuration;

    /// <summary>
    /// Converts EnergyReductionHours game hours into real seconds; 8 hours with DayLength 600 gives
    /// 200 seconds.
    /// </summary>
    void initializeEnergyDuration()
    {
        float hourDuration = DayLength / 24.0f;
        energyDuration = GameSettings.S.EnergyReductionHours * hourDuration;
    }

    /// <summary>
    /// Ratio of energy left, 1 when full and 0 when empty; it depends on initializeEnergyDuration
    /// having set energyDuration.
    /// </summary>
    public float GetEnergyFactor()
    {
        return EnergyTTL / energyDuration;
    }

    /// <summary>
    /// Factors above 1, such as a stamina boost, are kept because only negative results are
    /// clamped.
    /// </summary>
    public void SetEnergyFactor(float factor)
    {
        EnergyTTL = factor * energyDuration;
        if (EnergyTTL < 0)
            EnergyTTL = 0;
    }

    /// <summary>
    /// Energy duration must be set before SetEnergyFactor multiplies by it, and timeLeft and
    /// EnergyTTL are reset only when they still hold -1, so values set earlier are kept.
    /// </summary>
    public void Awake()
    {
        if (_S == null)
            _S = this;

        globalPlayerData = GlobalPlayerData.S;
        fpsPlayer = FPSPlayer.Instance;

        initializeEnergyDuration();
        if (timeLeft < 0)
            timeLeft = DayLength;
        if (EnergyTTL < 0)
            SetEnergyFactor(1f * GameClient.player.PlayerData.Boosts.StaminaFactor);

        initializeStartTime();

        // Setup Skydome
        skydomeObject = GameObject.Find("Skydome");
        if (skydomeObject != null)
        {
            skydomeTransform = skydomeObject.transform;
            skydomeRenderer = skydomeObject.GetComponent<MeshRenderer>();
            // Swaps in a copy of the skydome material so the per-frame texture and blend writes in
            // Update change only this copy and not the shared material asset.
            Material skyMatOrig = skydomeRenderer.sharedMaterial;
            skydomeRenderer.sharedMaterial = new Material(skyMatOrig);
            skydomeRenderer.sharedMaterial.CopyPropertiesFromMaterial(skyMatOrig);
            skydomeRenderer.sharedMaterial.name = "SkyMatCopy";
        }

        UsingLowendDevice = Useful.IsJunkDevice() || GlobalPlayerData.S.Settings.IsInCompatibilityMode;

        // Low-end devices use the built-in fog and hide the skydome; other devices turn built-in
        // fog off and render the skybox through the main camera.
        if (UsingLowendDevice)
        {
            RenderSettings.fog = true;

            if(skydomeObject != null)
            {
                skydomeObject.SetActive(false);
            }
        }
        else
        {
            RenderSettings.fog = false;

            Camera.main.clearFlags = CameraClearFlags.Skybox;
            Camera.main.farClipPlane = 2000;

            // Empties the six face texture slots on the active RenderSettings.skybox material
            // itself; no copy is made here.
            string[] skyboxTextures = { "_FrontTex", "_BackTex", "_LeftTex", "_RightTex", "_UpTex", "_DownTex" };
            Material skyboxCopy = RenderSettings.skybox;
            for (int i = 0; i < skyboxTextures.Length; ++i)
            {
                skyboxCopy.SetTexture(skyboxTextures[i], null);
            }
        }
    }

    private Debuffs.FoggyEffect myFog;
    public void Start()
    {
        // Fraction of the day since midnight; StartTime 10 with half the day elapsed gives 10/24 +
        // 0.5 ≈ 0.917.
        float floatTime = (StartTime / 24.0f) + (1.0f - timeLeft / DayLength);
        if (floatTime >= 1.0f) floatTime -= 1.0f;

        if (UsingLowendDevice == true)
        {
            // Low-end fog is applied as a lasting, isolated debuff whose SlowMultiplicator
            // SetLowendColors updates each frame.
            myFog = new Debuffs.FoggyEffect(LowendFogDistanceMult.Evaluate(floatTime), 10f);
            myFog.LastingForever = true;
            myFog.IsIsolated = true;
            GameClient.player.PlayerData.ApplyDebuff(myFog);
        }

        // Property IDs and the skybox's starting colors are cached so later color writes are cheap
        // and OnDestroy can restore the originals.
        shaderPropIDTint = Shader.PropertyToID("_Tint");
        shaderPropIDFog = Shader.PropertyToID("_Fog");
        defaultSkyboxTint = RenderSettings.skybox.GetColor(shaderPropIDTint);
        defaultSkyboxFog = RenderSettings.skybox.GetColor(shaderPropIDFog);
    }

    /// <summary>
    /// Takes minutes since midnight. Example: 480 with StartTime 10 gives 8 hours, below 10 so 32,
    /// and (32 - 10) / 24 leaves timeLeft = 600 / 12 = 50. Passing withCheat true sets the phase
    /// without raising the event.
    /// </summary>
    public void SetCurrentTime(float time)
    {
        time /= 60f;
        if (time < StartTime) time += 24f;
        timeLeft = (1 - ((time - StartTime) / 24f)) * DayLength;

        updateTimeOfTheDay(CurrentHour, true);
    }

    private Color defaultSkyboxTint = Color.white;
    private Color defaultSkyboxFog = Color.white;
    private int  shaderPropIDTint = -1;
    private int shaderPropIDFog = -1;

    public void SetLowendColors(Color fog, float fogDensity, float fogDistMult, Color skybox, Color ambient)
    {
        RenderSettings.fogDensity = fogDensity;
        myFog.SlowMultiplicator = fogDistMult;
        RenderSettings.fogColor = fog;
        RenderSettings.skybox.SetColor(shaderPropIDTint, skybox);
        RenderSettings.skybox.SetColor(shaderPropIDFog, fog);
        RenderSettings.ambientLight = ambient;
    }

    private bool isOutOfMist = true;
    /// <summary>
    /// High-end path: publishes fog and camera values as global shader vectors and sets the skybox
    /// and ambient colors.
    /// </summary>
    public void SetHighendColors(Color fog, float fogFalloff, float fogDensity, float fogHeight, Color skybox, Color ambient)
    {
        Vector3 pos = FPSPlayer.Instance.mainCamera.transform.position;
        // Exponential height fog at the camera, scaled by 0.001. Example: density 5, falloff 0.1,
        // camera 10 units above fogHeight gives 0.005 * e^-1 ≈ 0.00184.
        float fogAtCamera = 0.001f * fogDensity * Mathf.Exp(-(pos.y - fogHeight) * fogFalloff);

        Shader.SetGlobalVector("g_Fog_FogAtCam_Falloff", new Vector4(fogAtCamera, fogFalloff, 0f, 0f));
        Shader.SetGlobalVector("g_Fog_Color", new Vector4(fog.r, fog.g, fog.b, 0f));
        Shader.SetGlobalVector("g_Fog_CamPos", new Vector4(pos.x, pos.y, pos.z, 0f));

        RenderSettings.fogColor = fog;
        RenderSettings.skybox.SetColor(shaderPropIDTint, skybox);
        RenderSettings.skybox.SetColor(shaderPropIDFog, fog);
        RenderSettings.ambientLight = ambient;

        // The camera-to-world matrix is sent to shaders as four column vectors.
        Matrix4x4 cam2World = FPSPlayer.Instance.mainCamera.cameraToWorldMatrix;

        Shader.SetGlobalVector("_Camera2World0", cam2World.GetColumn(0));
        Shader.SetGlobalVector("_Camera2World1", cam2World.GetColumn(1));
        Shader.SetGlobalVector("_Camera2World2", cam2World.GetColumn(2));
        Shader.SetGlobalVector("_Camera2World3", cam2World.GetColumn(3));
    }

    public void Update()
    {
        if(mistEventData == null)
            mistEventData = Resources.Load<MistEvent>(Useful.GetCurrentMapType() == MapTypes.PRIMARY ? "MistEvent" : "MistEvent2");

        if (mistEventData != null)
        {
            // Mist runs on days divisible by ManualDay, for hours in [ManualStartHour,
            // ManualEndHour). bMistEvent catches the edges, so StartMist and EndMist are each
            // started once per transition and not every frame.
            if ((GameClient.player.PlayerData.Day % mistEventData.ManualDay == 0) && (CurrentHour >= mistEventData.ManualStartHour) && (CurrentHour < mistEventData.ManualEndHour))
            {
                if (bMistEvent == false)
                {
                    StartMist(mistEventData);
                }
                bMistEvent = true;
            }
            else
            {
                if (bMistEvent == true)
                {
                    EndMist(mistEventData.FogHeightSpeed, mistEventData.FogFalloffSpeed, mistEventData.FogDensitySpeed, mistEventData.ColorSpeed, mistEventData.LowendFogDistanceSpeed, mistEventData.LowendFogDensitySpeed);

                }

                bMistEvent = false;
            }

        }


        // Energy and the clock both move by real frame time.
        float delta = Time.deltaTime;

        EnergyTTL -= delta;
        timeLeft -= delta;
        if (EnergyTTL <= 0)
        {
            EnergyTTL = 0;
        }
        // Adds at most one day per frame; SkipHours uses a loop because it can jump more than a
        // day.
        if (timeLeft <= 0)
        {
            timeLeft += DayLength;
            fpsPlayer.FinishCurrentDay();
        }

        // withCheat false, so a phase change raises OnTimeOfTheDayChanged.
        updateTimeOfTheDay(CurrentHour, false);

        // The queued message is shown only when no ad, window, controller, death state or save or
        // purchase report is active, and it is cleared afterwards so it appears once.
        if (GameLauncher.IsAdvertisementBeingShown == false && requestedMessage != null && requestedMessage.Length > 0 && UIWindowsManager.IsAnimating == false && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && QTEController.Instance == null &&
            CraftController.Instance == null &&
            PlaceholderPlacementController.Instance == null &&
            IngameMenuController.Instance == null &&
            (fpsPlayer != null) && fpsPlayer.IsInitialized && !fpsPlayer.IsDead && !fpsPlayer.IsDying &&
            !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch &&
            FatigueController.Instance == null && !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery && !FPSPlayer.ReportFailedIAPTransactionsRecovery &&
            (FPSPlayer.IsHorrificDeath == false)
        )
        {
            UIMessageBox.Show(new UIMessageBoxSettings()
            {
                Mode = UIMessageBox.Modes.OK,
                Message = Locale.Instance.Get(requestedMessage),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
            });

            requestedMessage = null;
        }

        // Same day fraction as in Start, wrapped into 0..1; StartTime 18 with 3/4 elapsed gives
        // 0.75 + 0.75 = 1.5, which becomes 0.5.
        float curFloatTime = (StartTime / 24.0f) + (1.0f - timeLeft / DayLength);
        int iTime = (int)curFloatTime;
        curFloatTime -= iTime;

        if (curFloatTime < 0)
            curFloatTime += 1;

        bool darkNight = GameClient.player.PlayerData.IsDarkNight;

        // Time-of-day coloring is skipped entirely while an outburst is running.
        if (OutburstController.isInstantiated() == false || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst)
        {
            // Dark-night settings replace the normal curves only when the player data reports a
            // dark night.
            DarkNightSettings dns = darkNight ? DarkNightSettings.Instance : null;
            if (UsingLowendDevice)
            {
                // Curves are resampled only when no mist transition is in progress; otherwise the
                // values the coroutines eased are reused.
                if (!isInMist && isOutOfMist)
                {
                    curFogColor = LowendFogColor.Evaluate(curFloatTime);
                    curFogDensity = LowendFogDensity.Evaluate(curFloatTime);
                    // On low-end, curFogHeight holds the fog distance multiplier that
                    // SetLowendColors passes on to the debuff.
                    curFogHeight = LowendFogDistanceMult.Evaluate(curFloatTime);
                    curSkyboxColor = LowendSkyboxGradient.Evaluate(curFloatTime);
                }

                SetLowendColors(curFogColor, curFogDensity, curFogHeight,
                    curSkyboxColor,
                    LowendAmbientLightColor.Evaluate(curFloatTime));
            }
            else
            {
                if (dbgFogGDensity >= 0)
                {
                    SetHighendColors(
                        (darkNight ? dns.FogColor : FogColor).Evaluate(curFloatTime),
                        dbgFogFalloff, dbgFogGDensity, dbgFogHeight,
                        (darkNight ? dns.SkyboxGradient : SkyboxGradient).Evaluate(curFloatTime),
                        (darkNight ? dns.AmbientLightColor : AmbientLightColor).Evaluate(curFloatTime)
                    );
                }
                else
                {
                    if (!isInMist && isOutOfMist)
                    {
                        curFogHeight = (darkNight ? dns.FogHeight : FogHeight).Evaluate(curFloatTime);
                        curFogFalloff = (darkNight ? dns.FogFalloff : FogFalloff).Evaluate(curFloatTime);
                        curFogDensity = (darkNight ? dns.FogDensity : FogDensity).Evaluate(curFloatTime);
                        curSkyboxColor = (darkNight ? dns.SkyboxGradient : SkyboxGradient).Evaluate(curFloatTime);
                        curFogColor = (darkNight ? dns.FogColor : FogColor).Evaluate(curFloatTime);
                    }

                    SetHighendColors(curFogColor, curFogFalloff, curFogDensity, curFogHeight,
                        curSkyboxColor,
                        (darkNight ? dns.AmbientLightColor : AmbientLightColor).Evaluate(curFloatTime)
                    );

                }
            }
        }

        // Stays -1 unless a keyframe segment below matches the current hour.
        CurrentFrameIndex = -1;

        if (skydomeObject != null && !UsingLowendDevice)
        {
            // The skydome follows the camera horizontally but keeps its own height.
            Vector3 pos = FPSPlayer.Instance.mainCamTransform.position;
            pos.y = skydomeTransform.position.y;
            skydomeTransform.position = pos;

            float blendK = 0f;

            if (skydomeRenderer != null)
            {
                // Each hour key needs a matching texture.
                if (FrameHour.Count <= FrameTex.Count)
                {
                    float hour = 24 * curFloatTime;
                    for (int i = 0; i < FrameHour.Count; i++)
                    {
                        float hourFrom = FrameHour[i];
                        // The last key pairs with the first, closing the 24-hour loop.
                        float hourTo = i != FrameHour.Count - 1 ? FrameHour[i + 1] : FrameHour[0];

                        // For a segment that crosses midnight, e.g. keys 22 and 4: hour 23 moves
                        // hourTo to 28, so blendK = 1/6; hour 2 moves hourFrom to -2, so blendK =
                        // 4/6.
                        if (hourTo < hourFrom)
                        {
                            if (hour <= hourFrom)
                            {
                                hourFrom -= 24f;
                            }
                            else
                            {
                                hourTo += 24f;
                            }
                        }

                        if (hour >= hourFrom && hour < hourTo)
                        {
                            Texture tex0 = FrameTex[i];
                            Texture tex1 = i != FrameTex.Count - 1 ? FrameTex[i + 1] : FrameTex[0];

                            blendK = (hour - hourFrom) / (hourTo - hourFrom);

                            // Textures are set only when they change; the water material, if
                            // present, gets the same sky textures and blend.
                            if (skyTex0 != tex0)
                            {
                                skyTex0 = tex0;
                                skydomeRenderer.sharedMaterial.SetTexture("_Tex0", skyTex0);

                                if (TasharenWater.Instance != null)
                                    TasharenWater.Instance.mRen.sharedMaterial.SetTexture("_SkyTex", skyTex0);
                            }

                            if (skyTex1 != tex1)
                            {
                                skyTex1 = tex1;
                                skydomeRenderer.sharedMaterial.SetTexture("_Tex1", skyTex1);

                                if (TasharenWater.Instance != null)
                                    TasharenWater.Instance.mRen.sharedMaterial.SetTexture("_SkyTex2", skyTex1);
                            }

                            skydomeRenderer.sharedMaterial.SetFloat("_BlendK", blendK);

                            if (TasharenWater.Instance != null)
                                TasharenWater.Instance.mRen.sharedMaterial.SetFloat("_BlendK", blendK);

                            CurrentFrameIndex = i;

                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the day at the map's start hour with full, boost-scaled energy, and sets the phase
    /// without raising the event.
    /// </summary>
    public void ResetStartTime()
    {
        initializeStartTime();

        timeLeft = DayLength;
        SetEnergyFactor(1f * GameClient.player.PlayerData.Boosts.StaminaFactor);
        updateTimeOfTheDay(CurrentHour, true);
    }

    /// <summary>
    /// Reads the start hour from the current map's description and falls back to MorningStart when
    /// the map is unknown or the hour is outside 0..23.
    /// </summary>
    void initializeStartTime()
    {
        MapDescription mapDesc = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
        if (mapDesc == null)
        {
            Debug.LogError("Unknown map id is used, so daytime is not loaded: " + GlobalPlayerData.S.CurrentMapID);
        }
        else
        {
            StartTime = mapDesc.DayTime;
        }

        if (StartTime < 0 || StartTime >= 24)
        {
            Debug.LogError("Used starttime is wrong: " + StartTime + ". Using default.");
            StartTime = MorningStart;
        }
    }

    /// <summary>
    /// Hours 6–9 map to Morning, 10–19 to Day, 20–21 to Evening and all others to Night. withCheat
    /// true writes the field directly so listeners are not notified.
    /// </summary>
    void updateTimeOfTheDay(int hour, bool withCheat)
    {
        if (hour >= 6 && hour < 10)
        {
            if (withCheat == false)
            {
                CurrentDayTime = TimeOfTheDay.Morning;
            }
            else
            {
                currentDayTime = TimeOfTheDay.Morning;
            }
        }
        else if (hour >= 10 && hour < 20)
        {
            if (withCheat == false)
            {
                CurrentDayTime = TimeOfTheDay.Day;
            }
            else
            {
                currentDayTime = TimeOfTheDay.Day;
            }
        }
        else if (hour >= 20 && hour < 22)
        {
            if (withCheat == false)
            {
                CurrentDayTime = TimeOfTheDay.Evening;
            }
            else
            {
                currentDayTime = TimeOfTheDay.Evening;
            }
        }
        else
        {
            if (withCheat == false)
            {
                CurrentDayTime = TimeOfTheDay.Night;
            }
            else
            {
                currentDayTime = TimeOfTheDay.Night;
            }
        }
    }

    /// <summary>
    /// Minutes from a saved day and minute to now, with times before StartTime moved to the next
    /// day on both sides. Example: StartTime 10, prevDay 3 at 600 (10:00), now day 3 at 240 (04:00)
    /// becomes day 4, so 1440 - 360 = 1080, or 18 hours.
    /// </summary>
    public int TimeDiff(byte prevDay, float min)
    {
        if (min < (StartTime * 60))
        {
            prevDay += 1;
        }

        float curMinutes = this.curMinutes;
        int day = GameClient.player.PlayerData.Day;

        if (curMinutes < (StartTime * 60))
        {
            day += 1;
        }

        return (day - prevDay) * 60 * 24 + Mathf.FloorToInt(curMinutes - min);
    }

    /// <summary>
    /// A sleep that starts before 06:00 and would end at or after it is cut to end at 06:00; from
    /// hour 2, a request for 8 becomes 4.
    /// </summary>
    public void SleepHours(int amount)
    {
        int hour = CurrentHour;
        int newHour = hour + amount;
        if (newHour >= 24)
            newHour -= 24;
        if (newHour >= 6 && CurrentHour < 6)
        {
            amount = 6 - hour;
            if (amount < 0)
                amount += 24;
        }
        MasterSpawner.S.SkipHours((byte)amount);
        // Moves the clock back by the slept hours in real seconds, e.g. 4 hours with DayLength 600
        // is 100 seconds.
        timeLeft -= DayLength * amount / 24;
        GameClient.player.OnSkippedHours((byte)amount);
        GameClient.player.tasksManager.OnSkippedHours((byte)amount);
    }

    /// <summary>
    /// Advances spawners, outbursts, energy and the clock by whole game hours; the loop finishes
    /// one day for each full DayLength that is crossed.
    /// </summary>
    public void SkipHours(byte amount)
    {
        MasterSpawner.S.SkipHours(amount);
        if (OutburstController.S != null)
        {
            OutburstController.S.SkipHours(amount);
        }
        float delta = DayLength * amount / 24;
        EnergyTTL -= delta;
        timeLeft -= delta;
        if (EnergyTTL <= 0)
        {
            EnergyTTL = 0;
        }
        while (timeLeft <= 0)
        {
            timeLeft += DayLength;
            FPSPlayer.Instance.FinishCurrentDay();
        }
        GameClient.player.OnSkippedHours(amount);
        GameClient.player.tasksManager.OnSkippedHours(amount);
    }

    /// <summary>
    /// Written first by Save; Load reads the energy factor only when this is at least 1.
    /// </summary>
    private static byte version = 1;

    /// <summary>
    /// Puts back the skybox colors cached in Start, zeroes the camera fog vector and releases the
    /// singleton.
    /// </summary>
    public void OnDestroy()
    {
        RenderSettings.skybox.SetColor(shaderPropIDTint, defaultSkyboxTint);
        RenderSettings.skybox.SetColor(shaderPropIDFog, defaultSkyboxFog);

        Shader.SetGlobalVector("g_Fog_FogAtCam_Falloff", new Vector4(0f, 0f, 0f, 0f));

        _S = null;
    }

    /// <summary>
    /// Writes version, minutes since midnight and energy factor, or the buffered values when no
    /// instance exists.
    /// </summary>
    public static void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);
        if (DayController.S != null)
        {
            DayController S = DayController.S;
            writer.Write(S.curMinutes);
            writer.Write(S.EnergyTTL / (float)S.energyDuration);
        }
        else
        {
            writer.Write(SavedMinutes);
            writer.Write(SavedEnergyFactor);
        }
    }

    /// <summary>
    /// Buffers for values loaded while no instance exists, so a later Save writes them back
    /// unchanged.
    /// </summary>
    static float SavedMinutes;
    static float SavedEnergyFactor;
    /// <summary>
    /// initializeStartTime must run before SetCurrentTime because the conversion depends on
    /// StartTime, and initializeEnergyDuration before SetEnergyFactor for the same reason.
    /// </summary>
    public static void Load(System.IO.BinaryReader reader)
    {
        byte ver = reader.ReadByte();

        DayController S = DayController.S;
        if (S != null)
        {
            S.initializeStartTime();
            S.SetCurrentTime(reader.ReadSingle());
            if (ver >= 1)
            {
                S.initializeEnergyDuration();
                S.SetEnergyFactor(reader.ReadSingle());
            }
        }
        else
        {
            SavedMinutes = reader.ReadSingle();
            if (ver >= 1)
                SavedEnergyFactor = reader.ReadSingle();
        }
    }

    /// <summary>
    /// Falls back to a 600-second day without an instance; 2 game hours then gives 50 real seconds.
    /// </summary>
    public static float GHoursToRSeconds(float hours)
    {
        float dayLength = DayController.S != null ? DayController.S.DayLength : 600;
        return hours * dayLength / 24;
    }

    public static float RSecondsToGHours(float time)
    {
        float dayLength = DayController.S != null ? DayController.S.DayLength : 600;
        return time / dayLength * 24;
    }

    public static string GHoursToString(float hours)
    {
        float time = GHoursToRSeconds(hours);
        return RSecondsToString(time);
    }

    /// <summary>
    /// Formats real seconds as game "HH:MM"; 80 seconds with a 600-second day is 3.2 hours, giving
    /// "03:12". Negative input is shown as "00:00".
    /// </summary>
    public static string RSecondsToString(float time)
    {
        if (time < 0) time = 0;
        float dayLength = DayController.S != null ? DayController.S.DayLength : 600;
        float hours = time / dayLength * 24;
        int h = Mathf.FloorToInt(hours);
        float min = (hours - h) * 60;
        return h.ToString("00") + ":" + Mathf.FloorToInt(min).ToString("00");
    }

    /// <summary>
    /// isInMist is true while mist is coming in or held; bMistEvent records whether Update last saw
    /// the mist window open.
    /// </summary>
    bool isInMist = false;
    bool bMistEvent = false;

    /// <summary>
    /// Runs only if no mist is active, then eases each fog value toward the mist target every frame
    /// by a lerp factor of speed * deltaTime, so it approaches the target without a fixed end; it
    /// loops until EndMist clears isInMist.
    /// </summary>
    IEnumerator StartMistHighendCoroutine(MistEvent applyMe)
    {

        if (isInMist == false)
        {
            isInMist = true;
            isOutOfMist = true;
            while (isInMist == true)
            {
                curFogHeight = Mathf.Lerp(curFogHeight, applyMe.FogHeight, applyMe.FogHeightSpeed * Time.deltaTime);
                curFogFalloff = Mathf.Lerp(curFogFalloff, applyMe.FogFalloff, applyMe.FogFalloffSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, applyMe.FogDensity, applyMe.FogDensitySpeed * Time.deltaTime);

                curFogColor = Color.Lerp(curFogColor, applyMe.FogColor, applyMe.ColorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, applyMe.SkyboxColor, applyMe.ColorSpeed * Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }
        }
    }
    /// <summary>
    /// Eases fog back toward the normal curves for the current moment and stops once height,
    /// falloff and density together differ by less than 0.05, which lets Update resample again.
    /// Colors do not count toward that test, and a new StartMist ends the loop by setting isInMist.
    /// </summary>
    IEnumerator EndMistHighendCoroutine(float heightSpeed, float falloffSpeed, float densitySpeed, float colorSpeed)
    {
        if (isInMist == true)
        {
            isInMist = false;
            isOutOfMist = false;
            while (isInMist == false && isOutOfMist == false)
            {
                float curFloatTime = StartTime / 24.0f + (1.0f - timeLeft / DayLength);
                int iTime = (int)curFloatTime;
                curFloatTime -= iTime;

                if (curFloatTime < 0)
                    curFloatTime += 1;

                float trgHeight = FogHeight.Evaluate(curFloatTime);
                float trgFalloff = FogFalloff.Evaluate(curFloatTime);
                float trgDensity = FogDensity.Evaluate(curFloatTime);
                Color trgFogColor = FogColor.Evaluate(curFloatTime);
                Color trgSkyboxColor = SkyboxGradient.Evaluate(curFloatTime);

                curFogHeight = Mathf.Lerp(curFogHeight, trgHeight, heightSpeed * Time.deltaTime);
                curFogFalloff = Mathf.Lerp(curFogFalloff, trgFalloff, falloffSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, trgDensity, densitySpeed * Time.deltaTime);

                curFogColor = Color.Lerp(curFogColor, trgFogColor, colorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, trgSkyboxColor, colorSpeed * Time.deltaTime);

                isOutOfMist = Mathf.Abs(curFogHeight - trgHeight) + Mathf.Abs(curFogFalloff - trgFalloff) + Mathf.Abs(curFogDensity - trgDensity) < 0.05f;

                yield return new WaitForFixedUpdate();
            }
        }
    }

    /// <summary>
    /// Low-end version of the mist ease-in; it drives distance, density and colors but not falloff.
    /// </summary>
    IEnumerator StartMistLowendCoroutine(MistEvent applyMe)
    {
        if (isInMist == false)
        {
            isInMist = true;
            isOutOfMist = true;
            while (isInMist == true)
            {
                curFogHeight = Mathf.Lerp(curFogHeight, applyMe.LowendFogDistance, applyMe.LowendFogDistanceSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, applyMe.LowendFogDensity, applyMe.LowendFogDensitySpeed * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, applyMe.LowendFogColor, applyMe.ColorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, applyMe.LowendSkyboxColor, applyMe.ColorSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Low-end version of the mist ease-out; it converges on distance and density only.
    /// </summary>
    IEnumerator EndMistLowendCoroutine(float distanceSpeed, float densitySpeed, float colorSpeed)
    {
        if (isInMist == true)
        {
            isInMist = false;
            isOutOfMist = false;
            while (isInMist == false && isOutOfMist == false)
            {
                float curFloatTime = StartTime / 24.0f + (1.0f - timeLeft / DayLength);
                int iTime = (int)curFloatTime;
                curFloatTime -= iTime;

                if (curFloatTime < 0)
                    curFloatTime += 1;

                float trgHeight = LowendFogDistanceMult.Evaluate(curFloatTime);
                float trgDensity = LowendFogDensity.Evaluate(curFloatTime);
                Color trgFogColor = LowendFogColor.Evaluate(curFloatTime);
                Color trgSkyboxColor = LowendSkyboxGradient.Evaluate(curFloatTime);

                curFogHeight = Mathf.Lerp(curFogHeight, trgHeight, distanceSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, trgDensity, densitySpeed * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, trgFogColor, colorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, trgSkyboxColor, colorSpeed * Time.deltaTime);

                isOutOfMist = Mathf.Abs(curFogHeight - trgHeight) + Mathf.Abs(curFogDensity - trgDensity) < 0.05f;

                yield return new WaitForFixedUpdate();
            }
        }
    }

    /// <summary>
    /// Chooses the coroutine set that matches the device path picked in Awake.
    /// </summary>
    public void StartMist(MistEvent applyMe)
    {
        if (UsingLowendDevice)
        {
            StartCoroutine(StartMistLowendCoroutine(applyMe));
        }
        else
        {
            StartCoroutine(StartMistHighendCoroutine(applyMe));
        }
    }


    /// <summary>
    /// Only the speeds for the active device path are used; the others are ignored.
    /// </summary>
    public void EndMist(float heightSpeed, float falloffSpeed, float densitySpeed, float colorSpeed, float lowendDistanceSpeed, float lowendDensitySpeed)
    {
        if (UsingLowendDevice)
        {
            StartCoroutine(EndMistLowendCoroutine(lowendDistanceSpeed, lowendDensitySpeed, colorSpeed));
        }
        else
        {
            StartCoroutine(EndMistHighendCoroutine(heightSpeed, falloffSpeed, densitySpeed, colorSpeed));
        }

    }

}

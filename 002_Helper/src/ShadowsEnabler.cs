/*
 * Applies per-light shadow settings from the inspector and, each frame, hides the light and its
 * lamp objects when the player is too far away or it is daytime. Every live instance sits in a
 * static set so ReconfigureShadows can reapply settings to all of them, for example after the
 * shadow option in the player settings changes. Awake caches the light and settings and registers
 * the instance; Start caches the player and day controller that Update needs; OnDestroy
 * unregisters it. A root-level directional light also publishes itself through the static
 * DirectionalLight property.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowsEnabler : MonoBehaviour
{
    private const byte MinDayHour = 5;
    /// <summary>
    /// Day runs from hour 5 up to and including hour 21, since the check uses hour &lt; 22.
    /// </summary>
    private const byte MaxDayHour = 22;

    public bool     CanBeDisabled;
    public bool     DisableDuringDay;

    public LightShadows ShadowType = LightShadows.Soft;
    public float    ShadowStrength = 0.5f;
    public float    ShadowBias = 0.05f;
    public float    ShadowSoftness = 4f;
    public float    ShadowSoftnessFade = 1f;

    public bool     UseShadowStrengthCurve = false;
    /// <summary>
    /// Keys sit at 0 and 1, and the curve is evaluated at curMinutes / 60, so 30 minutes evaluates
    /// at 0.5.
    /// </summary>
    public AnimationCurve   ShadowStrenghtCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 0.7f, 1, 0));
    public GameObject[] LampObjects = new GameObject[0];

    private Light           lightSource;
    private GlobalPlayerData globalPlayerData;
    private DayController   dayController;
    private Transform       myTransform;
    private Transform       playerTransform;
    private bool            bVisible = true;

    // ============================================================
    // static
    private static HashSet<ShadowsEnabler> set = new HashSet<ShadowsEnabler>();

    public static Light DirectionalLight { get; set; }
    public static void ReconfigureShadows()
    {
        foreach (var script in set)
        {
            script.overrideLightSourceSettings();
            script.updateShadowStrength();
        }
    }
    // ------------------------------------------------------------
    private void Awake()
    {
        globalPlayerData = GlobalPlayerData.S;
        myTransform = transform;
        // The legacy light property gives the attached Light, or null when there is none; every
        // method below checks for that null.
        lightSource = light;

        if (lightSource != null && lightSource.type == LightType.Directional && lightSource.transform.parent == null)
        {
            DirectionalLight = lightSource;
        }

        overrideLightSourceSettings();
        updateShadowStrength();
        set.Add(this);
    }
    // ------------------------------------------------------------
    private void Start()
    {
        playerTransform = FPSPlayer.Instance.CachedTransform;
        dayController = DayController.S;
    }
    // ------------------------------------------------------------
    private void OnDestroy()
    {
        if (lightSource == DirectionalLight)
            DirectionalLight = null;

        set.Remove(this);
    }
    // ------------------------------------------------------------
    private void Update()
    {
        // Runs every frame regardless of visibility, so the curve keeps following the time of day.
        updateShadowStrength();

        if (lightSource != null)
        {
            if (CanBeDisabled || DisableDuringDay)
            {
                bool visible = true;

                if (CanBeDisabled)
                {
                    float visDist = globalPlayerData.Settings.VisibilityDistance;
                    // Compares squared lengths to avoid a square root; a visibility distance of 50
                    // allows a squared distance up to 2500.
                    visible = (myTransform.position - playerTransform.position).sqrMagnitude <= visDist * visDist;
                }
                
                // The hour is checked only when the light is still in range, so distance hiding
                // takes priority.
                if (DisableDuringDay && visible)
                {
                    byte   hour = dayController.CurrentHour;
                    bool isDay = (hour >= MinDayHour) && (hour < MaxDayHour);
                    visible = !isDay;
                }
                
                // The light and lamps are switched only when visibility changes, not on every
                // frame.
                if (bVisible != visible)
                {
                    bVisible = visible;
                    lightSource.enabled = bVisible;

                    for (int i = 0; i < LampObjects.Length; i++)
                    {
                        var lampObj = LampObjects[i];
                        lampObj.SetActive(bVisible);
                    }
                }
            }
        }
    }
    // ------------------------------------------------------------
    private void overrideLightSourceSettings()
    {
        if (lightSource != null)
        {
            if (globalPlayerData.Settings.AllowShadows)
            {
                lightSource.shadows = ShadowType;
                lightSource.shadowStrength = ShadowStrength;        
                lightSource.shadowBias = ShadowBias;        
                lightSource.shadowSoftness = ShadowSoftness;        
                lightSource.shadowSoftnessFade = ShadowSoftnessFade;        
            }
            else
            {
                // With shadows off, only the shadow type changes; the other shadow values are left
                // as they were.
                lightSource.shadows = LightShadows.None;
            }
        }
    }

    // ------------------------------------------------------------
    private void updateShadowStrength()
    {
        // Reads DayController.S directly rather than the cached field, which is still unset when
        // Awake calls this before Start.
        if (UseShadowStrengthCurve && lightSource != null && globalPlayerData.Settings.AllowShadows && DayController.S != null)
        {
            // When the curve is on, its clamped value replaces the fixed ShadowStrength on every
            // call.
            lightSource.shadowStrength = Mathf.Clamp01( ShadowStrenghtCurve.Evaluate( DayController.S.curMinutes / 60.0f ) );
        }
    }

    // ------------------------------------------------------------
};

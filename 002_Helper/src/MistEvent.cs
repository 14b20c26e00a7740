/*
 * Holds the fog, skybox and colour settings for a mist, with a speed for each, plus a manual day
 * and hour window. Start hands the whole component to DayController.StartMist, and OnDestroy
 * passes only the speed values to EndMist.
 */
using UnityEngine;

public class MistEvent : MonoBehaviour
{
    public float FogHeight = 10f;
    public float FogHeightSpeed = 1;
    public float FogFalloff = 2;
    public float FogFalloffSpeed = 1;
    public float FogDensity = 2;
    public float FogDensitySpeed = 1;
    public float LowendFogDensity = 2;
    public float LowendFogDensitySpeed = 1;
    public float LowendFogDistance = 2;
    public float LowendFogDistanceSpeed = 1;

    public Color SkyboxColor = Color.grey;
    public Color LowendSkyboxColor = Color.grey;
    public Color FogColor = Color.cyan;
    public Color LowendFogColor = Color.cyan;
    public float ColorSpeed = 1f;

    public int ManualDay = 7;
    public byte ManualStartHour = 10;
    public byte ManualEndHour = 12;

    private void Start()
    {
        if (DayController.S != null)
        {
            DayController.S.StartMist(this);
        }
    }

    private void OnDestroy()
    {
        // Both calls are skipped when DayController.S is null, so without one the component does
        // nothing.
        if (DayController.S != null)
        {
            DayController.S.EndMist(FogHeightSpeed, FogFalloffSpeed, FogDensitySpeed, ColorSpeed, LowendFogDistanceSpeed, LowendFogDensitySpeed);
        }
    }
}

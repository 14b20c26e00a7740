/*
 * Holds screen-space ambient occlusion settings as inspector fields; the class has no methods, so
 * the values act only where other code reads them.
 */
using UnityEngine;

public class SSAOEnabler : CachedMonoBehaviour
{
    public bool useDownsampling;
    public bool halfSampling;

    [Range(0.5f, 5f)] public float occlusionIntensity = 0.77f;
    [Range(0f, 1f)]   public float colorBleedAmount = 0.905f;

    [Range(0.02f, 5f)] public float  radius = 0.61f;
    [Range(1f, 6f)]  public float  sampleDistributionCurve = 3.74f;
    /// <summary>
    /// Unlike the other float fields, the draw distance and fade size have no Range limits in the
    /// inspector.
    /// </summary>
    public float drawDistance = 60f;
    public float drawDistanceFadeSize = 50f;

    [Range(-0.2f, 0.5f)] public float  bias = -0.088f;

    [Range(1, 5)]       public float  zThickness = 2.73f;
    [Range(0.1f, 3f)]   public float  bilateralDepthTolerance = 0.67f;
    [Range(0.1f, 3f)]   public float  brightnessThreshold = 0.46f;
    public bool       reduceSelfBleeding = true;

    public bool       preserveDetails = true;
}

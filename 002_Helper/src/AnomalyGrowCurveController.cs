/*
 * Drives a random anomaly's growth over time. GrowCurveValue divides the time since Awake by
 * GrowTime, samples GrowCurve there and clamps the result to 0..1. DamageGrowCoeff and MyScale use
 * myAnomaly's own GrowCurveValue when an anomaly is set, and each Update applies MyScale and works
 * out mySize from it.
 */
using Anomalies;
using UnityEngine;

/// <summary>
/// How a random anomaly grows: GrowCurve gives its growth (0..1) over GrowTime seconds, which
/// scales its damage and, through ScaleModCurve, its size.
/// </summary>
public class AnomalyGrowCurveController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
	public AnimationCurve GrowCurve = new AnimationCurve();
	public AnimationCurve ScaleModCurve = new AnimationCurve();
	public float GrowTime = 600f;
	/// <summary>Damage factor at full growth.</summary>
	public float MaxDamageGrowCoeff = 2f;

	public float mySize = 1f;
	private float startTime;

	public float GrowCurveValue
	{
		get
		{
			// With no curve keys or a non-positive GrowTime, growth stays at 0.
			if (GrowCurve.length == 0 || GrowTime <= 0f)
				return 0f;
			return Mathf.Clamp01(GrowCurve.Evaluate((Time.time - startTime) / GrowTime));
		}
	}

	public float DamageGrowCoeff
	{
		// Lerps from 1 to MaxDamageGrowCoeff: with the default 2 and growth 0.5 the factor is 1.5.
		get { return Mathf.Lerp(1f, MaxDamageGrowCoeff, myAnomaly != null ? myAnomaly.GrowCurveValue : GrowCurveValue); }
	}

	public Vector3 MyScale
	{
		get
		{
			Vector3 origScale = myAnomaly != null ? myAnomaly.OrigScale : Vector3.one;
			// With no ScaleModCurve keys the original scale is kept unchanged.
			float factor = ScaleModCurve.length > 0 ? ScaleModCurve.Evaluate(myAnomaly != null ? myAnomaly.GrowCurveValue : GrowCurveValue) : 1f;
			return origScale * factor;
		}
	}

	protected virtual void Awake()
	{
		startTime = Time.time;
	}

	protected virtual void Update()
	{
		if (myAnomaly == null)
			return;
		Vector3 scale = MyScale;
		CachedTransform.localScale = scale;
		Vector3 origScale = myAnomaly.OrigScale;
		float origMax = Mathf.Max(origScale.x, origScale.z);
		// Scales OrigSize by how much the larger horizontal axis grew: original (2,1,2) with
		// OrigSize 2 and a new scale of (3,1,3) gives 2*3/2 = 3. A zero original axis keeps
		// OrigSize.
		mySize = origMax > 0f ? myAnomaly.OrigSize * Mathf.Max(scale.x, scale.z) / origMax : myAnomaly.OrigSize;
	}
}

using UnityEngine;

/// <summary>
/// Runs a value from StartValue to TargetValue over Duration seconds along an animation curve (a
/// straight line without one). The curve is read over 0..1 of the run. Time is real time or game
/// time, as chosen at construction.
/// </summary>
public class CustomInterpolator
{
	private readonly AnimationCurve curve;
	private readonly bool bUseRealTime;
	private float startTime;
	private bool bStarted;
	private bool bEnded;

	public float StartValue = 0f;
	public float TargetValue = 1f;
	public float Duration = 1f;

	public CustomInterpolator(AnimationCurve curve, bool bUseRealTime = false)
	{
		this.curve = curve;
		this.bUseRealTime = bUseRealTime;
	}

	public CustomInterpolator(float duration, float startValue, float targetValue, bool bUseRealTime = false)
	{
		this.bUseRealTime = bUseRealTime;
		Duration = duration;
		StartValue = startValue;
		TargetValue = targetValue;
	}

	/// <summary>
	/// True from Start until a GetValue has returned the end value or Stop is called.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return bStarted && !bEnded;
		}
	}

	/// <summary>
	/// Seconds run since Start, at most Duration; 0 when not started.
	/// </summary>
	public float TimePassed
	{
		get
		{
			return bStarted ? Mathf.Min(getElapsedTime(), Duration) : 0f;
		}
	}

	public void Start()
	{
		startTime = getTime();
		bStarted = true;
		bEnded = false;
	}

	public void Stop()
	{
		bStarted = false;
	}

	/// <summary>
	/// The value at the current point of the run, moved on by timeOffset seconds. Before the start
	/// it is StartValue, after the end TargetValue.
	/// </summary>
	public float GetValue(float timeOffset = 0f)
	{
		float elapsed = bStarted ? getElapsedTime() + timeOffset : 0f;
		float factor = Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f;
		bEnded |= bStarted && factor >= 1f;
		float curveValue = curve != null && curve.length > 0 ? curve.Evaluate(factor) : factor;
		return StartValue + (TargetValue - StartValue) * curveValue;
	}

	private float getTime()
	{
		return bUseRealTime ? Time.realtimeSinceStartup : Time.time;
	}

	private float getElapsedTime()
	{
		return getTime() - startTime;
	}
}

using UnityEngine;

/// <summary>
/// A bar showing a value between a minimum and a maximum: the Bar sprite's width is the full width
/// times the value's share of the range (Background keeps the full width).
/// </summary>
public class ProgressBar : UIControl
{
	public UISprite Bar;
	public UISprite Background;

	/// <summary>
	/// How fast an animated change moves, in shares of the range per second.
	/// </summary>
	public float AnimationSpeed = 1.0f;

	private int fullWidth = -1;
	private float progress = 1.0f;
	private float targetProgress = 1.0f;

	public float Progress
	{
		get
		{
			return progress;
		}
	}

	/// <summary>
	/// Shows value within min..max; bAnimated moves the bar there over time instead of at once.
	/// </summary>
	public void SetProgress(float value, float min = 0.0f, float max = 1.0f, bool bAnimated = false)
	{
		float range = max - min;
		targetProgress = range != 0.0f ? Mathf.Clamp01((value - min) / range) : 0.0f;
		if (!bAnimated)
		{
			progress = targetProgress;
		}
		applyProgress();
	}

	/// <summary>
	/// Scales the bar (from its full width) and the background.
	/// </summary>
	public void ScaleContents(float k)
	{
		fullWidth = Mathf.RoundToInt(getFullWidth() * k);
		Bar.height = Mathf.RoundToInt(Bar.height * k);
		if (Background != null)
		{
			Background.width = Mathf.RoundToInt(Background.width * k);
			Background.height = Mathf.RoundToInt(Background.height * k);
		}
		applyProgress();
	}

	public float GetScaleWidthDelta(float k)
	{
		return UI.GetScaleDelta(getFullWidth(), k);
	}

	public float GetScaleHeightDelta(float k)
	{
		return UI.GetScaleDelta(Bar.height, k);
	}

	protected override void Awake()
	{
		base.Awake();
		if (Bar != null)
		{
			getFullWidth();
		}
	}

	protected virtual void Update()
	{
		if (progress != targetProgress)
		{
			progress = Mathf.MoveTowards(progress, targetProgress, AnimationSpeed * Time.deltaTime);
			applyProgress();
		}
	}

	private int getFullWidth()
	{
		if (fullWidth < 0)
		{
			fullWidth = Bar.width;
		}
		return fullWidth;
	}

	private void applyProgress()
	{
		Bar.width = Mathf.RoundToInt(getFullWidth() * progress);
	}
}

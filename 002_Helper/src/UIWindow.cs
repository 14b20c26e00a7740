using System;
using UnityEngine;

/// <summary>
/// Base of the game's windows. UIWindowsManager opens, hides, restores and closes them; each of those
/// runs as an animation of the window (a fade of its panel, a scale, or a slide from the top) over
/// AnimationDuration seconds of real time, or at once for NONE, and reports its end back to the
/// manager.
/// </summary>
public class UIWindow : CachedMonoBehaviour
{
	public enum AnimationTypes
	{
		NONE = 0,
		FADE,
		FADE_AND_SCALE,
		TOP,
		RANDOM
	}

	public enum AnimationActions
	{
		WINDOW_OPENING = 0,
		WINDOW_CLOSURE,
		WINDOW_HIDING,
		WINDOW_RESTORING
	}

	/// <summary>
	/// Atlases used only by this window; the manager unloads them when the window goes.
	/// </summary>
	public UIAtlas[] AtlasesToUnload = new UIAtlas[0];

	/// <summary>
	/// Length of an opening, hiding, restoring or closure animation, in seconds.
	/// </summary>
	public float AnimationDuration = 0.25f;

	private const float scaleFrom = 0.5f;

	private bool bAnimating;
	private AnimationActions currentAnimationAction;
	private AnimationTypes currentAnimationType = AnimationTypes.FADE_AND_SCALE;
	private float animationStartTime;
	private Vector3 restingPosition;
	private Vector3 restingScale = Vector3.one;
	private UIPanel panel;

	public bool IsAnimating
	{
		get
		{
			return bAnimating;
		}
	}

	/// <summary>
	/// The animation type of the last opening or closure (never RANDOM); hiding and restoring reuse it.
	/// </summary>
	public AnimationTypes CurrentAnimationType
	{
		get
		{
			return currentAnimationType;
		}
	}

	public Type GetWindowType()
	{
		return GetType();
	}

	/// <summary>
	/// An embedded window is part of a screen (e.g. a menu page) rather than a window over it.
	/// </summary>
	public virtual bool IsEmbedded()
	{
		return false;
	}

	public virtual void Close(AnimationTypes animationType)
	{
		UIWindowsManager.CloseWindow(this, animationType, false);
	}

	/// <summary>
	/// The back button closes the window by default.
	/// </summary>
	public virtual void OnAndroidBackButtonClick()
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// Starts an animation for the manager. RANDOM picks one of the animated types; NONE ends at once.
	/// </summary>
	public void StartAnimation(AnimationActions animationAction, AnimationTypes animationType)
	{
		if (!bAnimating)
		{
			restingPosition = CachedTransform.localPosition;
			restingScale = CachedTransform.localScale;
		}
		if (animationType == AnimationTypes.RANDOM)
		{
			animationType = (AnimationTypes)UnityEngine.Random.Range((int)AnimationTypes.FADE, (int)AnimationTypes.TOP + 1);
		}
		currentAnimationAction = animationAction;
		currentAnimationType = animationType;
		if (animationAction == AnimationActions.WINDOW_RESTORING)
		{
			CachedGameObject.SetActive(true);
		}
		bAnimating = true;
		animationStartTime = Time.realtimeSinceStartup;
		if (animationType == AnimationTypes.NONE || AnimationDuration <= 0.0f)
		{
			finishAnimation();
		}
		else
		{
			applyAnimationState(0.0f);
		}
	}

	protected virtual void Awake()
	{
		panel = GetComponent<UIPanel>();
		UICamera.onScreenResize += onScreenResize;
	}

	protected virtual void Update()
	{
		if (bAnimating)
		{
			tickAnimation();
		}
	}

	/// <summary>
	/// One frame of the running animation; the animation ends when its time is over.
	/// </summary>
	protected virtual void tickAnimation()
	{
		if (!bAnimating)
			return;
		float progress = Mathf.Clamp01((Time.realtimeSinceStartup - animationStartTime) / AnimationDuration);
		applyAnimationState(progress);
		if (progress >= 1.0f)
		{
			finishAnimation();
		}
	}

	/// <summary>
	/// Called by UICamera when the screen size changes; windows lay themselves out again.
	/// </summary>
	protected virtual void onScreenResize()
	{
	}

	protected virtual void OnDestroy()
	{
		UICamera.onScreenResize -= onScreenResize;
		if (bAnimating)
		{
			// A window destroyed in the middle of an animation would leave the input blocked.
			bAnimating = false;
			UI.IsInputBlocked = false;
		}
		UIWindowsManager.OnWindowDestroy(this);
	}

	/// <summary>
	/// Sets the look for the animation's progress (0 to 1): opening and restoring come in, hiding
	/// and closure go out.
	/// </summary>
	private void applyAnimationState(float progress)
	{
		bool bIncoming = currentAnimationAction == AnimationActions.WINDOW_OPENING ||
						 currentAnimationAction == AnimationActions.WINDOW_RESTORING;
		float shown = bIncoming ? progress : 1.0f - progress;
		// Only what the animation type changes is touched, so a window may place itself meanwhile.
		switch (currentAnimationType)
		{
			case AnimationTypes.FADE:
				setAlpha(shown);
				break;
			case AnimationTypes.FADE_AND_SCALE:
				setAlpha(shown);
				CachedTransform.localScale = restingScale * Mathf.Lerp(scaleFrom, 1.0f, shown);
				break;
			case AnimationTypes.TOP:
				Vector3 position = restingPosition;
				position.y += (1.0f - shown) * UI.LogicalHeight;
				CachedTransform.localPosition = position;
				break;
		}
	}

	private void setAlpha(float alpha)
	{
		if (panel != null)
		{
			panel.alpha = alpha;
		}
	}

	private void finishAnimation()
	{
		applyAnimationState(1.0f);
		bAnimating = false;
		AnimationActions action = currentAnimationAction;
		if (action == AnimationActions.WINDOW_HIDING)
		{
			CachedGameObject.SetActive(false);
			// The hidden window keeps its resting look for the restore to start from.
			currentAnimationAction = AnimationActions.WINDOW_RESTORING;
			applyAnimationState(1.0f);
		}
		UIWindowsManager.ReportWindowAnimationFinish(this, action);
	}
}

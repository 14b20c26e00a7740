using System;
using UnityEngine;

/// <summary>
/// A horizontal slider: a thumb on a track of TrackWidth, its position a factor from 0 to 1 shown
/// by the thumb and the filled bar. Pressing or dragging on it moves the thumb under the pointer
/// and reports to OnValueChanged.
/// </summary>
public class UICustomSlider : UIControl
{
	public UILabel TitleLabel;
	public UILabel MinValueLabel;
	public UILabel MaxValueLabel;
	public UISprite Thumb;
	public UISprite Foreground;

	public float TrackWidth = 300.0f;

	public Action<UICustomSlider> OnValueChanged;

	private float factorValue;
	private float additionalDragDelta;

	/// <summary>
	/// The slider's position from 0 (left) to 1 (right); setting it from code does not report.
	/// </summary>
	public float FactorValue
	{
		get
		{
			return factorValue;
		}
		set
		{
			factorValue = Mathf.Clamp01(value);
			Useful.RepositionX(Thumb.cachedTransform, (factorValue - 0.5f) * TrackWidth);
			Foreground.width = Mathf.RoundToInt(factorValue * TrackWidth);
		}
	}

	/// <summary>
	/// An offset added to the pointer's x, for a slider whose window was moved from where the pointer
	/// positions are measured.
	/// </summary>
	public void SetAdditionalDragDelta(float delta)
	{
		additionalDragDelta = delta;
	}

	/// <summary>
	/// NGUI's press message: the thumb jumps under the pointer.
	/// </summary>
	public void OnPress(bool isPressed)
	{
		if (isPressed && bVisible)
		{
			moveTo(UI.GetCursorPosition().x);
		}
	}

	/// <summary>
	/// NGUI's drag message: the thumb follows the pointer.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		if (bVisible)
		{
			moveTo(UI.GetCursorPosition().x);
		}
	}

	private void moveTo(float cursorX)
	{
		// The pointer's x relative to the track's left end, through the parents up to the UI root.
		float x = cursorX + additionalDragDelta;
		for (Transform t = CachedTransform; t != null && t.GetComponent<UIRoot>() == null; t = t.parent)
		{
			x -= t.localPosition.x;
		}
		float newValue = Mathf.Clamp01((x + TrackWidth * 0.5f) / TrackWidth);
		if (newValue != factorValue)
		{
			FactorValue = newValue;
			if (OnValueChanged != null)
			{
				OnValueChanged(this);
			}
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// A pain flash over the screen: a coloured mask texture that fades in and out over the fade time.
/// When it has faded (or is removed) it hides and reports to OnFaded, so the owner can reuse it.
/// </summary>
public class UIPain : MonoBehaviour
{
	public UITexture Texture;

	public Action<UIPain> OnFaded;

	private const string masksFolder = "/Masks/";

	private float startTime;
	private float duration;
	private bool bFading;
	private Color color = Color.white;

	/// <summary>
	/// Starts the flash: full colour halfway through fadeTime, gone at its end.
	/// </summary>
	public void FadeIn(Color color, float fadeTime, string maskTextureName)
	{
		this.color = color;
		duration = Mathf.Max(fadeTime, 0.0f);
		startTime = Time.time;
		bFading = true;
		UI.LoadDynamicTexture(Texture, masksFolder + maskTextureName);
		Texture.color = color;
		Texture.alpha = 0.0f;
		Texture.Visible = true;
		if (duration == 0.0f)
		{
			finish();
		}
	}

	/// <summary>
	/// Ends the flash at once.
	/// </summary>
	public void Remove()
	{
		if (bFading)
		{
			finish();
		}
	}

	private void Update()
	{
		if (!bFading)
			return;
		float progress = (Time.time - startTime) / duration;
		if (progress >= 1.0f)
		{
			finish();
			return;
		}
		// Up to the full colour in the first half, back down in the second.
		Texture.alpha = color.a * (1.0f - Mathf.Abs(progress * 2.0f - 1.0f));
	}

	private void finish()
	{
		bFading = false;
		Texture.alpha = 0.0f;
		Texture.Visible = false;
		if (OnFaded != null)
		{
			OnFaded(this);
		}
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(Texture);
	}
}

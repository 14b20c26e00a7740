using UnityEngine;

/// <summary>
/// A popup message of the HUD: a label with an optional icon (a texture on a background sprite with
/// an overlay sprite) beside it.
/// </summary>
public class UIPopupLabel : UIControl
{
	public enum IconAlignTypes
	{
		LEFT = 0
	}

	public UILabel Label;
	public UITexture DynamicTexture;
	public UISprite BackgroundIcon;
	public UISprite OverlayIcon;

	/// <summary>
	/// Room between the text and the icon.
	/// </summary>
	public float IconSpacing = 8.0f;

	private bool bHasIcon;

	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			bVisible = value;
			Label.Visible = bVisible;
			showIcon(bVisible && bHasIcon);
		}
	}

	/// <summary>
	/// Shows the icon iconFolder/iconName beside the text (an empty name shows none); empty sprite
	/// names leave the background or the overlay out.
	/// </summary>
	public void SetDynamicIcon(string iconFolder, string iconName, string backgroundSpriteName, string overlaySpriteName,
							   IconAlignTypes alignType)
	{
		bHasIcon = !string.IsNullOrEmpty(iconName);
		if (!bHasIcon)
		{
			UITexturesManager.Unload(DynamicTexture);
			showIcon(false);
			return;
		}
		UI.LoadDynamicTexture(DynamicTexture, "/" + iconFolder + "/" + iconName);
		BackgroundIcon.spriteName = backgroundSpriteName;
		OverlayIcon.spriteName = overlaySpriteName;
		showIcon(bVisible);
		// LEFT: the icon sits left of the text's centre by half the text, the spacing and half the icon.
		float x = Label.cachedTransform.localPosition.x - Label.printedSize.x * 0.5f - IconSpacing - DynamicTexture.width * 0.5f;
		Useful.RepositionX(DynamicTexture.cachedTransform, x);
		Useful.RepositionX(BackgroundIcon.cachedTransform, x);
		Useful.RepositionX(OverlayIcon.cachedTransform, x);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	private void showIcon(bool bShow)
	{
		DynamicTexture.Visible = bShow;
		BackgroundIcon.Visible = bShow && !string.IsNullOrEmpty(BackgroundIcon.spriteName);
		OverlayIcon.Visible = bShow && !string.IsNullOrEmpty(OverlayIcon.spriteName);
	}
}

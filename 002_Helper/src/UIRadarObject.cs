using UnityEngine;

/// <summary>
/// A mark on the HUD's radar strip: a sprite, by name, in a colour.
/// </summary>
public class UIRadarObject : UIControl
{
	public enum Types
	{
		SPRITE = 0
	}

	public UISprite Sprite;

	public void SetData(Types type, string spriteName, Color color)
	{
		Sprite.spriteName = spriteName;
		Sprite.color = color;
		Sprite.Visible = true;
	}
}

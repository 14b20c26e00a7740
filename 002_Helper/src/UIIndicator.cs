using UnityEngine;

/// <summary>
/// A HUD direction indicator: an icon inside a circle with an arrow that runs around the circle
/// toward the target, and a clickable area.
/// </summary>
public class UIIndicator : UIControl
{
	public UITexture DynamicTexture;
	public UISprite Circle;
	public UISprite ArrowIndicator;
	public UICollisionControl CollisionControl;

	/// <summary>
	/// Puts the arrow on the circle of the given radius at the angle (degrees, 0 is up, clockwise).
	/// </summary>
	public void Rotate(float angle, float radius)
	{
		float radians = angle * Mathf.Deg2Rad;
		Vector3 position = ArrowIndicator.cachedTransform.localPosition;
		position.x = Mathf.Sin(radians) * radius;
		position.y = Mathf.Cos(radians) * radius;
		ArrowIndicator.cachedTransform.localPosition = position;
	}

	public void ScaleContents(float widthScale, float heightScale)
	{
		scale(DynamicTexture, widthScale, heightScale);
		scale(Circle, widthScale, heightScale);
		scale(ArrowIndicator, widthScale, heightScale);
		Vector2 size = CollisionControl.BoxCollision.size;
		CollisionControl.BoxCollision.size = new Vector2(Mathf.Round(size.x * widthScale), Mathf.Round(size.y * heightScale));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	private static void scale(UIWidget widget, float widthScale, float heightScale)
	{
		widget.width = Mathf.RoundToInt(widget.width * widthScale);
		widget.height = Mathf.RoundToInt(widget.height * heightScale);
	}
}

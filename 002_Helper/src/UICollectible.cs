using System;

/// <summary>
/// A collectible needed by a shop entry: the item's icon and the amount (had/needed), clickable.
/// </summary>
public class UICollectible : UIControl
{
	public UITexture DynamicTexture;
	public UILabel Label;

	[NonSerialized]
	public Item CurrentItem;

	[NonSerialized]
	public Action OnClick;

	/// <summary>
	/// The depth the collectible is drawn at (it depends on the state of its shop entry).
	/// </summary>
	[NonSerialized]
	public int ActualDepth;

	public override int Depth
	{
		get
		{
			return ActualDepth;
		}
	}

	public override void onClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}

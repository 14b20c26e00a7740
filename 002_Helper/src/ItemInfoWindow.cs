/// <summary>
/// The information window of an item. Its content is given through the statics before it opens.
/// </summary>
public class ItemInfoWindow : UIWindow
{
	public static Item CurrentItem;

	/// <summary>
	/// The recipe shown with the item (null: the item's own recipe, when there is one).
	/// </summary>
	public static RecipeData CurrentItemRecipe;

	/// <summary>
	/// Show CurrentItemRecipe as it is, even when it is null.
	/// </summary>
	public static bool ForceRecipe;

	public static bool IsRecipeUnavailable;

	/// <summary>
	/// The item is an artifact the player has just picked up and equipped.
	/// </summary>
	public static bool PickedArtifactMode;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UITexture DynamicTexture;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		if (CurrentItem != null)
		{
			TitleLabel.text = CurrentItem.Title;
			UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	public override void Close(AnimationTypes animationType)
	{
		// The request statics serve one opening.
		ForceRecipe = false;
		IsRecipeUnavailable = false;
		PickedArtifactMode = false;
		CurrentItemRecipe = null;
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
